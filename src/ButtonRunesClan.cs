/*
 * An icon button in a banner slot that forwards a symbol click to the parent BannerSlot's
 * SkillButton and shows the localized RUNE_INFO tooltip.
 */
using UnityEngine;

public class ButtonRunesClan : IconButton
{
    private BannerSlot _bannerSlot;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _bannerSlot = GetComponentInParent<BannerSlot>();

        // The button stays only when the runes hall is in the global save's unlocked halls;
        // otherwise it deactivates itself during Awake.
        if(!SaveDataManager.Instance.globalData.unlockedHalls.Contains("runes"))
        {
            gameObject.SetActive(false);
        }
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Main Menu", "RUNE_INFO");
    }

    public override void SymbolClicked()
    {
        _bannerSlot.SkillButton();
    }
}
