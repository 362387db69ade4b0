/*
 * Handles the title and options menus. It starts a run by loading the clan scene additively, and
 * it keeps the volume sliders, their labels, the saved player settings and SoundManager in step.
 * It also fills option labels from localization, pages through the info topics, opens and closes
 * menu scenes and popouts, and opens outside pages. With the pause scene loaded, the options show
 * the current clan's mode rather than the default mode setting.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {
    public TMP_Text autosellText;
    public TMP_Text showDmgText;
    public TMP_Text showHPText;
    public TMP_Text screenShakeText;
    public TMP_Text modeText;
    public TMP_Text displayText;
    public TMP_Text infoText;
    public TMP_Text infoTitle;

    public TMP_Text musicValue;
    public TMP_Text soundValue;

    public TMP_Text versionNumText;

    public GameObject continuePopout;
    public GameObject abandonPopout;
    public GameObject quitPopout;
    public GameObject patchnotesPopout;
    
    public GameObject tutorialPopout;

    public GameObject discordButton;
    public GameObject qqButton;
    public GameObject title;
    public GameObject titleChinese;
    
    public Slider volumeMusicSlider;
    public Slider volumeSoundSlider;

    /// <summary>
    /// Index of the info page shown and the number of pages, shared by InfoPrev, InfoNext and
    /// UpdateInfo.
    /// </summary>
    private int infoSite;
    private int infoSiteMax;
    
    /// <summary>
    /// Highscore values keyed by name. UpdateInfo reads four of them for the last info page.
    /// </summary>
    private Dictionary<string, int> highscores;
    
    public void StartBattle () {
        // Additive loading keeps this scene loaded beneath the clan scene.
        SceneManager.LoadScene(SceneControlManager.CLAN_ID, LoadSceneMode.Additive);
    }

    /// <summary>
    /// A slider at 0.456 shows "46", while 0.003 is snapped to 0 and labeled with the localized
    /// "off".
    /// </summary>
    public void ChangeMusicVolume () {
        //Overwrite displayed value. 0.005 is 0,5% which is default round at second digit
        if (volumeMusicSlider.value < 0.005f) {
            volumeMusicSlider.value = 0;
            musicValue.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "off");
        }
        else {
            musicValue.text = (volumeMusicSlider.value * 100).ToString("0");
        }
            
        
        // The value, after any snapping, is saved to player settings and applied to SoundManager.
        // Music plays only while the volume is above zero.
        SaveDataManager.Instance.playerSettings.volumeMusic = volumeMusicSlider.value;
        SoundManager.Instance.SetMusicVolume(volumeMusicSlider.value);

        if (volumeMusicSlider.value > 0) {
            SoundManager.Instance.PlayMusic(true);
        }
        else {
            SoundManager.Instance.PlayMusic(false);
        }
    }

    /// <summary>
    /// Same snapping, label and saving as the music slider, but sound effects have no play or stop
    /// call.
    /// </summary>
    public void ChangeSoundVolume () {
        //Overwrite displayed value. 0.005 is 0,5% which is default round at second digit
        if (volumeSoundSlider.value < 0.005f) {
            volumeSoundSlider.value = 0;
            soundValue.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "off");
        }
        else {
            soundValue.text = (volumeSoundSlider.value * 100).ToString("0");
        }
        
        SaveDataManager.Instance.playerSettings.volumeSound = volumeSoundSlider.value;
        SoundManager.Instance.SetSoundVolume(volumeSoundSlider.value);
    }

    void Start () {
        // For the zh-Hans language setting, qqButton and titleChinese replace discordButton and
        // title.
        if (LocalizationManager.Instance.currentLanguageSetting == "zh-Hans") {
            discordButton.SetActive(false);
            qqButton.SetActive(true);
            title.SetActive(false);
            titleChinese.SetActive(true);
        }
        else {
            discordButton.SetActive(true);
            qqButton.SetActive(false);
            title.SetActive(true);
            titleChinese.SetActive(false);
        }

        //Setup Sound
        SoundManager.Instance.SetSoundVolume(SaveDataManager.Instance.playerSettings.volumeSound);
        // Saved volumes are applied at start without touching the sliders. Music starts only if
        // its saved volume is above zero.
        SoundManager.Instance.SetMusicVolume(SaveDataManager.Instance.playerSettings.volumeMusic);
        if (SaveDataManager.Instance.playerSettings.volumeMusic > 0) {
            SoundManager.Instance.PlayMusic(true);
        }
        else {
            SoundManager.Instance.PlayMusic(false);
        }

        // Only an instance with a version label shows the version string and may open the patch
        // notes popout. The popout is skipped on the Switch platform or once the notes are read.
        if (versionNumText != null) {
            if (!SaveDataManager.Instance.PatchNotesRead() && MainManager.CurrentPlatform != EPlatform.Switch) {
                patchnotesPopout.SetActive(true);
            }
            versionNumText.text = SaveDataManager.versionString;
        }
    }

    public void UpdateAllOptionTexts () {
        
        // With the pause scene loaded, the clan's mode replaces the default setting and the button
        // swap is skipped. Otherwise the buttons follow the language as in Start.
        var mode = SaveDataManager.Instance.playerSettings.mode;

        if (SceneManager.GetSceneByBuildIndex(SceneControlManager.PAUSE_ID).isLoaded) {
            mode = SaveDataManager.Instance.GetModeForClan();
        }
        else if (LocalizationManager.Instance.currentLanguageSetting == "zh-Hans") {
            discordButton.SetActive(false);
            qqButton.SetActive(true);
        }
        else {
            discordButton.SetActive(true);
            qqButton.SetActive(false);
        }

        // The saved option values double as localization keys in the Main Menu table.
        autosellText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.autosell);
        showDmgText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.showDmg);
        showHPText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.healthbars);
        screenShakeText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.screenShake);
        modeText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", mode);
        CheckDisplayText();
        // These calls refresh the volume labels. They also copy each slider's value back into
        // player settings and start or stop music, so the sliders must already hold the saved
        // values.
        ChangeSoundVolume();
        ChangeMusicVolume();
    }

    private void CheckDisplayText () { }

    public void InfoPrev () {
        infoSite--;
        if (infoSite < 0) {
            infoSite = infoSiteMax - 1;
        }

        UpdateInfo();
    }

    public void InfoNext () {
        infoSite++;
        if (infoSite > (infoSiteMax - 1)) {
            infoSite = 0;
        }

        UpdateInfo();
    }

    /// <summary>
    /// Titles carry a one-based counter as in GuideWindow. The page at infoSiteMax - 1 fills its
    /// text with desertedHighscore, desertedBattles, highscore and totalBattles in that order, and
    /// other pages show their text unformatted.
    /// </summary>
    public void UpdateInfo () {
        infoTitle.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", MainMenuTextDatabase.InfoTitle[infoSite]) + string.Format(" <size=50%>({0}/{1})", infoSite + 1, infoSiteMax);

        if (infoSite == infoSiteMax - 1) {
            infoText.text = string.Format(LocalizationManager.Instance.GetLocalizedString("Main Menu",MainMenuTextDatabase.InfoText[infoSite]), highscores["desertedHighscore"],
                highscores["desertedBattles"], highscores["highscore"], highscores["totalBattles"]);
        } else {
            infoText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu",MainMenuTextDatabase.InfoText[infoSite]);
        }
    }

    public void SkillsButton () {
        // Loads the result scene additively on top of the menu.
        SceneManager.LoadScene(SceneControlManager.RESULT_ID, LoadSceneMode.Additive);
    }

    public void OptionsButton () {
        // The options menu is the pause scene loaded additively, and ResumeButton unloads it
        // asynchronously.
        SceneManager.LoadScene(SceneControlManager.PAUSE_ID, LoadSceneMode.Additive);
    }

    public void ResumeButton () {
        SceneManager.UnloadSceneAsync(SceneControlManager.PAUSE_ID);
    }

    public void ExitButton () {
        // Only shows the confirmation popout; QuitGame performs the quit.
        quitPopout.SetActive(true);
    }

    private void Update () {}

    public void QuitGame () {
        Application.Quit();
    }

    public void OpenDiscordURL () {
        Application.OpenURL("https://discord.gg/YOUR_INVITE_CODE");
    }

    public void OpenQQURL()
    {
        Application.OpenURL("http://qm.qq.com/cgi-bin/qm/qr?_wv=1027&k=YOUR_QQ_KEY&authKey=YOUR_QQ_AUTH_KEY&noverify=0&group_code=YOUR_QQ_GROUP_CODE");
    }

    public void OpenSteamURL () {
        // Uses the Steam overlay while Steam is running; otherwise it opens the system browser.
        if (SteamManager.Initialized) {
            Steamworks.SteamFriends.ActivateGameOverlayToWebPage("https://store.steampowered.com/app/YOUR_STEAM_APP_ID?utm_source=demo&utm_medium=overlay");
        }
        else {
            Application.OpenURL("https://store.steampowered.com/app/YOUR_STEAM_APP_ID?utm_source=demo&utm_medium=menu");
        }
    }
}
