/*
 * Rebuilds the list of passive-ability entries for a dwarf. Each UpdatePanel call destroys the
 * previous entries and reads the passives with their values, adding or overriding "Thorns" from
 * thorn damage. For each passive it formats the localized description with scaling numbers and the
 * passive's value, then instantiates one prefab under transformAnchor. With no passives, a single
 * "None" entry with the localized "no passives" text is shown. Awake must run first, because it
 * fills the sprite and string caches read here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelPassives : MonoBehaviour
{
    Dictionary<string, Sprite> _passiveSprites = new Dictionary<string, Sprite>();

    public GameObject passiveEntryPrefab;
    public Transform transformAnchor;

    Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
    
    /// <summary>
    /// Entries created by the last UpdatePanel call, which the next call destroys.
    /// </summary>
    List<GameObject> _passiveEntries = new List<GameObject>();

    void Awake()
    {
        _localizedStrings.Add("no passives", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "no passives"));
        _localizedStrings.Add("WeaponDamage", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "WeaponDamage"));
        _localizedStrings.Add("Stamina", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Stamina"));
        _localizedStrings.Add("Strength", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Strength"));
        _localizedStrings.Add("Wisdom", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Wisdom"));
        _localizedStrings.Add("Intelligence", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Intelligence"));
        _localizedStrings.Add("Dexterity", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Dexterity"));
        _localizedStrings.Add("DamageMultiplier", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "DamageMultiplier"));
        _localizedStrings.Add("HealMultiplier", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "HealMultiplier"));
        
        var passiveSprites = Resources.LoadAll<Sprite>("abilities/icons_abilities_passive");

        foreach (var kvp in DwarfDatabase.PassiveSpriteIndex)
        {
            _passiveSprites.Add(kvp.Key, passiveSprites[kvp.Value]);
        }
    }

    public void UpdatePanel(Dwarf dwarf)
    {
        foreach (GameObject go in _passiveEntries)
        {
            // Object.Destroy takes effect at the end of the frame, so the old entries stay visible
            // until then. Clearing the list keeps them from being destroyed twice.
            GameObject.Destroy(go);
        }
        _passiveEntries.Clear();

        Dictionary<string, int> passives = DwarfHelpers.Instance.GetPassives(dwarf);
        Dictionary<SecondaryStat, float> secondaryStats = DwarfHelpers.Instance.GetSecondaryStats(dwarf);

        // Any positive thorn damage sets the Thorns value, truncated to an integer. For example,
        // 12.7 becomes 12, and it replaces any value GetPassives gave.
        float thorn = secondaryStats[SecondaryStat.thornDamage];
        if (thorn > 0)
        {
            if (passives.ContainsKey("Thorns"))
            {
                passives["Thorns"] = (int)thorn;
            }
            else
            {
                passives.Add("Thorns", (int)thorn);
            }
        }
        
        if (passives.Count > 0)
        {
            foreach (KeyValuePair<string, int> kvp in passives)
            {
                string passiveString = "";

                string passiveName = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", kvp.Key);
                string passiveDesc = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", kvp.Key + " description");

                passiveString += "<color=#c880ffff>" + passiveName + "</color>: ";

                List<int> numbers = DwarfHelpers.Instance.GetPassiveScalingNumbers(dwarf, kvp.Key, secondaryStats);

                List<string> numberStrings = new List<string>();
                
                foreach (int number in numbers)
                {
                    string numberString = "";
                    // Only these passives turn their scaling numbers into text. Numbers for any
                    // other passive are dropped.
                    if (kvp.Key == "Fire Arrows" || kvp.Key == "Ice Arrows" || kvp.Key == "Call of Darkness" || kvp.Key == "Call of Thunder" || kvp.Key == "Call of Fire")
                    {
                        string _f = " [" + _localizedStrings["Intelligence"] + "]";
                        numberString = "<color=#40c4ffff>" + number + "<color=#fadd8cff>" + _f + "</color></color>";
                    }
                    else if (kvp.Key == "Explosive Arrows" || kvp.Key == "Explosive Shells")
                    {
                        // This label only names the scaling as 0.7 × Dexterity. The number itself
                        // comes already computed from GetPassiveScalingNumbers.
                        string _f = " [0.7 * " + _localizedStrings["Dexterity"] + "]";
                        numberString = "<color=#40c4ffff>" + number + "<color=#fadd8cff>" + _f + "</color></color>";
                    }
                    else if (kvp.Key == "Agile")
                    {
                        // Agile numbers are scaled by 100, so 150 is shown as "1.50" with no
                        // formula.
                        numberString = (number / 100f).ToString("0.00");
                    }
                    
                    if (numberString != "")
                    {
                        numberStrings.Add(numberString);    
                    }
                }

                // The passive's own value is always the last placeholder. For example, Fire Arrows
                // with one scaling number fills {0} with the Intelligence figure and {1} with its
                // value.
                numberStrings.Add(kvp.Value.ToString());
                // More than three values leave the description unformatted.
                switch (numberStrings.Count)
                {
                    case 1:
                        passiveString += string.Format(passiveDesc, numberStrings[0]);
                        break;
                    case 2:
                        passiveString += string.Format(passiveDesc, numberStrings[0], numberStrings[1]);
                        break;
                    case 3:
                        passiveString += string.Format(passiveDesc, numberStrings[0], numberStrings[1], numberStrings[2]);
                        break;
                    default:
                        passiveString += passiveDesc;
                        break;
                }
                
                GameObject go = GameObject.Instantiate(passiveEntryPrefab, transformAnchor);
                // Every passive name, including "Thorns", needs a sprite in PassiveSpriteIndex, or
                // the dictionary lookup throws.
                go.GetComponent<PassiveEntry>().UpdatePassive(_passiveSprites[kvp.Key], passiveString);
                _passiveEntries.Add(go);
            }
        }
        else
        {
            GameObject go = GameObject.Instantiate(passiveEntryPrefab, transformAnchor);
            // The "None" key must be among the passive sprites for the empty case.
            go.GetComponent<PassiveEntry>().UpdatePassive(_passiveSprites["None"], _localizedStrings["no passives"]);
            _passiveEntries.Add(go);
        }
    }
}
