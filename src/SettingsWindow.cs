/*
 * Drives a settings menu: each public Change method is a UI handler that flips or steps a value
 * held in SaveDataManager's player settings, then rewrites its label from the new value, usually
 * by passing that value as a key to LocalizationManager's "Main Menu" table. Start loads the saved
 * volumes into the sliders and fills every label through UpdateAllOptionTexts. Resolution is held
 * locally: ChangeResolution only cycles a pending width and height, and SavePlayerSettings applies
 * them to the screen before saving. Update watches the fullscreen flag and refreshes the display
 * labels whenever it differs from the last state shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SettingsWindow : MonoBehaviour
{
    // Autosell options
    public TMP_Text autosellText;

    // Visual options
    public TMP_Text showDmgText;
    public TMP_Text showHPText;
    public TMP_Text screenShakeText;
    public TMP_Text displayText;
    public TMP_Text showItemDetailsText;
    public TMP_Text menuSoundsText;
    public TMP_Text effectDetailsText;
    public TMP_Text resolutionText;

    // Audio options
    public TMP_Text musicValue;
    public TMP_Text soundValue;
    public TMP_Text eventPromptText;
    public TMP_Text vsyncText;
    /// <summary>
    /// Last fullscreen state written to displayText by CheckDisplayText; Update compares it with
    /// Screen.fullScreen to notice changes made from elsewhere.
    /// </summary>
    private bool _isFullScreen;
    /// <summary>
    /// Pending resolution shown in resolutionText; it reaches the screen only when
    /// SavePlayerSettings runs.
    /// </summary>
    private int _resolutionWidth;
    private int _resolutionHeight;
    /// <summary>
    /// Maps each selectable width to its height. CheckDisplayText adds the current screen size here
    /// when its width is not yet listed, so the window's own size can be chosen again.
    /// </summary>
    private Dictionary<int, int> _resolutions = new Dictionary<int, int>
    {
        {960, 540},
        {1280, 720},
        {1920, 1080},
        {2560, 1440},
        {3840, 2160},
    };
    /// <summary>
    /// Gives the cycling order for ChangeResolution, since the dictionary alone is not indexed;
    /// widths added by CheckDisplayText are appended at the end, so both collections must always be
    /// changed together.
    /// </summary>
    private List<int> _resolutionWidthList = new List<int>
    {
        960, 1280, 1920, 2560, 3840
    };

    //Gameplay options
    public TMP_Text showTutorialText;
    public TMP_Text leaderboardsText;
    public TMP_Text battlePreparationText;

    //'Other' options
    public TMP_Text burpSoundsText;
    public TMP_Text visualCuesText;
    public TMP_Text cursorSizeText;
    public TMP_Text cursorColorText;
    public TMP_Text fpsText;

    //Controller options
    public TMP_Text rumbleText;
    public TMP_Text controllerDetectText;

    //Pet options
    public TMP_Text enablePetText;
    public TMP_Text enableBeardsText;
    public TMP_Text enablePlaylistModeText;
    public TMP_Text petColorText;

    //'in-game' settings

    public TMP_Text muteInBackgroundText;

    public Slider volumeMusicSlider;
    public Slider volumeSoundSlider;

    public GameObject languageFixedSetting;
    public GameObject languageSetting;



    void Start()
    {
        // Sliders are loaded before the volume handlers run, so those handlers write back the
        // saved values and push them to SoundManager rather than the sliders' editor defaults.
        volumeMusicSlider.value = SaveDataManager.Instance.playerSettings.volumeMusic;
        volumeSoundSlider.value = SaveDataManager.Instance.playerSettings.volumeSound;

        // Set music and sound volume
        ChangeMusicVolume();
        ChangeSoundVolume();

        // Check if in title scene or not
        if (!SceneManager.GetSceneByBuildIndex(SceneControlManager.TITLESCENE_ID).isLoaded)
        {
            // Language isn't changable when it's not in the title scene
            languageFixedSetting.SetActive(true);
            languageSetting.SetActive(false);
        }
        else
        {
            languageFixedSetting.SetActive(false);
            languageSetting.SetActive(true);
        }

        // Runs last so the labels, display state and pending resolution come from the settings and
        // screen as they stand once the scene is set up.
        UpdateAllOptionTexts();
    }

    public void ChangeMusicVolume()
    {
        // Values under 0.005 are snapped to exactly 0 and shown as the localized "off" label.
        // Anything at or above it is shown as a whole percentage, e.g. 0.372 becomes "37", while
        // 0.004 becomes 0 and stops the music.
        if (volumeMusicSlider.value < 0.005f)
        {
            // Set value to 0 in case it's a small number
            volumeMusicSlider.value = 0f;
            // Set text to Off
            musicValue.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "off");
        }
        else
        {
            // Set volume UI text based on value
            musicValue.text = (volumeMusicSlider.value * 100).ToString("0");
        }

        // Save setting
        SaveDataManager.Instance.playerSettings.volumeMusic = volumeMusicSlider.value;

        // The volume is applied to SoundManager even when it is 0; the PlayMusic call below then
        // starts or stops playback based on whether the value is above zero.
        SoundManager.Instance.SetMusicVolume(volumeMusicSlider.value);

        // Turn music on and off based on volume slider
        if (volumeMusicSlider.value > 0)
        {
            SoundManager.Instance.PlayMusic(true);
        }
        else
        {
            SoundManager.Instance.PlayMusic(false);
        }
    }

    public void ChangeSoundVolume()
    {
        // Same 0.005 snap as the music slider, but there is no play or stop step: sound effects
        // only receive the new volume.
        if (volumeSoundSlider.value < 0.005f)
        {
            // Set value to 0 in case it's a small number
            volumeSoundSlider.value = 0f;
            // Set text to Off
            soundValue.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "off");
        }
        else
        {
            // Set volume UI text based on value
            soundValue.text = (volumeSoundSlider.value * 100).ToString("0");
        }

        // Save setting
        SaveDataManager.Instance.playerSettings.volumeSound = volumeSoundSlider.value;

        SoundManager.Instance.SetSoundVolume(volumeSoundSlider.value);
    }

    public void SavePlayerSettings()
    {
        Debug.Log("Saving Player Settings...");
        // Applies the pending resolution chosen with ChangeResolution while keeping the current
        // fullscreen mode, then hands persistence to SaveDataManager.
        Screen.SetResolution(_resolutionWidth, _resolutionHeight, Screen.fullScreen);
        SaveDataManager.Instance.SavePlayerSettings(false);
    }

    public void ChangeAutosell()
    {
        // The setting is toggled first so the label below is looked up from the new value; every
        // toggle handler here follows this order.
        SaveDataManager.Instance.AutosellOnOff();

        autosellText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.autosell);
    }

    public void ChangeVisualCues()
    {
        SaveDataManager.Instance.VisualCuesOnOff();

        visualCuesText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.visualCues);
    }

    public void ChangeEffectDetails()
    {
        SaveDataManager.Instance.SwitchEffectDetails();

        effectDetailsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.effectDetails);
    }

    public void ChangeCursorSize()
    {
        SaveDataManager.Instance.SwitchCursorSize();

        cursorSizeText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.cursorSize);

        // Resets the cursor through CursorManager once the new size is stored.
        CursorManager.Instance.SetNormalCursor();
    }

    public void ChangeCursorColor() {
        SaveDataManager.Instance.SwitchCursorColor();
        // The TextMeshPro mark tag paints a highlight in the stored cursor color behind the hash
        // characters, so the label works as a color swatch instead of localized text.
        cursorColorText.text = $"<mark={SaveDataManager.Instance.playerSettings.cursorColor}>######</mark>";
        CursorManager.Instance.SetNormalCursor();
    }

    public void ChangeFPS()
    {
        SaveDataManager.Instance.SwitchFPS();

        // The frame rate is shown as a raw number, not a localization key, and is applied to
        // Application.targetFrameRate right away rather than at save time.
        fpsText.text = SaveDataManager.Instance.playerSettings.fps.ToString();

        Application.targetFrameRate = SaveDataManager.Instance.playerSettings.fps;
    }

    public void ChangeResolution()
    {
        // Starting at -1 means a width missing from the dictionary moves to index 0, the smallest
        // entry.
        int currentWidthIndex = -1;

        if (_resolutions.ContainsKey(_resolutionWidth))
        {
            currentWidthIndex = _resolutionWidthList.IndexOf(_resolutionWidth);
        }

        // Steps to the next entry and wraps to the first after the last, e.g. 1280 (index 1)
        // becomes 1920 x 1080, and 3840 (index 4) becomes 960 x 540 when the list holds five
        // widths.
        currentWidthIndex += 1;
        if (currentWidthIndex >= _resolutionWidthList.Count)
        {
            currentWidthIndex = 0;
        }

        // Only the pending fields and label change here; if CheckDisplayText runs before saving,
        // for example after a fullscreen toggle, it overwrites this choice with the current screen
        // size.
        _resolutionWidth = _resolutionWidthList[currentWidthIndex];
        _resolutionHeight = _resolutions[_resolutionWidth];

        resolutionText.text = _resolutionWidth + " x " + _resolutionHeight;
    }

    public void ChangeEventPrompt()
    {
        SaveDataManager.Instance.EventPromptOnOff();
        eventPromptText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.eventPrompt);
    }

    public void ChangeBattlePreparation()
    {
        SaveDataManager.Instance.BattlePreparationOnOff();
        battlePreparationText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.battlePreparation);

    }

    public void ChangeVSync()
    {
        SaveDataManager.Instance.VSyncOnOff();
        vsyncText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.vsync);

        // After the stored flag flips, MainManager is asked to act on it.
        MainManager.Instance.CheckVSync();
    }

    public void ChangeShowDmg()
    {
        SaveDataManager.Instance.SwitchShowDmg();
        showDmgText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.showDmg);
    }

    public void ChangeShowTutorial()
    {
        SaveDataManager.Instance.ShowTutorialOnOff();
        showTutorialText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.showTutorial);
    }

    public void ChangeLeaderboards()
    {
        SaveDataManager.Instance.LeaderboardsOnOff();
        leaderboardsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.leaderboards);
    }

    public void ChangeShowHP()
    {
        SaveDataManager.Instance.HealthbarsOnOff();
        showHPText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.healthbars);
    }

    public void ChangeShowItemDetails()
    {
        SaveDataManager.Instance.ShowItemDetailsOnOff();
        showItemDetailsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.showItemDetails);
    }

    public void ChangeMenuSounds()
    {
        SaveDataManager.Instance.MenuSoundsOnOff();
        menuSoundsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.menuSounds);
    }

    public void ChangeBurpSounds()
    {
        SaveDataManager.Instance.BurpSoundsOnOff();
        burpSoundsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.burpSounds);
    }

    public void ChangeScreenShake()
    {
        SaveDataManager.Instance.ScreenShakeOnOff();
        screenShakeText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.screenShake);
    }

    public void ChangeRumble()
    {
        SaveDataManager.Instance.ControllerRumbleOnOff();
        rumbleText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.controllerRumble);
    }

    public void ChangeControllerDetection()
    {
        SaveDataManager.Instance.ControllerDetectionOnOff();
        controllerDetectText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.detectController);
    }

    public void ChangeEnablePet()
    {
        SaveDataManager.Instance.EnablePetOnOff();
        enablePetText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.enablePet);
    }

    public void ChangeEnableBeards()
    {
        SaveDataManager.Instance.EnableBeardsOnOff();
        enableBeardsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.enableBeards);
    }

    public void ChangeEnablePlaylistMode()
    {
        SaveDataManager.Instance.EnablePlaylistModeOnOff();
        // Playlist mode is stored as a string, so SoundManager is told it is on only when the
        // value is exactly "on".
        SoundManager.Instance.SetPlaylistMode(SaveDataManager.Instance.playerSettings.enablePlaylistMode == "on");
        enablePlaylistModeText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.enablePlaylistMode);
    }

    public void ChangePetColor()
    {
        SaveDataManager.Instance.SwitchWyvernHatchlingColor();
        // The pet color label is built as a swatch by GetPetColorString rather than from a
        // localization key.
        petColorText.text = GetPetColorString(SaveDataManager.Instance.playerSettings.wyvernHatchlingColor);
    }

    public void ChangeMuteInBackground()
    {
        SaveDataManager.Instance.MuteInBackgroundOnOff();
        muteInBackgroundText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.muteInBackground);
    }

    public void ChangeDisplay()
    {
        // Switches between fullscreen and windowed

        bool isFullscreen = false;
        // Picks the opposite of the current fullscreen state.
        if (Screen.fullScreen == true)
        {
            isFullscreen = false;
        }
        else
        {
            isFullscreen = true;
        }
        // Uses the display's current resolution, not the pending width and height from
        // ChangeResolution.
        Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, isFullscreen);

        // The switch may only take effect at the end of the frame, so this label can still show
        // the old mode; Update refreshes it once Screen.fullScreen changes.
        CheckDisplayText();
    }

    public void UpdateAllOptionTexts()
    {
        // The mode is read before the scene check below.
        string currentAutosell = SaveDataManager.Instance.playerSettings.mode;
        if (!SceneManager.GetSceneByBuildIndex(SceneControlManager.TITLESCENE_ID).isLoaded)
        {
            // Outside the title scene SaveDataManager is asked for the clan's mode before the
            // labels are refreshed.
            SaveDataManager.Instance.GetModeForClan();
        }

        // Autosell
        autosellText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.autosell);

        // Visual
        showDmgText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.showDmg);
        showHPText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.healthbars);
        screenShakeText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.screenShake);

        // Audio
        eventPromptText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.eventPrompt);
        vsyncText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.vsync);

        // Gameplay
        showTutorialText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.showTutorial);
        leaderboardsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.leaderboards);
        battlePreparationText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.battlePreparation);

        // Other
        effectDetailsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.effectDetails);
        showItemDetailsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.showItemDetails);
        menuSoundsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.menuSounds);
        burpSoundsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.burpSounds);
        visualCuesText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.visualCues);
        cursorSizeText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.cursorSize);
        cursorColorText.text = $"<mark={SaveDataManager.Instance.playerSettings.cursorColor}>######</mark>";

        // Controller
        rumbleText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.controllerRumble);
        controllerDetectText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.detectController);

        // Pet
        enablePetText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.enablePet);
        petColorText.text = GetPetColorString(SaveDataManager.Instance.playerSettings.wyvernHatchlingColor);
        enableBeardsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.enableBeards);
        enablePlaylistModeText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.enablePlaylistMode);

        // Misc
        fpsText.text = SaveDataManager.Instance.playerSettings.fps.ToString();
        muteInBackgroundText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.muteInBackground);

        // Display labels and pending resolution are reset from the live screen, and the volume
        // handlers run last so their labels and SoundManager match the saved slider values.
        CheckDisplayText();
        ChangeSoundVolume();
        ChangeMusicVolume();
    }

    private string GetPetColorString(WyvernHatchlingColor wyvernColor)
    {
        // A fixed color becomes one six-character swatch in the color mapped to the saved setting.
        if(wyvernColor != WyvernHatchlingColor.random)
        {
            return $"<mark={DwarfDatabase.WyvernHatchlingColors[SaveDataManager.Instance.playerSettings.wyvernHatchlingColor]}>######</mark>";
        }
        else
        {
            // The random option becomes a strip with one highlighted character for every color
            // entry whose string differs from the random entry's own string, showing all possible
            // colors side by side.
            string returnString = "";
            foreach(string wyvernColorString in DwarfDatabase.WyvernHatchlingColors.Values)
            {
                if(wyvernColorString != DwarfDatabase.WyvernHatchlingColors[WyvernHatchlingColor.random])
                {
                    returnString += $"<mark={wyvernColorString}>#</mark>";
                }
            }
            return returnString;
        }
    }

    private void CheckDisplayText()
    {

        // Reads the live screen size, which replaces any pending resolution not yet saved.
        _resolutionHeight = Screen.height;
        _resolutionWidth = Screen.width;

        // A screen width that is not a preset, such as 1600, is added to both collections with its
        // current height so ChangeResolution can cycle past it and back.
        if (!_resolutions.ContainsKey(_resolutionWidth))
        {
            _resolutions.Add(_resolutionWidth, _resolutionHeight);
            _resolutionWidthList.Add(_resolutionWidth);
        }

        resolutionText.text = _resolutionWidth + " x " + _resolutionHeight;

        if (Screen.fullScreen)
        {
            // Keeping this flag in step with the label is what stops Update from calling this
            // method every frame.
            _isFullScreen = true;
            displayText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "fullscreen");
        }
        else
        {
            _isFullScreen = false;
            displayText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "windowed");
        }
    }

    private void Update()
    {
        // Catches fullscreen changes made outside ChangeDisplay and the delayed result of
        // ChangeDisplay itself.
        if (Screen.fullScreen != _isFullScreen)
        {
            CheckDisplayText();
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void OpenDiscordURL()
    {
        // Opens a fixed community link in the system's default handler.
        Application.OpenURL("https://community.example/discord");
    }

    public void OpenQQURL()
    {
        // Opens a second fixed community link; the query values are part of the URL as written.
        Application.OpenURL("https://community.example/qq?k=KEY_PLACEHOLDER&authKey=AUTH_KEY_PLACEHOLDER");
    }
}
