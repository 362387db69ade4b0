// Settings, key bindings, language and the saved data (jobs 68–77): driven in the settings of the
// pause menu opened from the title; each change must still hold after the game is started again
// on the same data folder.
using System.Linq;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
    /// <summary>Boots to the title, opens the settings from its settings button and shows the given tab.</summary>
    SettingsWindow OpenSettings(string tab = "Game")
    {
        Boot();
        Click(Find<ButtonSettingsTitle>());
        Until(() => SceneLoaded("PauseMenu"));
        Frames(2);
        Click(Object.FindObjectsOfType<SettingsNavigationButton>(true).First(b => b.navigationButtonName == tab));
        Frames();
        return Find<SettingsWindow>();
    }

    static void ClickRows(params string[] names)
    {
        foreach (var name in names) Click(Object.FindObjectsOfType<SettingsButton>().First(b => b.buttonName == name));
    }

    static SaveDataManager.PlayerSettings Settings => SaveDataManager.Instance.playerSettings;

    [Fact]
    public void AudioSettingsAreSavedAndKeptAfterARestart()
    {
        var window = OpenSettings("Audio");
        window.volumeMusicSlider.value = 0.8f;
        window.volumeSoundSlider.value = 0.001f;
        ClickRows("MUTE_IN_BACKGROUND", "PLAYLIST_MODE", "MENU_SOUNDS", "BURP_SOUNDS");
        Assert.Equal(("80", "off"), (window.musicValue.text, window.soundValue.text));
        Assert.Equal(0.8f, SoundManager.Instance.musicVolume);
        window.SavePlayerSettings();
        NoExceptions();

        Boot();
        Assert.Equal((0.8f, 0f, "on", "on", "off", "off"), (Settings.volumeMusic, Settings.volumeSound, Settings.muteInBackground,
            Settings.enablePlaylistMode, Settings.menuSounds, Settings.burpSounds));
        Assert.Equal((0.8f, 0f), (SoundManager.Instance.musicVolume, SoundManager.Instance.soundVolume));
        Assert.False(SoundManager.Instance.musicAudio.loop);
        Engine.SetApplicationFocus(false);
        Assert.Equal(0f, AudioListener.volume);
        NoExceptions();
    }

    [Fact]
    public void DisplaySettingsAreAppliedSavedAndKeptAfterARestart()
    {
        var window = OpenSettings("Video");
        ClickRows("DISPLAY", "RESOLUTION", "FPS", "VSYNC", "EFFECT_DETAILS", "SCREEN_SHAKE");
        Assert.Equal(("windowed", "2560 x 1440", "120"), (window.displayText.text, window.resolutionText.text, window.fpsText.text));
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
        ClickRows("BATTLE_PREPARATION", "AUTOSELL", "TUTORIAL", "LEADERBOARD", "EVENT_PROMPT");
        Click(Object.FindObjectsOfType<SettingsNavigationButton>().First(b => b.navigationButtonName == "Interface"));
        var cursor = Cursor.currentTexture;
        ClickRows("HEALTHBAR", "SHOW_DMG", "SHOW_ITEM_DETAILS", "VISUAL_CUES", "CURSOR_SIZE", "CURSOR_COLOR", "CONTROLLER_RUMBLE", "CONTROLLER_DETECT");
        Assert.Equal("off", window.showHPText.text);
        Assert.NotSame(cursor, Cursor.currentTexture);
        Assert.False(Object.FindObjectsOfType<SettingsNavigationButton>(true).First(b => b.navigationButtonName == "DLC").gameObject.activeSelf);
        NoExceptions();

        Boot();
        Assert.Equal(new[] { "off", "on", "off", "off", "off", "off", "above2", "on", "off", "medium", "#ffff00ff", "off", "off" },
            new[] { Settings.battlePreparation, Settings.autosell, Settings.showTutorial, Settings.leaderboards, Settings.eventPrompt, Settings.healthbars,
                Settings.showDmg, Settings.showItemDetails, Settings.visualCues, Settings.cursorSize, Settings.cursorColor, Settings.controllerRumble, Settings.detectController });
        NoExceptions();
    }

    [Fact]
    public void AReboundKeyIsSavedAndKeptAfterARestart()
    {
        var window = OpenSettings("Hotkeys");
        var forge = Object.FindObjectsOfType<KeybindSettings>().First(k => k.keyToSet == "ForgeKey");
        Click(forge);
        Input.Press(KeyCode.G);
        Frames(2);
        Input.Release(KeyCode.G);
        Assert.Equal("G", forge.buttonLabel.text);
        Assert.False(MainManager.Instance.userIsTyping);
        window.SavePlayerSettings();
        NoExceptions();

        Boot();
        Assert.Equal(KeyCode.G, Settings.keybindings["ForgeKey"]);
        NoExceptions();
    }

    [Fact]
    public void DefaultSettingsAreRestoredAndTheGameQuits()
    {
        OpenSettings("Game");
        ClickRows("AUTOSELL");
        Click(Object.FindObjectsOfType<SettingsNavigationButton>().First(b => b.navigationButtonName == "Data"));
        ClickRows("DEFAULT_SETTINGS");
        var popout = Find<DefaultSettingsPopout>();
        Assert.True(popout.gameObject.activeSelf);
        popout.ConfirmDefaultSettings();
        Assert.True(Engine.QuitRequested);
        NoExceptions();

        Boot();
        Assert.Equal("off", Settings.autosell);
        NoExceptions();
    }
}
