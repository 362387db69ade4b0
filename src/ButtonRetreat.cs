/*
 * An icon button that calls BattleManager's retreat handler when clicked. Its tooltip text comes
 * from a different localization table when a gamepad is in use.
 */
using UnityEngine;

public class ButtonRetreat : IconButton
{
    protected override void CreateTooltipText()
    {
        string identifier = "Battlefield";
        // With a gamepad, the "Switch" table supplies the RETREAT_DESCRIPTION text, so the wording
        // can match that control scheme.
        if ( MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad )
            identifier = "Switch";

        _tooltipText = LocalizationManager.Instance.GetLocalizedString(identifier, "RETREAT_DESCRIPTION");
    }

    protected override void ShowTooltip()
    {
        ShowTooltipAtPosition(TooltipFollowMouse.TooltipPosition.TopLeft);
    }

    public override void SymbolClicked()
    {
        BattleManager.Instance.RetreatButton();
    }
}
