/*
 * An icon button that calls BattleManager.SpeedButtonRight when clicked, with a localized tooltip
 * at the top left.
 */
using UnityEngine;

public class ButtonSpeedUp : IconButton
{
    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battlefield", "SPEED_UP_DESCRIPTION");
    }

    protected override void ShowTooltip()
    {
        ShowTooltipAtPosition(TooltipFollowMouse.TooltipPosition.TopLeft);
    }

    public override void SymbolClicked()
    {
        BattleManager.Instance.SpeedButtonRight();
    }
}
