/*
 * Lists the status effects tied to a dwarf, one prefab entry per effect under this panel's own
 * transform. The first UpdatePanel call runs Initialize to cache localized strings and sprites.
 * After that, each call destroys the old entries and rebuilds them. Effects are gathered from the
 * general status list, specific artifacts, an "Alcoholic" passive item, equipment, rune circle
 * on-ultimate stats, artifact special stats and the Crown of Thorns rune. AddSpecialStatusEffects
 * is called last. Effects in the green list are named in green and all others in red, and each
 * description comes from GenerateFullLocalizedTagString.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelStatusEffects : MonoBehaviour
{
    Dictionary<string, Sprite> _statusEffectSprites = new Dictionary<string, Sprite>();

    public GameObject statusEffectEntryPrefab;

    Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

    List<GameObject> _statusEffectEntries = new List<GameObject>();

    /// <summary>
    /// Guards Initialize so it runs only once, since each Dictionary.Add below would throw on a
    /// second run.
    /// </summary>
    private bool _isInitialized = false;
    
    private void Initialize()
    {
        _localizedStrings.Add("NO_STATUS_EFFECTS", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "NO_STATUS_EFFECTS"));
        _localizedStrings.Add("WeaponDamage", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "WeaponDamage"));
        _localizedStrings.Add("Stamina", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Stamina"));
        _localizedStrings.Add("Strength", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Strength"));
        _localizedStrings.Add("Wisdom", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Wisdom"));
        _localizedStrings.Add("Intelligence", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Intelligence"));
        _localizedStrings.Add("Dexterity", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Dexterity"));
        _localizedStrings.Add("DamageMultiplier", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "DamageMultiplier"));
        _localizedStrings.Add("HealMultiplier", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "HealMultiplier"));
        
        var statusEffectSprites = Resources.LoadAll<Sprite>("abilities/icons_status_effects");

        // Sprites are bound to effect names by fixed array position. Every effect name that
        // reaches the entry loop must be one of these keys, or the lookup throws.
        _statusEffectSprites.Add("None", statusEffectSprites[0]);
        _statusEffectSprites.Add("Bleeding", statusEffectSprites[1]);
        _statusEffectSprites.Add("Burning", statusEffectSprites[2]);
        _statusEffectSprites.Add("Frozen", statusEffectSprites[3]);
        _statusEffectSprites.Add("Chilled", statusEffectSprites[4]);
        _statusEffectSprites.Add("Shocked", statusEffectSprites[5]);
        _statusEffectSprites.Add("Feared", statusEffectSprites[6]);
        _statusEffectSprites.Add("Poisoned", statusEffectSprites[7]);
        _statusEffectSprites.Add("Drunk", statusEffectSprites[8]);
        _statusEffectSprites.Add("Inspired", statusEffectSprites[9]);
        _statusEffectSprites.Add("Immune", statusEffectSprites[10]);
        _statusEffectSprites.Add("Silenced", statusEffectSprites[11]);
        _statusEffectSprites.Add("Pinned", statusEffectSprites[12]);
        _statusEffectSprites.Add("Fractured", statusEffectSprites[13]);

        _isInitialized = true;
    }

    public void UpdatePanel(Dwarf dwarf)
    {
        if (!_isInitialized)
        {
            Initialize();
        }
        
        foreach (GameObject go in _statusEffectEntries)
        {
            GameObject.Destroy(go);
        }
        _statusEffectEntries.Clear();

        Dictionary<MainStat, int> mainStats = DwarfHelpers.Instance.GetTotalStats(dwarf);
        Dictionary<SecondaryStat, float> secondaryStats = DwarfHelpers.Instance.GetSecondaryStats(dwarf, mainStats);
        
        // Formations always come from the default GetFormations call here, whichever dwarf is
        // shown.
        Dictionary<ClanHelpers.Formation, int> formations = ClanHelpers.GetFormations();
        
        List<string> statusEffects = DwarfHelpers.Instance.GetGeneralStatusEffects(dwarf, mainStats, secondaryStats, false);

        // Each source below adds an effect only if it is missing, which keeps the list unique so
        // each effect gets one entry.
        if (DwarfHelpers.Instance.GetArtifact(dwarf, "Amulet of Warding") != null)
        {
            if (!statusEffects.Contains("Immune"))
            {
                statusEffects.Add("Immune");
            }
        }
        
        if (DwarfHelpers.Instance.GetArtifact(dwarf, "Blueberries") != null)
        {
            if (!statusEffects.Contains("Immune"))
            {
                statusEffects.Add("Immune");
            }
        }
        
        if (DwarfHelpers.Instance.GetArtifact(dwarf, "Runner Beans") != null)
        {
            if (!statusEffects.Contains("Inspired"))
            {
                statusEffects.Add("Inspired");
            }
        }
        
        if (DwarfHelpers.Instance.GetArtifact(dwarf, "Mug of Everlasting Bock") != null)
        {
            if (!statusEffects.Contains("Drunk"))
            {
                statusEffects.Add("Drunk");
            }
        }
        
        // The "Passive" slot is checked with ContainsKey before its title is read.
        if (dwarf.items.ContainsKey("Passive"))
        {
            if (dwarf.items["Passive"].title == "Alcoholic")
            {
                if (!statusEffects.Contains("Drunk"))
                {
                    statusEffects.Add("Drunk");
                }
            }
        }

        foreach (var effect in DwarfHelpers.Instance.GetSpecialStatusEffectsFromEquipment(dwarf))
        {
            if (!statusEffects.Contains(effect))
            {
                statusEffects.Add(effect);
            }
        }
        
        var onUltimateStats = RuneCircleManager.Instance.GetOnUltimateStats(dwarf.GetProfession(), DwarfHelpers.Instance.GetDamageType(dwarf));
        var specialStats = DwarfHelpers.Instance.GetSpecialStatsFromArtifacts(dwarf);
        
        // Any positive chance to throw a toxic flask on ultimate adds "Poisoned".
        if (onUltimateStats[OnUltimateStat.chanceToToxicFlask] > 0)
        {
            if (!statusEffects.Contains("Poisoned"))
            {
                statusEffects.Add("Poisoned");
            }
        }
        // Only the presence of the special stat key counts, not its value.
        if (specialStats.ContainsKey("chanceToBleedOnReflect"))
        {
            if (!statusEffects.Contains("Bleeding"))
            {
                statusEffects.Add("Bleeding");
            }
        }

        // "Bleeding" is added only when the Crown of Thorns rune is active and the dwarf also has
        // positive thorn damage.
        if (RuneCircleManager.Instance.GetSpecialRuneNames().Contains("Crown of Thorns") && secondaryStats[SecondaryStat.thornDamage] > 0)
        {
            if (!statusEffects.Contains("Bleeding"))
            {
                statusEffects.Add("Bleeding");
            }
        }
        
        DwarfHelpers.Instance.AddSpecialStatusEffects(dwarf, statusEffects, secondaryStats);

        // These effects are shown in green, and every other effect in red.
        var greenStrings = new List<string>();
        greenStrings.Add("Inspired");
        greenStrings.Add("Drunk");
        greenStrings.Add("Immune");

        if (statusEffects.Count > 0)
        {
            foreach (string effect in statusEffects)
            {
                string statusEffectString = "";
                
                string effectName = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", effect);

                if (greenStrings.Contains(effect))
                {
                    statusEffectString +=  "<color=green>" + effectName + "</color>: ";
                }
                else
                {
                    statusEffectString +=  "<color=red>" + effectName + "</color>: ";
                }
                
                string effectDesc = DwarfHelpers.Instance.GenerateFullLocalizedTagString(effect, mainStats, secondaryStats, formations);

                statusEffectString += effectDesc;
                
                // Entries are parented to this panel's own transform, unlike the anchor field used
                // for passives.
                GameObject go = GameObject.Instantiate(statusEffectEntryPrefab, transform);
                go.GetComponent<StatusEffectEntry>().UpdateStatusEffect(_statusEffectSprites[effect], statusEffectString);
                _statusEffectEntries.Add(go);
            }
        }
        else
        {
            GameObject go = GameObject.Instantiate(statusEffectEntryPrefab, transform);
            // An empty effect list still shows one entry, using the "None" sprite and the cached
            // "no status effects" text.
            go.GetComponent<StatusEffectEntry>().UpdateStatusEffect(_statusEffectSprites["None"], _localizedStrings["NO_STATUS_EFFECTS"]);
            _statusEffectEntries.Add(go);
        }
    }
}
