/*
 * Rune sort-by-type icon button whose tooltip is a localized description from the Runes table.
 */
using UnityEngine;

public class ButtonSortTypeRunes : IconButton
{
    protected override void CreateTooltipText()
    {        
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Runes", "RUNES_SORT_TYPE_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
    }
}
