/*
 * Daily quests as the clan selection banners show them. A quest is set or completed through
 * QuestManager, then OpenBanner opens the clan scene and returns the banner for that slot.
 * Progress, rewards and rerolls are checked on the banner and in QuestManager, and a second Boot
 * shows what was saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTests : GameTest
{
    /// <summary>The clan scene opened from the title, and its quest banner for a slot.</summary>
    BannerQuest OpenBanner(int slot)
    {
        OpenClans();
        return System.Array.Find(Object.FindObjectsOfType<BannerQuest>(), b => b.slotID == slot);
    }

    [Fact]
    public void AWonBattleAdvancesTheDailyQuestsAndTheBannersShowThemAfterARestart()
    {
        NewClan();
        // Today's first quest asks for an Arkenstone.
        QuestManager.Instance.currentQuests[0] = new Quest(Quest.QuestType.Collect, "QUEST_INFO_COLLECT") { targetQuantity = 1, targetName = "Arkenstone" };
        // The battle's loot holds an Arkenstone, which completes the quest at 1/1.
        EndBattle(6, 0, ArtifactDatabase.Instance.GetArtifact("Arkenstone"));
        Click(Find<ButtonExitResults>());
        Until(() => SceneLoaded("EventScene"));
        NoExceptions();

        // A fresh boot shows the progress was saved.
        Boot();
        var banner = OpenBanner(0);
        Assert.Contains("Arkenstone", banner.questInfo.text);
        Assert.Contains("1/1", banner.questInfo.text);
        // A completed quest shows its chest and hides its reroll button.
        Assert.True(banner.rewardChest.gameObject.activeSelf);
        Assert.False(banner.rerollButtonObject.activeSelf);
        // Three banners carry a quest title.
        Assert.Equal(3, Object.FindObjectsOfType<BannerQuest>().Count(b => b.questTitle.text != ""));
        NoExceptions();
    }

    [Fact]
    public void ACompletedQuestsChestGrantsItsGemsOnce()
    {
        Boot();
        var quest = QuestManager.Instance.currentQuests[1];
        quest.currentQuantity = quest.targetQuantity;
        var banner = OpenBanner(1);
        int gems = Gems;
        Click(banner.rewardChest);
        // The second click pays nothing, so gems rise by 100 only once.
        Click(banner.rewardChest);
        Assert.Equal(gems + 100, Gems);
        Assert.True(quest.rewardCollected);
        // The chest has up to 10 s to disappear, and then the completed text shows.
        Until(() => !banner.rewardChest.gameObject.activeSelf, 10f, "the chest stays");
        Assert.True(banner.completedText.gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void ARerollReplacesTheQuestWhileRerollsRemainAndIsKept()
    {
        Boot();
        var quests = QuestManager.Instance.currentQuests;
        var reroll = OpenBanner(0).rerollButtonObject.GetComponent<ButtonRerollQuestClan>();
        // Each of the DAILY_REROLLS clicks swaps slot 0 for a quest with another target.
        for (int i = 0; i < QuestManager.DAILY_REROLLS; i++)
        {
            string target = quests[0].targetName;
            Click(reroll);
            Assert.NotEqual(target, quests[0].targetName);
        }
        var last = quests[0];
        // With no rerolls left, the click keeps the very same quest object and the count stays 0.
        Click(reroll);
        Assert.Same(last, quests[0]);
        Assert.Equal(0, QuestManager.Instance.dailyRerolls);
        Frames(1);
        // The counter shows the empty count in red.
        Assert.Contains("<color=red>0", Find<QuestRerollCounter>().rerollText.text);
        NoExceptions();

        // After a reboot, both the zero count and the last quest are kept.
        Boot();
        Assert.Equal(0, QuestManager.Instance.dailyRerolls);
        Assert.Equal(last.targetName, QuestManager.Instance.currentQuests[0].targetName);
        NoExceptions();
    }
}
