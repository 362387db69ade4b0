/*
 * Icon button that toggles the rune summary window with fade animations, saving the current runes
 * before each fade-in.
 */
using UnityEngine;

public class ButtonSummaryRunes : IconButton
{
    public GameObject popOutWindow;

    private ObjectFadeInOutAnimations _popOutWindowAnimation;

    protected override void Awake()
    {
        if (!Application.isPlaying) return;
        _popOutWindowAnimation = popOutWindow.GetComponent<ObjectFadeInOutAnimations>();
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Runes", "SUMMARY_RUNES_SYMBOL_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
        if (popOutWindow.activeSelf)
        {
            _popOutWindowAnimation.PanelFadeOut();
            return;
        }
        // Saving happens only on the opening path. Closing the window skips it.
        RuneCircle.Instance.SaveRunes(-1);
        _popOutWindowAnimation.PanelFadeIn();
    }
}
