/*
 * Icon button whose click or hotkey raises the onClick UnityEvent, with a tooltip localized from
 * the configured table and key; an empty key leaves the text empty, so ShowTooltip shows nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class IconButtonGeneric : IconButton
{
    public string localizationTable = "Main Menu";
    public string localizationKey = "";

    public UnityEvent onClick;

    protected override void CreateTooltipText()
    {
        _tooltipText = "";
        if (localizationKey != "")
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString(localizationTable, localizationKey);
        }
    }

    public override void SymbolClicked()
    {
        onClick?.Invoke();
    }
}
