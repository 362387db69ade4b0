/*
 * Shows a single tooltip panel whose text is chosen by the caller. Awake caches the localized
 * texts, keyed by purpose, and hides the panel. Each Generate method writes one cached string, or
 * caller-supplied text, into the panel's TMP_Text and then shows it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TooltipClanInfo : BaseTooltip
{
    public HighscoreTable highscoreTable;
    /// <summary>
    /// Taken from the first TMP_Text in this object or its children, found in Awake.
    /// </summary>
    private TMP_Text _tooltipText;
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

    private void Awake()
    {
        _tooltipText = base.GetComponentInChildren<TMP_Text>();

        _localizedStrings.Add("mode info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "MainMenu/Canvas/PopoutContainer/ModeInfoPopout/Text (TMP)"));
        _localizedStrings.Add("skills info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "skills info"));

        _localizedStrings.Add("leaderboard0 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard0 info"));
        _localizedStrings.Add("leaderboard1 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard1 info"));
        _localizedStrings.Add("leaderboard2 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard2 info"));

        // Keys "leaderboard3 info" to "leaderboard6 info" are filled from the localization entries
        // named leaderboard0 to leaderboard3, so those IDs show those texts.
        _localizedStrings.Add("leaderboard3 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard0 info"));
        _localizedStrings.Add("leaderboard4 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard1 info"));
        _localizedStrings.Add("leaderboard5 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard2 info"));
        _localizedStrings.Add("leaderboard6 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard3 info"));

        _localizedStrings.Add("Easy info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "EASY_INFO"));
        _localizedStrings.Add("Normal info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "NORMAL_INFO"));
        _localizedStrings.Add("Hard info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "HARD_INFO"));
        _localizedStrings.Add("Eternal info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "ETERNAL_INFO"));

        // Hidden right after setup; the Generate methods are the only code here that shows it
        // again.
        base.gameObject.SetActive(false);
    }

    public void GenerateModeTooltip()
    {
        _tooltipText.text = _localizedStrings["mode info"];
        base.gameObject.SetActive(true);
    }

    public void GenerateSkillsTooltip()
    {
        _tooltipText.text = _localizedStrings["skills info"];
        base.gameObject.SetActive(true);
    }

    public void GenerateLeaderboardTooltip()
    {
        // Builds the key from the table's current ID, for example ID 4 gives "leaderboard4 info";
        // an ID outside 0 to 6 has no entry and throws KeyNotFoundException.
        string key = "leaderboard" + highscoreTable.GetLeaderboardID().ToString() + " info";
        _tooltipText.text = _localizedStrings[key];
        base.gameObject.SetActive(true);
    }

    public void GenerateEasyTooltip()
    {
        _tooltipText.text = _localizedStrings["Easy info"];
        base.gameObject.SetActive(true);
    }

    public void GenerateNormalTooltip()
    {
        _tooltipText.text = _localizedStrings["Normal info"];
        base.gameObject.SetActive(true);
    }
    public void GenerateHardTooltip()
    {
        _tooltipText.text = _localizedStrings["Hard info"];
        base.gameObject.SetActive(true);
    }
    public void GenerateEternalTooltip()
    {
        _tooltipText.text = _localizedStrings["Eternal info"];
        base.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows caller-supplied text as given, without a dictionary lookup.
    /// </summary>
    public void GenerateFormationInfoTooltip(string text)
    {
        _tooltipText.text = text;
        base.gameObject.SetActive(true);
    }
}
