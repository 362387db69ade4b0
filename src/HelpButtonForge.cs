/*
 * Help button for the forge: its tooltip describes the help, and a click fades the help popout in
 * or out depending on whether it is active.
 */
using UnityEngine;

public class HelpButtonForge : IconButton
{
    public GameObject helpPopout;

    private ObjectFadeInOutAnimations _helpPopoutAnimations;

    protected override void Awake()
    {
        if (!Application.isPlaying) return;
        _helpPopoutAnimations = helpPopout.GetComponent<ObjectFadeInOutAnimations>();
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "HELP_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
        // The active state picks the direction, so repeated clicks toggle.
        if (helpPopout.activeSelf)
        {
            _helpPopoutAnimations.PanelFadeOut();
        }
        else
        {
            _helpPopoutAnimations.PanelFadeIn();
        }
    }
}
