/*
 * Owns the seven settings pages and the tab buttons that register with it, keyed by their name
 * string. A switch hides every page first. The tab whose name matches is then marked active, gets
 * the localized title and shows its page, while every other stored tab is marked inactive and
 * reset to its default colour. Tabs hidden at registration are never stored, so later switches
 * skip them.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Platforms;

public class SettingsNavigationPanel : MonoBehaviour
{
    public GameObject gameSettingsPanel;
    public GameObject audioSettingsPanel;
    public GameObject videoSettingsPanel;
    public GameObject hotkeysSettingsPanel;
    public GameObject interfaceSettingsPanel;
    public GameObject dataSettingsPanel;
    public GameObject dlcSettingsPanel;

    public TMP_Text titleText;
    
    /// <summary>
    /// Filled by RegisterNavigationButton from each tab's Awake; a second tab with the same name
    /// makes Add throw.
    /// </summary>
    private Dictionary<string, SettingsNavigationButton> _settingsNavigationButtons = new();

    public void RegisterNavigationButton(SettingsNavigationButton settingsNavigationButton)
    {
        // With a gamepad the Hotkeys tab is hidden and not stored, and the DLC tab likewise when
        // the supporter pack is not installed.
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad &&
            settingsNavigationButton.navigationButtonName == "Hotkeys")
        {
            settingsNavigationButton.gameObject.SetActive(false);
            return;
        }

        if (!MainManager.PlatformHandler.IsDlcInstalled(EDlcType.SupporterPack) &&
            settingsNavigationButton.navigationButtonName == "DLC")
        {
            settingsNavigationButton.gameObject.SetActive(false);
            return;
        }
        
        _settingsNavigationButtons.Add(settingsNavigationButton.navigationButtonName, settingsNavigationButton);
    }

    public void NavigationButtonClicked(string navigationButtonName)
    {
        // All pages go off first so at most one is on afterwards; a name with no stored tab leaves
        // every page hidden and resets every tab.
        gameSettingsPanel.SetActive(false);
        audioSettingsPanel.SetActive(false);
        videoSettingsPanel.SetActive(false);
        hotkeysSettingsPanel.SetActive(false);
        interfaceSettingsPanel.SetActive(false);
        dataSettingsPanel.SetActive(false);
        dlcSettingsPanel.SetActive(false);

        foreach (KeyValuePair<string, SettingsNavigationButton> settingsNavigationButton in _settingsNavigationButtons)
        {
            if (settingsNavigationButton.Key == navigationButtonName)
            {
                // The panel does not recolour the chosen tab; callers that want it white set that
                // themselves.
                settingsNavigationButton.Value.isActiveNavigation = true;

                // Example: Audio shows audioSettingsPanel and sets the title to AUDIO_SETTINGS
                // from the Main Menu table.
                switch (navigationButtonName)
                {
                    case "Game":
                        titleText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "GAME_SETTINGS");
                        gameSettingsPanel.SetActive(true);
                        break;
                    case "Audio":
                        titleText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "AUDIO_SETTINGS");
                        audioSettingsPanel.SetActive(true);
                        break;
                    case "Video":
                        titleText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "VIDEO_SETTINGS");
                        videoSettingsPanel.SetActive(true);
                        break;
                    case "Hotkeys":
                        titleText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "HOTKEY_SETTINGS");
                        hotkeysSettingsPanel.SetActive(true);
                        break;
                    case "Interface":
                        titleText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "INTERFACE_SETTINGS");
                        interfaceSettingsPanel.SetActive(true);
                        break;
                    case "Data":
                        titleText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "DATA_SETTINGS");
                        dataSettingsPanel.SetActive(true);
                        break;
                    case "DLC":
                        titleText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "DLC_SETTINGS");
                        dlcSettingsPanel.SetActive(true);
                        break;
                }
            }
            else
            {
                // Clearing the flag lets the tab's hover handlers tint it again.
                settingsNavigationButton.Value.isActiveNavigation = false;
                settingsNavigationButton.Value.ResetButtonColor();
            }
        }
    }
}
