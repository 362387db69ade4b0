/*
 * Rune sort-by-tier icon button whose tooltip is a localized description from the Runes table.
 */
using UnityEngine;

public class ButtonSortTierRunes : IconButton
{
    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Runes", "RUNES_SORT_TIER_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
    }
}
