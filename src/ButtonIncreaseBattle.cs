/*
 * An icon button that asks BattleManager to increase the battle when clicked. In play mode it
 * hides itself during Awake, so it shows only once something else activates it.
 */
using UnityEngine;

public class ButtonIncreaseBattle : IconButton
{
    protected override void Awake()
    {
        if( !Application.isPlaying )
            return;

        var battleType = MainManager.Instance.battleType;
        // This runs for every battle type, so the button always starts hidden in play mode.
        base.gameObject.SetActive(false);
    }

    void Start(){
        if( !Application.isPlaying )
            return;
        
        // The base Start runs only in play mode.
        base.Start();        
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battlefield", "INCREASE_BATTLE_DESCRIPTION");
    }

    protected override void ShowTooltip()
    {
        ShowTooltipAtPosition(TooltipFollowMouse.TooltipPosition.TopLeft);
    }

    public override void SymbolClicked()
    {
        BattleManager.Instance.IncreaseBattle();
    }
}
