// ClanScene, quests: the quest panel (its own navigation layer) with the reroll counter and three
// quest banners, each with its gem chest, its reward rune and its reroll button.
using UnityEngine;
using Platforms.Ui;

public static partial class Scenes
{
    static void BuildClanScene_Quests()
    {
        var panel = Make<QuestBannerPanel>("QuestBannerPanel", SceneCanvas);
        Engine.AddTo<NavigationLayer>(panel.gameObject);
        Make<QuestRerollCounter>("QuestRerollCounter", panel);
        var tooltip = Make<TooltipInfoRunes>("TooltipInfoRunes", SceneCanvas);
        for (int slot = 0; slot < QuestManager.QUEST_SLOTS; slot++)
        {
            var banner = Make<BannerQuest>("BannerQuest" + slot, panel, ("slotID", (object)slot));
            // The chest shows its gem text in a child that fades on its own.
            var chest = Make<RewardChest>("RewardChest", banner);
            var gemText = Engine.AddChild(chest.gameObject, "GemText");
            Engine.AddTo<TMPro.TextMeshPro>(gemText);
            Engine.AddTo<CanvasGroup>(gemText);
            var rune = Make<RewardRune>("RewardRune", banner, ("tooltip", (object)tooltip));
            banner.rewardChest = chest;
            banner.rewardRune = rune;
            banner.rerollButtonObject = Make<ButtonRerollQuestClan>("ButtonRerollQuestClan", banner).gameObject;
        }
    }
}
