/*
 * An icon button that toggles DPS display for enemies through the serialized ToggleDpsVisibility,
 * with its tooltip at the bottom left.
 */
using UnityEngine;

public class ButtonShowDPSEnemy : IconButton
{
    [SerializeField]
    private ToggleDpsVisibility _toggleDpsVisibility;

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battlefield", "SHOW_DPS_DESCRIPTION");
    }

    protected override void ShowTooltip()
    {
        ShowTooltipAtPosition(TooltipFollowMouse.TooltipPosition.BottomLeft);
    }

    public override void SymbolClicked()
    {
        _toggleDpsVisibility.ToggleEnemies();
    }
}
