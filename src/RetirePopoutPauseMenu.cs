/*
 * Builds the retire confirmation text from a localized warning and a formatted line naming the
 * clan and its gem payout, then shows the popout. The payout uses the same rule as
 * PauseMenu.RetireClan.
 */
using TMPro;
using UnityEngine;

public class RetirePopoutPauseMenu : MonoBehaviour {
    public TMP_Text confirmText;

    private int _gemReward;
    public void Start() {
        _gemReward = MainManager.Instance.GetTotalAcquiredGems();
        if (MainManager.Instance.blackMarketMode == MainManager.BlackMarketMode.Free) {
            _gemReward = 0;
        }
        confirmText.text = "<color=red>" + LocalizationManager.Instance.GetLocalizedString("Main Menu", "INFO_RETIRE_WARNING") + "</color>";
        confirmText.text += "\n\n<size=80%><color=white>";
        // saveSlotID is one-based here, so slot 1 reads clanNames[0].
        confirmText.text += string.Format(LocalizationManager.Instance.GetLocalizedString("Main Menu", "INFO_RETIRE_GEMS"), SaveDataManager.Instance.playerSettings.clanNames[MainManager.Instance.saveSlotID - 1], _gemReward);
        confirmText.text += "</color></size>";

        gameObject.SetActive(true);
        
    }
}
