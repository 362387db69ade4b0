/*
 * Rune sort-by-name icon button whose tooltip is a localized description from the Runes table.
 */
using UnityEngine;

public class ButtonSortNameRunes : IconButton
{
    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Runes", "RUNES_SORT_NAME_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
    }
}
