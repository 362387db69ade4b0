// Achievements, leaderboards, tutorial, guide, cheat console, developer hooks and the mobile jobs.
using System.Linq;
using UnityEngine;
using Xunit;

public class MiscTests : GameTest
{
    /// <summary>
    /// True when any line logged so far contains the text. Calls that the platform handler drops
    /// leave no other trace, so most checks below go through the log.
    /// </summary>
    static bool Logged(string text) => Engine.Log.Any(l => l.text.Contains(text));

    [Fact]
    public void AchievementsStatsAndScoresAreDroppedWithSteamOffWithoutReward()
    {
        Boot();
        // The gem count before the title minute. It is compared at the end to show that the
        // achievement path paid nothing.
        int gems = SaveDataManager.Instance.globalData.gems;
        // A minute on the title without sending a dwarf to war (the one nearing the edge is clicked to
        // jump back): the pacifist achievement.
        while (Time.time < 61f)
        {
            // Only the frontmost dwarf on the title is checked each 0.1 s frame. Once it passes x
            // = 6, it is clicked.
            var front = Object.FindObjectsOfType<DwarfControllerTitle>().OrderByDescending(w => w.transform.position.x).FirstOrDefault();
            if (front != null && front.transform.position.x > 6f) ClickAt(front.transform.position);
            Engine.Frame(0.1f);
        }
        // The unlock reached the platform handler, which logs it and drops it. The next assert
        // shows its AchievementHandler is null.
        Assert.True(Logged("Unlock Achievement, no achievement Handler found"));
        Assert.Null(MainManager.PlatformHandler.AchievementHandler);
        // Gems are unchanged, so the dropped unlock granted no reward.
        Assert.Equal(gems, SaveDataManager.Instance.globalData.gems);

        // A battle won, then the clan wiped out: the stats and the clan's score are dropped as well.
        StartClan();
        // EndBattle(6) settles a won battle and EndBattle(0, 2) the wipe, as these arguments are
        // used throughout the results tests.
        EndBattle(6);
        Click(Find<ButtonExitResults>());
        Until(() => SceneLoaded("EventScene"));
        // The wipe ends the run: its stats and the clan's score are each sent on, and both are
        // logged as dropped.
        EndBattle(0, 2);
        Assert.True(Logged("UpdateOnlineStats, no achievement Handler found"));
        Assert.True(Logged("Can't upload to the leaderboard because it isn't loaded yet"));
        NoExceptions();
    }

    [Fact]
    public void TheLeaderboardsOpenFromTheClanSelectionEmptyWithSteamOffAndFillFromRows()
    {
        Boot();
        OpenClans();
        // OpenLeaderboard is called directly on the handler that the clan selection scene holds.
        Find<Platforms.Ui.LeaderboardHandler>().OpenLeaderboard();
        var table = Find<HighscoreTable>();
        Assert.True(table.isActiveAndEnabled);
        // While the table is open, the clan banner panel is hidden.
        Assert.False(Find<ClanBannerPanel>().gameObject.activeSelf);
        string none = LocalizationManager.Instance.GetLocalizedString("Main Menu", "INFO_NO_LEADERBOARD_ENTRY");
        // With Steam off no rows ever arrive, and the table shows the localized no-entry text. The
        // 2 s limit bounds the wait.
        Until(() => table.loadingText.text == none, 2f, "the table did not get the offline answer");

        table.PrevButton(); // wraps to the last board
        // Only the end of the title is compared, so whatever comes before the board name does not
        // matter.
        Assert.EndsWith(LocalizationManager.Instance.GetLocalizedString("Main Menu", "CHALLENGE_LEADERBOARD"), table.highscoreTitle.text);
        // Next from the last board wraps back to the loot board. The friends toggle then marks its
        // button text green, and the board stays empty.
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
        // A frame passes before the created rows are read back.
        Frames();
        var rows = table.leaderboardEntryContainer.GetComponentsInChildren<LeaderboardEntry>();
        // Eleven rows were given, but only ten entries are created.
        Assert.Equal(10, rows.Length);
        // Filling the table clears the loading text.
        Assert.Equal("", table.loadingText.text);
        // Name and score are joined by an indent tag: rank 1 is Clan1 with score 100 - 1 = 99.
        Assert.Contains("Clan1<indent=350>99", rows[0].entryText.text);
        // Rank 1 shows a medal, and rank 4 (index 3) does not.
        Assert.True(rows[0].medalImage.gameObject.activeSelf);
        Assert.False(rows[3].medalImage.gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void TheGuideIsReadInThePauseMenuTabByTabAndPageByPage()
    {
        Boot();
        PauseFromTitle();
        // Three frames for the pause menu to open its guide on the stats tab, with the hints tab
        // hidden.
        Frames(3);
        var stats = Find<GuideStatsPanel>();
        var hints = Find<GuideHintsPanel>();
        var effects = Find<GuideBattleEffectsPanel>();
        Assert.True(stats.gameObject.activeSelf);
        Assert.False(hints.gameObject.activeSelf);
        Assert.Contains(LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Strength description"), stats.statsText.text);

        // The guide tabs are told apart by navigationButtonID: 2 opens the battle effects and 1
        // the hints. Each tab hides the one before it.
        Click(Object.FindObjectsOfType<GenericNavigationButton>().Single(b => b.navigationButtonID == 2));
        Assert.True(effects.gameObject.activeSelf);
        Assert.False(stats.gameObject.activeSelf);
        Assert.Contains(LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Burning"), effects.battleEffectsText.text);
        Click(Object.FindObjectsOfType<GenericNavigationButton>().Single(b => b.navigationButtonID == 1));
        Assert.True(hints.gameObject.activeSelf);
        // On the hints panel the text field is also named statsText.
        Assert.Contains(LocalizationManager.Instance.GetLocalizedString("Battle Results", "beginner hint 0"), hints.statsText.text);

        var window = Find<GuideWindow>();
        // The page count is taken from MainMenuTextDatabase's title list, so the "(n/total)"
        // suffix follows that list's length.
        int pages = MainMenuTextDatabase.InfoTitle.Count;
        Assert.EndsWith($"(1/{pages})", window.infoTitle.text);
        // Prev on page 1 wraps around to the last page.
        window.InfoPrev();
        Assert.EndsWith($"({pages}/{pages})", window.infoTitle.text);
        // Two Next calls: the first wraps from the last page to page 1 and the second goes to page
        // 2, which is index 1 in both lists.
        window.InfoNext();
        window.InfoNext();
        Assert.StartsWith(LocalizationManager.Instance.GetLocalizedString("Main Menu", MainMenuTextDatabase.InfoTitle[1]), window.infoTitle.text);
        // The body text comes from InfoText at the same index as the title.
        Assert.Equal(LocalizationManager.Instance.GetLocalizedString("Main Menu", MainMenuTextDatabase.InfoText[1]), window.infoText.text);
        NoExceptions();
    }

    [Fact]
    public void TheAppGoingToTheBackgroundInARunSavesItsProgress()
    {
        // Booting as Android picks AndroidHandler as the platform handler.
        Boot(RuntimePlatform.Android);
        Assert.IsType<Platforms.Handler.AndroidHandler>(MainManager.PlatformHandler);
        StartClan();
        MainManager.Instance.AddGold(123);
        // Gold is read back after adding 123 instead of being computed, so the check does not
        // depend on the starting amount.
        double gold = MainManager.Instance.GetCurrentGold();

        // Sending the app to the background triggers the save. The file gameData_1.save is then
        // read straight from the handler to compare its gold.
        Engine.SetApplicationPaused(true);
        var saved = MainManager.PlatformHandler.Load<SaveDataManager.GameData>("gameData_1.save", null);
        Assert.Equal(gold, saved.gold);
        Assert.True(Logged("App moved to Background: Saved Progress"));
        NoExceptions();
    }

    [Fact]
    public void TheDeveloperHooksStayInertAndTheServicesPanelReachesTheMobileHandler()
    {
        Boot();
        // The cursor texture is captured so that it can be shown unchanged after the key presses.
        var cursor = Cursor.currentTexture;
        // S, F and G are each held for one frame and released. None of them may open the utility
        // manager, create a Screenshots folder in the data folder or change the cursor.
        foreach (var key in new[] { KeyCode.S, KeyCode.F, KeyCode.G }) { Input.Press(key); Frames(); Input.Release(key); }
        Assert.False(Find<UtilityManager>().gameObject.activeSelf);
        Assert.False(System.IO.Directory.Exists(System.IO.Path.Combine(DataFolder, "Screenshots")));
        Assert.Same(cursor, Cursor.currentTexture);

        // A second boot as iPhone. The services panel is created on its own object and given a
        // frame to start.
        Boot(RuntimePlatform.IPhonePlayer);
        var panel = Engine.Create<Platforms.Mobile.ServicesTests>("ServicesTests");
        Frames();
        // These four panel calls leave only the four logged lines checked below: an unsupported
        // sign-in, an unimplemented feature and two dropped calls for lack of an achievement
        // handler.
        panel.ShowAchievements();
        panel.ShowLeaderboard();
        panel.UnlockRandomAchievement();
        panel.KillDwarf();
        Assert.True(Logged("does not support: SignInOrShowAchievements"));
        Assert.True(Logged("Mobile Handler: Feature not yet implemented"));
        Assert.True(Logged("Unlock Achievement, no achievement Handler found"));
        Assert.True(Logged("UpdateOnlineStats, no achievement Handler found"));
        NoExceptions();
    }

    [Fact]
    public void SignInOnTheTitleOfAMobileBuildGoesToTheMobileHandler()
    {
        Boot(RuntimePlatform.IPhonePlayer);
        var button = Find<ButtonMobileSignIn>();
        Assert.Equal(LocalizationManager.Instance.GetLocalizedString("Mobile", "SIGN_IN"), button.GetComponentInChildren<TMPro.TMP_Text>().text);
        Click(button);
        // Two clicks, the sign-in button and then the RewiredButton it leads to, give exactly two
        // unsupported sign-in lines.
        Click(Find<Platforms.Ui.RewiredButton>());
        Assert.Equal(2, Engine.Log.Count(l => l.text.Contains("does not support: SignInOrShowAchievements")));
        // An unsupported sign-in leaves the mobile handler unauthenticated.
        Assert.False(((Platforms.Handler.MobileHandler)MainManager.PlatformHandler).IsAuthenticated());
        NoExceptions();
    }

    [Fact]
    public void SavesSyncWithTheCloudByMergingNewestFirstWithTheCloudServiceUnavailable()
    {
        Boot(RuntimePlatform.IPhonePlayer);
        StartClan();
        var handler = (Platforms.Handler.MobileHandler)MainManager.PlatformHandler;
        handler.InvokeLoginSuccess(); // a sign-in reported by the platform syncs the saves
        // The sync tries to read remote data, which this handler does not support.
        Assert.True(Logged("does not support: ReadPushRemoteData"));
        // CloudSaveManager is created standalone and given a frame to start. Its save and load
        // each log one CloudKit error, hence exactly 2.
        var cloud = Engine.Create<CloudSaveManager>("CloudSaveManager");
        Frames();
        cloud.OnSaveButtonClicked();
        cloud.OnLoadButtonClicked();
        Assert.Equal(2, Engine.Log.Count(l => l.type == LogType.Error && l.text.Contains("CloudKit is not available")));

        // This device's saves (the run saved as the app went to the background) against an older
        // copy from another device, whose run in slot 1 went further.
        Engine.SetApplicationPaused(true);
        var local = Platforms.Mobile.MobileSaveGame.CreateMobileSaveGame();
        // A round trip through the byte form makes remote a separate copy, so editing it leaves
        // local untouched.
        var remote = Platforms.Mobile.MobileSaveGame.FromByteArray(local.ToByteArray());
        // An hour older than local, so local is the newer of the two saves.
        remote.SaveTime = local.SaveTime.AddHours(-1);
        remote.GameData[0].GameData.level = 7;
        remote.GlobalData.unlockedHalls.Add("Forge");
        // Both integrity sums of the remote copy are recomputed after its edits.
        remote.GlobalData.ComputeDataIntegritySum();
        remote.GameData[0].GameData.ComputeDataIntegritySum();
        // Merge returns the newer save (local) as the result. It carries the level 7 from the
        // older copy's further run in slot 1 and that copy's extra Forge hall.
        var merged = Platforms.Mobile.MobileSaveGame.Merge(remote, local);
        Assert.Same(local, merged);
        Assert.Equal(7, merged.GameData[0].GameData.level);
        Assert.Contains("Forge", merged.GlobalData.unlockedHalls);
        // After the merge, the stored integrity sum of the global data equals a fresh computation.
        Assert.Equal(merged.GlobalData.dataIntegritySum, merged.GlobalData.ComputeDataIntegritySum());
        NoExceptions();
    }

    [Fact]
    public void ThePlaytestMarketOpensWithCtrlTOnlyInPlaytestBuildsAndGivesEveryItemFree()
    {
        NewClan();
        var console = Find<CheatConsole>();
        // Ctrl+T is held for one frame, then released, and one more frame passes so the console
        // can react.
        void CtrlT() { Input.Press(KeyCode.LeftControl); Input.Press(KeyCode.T); Frames(); Input.Release(KeyCode.T); Input.Release(KeyCode.LeftControl); Frames(); }
        CtrlT();
        // Outside a playtest build, the shortcut leaves the console closed.
        Assert.False(console.gameObject.activeSelf);

        // IS_PLAYTEST is static, so finally resets it even if the key press throws, and later
        // tests start without it.
        MainManager.IS_PLAYTEST = true;
        try { CtrlT(); }
        finally { MainManager.IS_PLAYTEST = false; }
        Assert.True(console.gameObject.activeSelf);
        Assert.Equal(0, (int)MainManager.Instance.season);
        var entries = console.itemPanel.GetComponentsInChildren<UILootItem>();
        // The market lists over a hundred entries, every one priced at 0.
        Assert.True(entries.Length > 100);
        Assert.All(entries, e => Assert.Equal(0, e.price));
        double gold = MainManager.Instance.GetCurrentGold();
        int items = MainManager.Instance.playerItems.Count;
        // Taking the Arkenstone and the first weapon adds two items and leaves gold where it was.
        var arkenstone = entries.Single(e => e.item.title == "Arkenstone");
        Click(arkenstone);
        Click(entries.First(e => ItemHelpers.Instance.IsWeapon(e.item)));
        Assert.Equal(items + 2, MainManager.Instance.playerItems.Count);
        Assert.Equal(gold, MainManager.Instance.GetCurrentGold());
        NoExceptions();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheTutorialRunsFromTheClanSelectionThroughItsStepsToItsFinish(bool closedWithTheGem)
    {
        NewClan(tutorial: true);
        var main = MainManager.Instance;
        var ui = Find<UIManagerEventScene>();
        // Card(deck, n) maps n = 1 to 3 onto the deck's three card buttons.
        EventButton Card(CardDeck deck, int n) => new[] { deck.card1, deck.card2, deck.card3 }[n - 1].GetComponent<EventButton>();
        // On failure, Step reports the current tutorial number next to the expected one.
        void Step(int n) => Assert.True(main.tutorialNumber == n, $"at step {main.tutorialNumber}, expected {n}");
        Dealt(ui);
        Step(1);
        Click(ui.navigationPanel.GetNavigationSymbol(NavigationOption.Inventory)); // not yet: the halls open step by step
        Frames(2);
        Assert.False(SceneLoaded("Inventory"));
        Step(1);
        // An item the first dwarf can wear in place of what it wears, so that one comes to the hand.
        Click(Enumerable.Range(1, 3).Select(n => Card(ui.cardDeckItems, n)).First(c => c.GetComponent<ButtonCreator>().uIBuy.item is var i
            && i.type != "Consumable" && !i.type.Contains("Artifact") && main.playerDwarfs[0].GetSwappedItem(i) != null));
        Dealt(ui);
        Step(2);
        // Rerolling the deck moves the tutorial from step 2 to step 3.
        Click(ui.rerollButton);
        Dealt(ui);
        Step(3);
        // A right click on the second item card is the step 3 action.
        Click(Card(ui.cardDeckItems, 2), UnityEngine.EventSystems.PointerEventData.InputButton.Right);
        Step(4);
        Click(ui.navigationPanel.GetNavigationSymbol(NavigationOption.RecruitCards));
        Dealt(ui);
        Step(5);
        Click(Card(ui.cardDeckRecruits, 1));
        Dealt(ui);
        Step(6);
        Click(ui.navigationPanel.GetNavigationSymbol(NavigationOption.Inventory));
        Until(() => SceneLoaded("Inventory"));
        Frames(2);
        Step(7);
        // All<T> keeps only components in the Inventory scene, so objects of the event scene that
        // stays open are never picked.
        T[] All<T>() where T : Component => Object.FindObjectsOfType<T>().Where(c => c.gameObject.scene.name == "Inventory").ToArray();
        // Slot returns the first inventory slot whose item passes the test. Passing i => i == null
        // picks an empty slot.
        TargetAreaUIItem Slot(System.Func<Item, bool> holding) => All<TargetAreaUIItem>().First(s => holding(s.GetComponentInChildren<UIItem>().item));
        // DwarfSlot(n) is the n-th dwarf slot in id order, skipping slots with a negative id.
        UIDwarf DwarfSlot(int n) => All<UIDwarf>().Where(u => u.id >= 0).OrderBy(u => u.id).ElementAt(n);
        // The bought card is the only item the player holds at this point.
        var bought = main.playerItems.Single();
        Click(Slot(i => i == bought));
        Step(8);
        Click(DwarfSlot(0));
        // Choosing the bought item and then dwarf 0 equips it on that dwarf.
        Assert.Contains(DwarfSlot(0).dwarf.items.Values, i => i?.title == bought.title);
        Step(9);
        Click(Slot(i => i == null));
        Step(10);
        Click(DwarfSlot(0));
        Step(11);
        Click(DwarfSlot(1));
        Step(12);
        Click(DwarfSlot(3));
        Step(13);
        DwarfSlot(1).ShowDetails();
        Step(14);
        Click(All<IconCloseObject>().Single());
        // Thirty frames for the details window to close before the sell button is used.
        Frames(30);
        Step(15);
        Click(All<SellButton>().Single());
        Step(16);
        double gold = main.GetCurrentGold();
        // In sell mode, clicking the one held item sells it, so gold must rise.
        Click(Slot(i => i != null));
        Step(17);
        Assert.True(main.GetCurrentGold() > gold);
        Click(ui.navigationPanel.GetNavigationSymbol(NavigationOption.BattleCards));
        Until(() => !SceneLoaded("Inventory"));
        Dealt(ui);
        Step(18);
        Click(Card(ui.cardDeckBattles, 1));
        Until(() => SceneLoaded("Battlefield"));
        Step(19);
        // The tutorial stops the battle by setting timeScale to 0 within 2 s. The time button
        // resumes it at 1 and hides the info panel.
        Until(() => Time.timeScale == 0f, 2f, "the tutorial did not stop the battle");
        var info = Find<TutorialManagerBattlefield>().infoPanelPause;
        Assert.True(info.activeSelf);
        Click(Find<ButtonTime>());
        Step(20);
        Assert.False(info.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // The battle is given up to 300 s of game time to end.
        Until(() => SceneLoaded("ResultScene"), 300f, "the battle did not end");
        Frames(2);
        // The results closed by the exit button or by the gem icon: either way the tutorial is over.
        Click(closedWithTheGem ? Find<IconGemClose>() : Find<ButtonExitResults>());
        Until(() => SceneLoaded("EventScene"));
        // The tutorial number returns to 0, and showTutorial is "off" both in memory and in the
        // saved settings file.
        Step(0);
        Assert.Equal("off", SaveDataManager.Instance.playerSettings.showTutorial);
        Assert.Equal("off", MainManager.PlatformHandler.Load<SaveDataManager.PlayerSettings>("playerSettings.save", null).showTutorial);
        // and the hub's halls open.
        ui = Find<UIManagerEventScene>();
        Dealt(ui);
        Click(ui.navigationPanel.GetNavigationSymbol(NavigationOption.Inventory));
        Until(() => SceneLoaded("Inventory"), what: "the hub refused the inventory");
        NoExceptions();
    }
}
