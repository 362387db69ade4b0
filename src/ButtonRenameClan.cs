/*
 * An icon button in a banner slot. A symbol click asks the parent BannerSlot, found in Awake, to
 * rename that slot's clan. Its tooltip is the localized RENAME_INFO text.
 */
using UnityEngine;

public class ButtonRenameClan : IconButton
{
    private BannerSlot _bannerSlot;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _bannerSlot = GetComponentInParent<BannerSlot>();
    }


    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Main Menu", "RENAME_INFO");
    }

    public override void SymbolClicked()
    {
        _bannerSlot.RenameClanButton();
    }
}
