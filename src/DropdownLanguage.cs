using System.Collections;
using System.Collections.Generic;
using UnityEngine.Localization.Settings;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class DropdownLanguage : MonoBehaviour
{
    public MainMenu mainMenu;
    public SettingsWindow settingsWindow;

    /// <summary>
    /// The values must match the order of the entries set up on the dropdown.
    /// </summary>
    public Dictionary<string, int> languageToOptionValue = new Dictionary<string, int>
    {
        { "de", 0 },
        { "en", 1 },
        { "es", 2 },
        { "fr", 3 },
        { "it", 4 },
        { "pt-BR", 5 },
        { "zh-Hans", 6 },
        { "ja", 7 },
        { "ko", 8 },
        { "uk", 9 },
        { "pl", 10 },
        { "tr", 11 },
        { "ru", 12 },
        { "zh-TW", 13 }
    };

    private TMP_Dropdown _dropdown;

    private void Start()
    {
        _dropdown = GetComponent<TMP_Dropdown>();

        // Initialize dropdown value based on current language
        string currentLanguage = LocalizationManager.Instance.currentLanguageSetting;
        // Throws if the current language code is missing from this table.
        int dropdownValue = languageToOptionValue[currentLanguage];
        _dropdown.value = dropdownValue;

        // Add listener for when the value of the dropdown changes
        _dropdown.onValueChanged.AddListener(OnLanguageChanged);
    }

    /// <summary>
    /// Raised by the listener added in Start. Changing _dropdown.value before that is done avoids
    /// setting the language on start.
    /// </summary>
    public void OnLanguageChanged(int value)
    {
        string selectedLanguage = GetLanguageFromOption(value);
        LocalizationManager.Instance.SetLanguage(selectedLanguage);

        // To update all texts after the localization has been applied
        StartCoroutine(UpdateAfterLocalization());
    }

    private IEnumerator UpdateAfterLocalization()
    {
        // The option texts are refreshed only after localization has initialised and the new
        // locale is active, otherwise they would show the old language.
        yield return LocalizationSettings.InitializationOperation; // Wait until localization is fully initialized
        yield return LocalizationSettings.SelectedLocaleAsync; // Ensure the selected locale has been applied

        settingsWindow.UpdateAllOptionTexts();
    }

    private string GetLanguageFromOption(int value)
    {
        foreach (var kvp in languageToOptionValue)
        {
            if (kvp.Value == value)
            {
                return kvp.Key;
            }
        }
        // A value that has no entry yields null, which is passed on to SetLanguage.
        return null;
    }
}
