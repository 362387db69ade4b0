/*
 * Icon button that toggles the rune help window. Closing goes through the window's CloseableWindow
 * component, while opening simply activates the object with no fade.
 */
using UnityEngine;

public class ButtonHelpRunes : IconButton
{
    public GameObject popOutWindow;
    private CloseableWindow _closeableWindow;

    protected override void Awake()
    {
        if (!Application.isPlaying) return;
        _closeableWindow = popOutWindow.GetComponent<CloseableWindow>();
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Runes", "HELP_RUNES_SYMBOL_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
        if (popOutWindow.activeSelf)
        {
            _closeableWindow.CloseWindow();
            return;
        }
        popOutWindow.SetActive(true);
    }
}
