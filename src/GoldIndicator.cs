using UnityEngine;
using TMPro;

/// <summary>
/// Shows the gold gained from the battle, hiding itself in Start when it is zero, and in Update
/// rewrites the text whenever MainManager reports a new amount.
/// </summary>
public class GoldIndicator : MonoBehaviour {
    public TMP_Text goldText;
    private int _goldReward;
    void Start() {
        _goldReward = MainManager.Instance.GetGoldIncreaseFromBattle();
        if(_goldReward == 0) {
            // Once hidden here, Update stops running, because Unity skips Update on inactive
            // objects.
            this.gameObject.SetActive(false);
            return;
        }
        goldText.text = "x" + UIHelpers.NumberToDisplayString(_goldReward);
    }

    void Update() {
        if(_goldReward != MainManager.Instance.GetGoldIncreaseFromBattle()) {
            _goldReward = MainManager.Instance.GetGoldIncreaseFromBattle();
            goldText.text = "x" + UIHelpers.NumberToDisplayString(_goldReward);
        }
    }
}
