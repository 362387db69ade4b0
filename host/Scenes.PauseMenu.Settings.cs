// PauseMenu, settings part: the settings window with its navigation column and its sections (game,
// audio, video, hotkeys, interface, data, DLC), one SettingsButton with its label per option, the
// volume sliders, the language choice, the key bindings, the backup list and the data popouts.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Each row is (section, button name, label field): the section must be one of the keys made
    /// below, or the lookup throws; the button name is also what the DEFAULT_SETTINGS and
    /// RESET_GAME_DATA lookups match; a null label field makes a row with no Text child. For
    /// example ("Audio", "MENU_SOUNDS", "menuSoundsText") puts SettingsButton_MENU_SOUNDS under
    /// AudioSettingsPanel, and its Text is handed to the window as menuSoundsText. Hotkeys has no
    /// rows here; its children come from the key bindings.
    /// </summary>
    static readonly (string section, string button, string text)[] SettingsRows =
    {
        ("Game", "BATTLE_PREPARATION", "battlePreparationText"), ("Game", "AUTOSELL", "autosellText"), ("Game", "TUTORIAL", "showTutorialText"),
        ("Game", "LEADERBOARD", "leaderboardsText"), ("Game", "EVENT_PROMPT", "eventPromptText"), ("Game", "LANGUAGE", null),
        ("Audio", "MENU_SOUNDS", "menuSoundsText"), ("Audio", "BURP_SOUNDS", "burpSoundsText"), ("Audio", "MUTE_IN_BACKGROUND", "muteInBackgroundText"),
        ("Audio", "PLAYLIST_MODE", "enablePlaylistModeText"),
        ("Video", "DISPLAY", "displayText"), ("Video", "RESOLUTION", "resolutionText"), ("Video", "FPS", "fpsText"), ("Video", "VSYNC", "vsyncText"),
        ("Video", "EFFECT_DETAILS", "effectDetailsText"), ("Video", "SCREEN_SHAKE", "screenShakeText"),
        ("Interface", "HEALTHBAR", "showHPText"), ("Interface", "SHOW_DMG", "showDmgText"), ("Interface", "SHOW_ITEM_DETAILS", "showItemDetailsText"),
        ("Interface", "VISUAL_CUES", "visualCuesText"), ("Interface", "CURSOR_SIZE", "cursorSizeText"), ("Interface", "CURSOR_COLOR", "cursorColorText"),
        ("Interface", "CONTROLLER_RUMBLE", "rumbleText"), ("Interface", "CONTROLLER_DETECT", "controllerDetectText"),
        ("DLC", "ENABLE_PET", "enablePetText"), ("DLC", "PET_COLOR", "petColorText"), ("DLC", "ENABLE_EXTRA_BEARDS", "enableBeardsText"),
        ("Data", "DEFAULT_SETTINGS", null), ("Data", "RESET_GAME_DATA", null),
    };

    static void BuildPauseMenu_Settings()
    {
        var canvas = SceneCanvas;
        var root = Group("Settings", canvas);
        var sections = new Dictionary<string, Transform>();
        // Only the Game panel is made active; the other six sections start hidden.
        foreach (var name in new[] { "Game", "Audio", "Video", "Hotkeys", "Interface", "Data", "DLC" })
            sections[name] = Group(name + "SettingsPanel", root, name == "Game");

        // The window's labels are the texts of its rows.
        var refs = new List<object>();
        // The rows are kept so the two data rows can be given their popouts once those exist.
        var buttons = new List<SettingsButton>();
        foreach (var (section, button, text) in SettingsRows)
        {
            var row = Make<SettingsButton>("SettingsButton_" + button, sections[section], ("buttonName", (object)button));
            buttons.Add(row);
            // Each label pairs a window field name with its text, so the window gets all its
            // fields in one AddTo call.
            if (text != null) refs.Add((text, (object)Make<TextMeshPro>("Text", row)));
        }
        // A volume slider under the Audio panel, with its value text as a child; both go into the
        // window's fields.
        Slider VolumeRow(string slider, string value)
        {
            var s = Make<Slider>(slider, sections["Audio"]);
            refs.Add((slider, (object)s));
            refs.Add((value, (object)Make<TextMeshPro>(value, s)));
            return s;
        }
        var music = VolumeRow("volumeMusicSlider", "musicValue");
        var sound = VolumeRow("volumeSoundSlider", "soundValue");
        var language = Group("LanguageSetting", sections["Game"]);
        var languageFixed = Group("LanguageFixedSetting", sections["Game"]);
        // The language groups are registered now but get their components after the window exists,
        // because DropdownLanguage is handed the window.
        refs.Add(("languageSetting", (object)language.gameObject));
        refs.Add(("languageFixedSetting", (object)languageFixed.gameObject));

        // Everything under the window, so each row finds it with GetComponentInParent.
        var window = Engine.AddTo<SettingsWindow>(root.gameObject, refs.ToArray());
        // The slider's new value is discarded; the window's handler takes no argument.
        music.onValueChanged.AddListener(_ => window.ChangeMusicVolume());
        sound.onValueChanged.AddListener(_ => window.ChangeSoundVolume());

        var nav = Make<SettingsNavigationPanel>("SettingsNavigationPanel", root, ("gameSettingsPanel", (object)sections["Game"].gameObject),
            ("audioSettingsPanel", (object)sections["Audio"].gameObject), ("videoSettingsPanel", (object)sections["Video"].gameObject),
            ("hotkeysSettingsPanel", (object)sections["Hotkeys"].gameObject), ("interfaceSettingsPanel", (object)sections["Interface"].gameObject),
            ("dataSettingsPanel", (object)sections["Data"].gameObject), ("dlcSettingsPanel", (object)sections["DLC"].gameObject),
            ("titleText", (object)Make<TextMeshPro>("Title", root)));
        // One navigation button per section, and its navigationButtonName is the same key used in
        // the panel's name.
        foreach (var name in sections.Keys)
            Make<SettingsNavigationButton>("SettingsNavigationButton" + name, nav, ("navigationButtonName", (object)name));

        // The dropdown is added before DropdownLanguage, so it is already on the object when that
        // script is attached.
        Engine.AddTo<TMP_Dropdown>(language.gameObject);
        Engine.AddTo<DropdownLanguage>(language.gameObject, ("settingsWindow", (object)window));
        Make<TextMeshPro>("Text", languageFixed);
        Engine.AddTo<LanguageFixedLocalization>(languageFixed.gameObject);

        // A freshly constructed PlayerSettings supplies the set of bindable keys, so there is one
        // Keybind row per key in its keybindings.
        foreach (var key in new SaveDataManager.PlayerSettings().keybindings.Keys)
        {
            var keybind = Make<KeybindSettings>("Keybind_" + key, sections["Hotkeys"], ("keyToSet", (object)key));
            keybind.buttonLabel = Make<TextMeshPro>("Label", keybind);
        }

        // The data tab: the dated backups of the global data, and the popouts its rows open.
        var restorePopout = Make<RestoreGameDataPopout>("RestoreGameDataPopout", canvas);
        var entry = Engine.CreatePrefab("GameDataEntry");
        // Each backup row is built from this prefab, whose text part is wired as _entryText; the
        // panel opens the restore popout.
        Make<RestoreGameDataPanel>("RestoreGameDataPanel", sections["Data"],
            ("gameDataEntryPrefab", (object)Engine.AddTo<GameDataEntry>(entry, ("_entryText", (object)Prefabs.Part<TextMeshPro>(entry, "Text")))),
            ("restoreGameDataPopout", (object)restorePopout));
        var defaults = Make<DefaultSettingsPopout>("DefaultSettingsPopout", canvas);
        var reset = Make<ResetGameDataPopout>("ResetGameDataPopout", canvas);
        // Find returns null when no row has this name, which would throw here, so these names must
        // stay in the table above.
        buttons.Find(b => b.buttonName == "DEFAULT_SETTINGS").popoutWindow = defaults.gameObject;
        buttons.Find(b => b.buttonName == "RESET_GAME_DATA").popoutWindow = reset.gameObject;
        // The three popouts are hidden only after their references are wired, so they start closed
        // but stay reachable.
        foreach (var popout in new Component[] { restorePopout, defaults, reset }) popout.gameObject.SetActive(false);
    }
}
