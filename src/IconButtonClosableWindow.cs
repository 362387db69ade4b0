/*
 * Icon button that toggles a pop-out window. Its tooltip comes from a configurable localization
 * table and key, and a click or hotkey either closes the open window through its CloseableWindow
 * component or activates it.
 */
using UnityEngine;

public class IconButtonClosableWindow : IconButton
{
    public string localizationTable = "Main Menu";
    public string localizationKey = "";

    public GameObject popOutWindow;

    CloseableWindow _closeableWindow;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _closeableWindow = popOutWindow.GetComponent<CloseableWindow>();

        // Falls back to a TooltipBase on this same object when none is assigned.
        if (tooltip == null)
        {
            tooltip = GetComponent<TooltipBase>();
        }
    }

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
        if (popOutWindow.activeSelf)
        {
            _closeableWindow.CloseWindow();
        }
        else
        {
            popOutWindow.SetActive(true);
        }
    }
}
