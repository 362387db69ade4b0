/*
 * Tavern button whose tooltip comes from the localized BRAWL_SETTINGS_DESCRIPTION entry and whose
 * click shows or hides brawlSettingsPanel, depending on whether it is currently active in the
 * hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonBrawlSettingsTavern : IconButton
{
    public GameObject brawlSettingsPanel;

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BRAWL_SETTINGS_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
        if (brawlSettingsPanel.activeInHierarchy)
        {
            brawlSettingsPanel.SetActive(false);
        }
        else
        {
            brawlSettingsPanel.SetActive(true);
        }
    }
}
