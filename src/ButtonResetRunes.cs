/*
 * Icon button that toggles the rune reset window with fade animations. It hides itself at startup
 * when RuneCircleManager reports that resetting is not allowed.
 */
using UnityEngine;

public class ButtonResetRunes : IconButton
{
    public GameObject popOutWindow;

    private ObjectFadeInOutAnimations _popOutWindowAnimation;

    protected override void Awake()
    {
        if (!Application.isPlaying) return;
        _popOutWindowAnimation = popOutWindow.GetComponent<ObjectFadeInOutAnimations>();

        // Checked only once, in Awake, so a later change to canReset neither shows nor hides this
        // button.
        if (!RuneCircleManager.Instance.canReset)
        {
            gameObject.SetActive(false);
        }
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Runes", "RESET_RUNES_SYMBOL_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
        if (popOutWindow.activeSelf)
        {
            _popOutWindowAnimation.PanelFadeOut();
            return;
        }
        _popOutWindowAnimation.PanelFadeIn();
    }
}
