/*
 * Icon button that toggles the rune purchase window. A click fades the window out when it is
 * already active and fades it in otherwise, using the fade component cached in Awake.
 */
using UnityEngine;

public class ButtonBuyRunes : IconButton
{
    public GameObject popOutWindow;

    private ObjectFadeInOutAnimations _popOutWindowAnimation;

    protected override void Awake()
    {
        // Skipped outside play mode, so in the editor the animation reference stays unset.
        if (!Application.isPlaying) return;
        _popOutWindowAnimation = popOutWindow.GetComponent<ObjectFadeInOutAnimations>();
    }

    protected override void CreateTooltipText()
    {        
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Runes", "BUY_RUNES_SYMBOL_DESCRIPTION");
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
