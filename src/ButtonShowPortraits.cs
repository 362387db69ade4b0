/*
 * An icon button that shows or hides the battle UI through BattleManager and swaps its own icon to
 * match. Start reads the saved hideBattleUI setting in inverted form and then calls SymbolClicked
 * once. That call flips the value and applies it, so the saved preference takes effect at the
 * start. When the UI is hidden, the button makes sure the event system still has a usable
 * selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonShowPortraits : IconButton
{
    public UnityEngine.Sprite showPortraitSprite;
    public UnityEngine.Sprite hidePortraitSprite;
    public Image iconImage;
    private bool _showUI;

    void Start(){ 
        if( !Application.isPlaying )
            return;

        base.Start(); 

        // Set UI visibility on start according to the settings
        if (SaveDataManager.Instance.playerSettings.hideBattleUI == "on")
            _showUI = true;
        else
            _showUI = false;
        // For example, a saved "on" sets _showUI to true, and this call flips it to false, hiding
        // the battle UI.
        SymbolClicked(); 
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battlefield", "SHOW_PORTRAIT_DESCRIPTION");
    }

    protected override void ShowTooltip()
    {
        ShowTooltipAtPosition(TooltipFollowMouse.TooltipPosition.TopRight);
    }

    public override void SymbolClicked()
    {
        _showUI = !_showUI;
        BattleManager.Instance.ShowUI(_showUI);

        if (_showUI){
            iconImage.sprite = showPortraitSprite;
        }else{
            iconImage.sprite = hidePortraitSprite;
            
            // When nothing is selected, this button takes the selection so keyboard or gamepad
            // navigation still has a target.
            if ( UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null ) {
                this.Select();
                return;
            }
            // A selection that is still active is kept. If hiding the UI left the selection
            // inactive, this button is selected instead.
            if ( UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.activeInHierarchy )
                return;
            
            this.Select();
        }
    }
}
