/*
 * Shows this loadout object only once total rune points reach the maximum. The first time that
 * happens, it records the loadouts unlock, grants an achievement and 300 gems, refreshes the UI
 * and shows the unlock popout.
 */
using UnityEngine;

public class LoadoutVisibility : MonoBehaviour
{
    public GameObject unlockedInfoPopout;
    
    private void OnEnable()
    {
        CheckVisibility();
    }
    
    private void ShowUnlockedInfo(int gemReward)
    {
        unlockedInfoPopout.SetActive(true);
        unlockedInfoPopout.GetComponent<UnlockedInfoScript>().ShowFunctionalityUnlockedText("loadouts", gemReward);
    }

    public void CheckVisibility()
    {
        if (RuneCircleManager.Instance.totalRunePoints < RuneCircleManager.MAX_RUNE_POINTS)
        {
            gameObject.SetActive(false);
            return;
        }
        
        // The loadouts entry in global data makes the reward one-time. Later checks find it and
        // only show the object.
        if (!SaveDataManager.Instance.globalData.unlockedFunctionalities.Contains("loadouts"))
        {
            MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_RUNEMASTER, 0);
            SaveDataManager.Instance.globalData.unlockedFunctionalities.Add("loadouts");
        
            int extraReward = 300;
            RuneCircleManager.Instance.gems += extraReward;
            RuneCircle.Instance.UpdateUI();
            ShowUnlockedInfo(extraReward);
        }
        
        gameObject.SetActive(true);
    }
}
