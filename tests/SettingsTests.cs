// Settings, key bindings, language and the saved data (jobs 68–77): driven in the settings of the
// pause menu opened from the title; each change must still hold after the game is started again
// on the same data folder.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the pause menu's settings window, the hotkey windows, the bookmark and animation icons,
/// and the default, backup and reset popouts. It then calls Boot again on the same data folder and
/// reads the result back from SaveDataManager's playerSettings and globalData. OpenSettings boots
/// unless told not to, pauses from the title, opens a tab and returns the SettingsWindow; ClickRows
/// then clicks that tab's rows by name, in the order given. Most phases end in NoExceptions, so an
/// exception in either the first run or the restarted one fails the test. Static state or files a
/// test changes, such as the playtest flag or an extra language table, are undone in finally
/// blocks.
/// </summary>
public class SettingsTests : GameTest
{
    /// <summary>Boots to the title, opens the settings from its settings button and shows the given tab.</summary>
    SettingsWindow OpenSettings(string tab = "Game", bool boot = true)
    {
        // With boot set to false the caller has already booted, as the backup test does so that it
        // can save its backup files through the platform handler first.
        if (boot) Boot();
        PauseFromTitle();
        // Two frames let the pause menu come up before its tab buttons are searched.
        Frames(2);
        // The search includes inactive objects, so a tab button not yet shown is found too; First
        // throws when no tab has the given name.
        Click(Object.FindObjectsOfType<SettingsNavigationButton>(true).First(b => b.navigationButtonName == tab));
        // One more frame lets the chosen tab's rows become active, which ClickRows needs.
        Frames();
        return Find<SettingsWindow>();
    }

    static void ClickRows(params string[] names)
    {
        // Only active rows are searched, so each name must belong to the tab on show; a name given
        // twice clicks its row twice, which turns a two-state row back.
        foreach (var name in names) Click(Object.FindObjectsOfType<SettingsButton>().First(b => b.buttonName == name));
    }

    /// <summary>Starts the game again and opens the clan selection from the title: the banner of slot 1.</summary>
    BannerSlot Slot1AfterRestart()
    {
        Boot();
        OpenClans();
        return Banner(1);
    }

    /// <summary>
    /// Checks the file directly in DataFolder rather than through the platform handler.
    /// </summary>
    bool Saved(string file) => System.IO.File.Exists(System.IO.Path.Combine(DataFolder, file));

    /// <summary>The shown text of a table entry (the key while the table lacks it).</summary>
    static string Text(string table, string key) => LocalizationManager.Instance.GetLocalizedString(table, key);

    /// <summary>
    /// Read on each use, so after a Boot it gives the settings loaded by that start rather than an
    /// object from before it.
    /// </summary>
    static SaveDataManager.PlayerSettings Settings => SaveDataManager.Instance.playerSettings;

    [Fact]
    public void AudioSettingsAreSavedAndKeptAfterARestart()
    {
        var window = OpenSettings("Audio");
        window.volumeMusicSlider.value = 0.8f;
        // A value this small is shown as off and is read back as 0 after the restart.
        window.volumeSoundSlider.value = 0.001f;
        // Each row is clicked once; the values read after the restart show mute in background and
        // playlist mode turned on, and menu and burp sounds turned off.
        ClickRows("MUTE_IN_BACKGROUND", "PLAYLIST_MODE", "MENU_SOUNDS", "BURP_SOUNDS");
        // Playlist mode takes effect at once: the theme stops looping, and loops again when it is switched off.
        Assert.False(SoundManager.Instance.musicAudio.loop);
        // Two more clicks on playlist mode, checked in between, leave it on for the save.
        ClickRows("PLAYLIST_MODE");
        Assert.True(SoundManager.Instance.musicAudio.loop);
        ClickRows("PLAYLIST_MODE");
        // The music slider's 0.8 is shown as the percentage 80.
        Assert.Equal(("80", Text("Main Menu", "off")), (window.musicValue.text, window.soundValue.text));
        Assert.Equal(0.8f, SoundManager.Instance.musicVolume);
        // Writes the settings to disk; the values checked after Boot come from this save.
        window.SavePlayerSettings();
        NoExceptions();

        Boot();
        Assert.Equal((0.8f, 0f, "on", "on", "off", "off"), (Settings.volumeMusic, Settings.volumeSound, Settings.muteInBackground,
            Settings.enablePlaylistMode, Settings.menuSounds, Settings.burpSounds));
        Assert.Equal((0.8f, 0f), (SoundManager.Instance.musicVolume, SoundManager.Instance.soundVolume));
        Assert.False(SoundManager.Instance.musicAudio.loop);
        // The playlist goes on to another track once the first has played to its end.
        var music = SoundManager.Instance.musicAudio;
        // The playlist may need a moment to start after Boot, so the wait comes before its first
        // clip is taken.
        Until(() => music.isPlaying, what: "the playlist did not start");
        var first = music.clip;
        // Passes only while a different clip is playing, so a playlist that stopped after its
        // first track times out here.
        Until(() => music.isPlaying && music.clip != first, what: "the playlist stopped after its first track");
        // With mute in background on, losing focus drops the listener's volume to 0.
        Engine.SetApplicationFocus(false);
        Assert.Equal(0f, AudioListener.volume);
        NoExceptions();
    }

    [Fact]
    public void DisplaySettingsAreAppliedSavedAndKeptAfterARestart()
    {
        var window = OpenSettings("Video");
        // One click on each row moves it to its next value: windowed, 2560 x 1440, 120 fps, vSync
        // 1, medium effect details and screen shake off.
        ClickRows("DISPLAY", "RESOLUTION", "FPS", "VSYNC", "EFFECT_DETAILS", "SCREEN_SHAKE");
        Assert.Equal((Text("Main Menu", "windowed"), "2560 x 1440", "120"), (window.displayText.text, window.resolutionText.text, window.fpsText.text));
        // Frame rate and vSync are checked before saving, but screen size and mode only after
        // SavePlayerSettings, so the window mode and resolution are expected to be applied by the
        // save.
        Assert.Equal((120, 1), (Application.targetFrameRate, QualitySettings.vSyncCount));
        window.SavePlayerSettings();
        Assert.Equal((2560, 1440, false), (Screen.width, Screen.height, Screen.fullScreen));
        NoExceptions();

        Boot();
        Assert.Equal((2560, 1440, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal((120, 1), (Application.targetFrameRate, QualitySettings.vSyncCount));
        Assert.Equal(("medium", "off"), (Settings.effectDetails, Settings.screenShake));
        NoExceptions();
    }

    [Fact]
    public void GameplayAndInterfaceTogglesAreKeptAfterARestartAndTheDlcTabStaysHidden()
    {
        var window = OpenSettings("Game");
        // One click each: after the restart autosell reads on and the other four rows of the Game
        // tab read off.
        ClickRows("BATTLE_PREPARATION", "AUTOSELL", "TUTORIAL", "LEADERBOARD", "EVENT_PROMPT");
        // This search leaves out inactive buttons, so the Interface tab's button must already be
        // active.
        Click(Object.FindObjectsOfType<SettingsNavigationButton>().First(b => b.navigationButtonName == "Interface"));
        // Kept so that the cursor size and colour clicks can be shown to change the cursor
        // texture.
        var cursor = Cursor.currentTexture;
        ClickRows("HEALTHBAR", "SHOW_DMG", "SHOW_ITEM_DETAILS", "VISUAL_CUES", "CURSOR_SIZE", "CURSOR_COLOR", "CONTROLLER_RUMBLE", "CONTROLLER_DETECT");
        Assert.Equal(Text("Main Menu", "off"), window.showHPText.text);
        Assert.NotSame(cursor, Cursor.currentTexture);
        // The DLC tab's button exists but is still inactive after both tabs were used.
        Assert.False(Object.FindObjectsOfType<SettingsNavigationButton>(true).First(b => b.navigationButtonName == "DLC").gameObject.activeSelf);
        NoExceptions();

        // No SavePlayerSettings call is made in this test, so the clicked rows must reach the save
        // file on their own for the values below to hold.
        Boot();
        // The thirteen values line up with the fields of the second array: showDmg has moved to
        // above2, cursorSize to medium and cursorColor to the hex value shown, while the two-state
        // rows read on or off.
        Assert.Equal(new[] { "off", "on", "off", "off", "off", "off", "above2", "on", "off", "medium", "#ffff00ff", "off", "off" },
            new[] { Settings.battlePreparation, Settings.autosell, Settings.showTutorial, Settings.leaderboards, Settings.eventPrompt, Settings.healthbars,
                Settings.showDmg, Settings.showItemDetails, Settings.visualCues, Settings.cursorSize, Settings.cursorColor, Settings.controllerRumble, Settings.detectController });
        NoExceptions();
    }

    [Fact]
    public void TheAnimationSwitchesAndTheDeckBookmarkAreSetFromTheirIconsAndKeptAfterARestart()
    {
        NewClan();
        var ui = Find<UIManagerEventScene>();
        OpenBattleDeck(ui);
        Frames();
        // The battle deck's bookmark icon sets the navigation bookmark to BattleCards, and the
        // animations icon there turns the card flip animation off.
        Click(Object.FindObjectOfType<IconBookmark>());
        Click(Find<IconAnimations>());
        // The forge's hall is still locked in a new clan: opened as its navigation symbol does.
        OpenHall(NavigationOption.Forge, "ForgeScene");
        Click(Find<IconForgeAnimations>());
        NoExceptions();

        Boot();
        // No explicit save is made here either, so the icons must store these settings themselves.
        Assert.Equal((NavigationOption.BattleCards, "off", "off"), (Settings.navigationBookmark, Settings.cardFlipAnimation, Settings.forgeAnimation));
        NoExceptions();
    }

    [Fact]
    public void AReboundKeyIsSavedAndKeptAfterARestart()
    {
        var window = OpenSettings("Hotkeys");
        var forge = Object.FindObjectsOfType<KeybindSettings>().First(k => k.keyToSet == "ForgeKey");
        // Clicking the row starts a key capture for ForgeKey.
        Click(forge);
        // G is held for two frames before its release, so the capture sees it while it is down.
        Input.Press(KeyCode.G);
        Frames(2);
        Input.Release(KeyCode.G);
        Assert.Equal("G", forge.buttonLabel.text);
        // Once the key is taken, the game no longer counts the player as typing.
        Assert.False(MainManager.Instance.userIsTyping);
        window.SavePlayerSettings();
        NoExceptions();

        Boot();
        // Keybindings are keyed by the row's keyToSet name.
        Assert.Equal(KeyCode.G, Settings.keybindings["ForgeKey"]);
        NoExceptions();
    }

    /// <summary>A click on an empty spot (which closes the hotkey window).</summary>
    static void ClickAside()
    {
        // A position far outside the screen, so no UI element is under the click.
        Input.SetMousePosition(new Vector3(-9999f, -9999f, 0f));
        Tap(KeyCode.Mouse0);
        Frames(2);
    }

    [Fact]
    public void AHotkeyIsReboundAndResetFromARightClickOnItsSymbol()
    {
        NewClan();
        var menu = Object.FindObjectsOfType<UISymbolNavigation>().First(s => s.navigationOption == NavigationOption.Menu);
        // A right click on the menu symbol opens its hotkey window, which then captures the next
        // key.
        Click(menu, UnityEngine.EventSystems.PointerEventData.InputButton.Right);
        Frames();
        // P goes to the capture rather than opening the pause menu.
        Tap(KeyCode.P);
        Assert.False(SceneLoaded("PauseMenu"));
        // Clicking aside closes the hotkey window; after that, holding P opens the pause menu, so
        // P is now the menu key.
        ClickAside();
        Assert.Null(Find<HotkeySelectWindow>());
        // Held rather than tapped, and released only after the pause menu has loaded.
        Input.Press(KeyCode.P);
        Until(() => SceneLoaded("PauseMenu"));
        Input.Release(KeyCode.P);

        Click(menu, UnityEngine.EventSystems.PointerEventData.InputButton.Right);
        Frames();
        // The reset icon in the reopened hotkey window is expected to leave MenuKey unbound: after
        // the restart it is KeyCode.None, not P.
        Click(Find<HotkeyIconReset>());
        ClickAside();
        NoExceptions();

        Boot();
        Assert.Equal(KeyCode.None, Settings.keybindings["MenuKey"]);
        NoExceptions();
    }

    [Fact]
    public void DefaultSettingsAreRestoredAndTheGameQuits()
    {
        OpenSettings("Game");
        // Autosell is turned on first, so the default restore has a change to undo.
        ClickRows("AUTOSELL");
        Click(Object.FindObjectsOfType<SettingsNavigationButton>().First(b => b.navigationButtonName == "Data"));
        ClickRows("DEFAULT_SETTINGS");
        var popout = Find<DefaultSettingsPopout>();
        Assert.True(popout.gameObject.activeSelf);
        // Confirming requests a quit; the restart then finds autosell back at off, so the defaults
        // are written before the quit.
        popout.ConfirmDefaultSettings();
        Assert.True(Engine.QuitRequested);
        NoExceptions();

        Boot();
        Assert.Equal("off", Settings.autosell);
        NoExceptions();
    }

    [Fact]
    public void TheLanguageIsSwitchedFromTheDropdownAndKeptAfterARestart()
    {
        // Only English ships: the test ships a second language's table into the build output.
        var folder = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", "Localization", "de");
        System.IO.Directory.CreateDirectory(folder);
        // Each line of the table is a key, a tab and the text for that key.
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "Main Menu.txt"), "on\tan\noff\taus\n");
        try
        {
            var window = OpenSettings();
            // Before switching, the autosell row shows the English text for off.
            Assert.Equal(Text("Main Menu", "off"), window.autosellText.text);
            // Value 0 picks the dropdown's first entry, which the next assertion expects to be the
            // added table's language.
            Find<DropdownLanguage>().GetComponent<TMPro.TMP_Dropdown>().value = 0;
            Frames(2);
            Assert.Equal("aus", window.autosellText.text);
            NoExceptions();

            Boot();
            Frames();
            // The language is kept as the code de, the name of its table's folder.
            Assert.Equal("de", LocalizationManager.Instance.currentLanguageSetting);
            Assert.Equal("aus", LocalizationManager.Instance.GetLocalizedString("Main Menu", "off"));
            NoExceptions();
        }
        finally { System.IO.Directory.Delete(folder, true); }
    }

    [Fact]
    public void GlobalDataIsRestoredFromTheChosenBackupAndTheGameQuits()
    {
        Boot();
        MainManager.PlatformHandler.Save("backup/globalData_20240127_101010.save", new SaveDataManager.GlobalData { gems = 500, skillPointsBought = 12 });
        MainManager.PlatformHandler.Save("backup/globalData_20240301_101010.save", new SaveDataManager.GlobalData { gems = 900, skillPointsBought = 20 });
        // Opens the Data tab in the game already booted, whose backups were just saved.
        OpenSettings("Data", boot: false);
        var entries = Object.FindObjectsOfType<GameDataEntry>();
        // Entries are listed newest first, each with the date from its file name and
        // skillPointsBought shown as rune points; gems are not shown.
        Assert.Equal(new[] { $"[2024-03-01] {Text("Runes", "rune points")}: 20", $"[2024-01-27] {Text("Runes", "rune points")}: 12" },
            entries.Select(e => e.GetComponentInChildren<TMPro.TMP_Text>().text));
        // entries[1] is taken to be the older backup, whose 500 gems and 12 points come back after
        // the restart.
        Click(entries[1]);
        var popout = Find<RestoreGameDataPopout>();
        Assert.True(popout.gameObject.activeSelf);
        popout.ConfirmRestoreGameData();
        Assert.True(Engine.QuitRequested);
        NoExceptions();

        Boot();
        Assert.Equal((500, 12), (SaveDataManager.Instance.globalData.gems, SaveDataManager.Instance.globalData.skillPointsBought));
        NoExceptions();
    }

    [Fact]
    public void ResettingAllGameDataRemovesTheRunsAndGlobalDataAndTheGameQuits()
    {
        NewClan();
        // Starting a new clan writes both the slot's run file and the global data.
        Assert.True(Saved("gameData_1.save") && Saved("globalData.save"));
        OpenSettings("Data");
        ClickRows("RESET_GAME_DATA");
        var popout = Find<ResetGameDataPopout>();
        Assert.True(popout.gameObject.activeSelf);
        // Removes the run, checksum and slot files of slot 1 and the global data, but keeps the
        // player settings.
        popout.ResetAllGameData();
        Assert.True(Engine.QuitRequested);
        Assert.False(Saved("gameData_1.save") || Saved("checksumData_1.save") || Saved("slotData_1.save") || Saved("globalData.save"));
        Assert.True(Saved("playerSettings.save"));
        NoExceptions();

        Boot();
        // An emptied slot reads back with an empty runId.
        Assert.Equal("", SaveDataManager.Instance.GetGameData(1).runId);
        NoExceptions();
    }

    [Fact]
    public void AKeyCaptureTakesNoMouseButtonAndOnlyOneRunsAtATime()
    {
        OpenSettings("Hotkeys");
        var keys = Object.FindObjectsOfType<KeybindSettings>();
        var (forge, halls) = (keys.First(k => k.keyToSet == "ForgeKey"), keys.First(k => k.keyToSet == "HallsKey"));
        Click(forge);
        // A second click while the forge capture is running; the checks below show that it started
        // no capture of its own.
        Click(halls);
        // A mouse button is not taken: both keys stay at F and M.
        Input.Press(KeyCode.Mouse3);
        Frames();
        Assert.Equal((KeyCode.F, KeyCode.M), (Settings.keybindings["ForgeKey"], Settings.keybindings["HallsKey"]));
        Input.Press(KeyCode.K);
        Frames();
        // K goes to ForgeKey, the first capture, while HallsKey and its label keep M.
        Assert.Equal((KeyCode.K, KeyCode.M), (Settings.keybindings["ForgeKey"], Settings.keybindings["HallsKey"]));
        Assert.Equal("M", halls.buttonLabel.text);
        NoExceptions();
    }

    [Fact]
    public void NoBackupOrABackupWithoutRunePointsCannotBeRestored()
    {
        OpenSettings("Data");
        var none = Find<GameDataEntry>();
        // With no backup the list holds one entry saying no data was found, and clicking it opens
        // no popout.
        Assert.Equal(Text("Main Menu", "NO_DATA_FOUND"), none.GetComponentInChildren<TMPro.TMP_Text>().text);
        Click(none);
        Assert.False(Find<RestoreGameDataPopout>().gameObject.activeSelf);

        // A backup whose skillPointsBought is left at 0 cannot be restored either; the Boot inside
        // OpenSettings below keeps the saved file.
        MainManager.PlatformHandler.Save("backup/globalData_20240127_101010.save", new SaveDataManager.GlobalData { gems = 500 });
        OpenSettings("Data");
        Click(Find<GameDataEntry>());
        Assert.False(Find<RestoreGameDataPopout>().gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void EveryBattleIsSavedWithADatedBackupOfTheGlobalDataAndIsThereAfterARestart()
    {
        NewClan();
        EndBattle(6);
        double gold = MainManager.Instance.GetCurrentGold();
        // One ended battle leaves exactly one dated backup of the global data.
        Assert.Single(System.IO.Directory.GetFiles(System.IO.Path.Combine(DataFolder, "backup"), "globalData_*.save"));
        NoExceptions();

        var banner = Slot1AfterRestart();
        // The banner shows the saved run at battle 2, the level that ending the battle moved it
        // to.
        Assert.Contains(Text("Main Menu", "battle") + " 2", banner.infoText.text);
        Click(banner.GetComponentInChildren<ButtonSelectClan>());
        Until(() => SceneLoaded("EventScene"));
        // Continuing restores that level and the gold counted before the restart.
        Assert.Equal((2, gold), ((int)MainManager.Instance.level, MainManager.Instance.GetCurrentGold()));
        NoExceptions();
    }

    [Fact]
    public void ARunEditedOutsideTheGameIsCaughtAndItsBannerWarnsInAPlaytestBuild()
    {
        NewClan();
        var edited = MainManager.PlatformHandler.Load<SaveDataManager.GameData>("gameData_1.save", null);
        // Only the level is changed, and the file is written back through the platform handler
        // outside the game's own saving.
        edited.level = 9;
        MainManager.PlatformHandler.Save("gameData_1.save", edited);
        // The banner warning is checked only with this static flag on; it is reset in finally so
        // later tests run without it.
        MainManager.IS_PLAYTEST = true;
        try
        {
            Click(Slot1AfterRestart().GetComponentInChildren<ButtonSelectClan>());
            Until(() => SceneLoaded("EventScene"));
            EndBattle(6);
            // Once the continued run ends a battle, the edited level 9 is refused as a highscore.
            Assert.False(SaveDataManager.Instance.IsHighscoreValid(9));
            NoExceptions();

            var banner = Slot1AfterRestart();
            Assert.Contains(Text("Battle Preparation", "INFO_MESSAGE_CHEATING"), banner.infoText.text);
            NoExceptions();
        }
        finally { MainManager.IS_PLAYTEST = false; }
    }

    [Fact]
    public void AProtectedValueTamperedInMemoryFlagsTheRunWhoseHighscoreIsThenRefused()
    {
        NewClan();
        EndBattle(6);
        // level - 1 is the battle just ended, since ending it moved the level on; before any
        // detection its highscore is valid.
        Assert.True(SaveDataManager.Instance.IsHighscoreValid(MainManager.Instance.level - 1));
        // Raises the detector's event directly, as a detected change of a protected value would.
        OPS.AntiCheat.Detector.FieldCheatDetector.RaiseFieldCheatDetected();
        Assert.False(SaveDataManager.Instance.IsHighscoreValid(MainManager.Instance.level - 1));

        Click(Slot1AfterRestart().GetComponentInChildren<ButtonSelectClan>());
        Until(() => SceneLoaded("EventScene"));
        // The flag lasts through a restart and the continued run.
        Assert.False(SaveDataManager.Instance.IsHighscoreValid(MainManager.Instance.level - 1));
        NoExceptions();
    }
}
