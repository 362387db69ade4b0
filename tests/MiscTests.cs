// Achievements, leaderboards, tutorial, guide, cheat console, developer hooks and the mobile jobs.
using System.Linq;
using UnityEngine;
using Xunit;

public class MiscTests : GameTest
{
    static bool Logged(string text) => Engine.Log.Any(l => l.text.Contains(text));

    [Fact]
    public void AnAchievementEarnedWithSteamOffIsDroppedWithoutReward()
    {
        Boot();
        int gems = SaveDataManager.Instance.globalData.gems;
        Engine.Run(61f, 0.1f); // a minute on the title without sending a dwarf to war: the pacifist achievement
        Assert.True(Logged("Unlock Achievement, no achievement Handler found"));
        Assert.Null(MainManager.PlatformHandler.AchievementHandler);
        Assert.Equal(gems, SaveDataManager.Instance.globalData.gems);
        NoExceptions();
    }

    [Fact]
    public void TheLeaderboardsOpenFromTheClanSelectionEmptyWithSteamOffAndFillFromRows()
    {
        Boot();
        Click(Find<ButtonStartTitle>());
        Until(() => SceneLoaded("ClanScene"));
        Find<Platforms.Ui.LeaderboardHandler>().OpenLeaderboard();
        var table = Find<HighscoreTable>();
        Assert.True(table.isActiveAndEnabled);
        Assert.False(Find<ClanBannerPanel>().gameObject.activeSelf);
        string none = LocalizationManager.Instance.GetLocalizedString("Main Menu", "INFO_NO_LEADERBOARD_ENTRY");
        Until(() => table.loadingText.text == none, 2f, "the table did not get the offline answer");

        table.PrevButton(); // wraps to the last board
        Assert.EndsWith(LocalizationManager.Instance.GetLocalizedString("Main Menu", "CHALLENGE_LEADERBOARD"), table.highscoreTitle.text);
        table.NextButton();
        table.FriendsButton();
        Assert.EndsWith(LocalizationManager.Instance.GetLocalizedString("Main Menu", "LOOT_LEADERBOARD"), table.highscoreTitle.text);
        Assert.Equal(Color.green, table.buttonFriendsText.color);
        Assert.Equal(none, table.loadingText.text);
        Assert.Equal(0, table.leaderboardEntryContainer.childCount);

        // Rows as an online board answers them: at most ten, the top three with medals.
        table.FillLeaderboard(Enumerable.Range(1, 11).Select(r => new LeaderboardData
        {
            username = "Clan" + r, rank = r, score = 100 - r, isAlive = r == 1, totalBattleTime = 3725, wyvernHatchlingColorInt = r % 2,
            professions = new() { { Profession.Warrior, 2 } }, formations = new() { { ClanHelpers.Formation.Crusade, 1 } },
        }).ToList());
        Frames();
        var rows = table.leaderboardEntryContainer.GetComponentsInChildren<LeaderboardEntry>();
        Assert.Equal(10, rows.Length);
        Assert.Equal("", table.loadingText.text);
        Assert.Contains("Clan1<indent=350>99", rows[0].entryText.text);
        Assert.True(rows[0].medalImage.gameObject.activeSelf);
        Assert.False(rows[3].medalImage.gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void TheGuideIsReadInThePauseMenuTabByTabAndPageByPage()
    {
        Boot();
        Click(Find<ButtonSettingsTitle>());
        Until(() => SceneLoaded("PauseMenu"));
        Frames(3);
        var stats = Find<GuideStatsPanel>();
        var hints = Find<GuideHintsPanel>();
        var effects = Find<GuideBattleEffectsPanel>();
        Assert.True(stats.gameObject.activeSelf);
        Assert.False(hints.gameObject.activeSelf);
        Assert.Contains(LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Strength description"), stats.statsText.text);

        Click(Object.FindObjectsOfType<GenericNavigationButton>().Single(b => b.navigationButtonID == 2));
        Assert.True(effects.gameObject.activeSelf);
        Assert.False(stats.gameObject.activeSelf);
        Assert.Contains(LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Burning"), effects.battleEffectsText.text);
        Click(Object.FindObjectsOfType<GenericNavigationButton>().Single(b => b.navigationButtonID == 1));
        Assert.True(hints.gameObject.activeSelf);
        Assert.Contains(LocalizationManager.Instance.GetLocalizedString("Battle Results", "beginner hint 0"), hints.statsText.text);

        var window = Find<GuideWindow>();
        int pages = MainMenuTextDatabase.InfoTitle.Count;
        Assert.EndsWith($"(1/{pages})", window.infoTitle.text);
        window.InfoPrev();
        Assert.EndsWith($"({pages}/{pages})", window.infoTitle.text);
        window.InfoNext();
        window.InfoNext();
        Assert.StartsWith(LocalizationManager.Instance.GetLocalizedString("Main Menu", MainMenuTextDatabase.InfoTitle[1]), window.infoTitle.text);
        Assert.Equal(LocalizationManager.Instance.GetLocalizedString("Main Menu", MainMenuTextDatabase.InfoText[1]), window.infoText.text);
        NoExceptions();
    }
}
