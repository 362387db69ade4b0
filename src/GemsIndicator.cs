/*
 * Shows the gem reward as x followed by the count, or hides itself when the count is zero; zero
 * battle experience forces the reward to zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class GemsIndicator : MonoBehaviour {
    public TMP_Text gemText;
    public void InitializeGemsIndicator() {
        int gemReward = MainManager.Instance.GetGemReward();
        if(MainManager.Instance.totalBattleStats["exp"] == 0) {
            gemReward = 0;
        }
        if(gemReward == 0) {
            this.gameObject.SetActive(false);
            return;
        }
        gemText.text = "x" + gemReward.ToString();
    }
}
