/*
 * Shows the name of the current language written in that language itself, looked up by language
 * code when the object starts.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LanguageFixedLocalization : MonoBehaviour {
    private TMP_Text _text;
    public static Dictionary<string, string> languageToDisplayValue = new Dictionary<string, string>{
        {"de", "Deutsch"},
        {"en", "English"},
        {"es", "Español"},
        {"fr", "Français"},
        {"it", "Italiano"},
        {"pt-BR", "Português"},
        {"zh-Hans", "简体中文"},
        {"ja", "日本語"},
        {"ko", "한국어"},
        {"uk", "Українська"},
        {"pl", "Polski"},
        {"tr", "Türkçe"},
        {"ru", "Русский"},
        {"zh-TW", "繁體中文"}
    };
    
    private void Awake()
    {
        _text = GetComponentInChildren<TMP_Text>();
    }

    void Start()
    {
        // A currentLanguageSetting missing from the table throws KeyNotFoundException.
        _text.text = languageToDisplayValue[LocalizationManager.Instance.currentLanguageSetting];
        
    }
}
