/*
 * An info icon on the highscore popout whose tooltip describes the leaderboard the linked
 * HighscoreTable currently shows. Start caches the seven localized descriptions before the base
 * Start runs. Each hover rebuilds the tooltip from the table's current ID, so paging the table
 * changes the text on the next hover. Clicks do nothing.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using OPS.AntiCheat.Field;
using System.Collections.Generic;

public class ButtonHighscoreInfoClan : IconButton
{
    public HighscoreTable highscoreTable;

    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

    protected override void Start()
    {
        // Keys follow the pattern leaderboard, ID, info for IDs 0 to 6, matching HighscoreTable's
        // seven tables; an ID outside that range makes the lookup in CreateTooltipText throw
        // KeyNotFoundException.
        _localizedStrings.Add("leaderboard0 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard0 info"));
        _localizedStrings.Add("leaderboard1 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard1 info"));
        _localizedStrings.Add("leaderboard2 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard2 info"));
        _localizedStrings.Add("leaderboard3 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard3 info"));
        _localizedStrings.Add("leaderboard4 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard4 info"));
        _localizedStrings.Add("leaderboard5 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard5 info"));
        _localizedStrings.Add("leaderboard6 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard6 info"));

        base.Start();
    }

    protected override void CreateTooltipText()
    {
        var localID = "leaderboard" + highscoreTable.GetLeaderboardID().ToString() + " info";
        _tooltipText = _localizedStrings[localID];
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        CreateTooltipText();

        _isHovering = true;

        // While paused, deltaTime is zero, so the timer is preset to hoverActivationTime instead
        // of counting up; base.OnPointerEnter is not called here.
        if (Time.timeScale == 0f)
        {
            _hoverTime = hoverActivationTime;
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
    }
}
