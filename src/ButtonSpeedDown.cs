/*
 * An icon button that calls BattleManager.SpeedButtonLeft when clicked, with a localized tooltip
 * at the top left.
 */
using UnityEngine;

public class ButtonSpeedDown : IconButton
{
    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battlefield", "SPEED_DOWN_DESCRIPTION");
    }

    protected override void ShowTooltip()
    {
        ShowTooltipAtPosition(TooltipFollowMouse.TooltipPosition.TopLeft);
    }

    public override void SymbolClicked()
    {
        BattleManager.Instance.SpeedButtonLeft();
    }
}
