/*
 * Shows one line of text under the battle results: either a reward notice or a random localized
 * tip, which the player can swap for a damage and healing summary. Awake caches the three summary
 * labels, and Init draws the first hint. Update flips between the two views whenever the key bound
 * to HideBattleUIKey is pressed. Both views write the same child TMP_Text and read their numbers
 * from MainManager's totals for the battle.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class HintPanel : MonoBehaviour
{
    /// <summary>
    /// Localized summary labels keyed by their English lookup name, filled once in Awake so
    /// ShowStats can rebuild its text without fresh lookups.
    /// </summary>
    Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
    TMP_Text _hintText;
    string _localizedHint;
    /// <summary>
    /// Starts false, so the first key press switches to the summary.
    /// </summary>
    bool _showStats;

    void Awake()
    {
        _hintText = GetComponentInChildren<TMP_Text>();
        _localizedStrings.Add("damage dealt", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage dealt"));
        _localizedStrings.Add("damage received", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage received"));
        _localizedStrings.Add("healing done", LocalizationManager.Instance.GetLocalizedString("Battle Results", "healing done"));
    }

    public void Init()
    {
        ShowRandomHint();
    }

    void ShowRandomHint()
    {
        string enTextField = "";
        //reward stats indication - these get precedence over hints, because they are the most relevant info:
        int gemReward = MainManager.Instance.GetGemReward();
        // A battle that yielded no exp gets no gem notice, even if GetGemReward reports some.
        if (MainManager.Instance.totalBattleStats["exp"] == 0)
        {
            gemReward = 0;
        }

        // Cases are checked in order and the first match wins: game over, then a gem reward, then
        // the fixed first hint on level 2, then a random beginner or intermediate hint.
        if (MainManager.Instance.isGameOver())
        {
            enTextField = "gem hint 0";
            // Half the gems gathered, rounded down; for example, 7 gems give 3.
            int bassementGemReward = Mathf.FloorToInt(MainManager.Instance.GetTotalAcquiredGems() / 2f);
            _localizedHint = string.Format(LocalizationManager.Instance.GetLocalizedString("Battle Results", enTextField), bassementGemReward);
        }
        else if (gemReward > 0)
        {
            
            // A reward of exactly 1 uses the singular text, and any larger one uses the plural.
            if (gemReward == 1)
            {
                enTextField = "gem reward singular";
            }
            else
            {
                enTextField = "gem reward plural";
            }
            _localizedHint = string.Format(LocalizationManager.Instance.GetLocalizedString("Battle Results", enTextField), gemReward);
        }
        else if (MainManager.Instance.level == 2)
        {
            enTextField = "beginner hint 0";
            _localizedHint = "<color=green>" + LocalizationManager.Instance.GetLocalizedString("Battle Results", "HINT") + ": </color>";
            _localizedHint += LocalizationManager.Instance.GetLocalizedString("Battle Results", enTextField);
        }
        else if (MainManager.Instance.level <= 20 || Random.Range(0f, 1f) < 0.5f)
        {
            // Up to level 20 every hint is a beginner one; after that, half the draws are. The
            // integer Random.Range excludes its maximum, so this picks keys 0 to 19.
            int rndMessageNumber = Random.Range(0, 20);
            enTextField = "beginner hint " + rndMessageNumber;
            _localizedHint = "<color=green>" + LocalizationManager.Instance.GetLocalizedString("Battle Results", "HINT") + ": </color>";
            // With a gamepad, a Switch-table text replaces the default one only when that key
            // exists there.
            if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad && LocalizationManager.Instance.LocalizationEntryExists("Switch", enTextField))
            {
                _localizedHint += LocalizationManager.Instance.GetLocalizedString("Switch", enTextField);
            }
            else
            {
                _localizedHint += LocalizationManager.Instance.GetLocalizedString("Battle Results", enTextField);
            }
        }
        else
        {
            // Picks keys 0 to 14, because the upper bound is excluded.
            int rndMessageNumber = Random.Range(0, 15);
            enTextField = "intermediate hint " + rndMessageNumber;
            _localizedHint = "<color=green>" + LocalizationManager.Instance.GetLocalizedString("Battle Results", "HINT") + ": </color>";
            if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad && LocalizationManager.Instance.LocalizationEntryExists("Switch", enTextField))
            {
                _localizedHint += LocalizationManager.Instance.GetLocalizedString("Switch", enTextField);
            }
            else
            {
                _localizedHint += LocalizationManager.Instance.GetLocalizedString("Battle Results", enTextField);
            }
        }
        _hintText.text = _localizedHint;
    }

    void ShowStats()
    {
        double damageDealt = MainManager.Instance.totalBattleStats["damageDealt"];
        double damageTaken = MainManager.Instance.totalBattleStats["damageReceived"];
        double healing = MainManager.Instance.totalBattleStats["healDone"];
        // The indent tag puts each number at the same horizontal offset, and format "0" drops
        // decimals by rounding, so 1234.6 shows as 1235. The first line replaces the text and the
        // next two append.
        _hintText.text = "<align=left><color=#ffff00ff>" +
                      _localizedStrings["damage dealt"] +
                      ":<indent=150>" +
                      damageDealt.ToString("0") +
                      "</indent></color>\n";
        _hintText.text   += "<color=#ff8000ff>" +
                      _localizedStrings["damage received"] +
                      ":<indent=150>" +
                      damageTaken.ToString("0") +
                      "</indent></color>\n";
        _hintText.text   += "<color=#00bc00ff>" +
                      _localizedStrings["healing done"] +
                      ":<indent=150>" +
                      healing.ToString("0") +
                      "</indent></color>\n";
    }
    void Update()
    {
        // Each press toggles the view; returning to hints draws a new random one rather than
        // restoring the last.
        if (Input.GetKeyDown(SaveDataManager.Instance.playerSettings.keybindings["HideBattleUIKey"]))
        {
            _showStats = !_showStats;
            if (_showStats)
            {
                ShowStats();
            } else
            {
                ShowRandomHint();
            }
            
        }
    }
}
