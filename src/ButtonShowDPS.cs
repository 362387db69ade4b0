/*
 * An icon button that toggles DPS display for the dwarves through the serialized
 * ToggleDpsVisibility, with its tooltip at the bottom right.
 */
using UnityEngine;

public class ButtonShowDPS : IconButton
{
    [SerializeField]
    private ToggleDpsVisibility _toggleDpsVisibility;

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battlefield", "SHOW_DPS_DESCRIPTION");
    }

    protected override void ShowTooltip()
    {
        ShowTooltipAtPosition(TooltipFollowMouse.TooltipPosition.BottomRight);
    }

    public override void SymbolClicked()
    {
        _toggleDpsVisibility.ToggleDwarves();
    }
}
