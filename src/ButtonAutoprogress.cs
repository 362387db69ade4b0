/*
 * An icon button that switches automatic battle progression on and off, shown only in Endless
 * battles. Awake loads the saved setting in inverted form. Start then calls SymbolClicked once,
 * which flips the value back and sends it to BattleManager and the animator. The button state and
 * the battle state therefore agree from the first frame.
 */
using UnityEngine;

public class ButtonAutoprogress : IconButton
{
    private bool _toggleOn = true;
    private Animator _animator;
    protected override void Awake()
    {
        // Nothing past this runs outside play mode.
        if (!Application.isPlaying)
            return;

        if(MainManager.Instance.battleType != MainManager.BattleType.Endless){
            // In any battle type other than Endless the button hides itself and _animator is never
            // fetched.
            this.gameObject.SetActive(false);
            return;
        }
                
        _animator = GetComponent<Animator>();
        
        _toggleOn = SaveDataManager.Instance.playerSettings.autoprogressBattle == "on";
        // The value is inverted on purpose. For example, a saved "on" becomes false here, and
        // Start's SymbolClicked turns it back to true, enabling autoprogression and playing
        // "autoprogress_activated".
        _toggleOn = !_toggleOn;
    }

    void Start(){ 
        if (!Application.isPlaying)
            return;

        base.Start(); 
        SymbolClicked(); 
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battlefield", "AUTOPROGRESS_TOGGLE_DESCRIPTION");
    }

    protected override void ShowTooltip()
    {
        ShowTooltipAtPosition(TooltipFollowMouse.TooltipPosition.TopRight);
    }

    public override void SymbolClicked()
    {        
        _toggleOn = !_toggleOn;
        BattleManager.Instance.ToggleAutoprogression(_toggleOn);            
        
        if (_toggleOn)
            _animator.Play("autoprogress_activated", 0, 0f);
        else
            _animator.Play("autoprogress_deactivated", 0, 0f);
    }
}
