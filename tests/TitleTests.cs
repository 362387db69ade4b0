// Areas A, B and R: the title (idle gems, clan selection, credits, patch notes, links), the clan
// banners (new clan, continue, rename, retire) and the pause menu (open/close, return, retire, quit).
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
    /// <summary>
    /// Read on each use, so after a Boot it is the MainManager of the new start.
    /// </summary>
    static MainManager Main => MainManager.Instance;

    /// <summary>In a run: the menu hotkey (Escape) of the hub's navigation.</summary>
    static void OpenPause()
    {
        // Two frames let the hub settle before Escape is tapped.
        Frames(2);
        Tap(KeyCode.Escape);
        Until(() => SceneLoaded("PauseMenu"));
    }

    /// <summary>On the title: clicks the marching dwarves that carry gems until one drops its chest.</summary>
    static IdleGemChest DropChest()
    {
        IdleGemChest chest = null;
        // Each poll first looks for a chest and clicks only while none has dropped, choosing a
        // dwarf that still carries gems and stands within 4 units of x = 0; the assert fails with
        // its message if no chest ever appears.
        Assert.True(Engine.RunUntil(() =>
        {
            chest = Find<IdleGemChest>();
            var dwarf = Object.FindObjectsOfType<DwarfControllerTitle>().FirstOrDefault(d => d.gemAmount > 0 && Mathf.Abs(d.transform.position.x) < 4f);
            if (chest == null && dwarf != null) ClickAt(dwarf.transform.position);
            return chest != null;
        }, 900f, 0.05f), "no gem chest dropped");
        return chest;
    }

    [Fact]
    public void GemsCollectedOnTheTitleAreGrantedWhenLeavingIt()
    {
        Boot();
        int before = SaveDataManager.Instance.globalData.gems;
        // Then the chest is clicked until it opens (a dwarf walking over it may take the click).
        var chest = DropChest();
        // The chest's amount is read before it opens, for the total checked after leaving the
        // title.
        int gems = chest.gemAmount;
        var counter = Find<TitleScreenManager>().gemCounterText.gameObject;
        // The gem counter becoming active is the sign that the chest opened, so clicks repeat
        // until then.
        Until(() =>
        {
            ClickAt(chest.transform.position);
            return counter.activeSelf;
        }, 30f, "the chest did not open");
        // Leaving for the clan selection grants the gems, so the total is checked only once
        // ClanScene has loaded.
        Click(Find<ButtonStartTitle>());
        Until(() => SceneLoaded("ClanScene"));
        Assert.True(gems > 0);
        Assert.Equal(before + gems, SaveDataManager.Instance.globalData.gems);
        // Left for a decision: a title dwarf with a Meteor Strike or Avatar of Fire weapon throws in
        // its Start before any battle (its combat stats read BattleManager.Instance); nothing else may.
        Assert.All(Engine.Exceptions, e => Assert.Contains("InitializeMeteorAttackContainer", e.StackTrace));
    }

    [Fact]
    public void ClanSelectionPagesThroughTheBannersAndGoesBack()
    {
        Boot();
        OpenClans();
        // Banner 4 is on the next page: Next shows it and hides banner 1, and Previous brings
        // banner 1 back.
        Assert.True(Banner(1).gameObject.activeInHierarchy);
        Assert.False(Banner(4).gameObject.activeInHierarchy);
        Click(Find<ButtonNextClan>());
        Assert.True(Banner(4).gameObject.activeInHierarchy);
        Assert.False(Banner(1).gameObject.activeInHierarchy);
        Click(Find<ButtonPrevClan>());
        Assert.True(Banner(1).gameObject.activeInHierarchy);
        // Called directly, BackButton unloads the clan scene and leaves the title.
        Find<ButtonsClan>().BackButton();
        Until(() => !SceneLoaded("ClanScene"));
        Assert.True(SceneLoaded("TitleScene"));
        NoExceptions();
    }

    [Fact]
    public void CreditsPatchNotesAndLinks()
    {
        Boot();
        var notes = Find<PatchNotes>();
        // Unread patch notes open on their own shortly after the start.
        Until(() => notes.gameObject.activeSelf, 5f, "unread patch notes did not open");
        Assert.Contains("Patch v2.1.0", notes.patchNoteText.text);
        // Clicking the patch notes button closes the open notes.
        Click(Find<ButtonPatchNotesTitle>());
        Assert.False(notes.gameObject.activeSelf);

        var start = Find<ButtonStartTitle>().gameObject;
        Click(Find<ButtonCreditsTitle>());
        // The rolling credits hide the start button while they run and close on their own at their
        // end, which brings the button back.
        var credits = Find<RollingCredits>().gameObject;
        Assert.True(credits.activeSelf);
        Assert.False(start.activeSelf);
        Until(() => !credits.activeSelf, 40f, "the credits did not close at their end");
        Assert.True(start.activeSelf);

        Click(Find<ButtonCommunityTitle>());
        Find<ProductBanner>().OpenProductPage();
        // The community button and the product page each open one link, two in all.
        Assert.Equal(2, Engine.OpenedUrls.Count);

        // Read notes stay closed on the next start.
        Boot();
        // Thirty frames give the notes the time they needed to open on the first start; notes
        // already read must stay closed.
        Frames(30);
        Assert.False(Find<PatchNotes>().gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void ANewClanTakesOnlyTheUnlockedModes()
    {
        Boot();
        // The unlock is added to the global data before the clan scene opens, so the new clan's
        // popout can offer the free black market.
        SaveDataManager.Instance.globalData.unlockedFunctionalities.Add("BLACK_MARKET_FREE");
        OpenClans();
        Click(Banner(2).GetComponentInChildren<ButtonSelectClan>());
        Frames();
        // Another banner is not started while the popout is open.
        Click(Banner(3).GetComponentInChildren<ButtonSelectClan>());
        // Slot 2 is still the chosen slot after the click on banner 3.
        Assert.Equal(2, Main.saveSlotID);
        // Eternal, then black market, then Hard, with the tutorial declined: the run that starts
        // has card battles, a free black market, season 0 and the mode Death.
        Click(Find<ButtonEternalClan>());
        Click(Find<ButtonBlackMarketClan>());
        Banner(2).difficultyPopout.HardButton();
        Banner(2).tutorialPopout.GetComponent<TutorialPopout>().DeclineTutorial();
        Until(() => SceneLoaded("EventScene"));
        Assert.Equal(MainManager.BattleMode.Card, Main.battleMode);
        Assert.Equal(MainManager.BlackMarketMode.Free, Main.blackMarketMode);
        Assert.Equal(0, (int)Main.season);
        Assert.Equal("Death", SaveDataManager.Instance.GetModeForClan());
        NoExceptions();
    }

    [Fact]
    public void ReturningToTheTitleSavesTheRunAndItsBannerContinuesIt()
    {
        NewClan();
        // The level is set directly; returning to the title is expected to save it.
        Main.level = 7;
        OpenPause();
        Find<PauseMenu>().ReturnToMainButton();
        // Waits until the bootstrap has run and both the event scene and the pause menu are gone.
        Until(() => Bootstrapped && !SceneLoaded("EventScene") && !SceneLoaded("PauseMenu"));
        // A fresh start, so the banner reads the run from the saved files.
        Boot();
        OpenClans();
        Click(Banner(1).GetComponentInChildren<ButtonSelectClan>());
        Until(() => SceneLoaded("EventScene"));
        Assert.Equal(7, (int)Main.level);
        Assert.Equal(1, Main.saveSlotID);
        Assert.Equal(2, Main.playerDwarfs.Count);
        NoExceptions();
    }

    [Fact]
    public void ThePauseMenuOpensAndClosesOverTheTitleAndARun()
    {
        Boot();
        // On the title the pause menu is opened through PauseFromTitle, and in a run through the
        // Escape hotkey.
        PauseFromTitle();
        Find<PauseMenu>().ResumeButton();
        Until(() => !SceneLoaded("PauseMenu"));
        StartClan();
        OpenPause();
        Assert.True(SceneControlManager.Instance.IsInPauseMenu);
        Find<PauseMenu>().ResumeButton();
        Until(() => !SceneLoaded("PauseMenu"));
        Assert.False(SceneControlManager.Instance.IsInPauseMenu);
        Assert.True(SceneLoaded("EventScene"));
        NoExceptions();
    }

    [Fact]
    public void RetiringAClanGrantsItsGemsAndResetsItsSlot()
    {
        Boot();
        int gems = SaveDataManager.Instance.globalData.gems;
        StartClan();
        Main.level = 11;
        OpenPause();
        // The retire popout is activated by hand so that RetireClan runs with it open.
        Find<RetirePopoutPauseMenu>().gameObject.SetActive(true);
        Frames();
        Find<PauseMenu>().RetireClan();
        Until(() => Bootstrapped && !SceneLoaded("EventScene"));
        // Level 11 yields 10 gems, and the slot goes back to level 1.
        Assert.Equal(gems + 10, SaveDataManager.Instance.globalData.gems);
        Assert.Equal(1, SaveDataManager.Instance.GetGameData(1).level);

        // From the banner of a saved clan: level 21 in Glory is worth (5 + 6) x 2 gems.
        StartClan();
        Main.level = 21;
        OpenPause();
        Find<PauseMenu>().ReturnToMainButton();
        Until(() => Bootstrapped && !SceneLoaded("EventScene"));
        OpenClans();
        // ResetClanButton opens the banner's retire popout, and confirming it retires the saved
        // clan.
        Banner(1).ResetClanButton();
        Banner(1).retirePopout.ConfirmRetire();
        // The 10 gems of the first retirement plus the 22 of level 21 give 32.
        Assert.Equal(gems + 32, SaveDataManager.Instance.globalData.gems);
        Assert.Equal(1, SaveDataManager.Instance.GetGameData(1).level);
        // With its slot empty again, the banner hides its reset button.
        Assert.False(Banner(1).resetClanButton.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void AfterARunTheTitleAloneIsLoadedAndAnswersClicksAndEscape()
    {
        NewClan();
        OpenPause();
        Find<PauseMenu>().ReturnToMainButton();
        Until(() => Bootstrapped && !SceneLoaded("EventScene") && !SceneLoaded("PauseMenu"));
        // Only the title scene is still loaded after the return.
        Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.sceneCount);
        // The chest still drops after clicks, so the title takes input after a run.
        Assert.NotNull(DropChest());
        // Escape opens the quit popout without quitting.
        Tap(KeyCode.Escape);
        Assert.NotNull(Find<QuitPopout>());
        Assert.False(Engine.QuitRequested);
    }

    [Fact]
    public void QuittingAsksFirstAndSavesTheRun()
    {
        Boot();
        Tap(KeyCode.Escape);
        // DestroyWindow closes the popout without requesting a quit.
        Find<QuitPopout>().DestroyWindow();
        Frames();
        Assert.False(Engine.QuitRequested);

        StartClan();
        Main.level = 3;
        OpenPause();
        // Quitting from the pause menu asks through a QuitPopout first; only that popout's
        // QuitGame requests the quit, and after Boot the level set before is found saved.
        Find<PauseMenu>().QuitGame();
        Find<QuitPopout>().QuitGame();
        Assert.True(Engine.QuitRequested);
        Boot();
        Assert.Equal(3, SaveDataManager.Instance.GetGameData(1).level);
        NoExceptions();
    }

    [Fact]
    public void ABannerFallsBackToTheBackupWhenTheChecksumDoesNotMatch()
    {
        NewClan();
        Main.level = 5;
        // Two saves: the second keeps the first one's level 5 as a backup while the main files
        // hold 6.
        SaveDataManager.Instance.SaveProgress();
        Main.level = 6;
        SaveDataManager.Instance.SaveProgress();
        // Without the checksum file, the slot is loaded from that backup, at level 5.
        File.Delete(Path.Combine(DataFolder, "checksumData_1.save"));
        Boot();
        OpenClans();
        Click(Banner(1).GetComponentInChildren<ButtonSelectClan>());
        Until(() => SceneLoaded("EventScene"));
        Assert.Equal(5, (int)Main.level);
        NoExceptions();
    }

    /// <summary>Opens a banner's rename popout, enters the name into the focused field and confirms with one Return.</summary>
    static void Rename(int slot, string name)
    {
        Click(Banner(slot).GetComponentInChildren<ButtonRenameClan>());
        // Three frames let the popout open and focus its input field before the text is set and
        // Return is tapped.
        Frames(3);
        Banner(slot).renamePopout.inputFieldRef.text = name;
        Tap(KeyCode.Return);
    }

    [Fact]
    public void ClansAreRenamedFromTheirBannersEachUnderItsOwnName()
    {
        Boot();
        OpenClans();
        // The popout is taken from banner 2 but is also checked after renaming slot 5, so the
        // banners are expected to share it.
        var popout = Banner(2).renamePopout;
        Rename(2, "Grimhammer Hold");
        Assert.False(popout.gameObject.activeSelf);
        Click(Find<ButtonNextClan>());
        // A name under three letters is not taken, nor the last rename's: the popout stays open.
        string old = SaveDataManager.Instance.playerSettings.clanNames[4];
        Rename(5, "Ab");
        Assert.True(popout.gameObject.activeSelf);
        Assert.Equal(old, SaveDataManager.Instance.playerSettings.clanNames[4]);
        // Cancelling closes the popout before the second try.
        popout.NewNameCancel();
        Rename(5, "Stonewardens");
        Assert.False(popout.gameObject.activeSelf);
        // A fresh start shows that both names were saved.
        Boot();
        Assert.Equal("Grimhammer Hold", SaveDataManager.Instance.playerSettings.clanNames[1]);
        Assert.Equal("Stonewardens", SaveDataManager.Instance.playerSettings.clanNames[4]);
        NoExceptions();
    }
}
