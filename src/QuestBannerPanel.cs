using UnityEngine;

/// <summary>
/// Script for bringing up the quest panel in the clan scene.
/// </summary>
public class QuestBannerPanel : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// save quest progress when the quest panel is closed.
    /// </summary>
    void OnDisable()
    {
        // Quest progress and rewards are saved whenever the panel closes, including when the scene
        // unloads.
        QuestManager.Instance.SaveCurrentQuestsAndRewards();
    }

    void OnEnable()
    {
        // Checks the daily reset each time the panel opens, so stale quests are not shown.
        QuestManager.Instance.CheckDailyReset();
    }
}
