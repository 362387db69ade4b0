/*
 * Describes a rune and turns its per-tier stat tables into scaled values. Each of the four stat
 * dictionaries maps a stat to a list indexed by tier minus one. The GetScaled methods take the
 * current tier's entry and multiply it by one factor from GetScalingForStats, which combines the
 * slot's invested points with the rune's subtype, damage type and profession. GetSprite loads the
 * icon matching the current tier from Resources.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Rune
{
    public string title;
    public string iconName;
    public int tier;
    public RuneType runeType;
    public RuneSubType runeSubType;
    public bool isUnique;
    public DamageType damageType;
    public Profession profession;
    public bool locked;
    
    /// <summary>
    /// Each list holds one value per tier, with element 0 for tier 1; every GetScaled method reads
    /// index tier - 1, so a list shorter than the tier throws ArgumentOutOfRangeException.
    /// </summary>
    public Dictionary<SecondaryStat, List<float>> secondaryStats = new Dictionary<SecondaryStat, List<float>>();
    public Dictionary<OnUltimateStat, List<float>> onUltimateStats = new Dictionary<OnUltimateStat, List<float>>();
    public Dictionary<OutOfCombatStat, List<float>> outOfCombatStats = new Dictionary<OutOfCombatStat, List<float>>();
    public int placementPosition = -1; // -1 if not placed in a slot
    public Dictionary<GlobalRuneStat, List<float>> runeStats = new Dictionary<GlobalRuneStat, List<float>>();

    public Rune() { }
    
    public Rune(string title, string iconName, RuneType runeType)
    {
        this.title = title;
        this.iconName = iconName;
        // New runes start at tier 1, so the stat lookups read element 0 of each list.
        this.tier = 1;
        this.runeType = runeType;
    }

    public Rune(Rune rune)
    {
        title = rune.title;
        iconName = rune.iconName;
        tier = rune.tier;
        runeType = rune.runeType;
        // The dictionaries are new, but the per-tier lists inside them are the same List objects
        // as the source rune's, so editing a list's values affects both runes.
        secondaryStats = new Dictionary<SecondaryStat, List<float>>(rune.secondaryStats);
        onUltimateStats = new Dictionary<OnUltimateStat, List<float>>(rune.onUltimateStats);
        outOfCombatStats = new Dictionary<OutOfCombatStat, List<float>>(rune.outOfCombatStats);
        isUnique = rune.isUnique;
        runeSubType = rune.runeSubType;
        placementPosition = rune.placementPosition;
        damageType = rune.damageType;
        profession = rune.profession;
        
        // A null runeStats on the source becomes an empty dictionary, so the GetScaled methods can
        // iterate it without a null check.
        if (rune.runeStats != null)
        {
            runeStats = new Dictionary<GlobalRuneStat, List<float>>(rune.runeStats);
        }
        else
        {
            runeStats = new Dictionary<GlobalRuneStat, List<float>>();
        }
    }

    public Sprite GetSprite()
    {
        // For iconName bolt at tier 3 the load path is runes/bolt_tier_3; Resources.Load returns
        // null when no sprite exists there.
        string spriteName = iconName + "_tier_" + tier;
        return Resources.Load<Sprite>("runes/" + spriteName);
    }

    public Dictionary<string, float> GetScaledStats(int slotUpgrades)
    {
        Dictionary<string, float> result = new Dictionary<string, float>();
        float scaling = GetScalingForStats(slotUpgrades);
        
        // Process all secondary stats
        foreach (KeyValuePair<SecondaryStat, List<float>> stat in secondaryStats)
        {
            // Keys are enum names as strings, so a stat name that appears in two of the
            // dictionaries would make Add throw ArgumentException.
            result.Add(stat.Key.ToString(), stat.Value[tier - 1] * scaling);
        }
        
        // Process all on ultimate stats
        foreach (KeyValuePair<OnUltimateStat, List<float>> stat in onUltimateStats)
        {
            result.Add(stat.Key.ToString(), stat.Value[tier - 1] * scaling);
        }
        
        // Process all out of combat stats
        foreach (KeyValuePair<OutOfCombatStat, List<float>> stat in outOfCombatStats)
        {
            result.Add(stat.Key.ToString(), stat.Value[tier - 1] * scaling);
        }
        
        // Process all rune stats
        foreach (KeyValuePair<GlobalRuneStat, List<float>> stat in runeStats)
        {
            result.Add(stat.Key.ToString(), stat.Value[tier - 1] * scaling);
        }
        
        return result;
    }

    private float GetScalingForStats(int slotUpgrades)
    {
        // slotUpgrades of 0 and 1 both give 1; each point above 1 adds 0.25, so 3 points give 1.5
        // and 5 give 2.
        float respecScaling = 1f;
        if (slotUpgrades > 0)
        {
            respecScaling += (slotUpgrades - 1) * 0.25f;
        }
        
        // Specific runes only get the slot scaling
        if (runeSubType == RuneSubType.Specific)
        {
            // A Specific rune with 3 slot points scales by 1.5, whatever its damage type or
            // profession.
            return respecScaling;
        }
        
        // Rune type scaling multiplies with respec scaling
        float runeScaling = 1f;
        // Physical runes get 2, any damage type other than Physical or All gets 3, and All keeps
        // 1.
        if (damageType == DamageType.Physical)
        {
            runeScaling = 2f;
        }
        else if (damageType != DamageType.All)
        {
            runeScaling = 3f;
        }
        
        // A profession-bound rune gets 3 even when it is Physical, because this test runs after
        // the damage check and overwrites it; with 3 slot points that gives 1.5 × 3 = 4.5, while
        // an unbound Physical rune gives 1.5 × 2 = 3.
        if (profession != Profession.All)
        {
            runeScaling = 3f;
        }
        
        // Combine both scalings multiplicatively
        return respecScaling * runeScaling;
    }
    
    public Dictionary<SecondaryStat, float> GetScaledSecondaryStats(int slotUpgrades)
    {
        // Unlike GetScaledStats, these typed variants keep the enum keys, so RuneCircleManager can
        // add the values straight into its stat dictionaries.
        Dictionary<SecondaryStat, float> result = new Dictionary<SecondaryStat, float>();
        float scaling = GetScalingForStats(slotUpgrades);
        
        foreach (KeyValuePair<SecondaryStat, List<float>> stat in secondaryStats)
        {
            result.Add(stat.Key, stat.Value[tier - 1] * scaling);
        }
        
        return result;
    }
    
    public Dictionary<OnUltimateStat, float> GetScaledOnUltimateStats(int slotUpgrades)
    {
        Dictionary<OnUltimateStat, float> result = new Dictionary<OnUltimateStat, float>();
        float scaling = GetScalingForStats(slotUpgrades);
        
        foreach (KeyValuePair<OnUltimateStat, List<float>> stat in onUltimateStats)
        {
            result.Add(stat.Key, stat.Value[tier - 1] * scaling);
        }
        
        return result;
    }
    
    public Dictionary<OutOfCombatStat, float> GetScaledOutOfCombatStats(int slotUpgrades)
    {
        Dictionary<OutOfCombatStat, float> result = new Dictionary<OutOfCombatStat, float>();
        float scaling = GetScalingForStats(slotUpgrades);
        
        foreach (KeyValuePair<OutOfCombatStat, List<float>> stat in outOfCombatStats)
        {
            result.Add(stat.Key, stat.Value[tier - 1] * scaling);
        }
        
        return result;
    }
    
    public Dictionary<GlobalRuneStat, float> GetScaledGlobalRuneStats(int slotUpgrades)
    {
        Dictionary<GlobalRuneStat, float> result = new Dictionary<GlobalRuneStat, float>();
        float scaling = GetScalingForStats(slotUpgrades);
        
        foreach (KeyValuePair<GlobalRuneStat, List<float>> stat in runeStats)
        {
            result.Add(stat.Key, stat.Value[tier - 1] * scaling);
        }
        
        return result;
    }
}
