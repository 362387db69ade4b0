/*
 * Sets a character's bar UI at start. Outside battle, when BattleManager has no instance, the
 * health bar and health indicator are hidden. In battle, the mana UI is hidden, and the saved
 * healthbars setting shows the health bar when it is "on" and the indicator for any other value.
 */
using UnityEngine;
using TMPro; // Include TextMeshPro namespace

public class DwarfSettings : MonoBehaviour
{
    public GameObject HealthBar;
    public GameObject ManaBar;

    public GameObject IndicatorHealth;
    public GameObject IndicatorMana;

    private void Start()
    {
        if (BattleManager.Instance == null)
        {
            HealthBar.SetActive(false);
            IndicatorHealth.SetActive(false);
            return;
        }

        IndicatorMana.SetActive(false);
        ManaBar.SetActive(false);

        if (SaveDataManager.Instance.playerSettings.healthbars == "on")
        {
            IndicatorHealth.SetActive(false);
            HealthBar.SetActive(true);
        }
        else
        {
            IndicatorHealth.SetActive(true);
            HealthBar.SetActive(false);
        }
    }
}
