/*
 * Shows the daily reroll count, green while any remain and red at zero, and a countdown to the
 * daily quest reset, both read from QuestManager.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// script for showing quest rerolls and the reset timer on the quest panel.
/// </summary>
public class QuestRerollCounter : MonoBehaviour
{
    public TMP_Text rerollText;
    public TMP_Text resetText;

    void Start()
    {
    }

    void Update()
    {
        // The reroll text is rebuilt only when the count changes; starting at -1 makes the first
        // frame always build it.
        if (_rerollCount != QuestManager.Instance.dailyRerolls)
        {
            _rerollCount = QuestManager.Instance.dailyRerolls;
            string colorString = _rerollCount > 0 ? ": <color=green>" : ": <color=red>";
            rerollText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "rerolls") +
                colorString + _rerollCount.ToString() + "</color>";
        }

        UpdateTimer();
    }

    void UpdateTimer()
    {
        TimeSpan timeRemaining = QuestManager.Instance.GetTimeUntilReset();
        // Pads each part to two digits, so 1 h 5 min 9 s shows as 01:05:09; whole days are not
        // shown.
        string colorTimer = ":\n<color=#fadd8cff>" + string.Format("{0:D2}:{1:D2}:{2:D2}",
                timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds) + "</color>";
        resetText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "RESETS_IN") + colorTimer;
    }

    int _rerollCount = -1;
}
