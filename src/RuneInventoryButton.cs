/*
 * Icon button that shows or hides a rune panel. Clicking fades the panel out when it is active and
 * fades it in otherwise, and the tooltip text comes from the localized Runes table.
 */
using UnityEngine;

public class RuneInventoryButton : IconButton
{
    public GameObject runePanel;

    ObjectFadeInOutAnimations _runePanelAnimation;

    protected override void Awake()
    {
        // Skips the component lookup outside play mode.
        if (!Application.isPlaying) return;

        _runePanelAnimation = runePanel.GetComponent<ObjectFadeInOutAnimations>();
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Runes", "RUNE_INVENTORY_SYMBOL_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
        if(runePanel.activeSelf == true)
        {
            _runePanelAnimation.PanelFadeOut();
        }
        else
        {
            _runePanelAnimation.PanelFadeIn();
        }
    }
}
