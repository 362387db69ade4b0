/*
 * Drives one save-slot card on the main menu. On Start it loads the slot's game and checksum data
 * from SaveDataManager and falls back to fresh defaults when their checksums differ. UpdateUI then
 * shows either an ongoing clan (level above 1) or a new one, using strings cached in Awake. The
 * button handlers write the slot ID, mode and checksum data into the MainManager, SaveDataManager
 * and RuneCircleManager singletons before changing scene or opening a popout. A new clan may
 * change mode and reset skills; an ongoing clan may only continue.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class SaveSlot : MonoBehaviour
{
    public int slotID;
    public TMP_Text startButtonText;
    public TMP_Text modeButtonText;
    public TMP_Text skillsButtonText;
    public TMP_Text infoText;
    public RetirePopout retirePopout;
    public GameObject tutorialPopout;
    public GameObject difficultyPopout;
    /// <summary>
    /// Loaded in Start and replaced with a new instance when the checksum check fails; ModeButton
    /// changes its clanMode in place.
    /// </summary>
    private SaveDataManager.GameData _gameData;
    private SaveDataManager.SlotRuneData _slotRuneData;
    /// <summary>
    /// Passed back to SaveDataManager by every handler that starts, resets or edits the slot, so a
    /// reset object from a failed check is the one that gets stored.
    /// </summary>
    private SaveDataManager.ChecksumData _checksumData;
    /// <summary>
    /// Filled once in Awake; the keys "Glory", "Death", "Loot" and the four difficulty names must
    /// match what the saved data holds, because UpdateUI indexes with them directly.
    /// </summary>
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

    private void Awake()
    {
        // Add strings to the dictionary during the Awake phase.
        _localizedStrings.Add("Glory", LocalizationManager.Instance.GetLocalizedString("Main Menu", "glory mode"));
        _localizedStrings.Add("Death", LocalizationManager.Instance.GetLocalizedString("Main Menu", "death mode"));
        _localizedStrings.Add("Loot", LocalizationManager.Instance.GetLocalizedString("Main Menu", "loot mode"));
        // Added but not read by UpdateUI; only the keys looked up there need to exist for the
        // display.
        _localizedStrings.Add("mode", LocalizationManager.Instance.GetLocalizedString("Main Menu", "MainMenu/Canvas/PopoutContainer/OptionsPopout/ModeButton/DescriptionText (TMP)"));
        // The trailing space separates the word from the level number appended in UpdateUI, giving
        // for example "battle 5".
        _localizedStrings.Add("battle", LocalizationManager.Instance.GetLocalizedString("Main Menu", "battle") + " ");
        _localizedStrings.Add("skills", LocalizationManager.Instance.GetLocalizedString("Runes", "RuneCircleScene/Canvas/UI/Buttons/RunesButton/Text (TMP)"));
        _localizedStrings.Add("new clan", LocalizationManager.Instance.GetLocalizedString("Main Menu", "new clan"));
        _localizedStrings.Add("deserted battles", LocalizationManager.Instance.GetLocalizedString("Main Menu", "deserted battles"));
        _localizedStrings.Add("dwarves", LocalizationManager.Instance.GetLocalizedString("Main Menu", "dwarves"));
        _localizedStrings.Add("Easy", LocalizationManager.Instance.GetLocalizedString("Main Menu", "Easy"));
        _localizedStrings.Add("Normal", LocalizationManager.Instance.GetLocalizedString("Main Menu", "Normal"));
        _localizedStrings.Add("Hard", LocalizationManager.Instance.GetLocalizedString("Main Menu", "Hard"));
        _localizedStrings.Add("Eternal", LocalizationManager.Instance.GetLocalizedString("Main Menu", "Eternal"));
    }

    private void Start()
    {
        // Awake runs before Start, so the localized strings are ready by the time UpdateUI is
        // called below.
        _gameData = SaveDataManager.Instance.GetGameData(slotID);
        _slotRuneData = SaveDataManager.Instance.GetSlotRuneData(slotID);
        _checksumData = SaveDataManager.Instance.GetChecksumData(slotID);

        // On a mismatch both objects are rebuilt with their defaults, and the slot then shows
        // whatever a default-constructed GameData holds instead of the stored progress.
        if (_gameData.checksum != _checksumData.checksum)
        {
            // gameData does not match checksum
            Debug.Log("Savedata checksum does not match!");
            _gameData = new SaveDataManager.GameData();
            _checksumData = new SaveDataManager.ChecksumData();
        }
            
        UpdateUI();
    }

    private void UpdateUI()
    {
        // A level above 1 means the clan has already fought; level 1 or lower is drawn as a fresh
        // clan with zeroed counters.
        if (_gameData.level > 1)
        {
            startButtonText.text = "<color=yellow>" + _localizedStrings["battle"] + _gameData.level.ToString() + "</color>";
            // An unrecognised clanMode string has no entry in the dictionary and makes this lookup
            // throw KeyNotFoundException.
            modeButtonText.text = "<color=orange>" + _localizedStrings[_gameData.clanMode] + "</color>";

            if (_gameData.clanMode == "Loot")
            {
                // Loot mode shows the difficulty instead of desertions; difficulty.ToString() has
                // to produce "Easy", "Normal", "Hard" or "Eternal" to find a key.
                infoText.text = _localizedStrings[_gameData.difficulty.ToString()] + "\n";
            }
            else
            {
                // Any non-zero desertion count is drawn in red; zero uses the default colour.
                if (_checksumData.deserterCounter > 0)
                {
                    infoText.text = "<color=red>" + _localizedStrings["deserted battles"] + _checksumData.deserterCounter.ToString() + "</color>" + "\n";
                }
                else
                {
                    infoText.text = _localizedStrings["deserted battles"] + _checksumData.deserterCounter.ToString() + "\n";
                }
            }
                
            // The dwarf count is shown against a fixed cap of 10, for example 7 dwarves gives
            // "7/10".
            infoText.text += _localizedStrings["dwarves"] + _gameData.playerDwarfs.Count.ToString() + "/10";

            // The colour tag is left unclosed, so the tint runs to the end of the skills text.
            skillsButtonText.text = "<color=orange>" + _localizedStrings["skills"];
        }
        else
        {

            startButtonText.text = "<color=green>" + _localizedStrings["new clan"] + "</color>";
            modeButtonText.text = "<color=#40c4ffff>" + _localizedStrings[_gameData.clanMode] + "</color>";

            infoText.text = _localizedStrings["deserted battles"] + "0" + "\n" + _localizedStrings["dwarves"] + "0/10";

            skillsButtonText.text = "<color=#40c4ffff>" + _localizedStrings["skills"];
        }
            
    }

    public void StartGameButton()
    {
        // Returns early while either popout is already open, so repeated clicks cannot start the
        // slot a second time.
        if (tutorialPopout.activeSelf || difficultyPopout.activeSelf)
            return;

        MainManager.Instance.ClearAllEnemies();
        MainManager.Instance.battleChosen = false;
        MainManager.Instance.saveSlotID = slotID;
        // Runs before the continue/new split, so both paths get one more retreat charge.
        MainManager.Instance.IncreaseRetreatCharges(1);
        SaveDataManager.Instance.SetChecksumData(_checksumData);
        RuneCircleManager.Instance.Init(slotID);
        MainManager.Instance.modeForSkillTree = _gameData.clanMode;
        SoundManager.Instance.PlaySound("drum", false, 0.8f, 1.2f);

        if (_gameData.level > 1)
        {
            Continue();
        }
        else
        {
            // NewClan resets the stored save, but _gameData stays in memory, so the clanMode read
            // on the next line is still the one chosen on the menu.
            NewClan();
            if (_gameData.clanMode == "Loot")
            {
                // Loot mode leaves MainManager.difficulty for the difficulty popout to set; the
                // other modes force Normal below.
                difficultyPopout.SetActive(true);
            }
            else
            {
                if (SaveDataManager.Instance.playerSettings.showTutorial == "on")
                {
                    MainManager.Instance.difficulty = MainManager.Difficulty.Normal;
                    tutorialPopout.SetActive(true);
                }
                else
                {
                    MainManager.Instance.difficulty = MainManager.Difficulty.Normal;
                    SceneManager.LoadScene(SceneControlManager.EVENT_ID);
                }
            }
        }
    }

    public void SkillButton()
    {
        MainManager.Instance.saveSlotID = slotID;
        MainManager.Instance.modeForSkillTree = _gameData.clanMode;
        // Skill resets are allowed only for a clan that has not progressed past level 1.
        if (_gameData.level <= 1)
        {
            RuneCircleManager.Instance.canReset = true;
        }
        RuneCircleManager.Instance.Init(slotID);
        // Goes through SceneControlManager rather than SceneManager.LoadScene, unloading the clan
        // scene and loading the rune circle scene.
        SceneControlManager.Instance.UnloadAndLoadScene(SceneControlManager.CLAN_ID, SceneControlManager.RUNECIRCLE_ID);
    }

    public void ModeButton()
    {
        // The mode can only change before the first battle; for an ongoing clan the button does
        // nothing.
        if (_gameData.level <= 1)
        {
            // Cycles Glory → Death → Loot → Glory; any other value is left unchanged.
            switch (_gameData.clanMode)
            {
                case "Glory":
                    _gameData.clanMode = "Death";
                    break;
                case "Death":
                    _gameData.clanMode = "Loot";
                    break;
                case "Loot":
                    _gameData.clanMode = "Glory";
                    break;
            }
            UpdateUI();
            SaveDataManager.Instance.SetChecksumData(_checksumData);
            // Only the mode is written to the slot's saved game data; other fields of _gameData
            // are not saved here.
            SaveDataManager.Instance.SaveModeForGameData(slotID, _gameData.clanMode); // persist
        }
    }

    public void ResetClanButton()
    {
    }

    public void Reset()
    {
        // The save slot ID is set before ResetSaveData, which reads it back from MainManager.
        MainManager.Instance.saveSlotID = slotID;
        SaveDataManager.Instance.SetChecksumData(_checksumData);
        SaveDataManager.Instance.RestoreGameStateFromGameData(_gameData);
        SaveDataManager.Instance.SaveHighscores(false);
        SaveDataManager.Instance.ResetSaveData(MainManager.Instance.saveSlotID);
        // Calling Start again reloads the slot from SaveDataManager and redraws the card with the
        // reset data.
        Start();
    }

    /// <summary>
    /// Marks the run as not the first round, loads the saved state into the game and goes straight
    /// to the event scene.
    /// </summary>
    public void Continue()
    {
        MainManager.Instance.isFirstRound = false;
        SaveDataManager.Instance.RestoreGameStateFromGameData(_gameData);
        SceneManager.LoadScene(SceneControlManager.EVENT_ID);
    }

    public void NewClan()
    {
        // Also reached from StartGameButton; MainManager.ResetClan(true) clears the clan before
        // the slot's save data is wiped.
        MainManager.Instance.isFirstRound = true;
        MainManager.Instance.ResetClan(true);
        SaveDataManager.Instance.ResetSaveData(slotID);
        MainManager.Instance.modeForSkillTree = _gameData.clanMode;
    }
}
