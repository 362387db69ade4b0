/*
 * A run setup popout tied to a BannerSlot. It holds the on/off state of the eternal and black
 * market toggles, keeps each difficulty button that registers under its name, and turns a choice
 * into a game mode on the slot. Awake caches the localized ETERNAL, on and off strings, and
 * OnEnable resets both toggles to off each time the popout opens. Starting a run copies the
 * toggles into MainManager, then either opens the tutorial popout or starts the game through
 * SceneControlManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using TMPro;

public class DifficultyPopout : MonoBehaviour
{
    public GameObject tutorialPopout;

    public TMP_Text eternalText;
    public TMP_Text blackMarketText;

    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
    private Dictionary<string, ButtonDifficultyClan> _clanDifficultyButtons = new Dictionary<string, ButtonDifficultyClan>();

    [HideInInspector]
    public BannerSlot bannerSlot;

    bool _eternalMode = false;
    bool _blackMarketMode = false;

    [SerializeField]
    Selectable _SelectAfterButtonPress;

    void Awake()
    {
        _localizedStrings.Add("Eternal", LocalizationManager.Instance.GetLocalizedString("Main Menu", "ETERNAL"));
        _localizedStrings.Add("on", LocalizationManager.Instance.GetLocalizedString("Main Menu", "on"));
        _localizedStrings.Add("off", LocalizationManager.Instance.GetLocalizedString("Main Menu", "off"));
    }

    private void OnEnable()
    {
        eternalText.text = _localizedStrings["off"];
        blackMarketText.text = _localizedStrings["off"];
        _eternalMode = false;
        _blackMarketMode = false;
    }

    public void EasyButton()
    {
        bannerSlot.SelectMode("Loot");

        CheckForTutorialAndStart();

        gameObject.SetActive(false);
    }

    public void NormalButton()
    {
        bannerSlot.SelectMode("Glory");

        CheckForTutorialAndStart();

        gameObject.SetActive(false);
    }

    public void HardButton()
    {
        bannerSlot.SelectMode("Death");

        CheckForTutorialAndStart();

        gameObject.SetActive(false);
    }

    public void EternalButton()
    {
        _eternalMode = !_eternalMode;

        if (_eternalMode)
        {
            eternalText.text = _localizedStrings["on"];
        }
        else eternalText.text = _localizedStrings["off"];
    }

    public void BlackMarketButton()
    {
        _blackMarketMode = !_blackMarketMode;

        if (_blackMarketMode)
        {
            blackMarketText.text = _localizedStrings["on"];
        }
        else
        {
            blackMarketText.text = _localizedStrings["off"];
        }
    }

    public void CheckForTutorialAndStart()
    {
        if (_blackMarketMode)
        {
            // A black market run sets season to 0 together with the Free black market mode;
            // otherwise the mode is None.
            MainManager.Instance.season = 0;
            MainManager.Instance.blackMarketMode = MainManager.BlackMarketMode.Free;
        }
        else
        {
            MainManager.Instance.blackMarketMode = MainManager.BlackMarketMode.None;
        }

        if (_eternalMode)
        {
            MainManager.Instance.battleMode = MainManager.BattleMode.Eternal;
        }
        else MainManager.Instance.battleMode = MainManager.BattleMode.Card;

        if(SaveDataManager.Instance.playerSettings.showTutorial == "on")
        {
            // With the tutorial setting on, the game is not started here; the popout hides itself
            // and the tutorial popout takes over.
            tutorialPopout.SetActive(true);
            this.gameObject.SetActive(false);
        }
        else SceneControlManager.Instance.StartGame();
    }

    public void RegisterDifficultyButton(ButtonDifficultyClan clanDifficutlyButton)
    {
        // Dictionary.Add throws ArgumentException on a repeated key, so each difficulty button
        // needs a distinct buttonName.
        _clanDifficultyButtons.Add(clanDifficutlyButton.buttonName, clanDifficutlyButton);
    }

    public void DifficultyButtonClicked(string buttonName)
    {
        // Marks the named button active and sets the slot's mode (EASY to Loot, NORMAL to Glory,
        // HARD to Death), while clearing and recoloring every other button. An unmatched name
        // leaves all buttons inactive and the mode unchanged. The clicked button colors itself
        // before calling here.
        foreach(KeyValuePair<string, ButtonDifficultyClan> pair in _clanDifficultyButtons)
        {
            if(pair.Key == buttonName)
            {
                pair.Value.isActiveDifficulty = true;
                switch(buttonName)
                {
                    case "EASY":
                        bannerSlot.SelectMode("Loot");
                        break;
                    case "NORMAL":
                        bannerSlot.SelectMode("Glory");
                        break;
                    case "HARD":
                        bannerSlot.SelectMode("Death");
                        break;
                }
            }
            else
            {
                pair.Value.isActiveDifficulty = false;
                pair.Value.ResetButtonColor();
            }
        }

        _SelectAfterButtonPress.Select();
    }
}
