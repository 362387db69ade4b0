/*
 * An icon button on a quest banner. A symbol click goes to the reroll handler of the parent
 * BannerQuest, which is looked up once in Awake. Its tooltip is the localized REROLL_QUEST_INFO
 * text.
 */
using UnityEngine;

public class ButtonRerollQuestClan : IconButton
{
    private BannerQuest _bannerQuest;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _bannerQuest = GetComponentInParent<BannerQuest>();
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Main Menu", "REROLL_QUEST_INFO");
    }

    public override void SymbolClicked()
    {
        _bannerQuest.RerollButton();
    }
}
