/*
 * Deactivates the four assigned health and mana bar and indicator objects when this dwarf display
 * starts.
 */
using UnityEngine;

public class DwarfSettingsMockup : MonoBehaviour
{
    public GameObject HealthBar;
    public GameObject ManaBar;
    public GameObject IndicatorHealth;
    public GameObject IndicatorMana;

    private void Start()
    {
        IndicatorHealth.SetActive(false);
        IndicatorMana.SetActive(false);
        HealthBar.SetActive(false);
        ManaBar.SetActive(false);
    }
}
