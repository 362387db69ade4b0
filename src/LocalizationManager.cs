using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

/// <summary>
/// Persistent singleton over the localization system's string tables: text for the current
/// language, the language switch, and the player's choice of language. The player settings hold no
/// language, so the choice is kept as the system's selected locale and in PlayerPrefs.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager Instance;

    /// <summary>Raised after SetLanguage has switched the tables to another language.</summary>
    public static event Action OnLanguageChanged;

    // The key the localization system's own PlayerPrefs locale selector uses.
    private const string LANGUAGE_PREF_KEY = "selected-locale";
    private const string DEFAULT_LANGUAGE = "en";

    // Languages written in CJK scripts: a glyph is about twice as wide, so names are capped at 9
    // characters instead of 18, and a veteran's name cannot be joined from the Latin first and
    // last name lists with a space, so the fixed names of the "Dwarf Veterans" table are used.
    private static readonly HashSet<string> CJK_LANGUAGES = new HashSet<string> { "zh-Hans", "zh-TW", "ja", "ko" };

    /// <summary>Locale code of the language the tables are read in, such as "en" or "zh-Hans".</summary>
    public string currentLanguageSetting = DEFAULT_LANGUAGE;

    private bool _initialized;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        StartCoroutine(Initialize());
    }

    /// <summary>
    /// Waits for the localization system, then applies the saved language; without one (or when it
    /// no longer ships) the locale the system selected by itself stays.
    /// </summary>
    private IEnumerator Initialize()
    {
        var initialization = LocalizationSettings.InitializationOperation;
        if (!initialization.IsDone)
        {
            yield return initialization;
        }
        if (!ApplyLanguage(PlayerPrefs.GetString(LANGUAGE_PREF_KEY, "")))
        {
            currentLanguageSetting = LocalizationSettings.SelectedLocale?.Identifier.Code ?? DEFAULT_LANGUAGE;
        }
        _initialized = true;
    }

    public bool IsInitialized()
    {
        return _initialized;
    }

    /// <summary>The entry's text in the current language; the key itself when the table has no such entry.</summary>
    public string GetLocalizedString(string table, string key)
    {
        return LocalizationSettings.StringDatabase.GetLocalizedString(table, key) ?? key;
    }

    public bool LocalizationEntryExists(string table, string key)
    {
        return LocalizationSettings.StringDatabase.GetTable(table)?.GetEntry(key) != null;
    }

    /// <summary>The text from the first of the tables that has the key; the key itself when none has it.</summary>
    public string SearchLocalizedString(string key, List<string> tables)
    {
        foreach (string table in tables)
        {
            string text = LocalizationSettings.StringDatabase.GetLocalizedString(table, key);
            if (text != null)
            {
                return text;
            }
        }
        return key;
    }

    /// <summary>
    /// Switches the tables to the language with this locale code, remembers it for the next start
    /// and raises OnLanguageChanged. A code that no shipped language has leaves the language as it is.
    /// </summary>
    public void SetLanguage(string languageCode)
    {
        if (!ApplyLanguage(languageCode))
        {
            Debug.LogWarning("LocalizationManager: no language '" + languageCode + "' available, keeping '" + currentLanguageSetting + "'");
            return;
        }
        PlayerPrefs.SetString(LANGUAGE_PREF_KEY, currentLanguageSetting);
        PlayerPrefs.Save();
        OnLanguageChanged?.Invoke();
    }

    public bool IsNamingLimited()
    {
        return CJK_LANGUAGES.Contains(currentLanguageSetting);
    }

    public bool IsVeteranNameStatic()
    {
        return CJK_LANGUAGES.Contains(currentLanguageSetting);
    }

    private bool ApplyLanguage(string languageCode)
    {
        Locale locale = string.IsNullOrEmpty(languageCode) ? null : LocalizationSettings.AvailableLocales.GetLocale(languageCode);
        if (locale == null)
        {
            return false;
        }
        LocalizationSettings.SelectedLocale = locale;
        currentLanguageSetting = languageCode;
        return true;
    }
}
