/*
 * Builds the battle-effects guide text. Each time the panel is enabled, it writes a localized
 * header and then, for every entry in DwarfHelpers.ALL_STATUS_EFFECTS, the effect's localized name
 * and its localized description with numbered placeholders filled in. Awake caches localized stat
 * names, and GetLocalizedDamageAndFormula puts them into damage formulas. Unity calls Awake before
 * OnEnable on the same component, so the cache is ready when the text is built.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GuideBattleEffectsPanel : MonoBehaviour
{
    public TMP_Text battleEffectsText;
    
    /// <summary>
    /// Localized stat names keyed by their English name. They are filled once in Awake and read
    /// when damage formulas are built.
    /// </summary>
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

    private void Awake()
    {
        _localizedStrings.Add("Intelligence", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Intelligence"));
        _localizedStrings.Add("Wisdom", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Wisdom"));
        _localizedStrings.Add("Dexterity", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Dexterity"));
    }

    private void OnEnable ()
    {
        // Assigning rather than appending clears the old text, so each enable rebuilds the list
        // instead of adding a second copy.
        battleEffectsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "GUIDE_BATTLE_EFFECTS_TEXT") + "\n\n";

        foreach (var status in DwarfHelpers.ALL_STATUS_EFFECTS)
        {
            // The effect's string form is its localization key for the name, and with "
            // description" appended it is the key for the explanation.
            battleEffectsText.text += "<color=#bd94ffff>" + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", status + "") + ":</color> ";
            var effectDescription = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", status + " description") + "\n";
            // The number of values picks which Format call runs. An effect with no case in the
            // switch gets an empty list, and its description is appended as is, without
            // string.Format.
            List<string> replacedTextParameters = GetLocalizedDamageAndFormula(status + "");
            switch (replacedTextParameters.Count)
            {
                case 1:
                    battleEffectsText.text += string.Format(effectDescription, replacedTextParameters[0]);
                    break;
                case 2:
                    battleEffectsText.text += string.Format(effectDescription, replacedTextParameters[0], replacedTextParameters[1]);
                    break;
                case 3:
                    battleEffectsText.text += string.Format(effectDescription, replacedTextParameters[0], replacedTextParameters[1], replacedTextParameters[2]);
                    break;
                default:
                    battleEffectsText.text += effectDescription;
                    break;
            }
        }
    }

    /// <summary>
    /// Returns the values for {0}, {1} and so on of an effect's description, in order, and only
    /// Burning, Chilled, Feared and Poisoned produce any. For Burning the list is the highlighted
    /// text "[&lt;localized Intelligence&gt; * 0.1]" followed by "0.5".
    /// </summary>
    private List<string> GetLocalizedDamageAndFormula(string statusEffect)
    {
        var replacedText = new List<string>();

        switch (statusEffect)
        {
            case "Burning":
                var burningDamageString = "<color=#fadd8cff>[" + _localizedStrings["Intelligence"] + " * 0.1]</color>";
                replacedText.Add(burningDamageString);
                replacedText.Add("0.5");
                break;
            case "Chilled":
                replacedText.Add("10");
                replacedText.Add("5");
                break;
            case "Feared":
                replacedText.Add("5");
                replacedText.Add("6");
                break;
            case "Poisoned":
                // Poisoned is the only case with three values, which selects the three-argument
                // Format call in OnEnable.
                var poisonDamageString = "<color=#fadd8cff>[" + _localizedStrings["Dexterity"] + " * 0.1]</color>";
                replacedText.Add(poisonDamageString);
                replacedText.Add("1");
                replacedText.Add("5");
                break;
        }

        return replacedText;
    }
}
