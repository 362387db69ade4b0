/*
 * Drives one save-slot banner on the clan selection screen. Start loads the slot's game data and
 * checksum data, rereading them when their checksums disagree. It then picks the new-clan or
 * existing-clan sprite from the clan level and fills the info text from localized strings cached
 * in Awake. Button handlers rename the clan, open the skill tree, start or continue a game, or
 * retire the clan, passing this slot's number and checksum data to the shared managers. Pointer
 * and controller selection lift the banner with a tween, and a selected banner also listens for
 * rename and skill tree actions.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using OPS.AntiCheat.Field;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BannerSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    /// <summary>
    /// Slot numbers start at 1 here: clan names are read from clanNames[slotID - 1], so a slotID of
    /// 0 would index -1 and throw.
    /// </summary>
    public int slotID = 0;
    public Sprite oldClanSprite = null;
    public Sprite newClanSprite = null;
    public TMP_Text infoText = null;
    public TMP_Text clanNameText = null;
    public RetirePopout retirePopout = null;
    public RenameClanPopout renamePopout = null;
    public GameObject tutorialPopout = null;
    public DifficultyPopout difficultyPopout;
    public GameObject resetClanButton = null;

    private SaveDataManager.GameData _gameData;
    private SaveDataManager.ChecksumData _checksumData;

    /// <summary>
    /// UpdateUI looks up this table with the save's clanMode string ("Glory", "Death" or "Loot"),
    /// so a clanMode with no matching key throws KeyNotFoundException.
    /// </summary>
    Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
    /// <summary>
    /// Tint for an unselected banner; selection switches it to pure white.
    /// </summary>
    private Color _bannerStandardColor = new Color(0.8f, 0.8f, 0.8f, 1f);
    private Image _bannerImage;
    private RectTransform _rectTransform;
    /// <summary>
    /// Rest position captured in Awake; the selection tween, the entry animation and OnEnable all
    /// return the banner here.
    /// </summary>
    private Vector3 _posOrig;
    private string _clanNameNew = "";
    private string _currentClanName = "";
    /// <summary>
    /// The entry delay applies only the first time; when Reset reruns Start, the banner returns
    /// with no delay.
    /// </summary>
    private bool _startAnimationDone = false;
    /// <summary>
    /// Only OnSelect and OnDeselect set this, not pointer hover, so the controller shortcuts act
    /// only on the selected banner.
    /// </summary>
    private bool _isSelected = false;

    private void Awake()
    {
        _localizedStrings.Add("Glory", LocalizationManager.Instance.GetLocalizedString("Main Menu", "glory mode"));
        _localizedStrings.Add("Death", LocalizationManager.Instance.GetLocalizedString("Main Menu", "death mode"));
        _localizedStrings.Add("Loot", LocalizationManager.Instance.GetLocalizedString("Main Menu", "loot mode"));
        _localizedStrings.Add("mode", LocalizationManager.Instance.GetLocalizedString("Main Menu", "MainMenu/Canvas/PopoutContainer/OptionsPopout/ModeButton/DescriptionText (TMP)"));
        // A trailing space is added so UpdateUI can append the battle number directly.
        _localizedStrings.Add("battle", LocalizationManager.Instance.GetLocalizedString("Main Menu", "battle") + " ");
        _localizedStrings.Add("skills", LocalizationManager.Instance.GetLocalizedString("Runes", "RuneCircleScene/Canvas/UI/Buttons/RunesButton/Text (TMP)"));
        _localizedStrings.Add("new clan", LocalizationManager.Instance.GetLocalizedString("Main Menu", "new clan"));
        _localizedStrings.Add("deserted battles", LocalizationManager.Instance.GetLocalizedString("Main Menu", "deserted battles"));
        _localizedStrings.Add("dwarves", LocalizationManager.Instance.GetLocalizedString("Main Menu", "dwarves"));
        _localizedStrings.Add("Easy", LocalizationManager.Instance.GetLocalizedString("Main Menu", "EASY"));
        _localizedStrings.Add("Normal", LocalizationManager.Instance.GetLocalizedString("Main Menu", "NORMAL"));
        _localizedStrings.Add("Hard", LocalizationManager.Instance.GetLocalizedString("Main Menu", "HARD"));
        _localizedStrings.Add("Eternal", LocalizationManager.Instance.GetLocalizedString("Main Menu", "ETERNAL"));
        _localizedStrings.Add("NEW_CLAN_MESSAGE", LocalizationManager.Instance.GetLocalizedString("Main Menu", "NEW_CLAN_MESSAGE"));
        _localizedStrings.Add("SEASON", LocalizationManager.Instance.GetLocalizedString("Main Menu", "SEASON"));
        _localizedStrings.Add("PRESEASON", LocalizationManager.Instance.GetLocalizedString("Main Menu", "PRESEASON"));
        _localizedStrings.Add("SANDBOX", LocalizationManager.Instance.GetLocalizedString("Main Menu", "SANDBOX"));
        _localizedStrings.Add("CHEATING_DETECTED", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "INFO_MESSAGE_CHEATING"));

        _bannerImage = GetComponent<Image>();
        // The cast throws if the transform is not a RectTransform.
        _rectTransform = (RectTransform)transform;
        _posOrig = transform.localPosition;
        _bannerImage.color = _bannerStandardColor;
    }

    private void Start()
    {
        _gameData = SaveDataManager.Instance.GetGameData(slotID);
        _checksumData = SaveDataManager.Instance.GetChecksumData(slotID);

        // On a mismatch, the checksum data is requested again with the second argument true. If
        // that still disagrees, the game data is reread with true too, and the checksum data
        // becomes a new default instance, so counters such as deserterCounter start from their
        // defaults.
        if (_gameData.checksum != _checksumData.checksum)
        {
            Debug.Log("Savedata checksum does not match!");
            _checksumData = SaveDataManager.Instance.GetChecksumData(slotID, true);

            if (_gameData.checksum != _checksumData.checksum)
            {
                Debug.Log("Savedata backup checksum does not match!");
                _gameData = SaveDataManager.Instance.GetGameData(slotID, true);
                _checksumData = new SaveDataManager.ChecksumData();
            }
        }
        
        // A level above 1 marks an existing clan, which gets the old clan sprite and a reset
        // button; level 1 or below is treated as an empty slot.
        if (_gameData.level > 1)
        {
            _bannerImage.sprite = oldClanSprite;
            resetClanButton.SetActive(true);
        }
        else
        {
            _bannerImage.sprite = newClanSprite;
            resetClanButton.SetActive(false);
        }
        _currentClanName = SaveDataManager.Instance.playerSettings.clanNames[slotID - 1];
        this.UpdateUI();

        this.PlayStartAnimation();
    }

    private void OnEnable()
    {
        this.transform.localPosition = _posOrig;
    }

    private void OnDestroy()
    {
        _rectTransform.DOKill();
    }

    private void Update()
    {
        this.HandleControllerInput();
    }

    private void UpdateUI()
    {
        this.clanNameText.text = _currentClanName;
        this.infoText.text = "";
        // Example for an existing clan outside sandbox mode: season 4 matching MainManager.SEASON
        // gives a green "SEASON 4" line, another season gives an orange one, and a negative season
        // shows "-". Then come the mode name, the Eternal label if that battle mode is set, and
        // "battle 12" for level 12.
        if (_gameData.level > 1)
        {
            if (_gameData.blackMarketMode == MainManager.BlackMarketMode.Free)
            {
                infoText.text = "<color=yellow>" + _localizedStrings["SANDBOX"] + "</color>\n\n";
            }
            else
            {
                string seasonString = "-";
                if (_gameData.season >= 0)
                {
                    seasonString = _gameData.season.ToString();
                }

                string seasonColor = "<color=orange>";
                if (_gameData.season == MainManager.SEASON)
                {
                    seasonColor = "<color=green>";
                }
                infoText.text = seasonColor + _localizedStrings["SEASON"] + " " + seasonString + "</color>\n\n";
            }

            infoText.text += _localizedStrings[_gameData.clanMode] + "\n";
            if (_gameData.battleMode == MainManager.BattleMode.Eternal)
            {
                infoText.text += _localizedStrings["Eternal"] + "\n";
            }
            
            infoText.text += "\n" + _localizedStrings["battle"] + _gameData.level.ToString() + "\n";

            // In playtest builds a failed state check shows the cheating notice in place of the
            // deserted battles count; at most one of the two lines appears.
            if (MainManager.IS_PLAYTEST && !_gameData.IsStateValueOK())
            {
                infoText.text += "<color=red>" + _localizedStrings["CHEATING_DETECTED"] + "</color>\n";
            }
            else if (_checksumData.deserterCounter > 0)
            {
                infoText.text += "<color=red>" + _localizedStrings["deserted battles"] + _checksumData.deserterCounter.ToString() + "</color>\n";
            }
        }
        else
        {
            infoText.text = _localizedStrings["SEASON"] + " " + MainManager.SEASON.ToString() + "\n\n";
            infoText.text += _localizedStrings["NEW_CLAN_MESSAGE"];
        }
    }

    public void NewNameOK()
    {
        MainManager.Instance.userIsTyping = false;
        this._clanNameNew = renamePopout.clanNameNew;
        // An empty name is ignored and the popout stays open.
        if (_clanNameNew != "")
        {
            _currentClanName = _clanNameNew;
            SaveDataManager.Instance.playerSettings.clanNames[slotID - 1] = _currentClanName;
            SaveDataManager.Instance.SavePlayerSettings();
            this.renamePopout.gameObject.SetActive(false);
            this.UpdateUI();
        }
    }

    public void NewNameCancel()
    {
        MainManager.Instance.userIsTyping = false;
        this._clanNameNew = "";
        this.renamePopout.gameObject.SetActive(false);
    }

    public string GetClanName()
    {
        return _currentClanName;
    }

    public void RenameClanButton()
    {
        // In playtest builds the state value and data integrity sum are recomputed and the cheat
        // flag is cleared before the rename popout opens.
        if (MainManager.IS_PLAYTEST)
        {
            _gameData.UpdateStateValue();
            _gameData.dataIntegritySum = _gameData.ComputeDataIntegritySum();
            SaveDataManager.Instance.SetCheatFlag(false);
        }
        this.renamePopout.bannerSlot = this;
        this.renamePopout.gameObject.SetActive(true);
    }

    public void StartGameButton()
    {
        // Starting is ignored while the tutorial or difficulty popout is open.
        if (tutorialPopout.activeSelf || this.difficultyPopout.gameObject.activeSelf)
        {
            return;
        }

        MainManager.Instance.ClearAllEnemies();
        MainManager.Instance.battleChosen = false;
        MainManager.Instance.saveSlotID = this.slotID;

        // Hands this slot's checksum data to SaveDataManager before any game state is restored.
        SaveDataManager.Instance.SetChecksumData(_checksumData);

        RuneCircleManager.Instance.Init(slotID);
        MainManager.Instance.modeForSkillTree = this._gameData.clanMode;

        // An existing clan continues straight into the game; a new clan resets its save data,
        // defaults the difficulty to Normal and waits on the difficulty popout.
        if (_gameData.level > 1)
        {
            SoundManager.Instance.PlaySound("drum");
            this.Continue();
        }
        else
        {
            this.NewClan();
            MainManager.Instance.difficulty = MainManager.Difficulty.Normal;
            this.difficultyPopout.bannerSlot = this;
            this.difficultyPopout.gameObject.SetActive(true);
        }
    }

    public void SkillButton()
    {
        // The skill tree opens only once the "runes" hall is unlocked, and its reset option is
        // allowed only for clans at level 1 or below.
        if (!SaveDataManager.Instance.globalData.unlockedHalls.Contains("runes"))
            return;

        MainManager.Instance.saveSlotID = this.slotID;
        MainManager.Instance.modeForSkillTree = this._gameData.clanMode;
        RuneCircleManager.Instance.canReset = _gameData.level <= 1;
        RuneCircleManager.Instance.Init(this.slotID);
        SceneControlManager.Instance.UnloadAndLoadScene(SceneControlManager.CLAN_ID, SceneControlManager.RUNECIRCLE_ID);
    }

    public void SelectMode(string mode)
    {
        _gameData.clanMode = mode;
        SaveDataManager.Instance.SetChecksumData(_checksumData);
        SaveDataManager.Instance.SaveModeForGameData(slotID, _gameData.clanMode);
    }

    public void ResetClanButton()
    {
        // saveSlotID is set here because Reset later reads it to choose the slot to wipe.
        MainManager.Instance.saveSlotID = this.slotID;

        SaveDataManager.Instance.SetChecksumData(_checksumData);
        SaveDataManager.Instance.RestoreGameStateFromGameData(_gameData);
        RuneCircleManager.Instance.Init(this.slotID);
        this.retirePopout.Show(this);
    }

    public void Reset()
    {
        // Highscores are saved before the slot's data is wiped. Start then runs again to reload
        // the data, redraw the banner and replay the entry animation without delay.
        SaveDataManager.Instance.SaveHighscores();
        this._checksumData = SaveDataManager.Instance.ResetSaveData(MainManager.Instance.saveSlotID);
        this.Start();
    }

    public void Continue()
    {
        MainManager.Instance.isFirstRound = false;
        SaveDataManager.Instance.RestoreGameStateFromGameData(_gameData);
        SceneControlManager.Instance.StartGame();
    }

    public void NewClan()
    {
        MainManager.Instance.isFirstRound = true;
        MainManager.Instance.ResetClan();
        _checksumData = SaveDataManager.Instance.ResetSaveData(this.slotID);
        // Reads the game data cached in Start, not data reloaded after the reset.
        MainManager.Instance.modeForSkillTree = this._gameData.clanMode;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.OnSelectionChanged(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.OnSelectionChanged(false);
    }

    private void OnSelectionChanged(bool isSelected)
    {
        if (isSelected)
        {
            SoundManager.Instance.PlaySound("banner");
            // The lift is skipped while any tween is running on the banner, such as the entry
            // move, but the move back down always starts.
            if (!_rectTransform.IsTweening())
            {
                // Raises the banner 8 units above its rest position over 0.25 seconds.
                _rectTransform.DOLocalMove(new Vector3(_posOrig.x, _posOrig.y + 8, _posOrig.z), .25f).SetEase(Ease.InOutQuint);
            }
            _bannerImage.color = Color.white;
        }
        else
        {
            _rectTransform.DOLocalMove(_posOrig, .25f).SetEase(Ease.InBack);
            _bannerImage.color = _bannerStandardColor;
        }
    }

    private void PlayStartAnimation()
    {
        float delay = 0;
        // Slots 2 and 5 wait 0.25 seconds and slots 3 and 6 wait 0.5, so the banners arrive one
        // after another; any other slot starts at once.
        if (slotID == 2 || slotID == 5)
        {
            delay = 0.25f;
        }
        if (slotID == 3 || slotID == 6)
        {
            delay = 0.5f;
        }
        if (_startAnimationDone)
        {
            delay = 0;
        }
        _startAnimationDone = true;

        StartCoroutine(BannerEntryCoroutine(delay));
    }

    private IEnumerator BannerEntryCoroutine(float delay)
    {
        // The banner jumps to y = -600 first, then slides back to its rest position with an
        // overshooting ease.
        _rectTransform.transform.localPosition = new Vector3(_posOrig.x, -600, _posOrig.z);

        yield return new WaitForSeconds(delay);

        _rectTransform.DOLocalMove(_posOrig, 0.5f).SetEase(Ease.OutBack);
    }

    public void OnSelect(BaseEventData eventData)
    {
        this.OnSelectionChanged(true);
        _isSelected = true;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        this.OnSelectionChanged(false);
        _isSelected = false;
    }

    private void HandleControllerInput()
    {
        if (!_isSelected)
        {
            return;
        }

        // Only player 0 is read, and both actions fire when the button is released.
        Player player = ReInput.players.GetPlayer(0);

        if (player.GetButtonUp("renameClan"))
        {
            this.RenameClanButton();
        }

        if (player.GetButtonUp("gotoSkillTree"))
        {
            this.SkillButton();
        }
    }


}
