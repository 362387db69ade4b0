/*
 * Holds the rune circle of one save slot as a scene-persistent singleton: points spent on rune
 * arms and on 24 rune slots, the rune placed in each slot, the rune inventory and the unlocked
 * professions. Init loads a slot through SaveDataManager, clamps the point totals and calls
 * UpdateClanStats. That call rebuilds the cached main, out-of-combat and global rune stats and the
 * special-rune name cache from the current investments. Other code reads these caches through the
 * getters, so changes to investments or runes show up there only after UpdateClanStats runs again.
 * AddSecondaryStatChange and GetOnUltimateStats instead compute profession- and
 * damage-type-filtered bonuses on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RuneCircleManager : MonoBehaviour
{
    public static RuneCircleManager Instance;

    /// <summary>
    /// Upper bound that Init clamps totalRunePoints to.
    /// </summary>
    public static int MAX_RUNE_POINTS = 12510;
    /// <summary>
    /// Init sets this to totalRunePoints minus investedRunePoints, or to the whole total after a
    /// Reset.
    /// </summary>
    [HideInInspector] public int availableRunePoints;
    [HideInInspector] public int totalRunePoints;
    [HideInInspector] public int investedRunePoints;
    [HideInInspector] public Dictionary<RuneArmProperty, int> runeArmInvestments = new Dictionary<RuneArmProperty, int>();
    /// <summary>
    /// Points invested in each slot 0 to 23; a slot's count is passed as slotUpgrades to its rune's
    /// scaling, and a slot with 0 points contributes nothing even when it holds a rune.
    /// </summary>
    [HideInInspector] public Dictionary<int, int> investedRuneSlotPoints = new Dictionary<int, int>();
    /// <summary>
    /// Maps slot index to the placed rune, with null for an empty slot; the stat loops index
    /// investedRuneSlotPoints with these keys, so both dictionaries must hold the same slots.
    /// </summary>
    [HideInInspector] public Dictionary<int, Rune> activeRunes = new Dictionary<int, Rune>();
    [HideInInspector] public List<Rune> inventoryRunes = new List<Rune>();
    [HideInInspector] public Dictionary<Profession, bool> professionsUnlocked = new Dictionary<Profession, bool>();
    [HideInInspector] public int gems;
    [HideInInspector] public bool canReset = false;
    [HideInInspector] public Item inheritanceItem;

    private Dictionary<MainStat, int> _mainStats = new Dictionary<MainStat, int>();
    private Dictionary<OutOfCombatStat, float> _outOfCombatStats = new Dictionary<OutOfCombatStat, float>();
    private Dictionary<GlobalRuneStat, float> _globalRuneStats = new Dictionary<GlobalRuneStat, float>();
    /// <summary>
    /// Cache filled by GetSpecialRuneNames; UpdateClanStats clears it so it is rebuilt from the
    /// current active runes.
    /// </summary>
    private List<string> _specialRuneNames = new List<string>();
    /// <summary>
    /// Save slot last loaded by Init; it stays 0 until Init gets a positive slot, and the save
    /// methods fall back to it.
    /// </summary>
    private int _slotID = 0;
    private int _numPotionsOfGrowth;
    private int _numPotionsOfRebirth;
    private int _numPotionsOfTraits;

    void Awake()
    {
        // A second instance destroys its own GameObject, so only the first survives scene loads.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        _slotID = 0;
        totalRunePoints = 0;
        // totalRunePoints is zeroed here and not in Reset, so a later Reset from Init keeps the
        // loaded total.
        Reset();
    }

    void Reset()
    {
        Debug.Log("Resetting Rune Circle Manager data.");
        availableRunePoints = 0;
        investedRunePoints = 0;
        investedRuneSlotPoints.Clear();
        activeRunes.Clear();
        runeArmInvestments.Clear();
        professionsUnlocked.Clear();
        _mainStats.Clear();
        _outOfCombatStats.Clear();
        _specialRuneNames.Clear();
        inheritanceItem = null;
        
        // Creates the 24 slots, each with 0 points and no rune.
        for (int i = 0; i < 24; i++)
        {
            investedRuneSlotPoints.Add(i, 0);
            activeRunes.Add(i, null);
        }
        // One zero entry per RuneArmProperty value, so UpdateClanStats and
        // CalculateOutOfCombatStats can index every arm without a missing key.
        foreach (RuneArmProperty property in Enum.GetValues(typeof(RuneArmProperty)))
        {
            runeArmInvestments.Add(property, 0);
        }
        professionsUnlocked.Add(Profession.Paladin, false);
        professionsUnlocked.Add(Profession.Warpriest, false);
        professionsUnlocked.Add(Profession.Reaper, false);
        professionsUnlocked.Add(Profession.Warlock, false);
        professionsUnlocked.Add(Profession.Cannoneer, false);
        professionsUnlocked.Add(Profession.Beastmaster, false);
        _mainStats.Add(MainStat.Stamina, 0);
        _mainStats.Add(MainStat.Wisdom, 0);
        _mainStats.Add(MainStat.Strength, 0);
        _mainStats.Add(MainStat.Intelligence, 0);
        _mainStats.Add(MainStat.Dexterity, 0);
        _mainStats.Add(MainStat.Speed, 0);
        _mainStats.Add(MainStat.Weight, 0);
        // Recomputes the derived caches from the cleared data, so they hold a zero for every stat
        // instead of old totals.
        CalculateOutOfCombatStats();
        CalculateGlobalRuneStats();
    }

    public void Init(int slotID)
    {
        // A positive slotID loads that slot's saved circle; 0 or less keeps the data already in
        // memory.
        if (slotID > 0)
        {
            inheritanceItem = null;
            SaveDataManager.Instance.LoadRuneCircleFromID(slotID);
            _slotID = slotID;
        }
        // When the dictionary does not hold exactly the six entries Reset creates, Beastmaster is
        // added as locked.
        if (professionsUnlocked.Count != 6)
        {
            professionsUnlocked.Add(Profession.Beastmaster, false);
        }
        // The total is clamped to MAX_RUNE_POINTS first, then the invested points are clamped to
        // that clamped total.
        if (totalRunePoints > MAX_RUNE_POINTS)
        {
            Debug.Log("Total Rune Points exceeded max limit: " + totalRunePoints);
            totalRunePoints = MAX_RUNE_POINTS;
        }
        if (investedRunePoints > totalRunePoints)
        {
            Debug.Log("Invested Rune Points exceeded available limit: " + investedRunePoints);
            investedRunePoints = totalRunePoints;
        }
        // No arm entries means no usable circle data, so everything is rebuilt by Reset and every
        // point becomes available; otherwise available is total minus invested, so 100 total and
        // 40 invested leave 60.
        if (runeArmInvestments.Count == 0)
        {
            Reset();
            availableRunePoints = totalRunePoints;
        }
        else
        {
            availableRunePoints = totalRunePoints - investedRunePoints;
        }
        Debug.Log("Total Rune Points: " + totalRunePoints + ", Invested Rune Points: " + investedRunePoints + ", Available Rune Points: " + availableRunePoints);
        // Must run after loading so the stat caches match the loaded investments.
        UpdateClanStats();
    }

    public Item GetInheritanceItem()
    {
        // The stored item is returned only while an Inheritance rune sits in a slot; it needs no
        // invested points, since GetSpecialRunes checks only for a non-null rune.
        if (GetSpecialRuneNames().Contains("Inheritance"))
        {
            return inheritanceItem;
        }
        return null;
    }

    public int GetCurrentSlotID()
    {
        return _slotID;
    }

    public void SaveRuneCircle(int slotID)
    {
        // A slotID of 0 or less saves to the slot set by Init.
        if (slotID <= 0)
        {
            SaveDataManager.Instance.SaveRuneCircle(_slotID); // save to current slot
            return;
        }
        SaveDataManager.Instance.SaveRuneCircle(slotID);
    }

    public void SaveInheritanceItem(Item item)
    {
        // Only items from the current season are stored.
        if (MainManager.Instance.season != MainManager.SEASON)
        {
            Debug.Log("Cannot save inheritance item of previous season.");
            return;
        }
        // An item with the same title, rarity and forge level as the stored one counts as
        // unchanged and skips the save.
        if (inheritanceItem != null && inheritanceItem.title == item.title && inheritanceItem.rarity == item.rarity && inheritanceItem.forgeLevel == item.forgeLevel)
        {
            return;
        }
        // Stores a new Item built from the given one, then saves at once to the current slot.
        inheritanceItem = new Item(item);
        SaveDataManager.Instance.SaveRuneCircle(_slotID); // save to current slot
    }

    public Dictionary<MainStat, int> GetMainStats()
    {
        // Returns the live dictionary and not a copy, so a caller's edits change the manager's
        // state until the next UpdateClanStats.
        return _mainStats;
    }

    public Dictionary<OutOfCombatStat, float> GetOutOfCombatStats()
    {
        return _outOfCombatStats;
    }
    
    public Dictionary<GlobalRuneStat, float> GetGlobalRuneStats()
    {
        return _globalRuneStats;
    }

    public void UpdateClanStats()
    {
        // Main stats come one to one from the matching arm investments; Speed and Weight get
        // nothing from the circle.
        _mainStats[MainStat.Stamina] = runeArmInvestments[RuneArmProperty.Stamina];
        _mainStats[MainStat.Wisdom] = runeArmInvestments[RuneArmProperty.Wisdom];
        _mainStats[MainStat.Intelligence] = runeArmInvestments[RuneArmProperty.Intelligence];
        _mainStats[MainStat.Strength] = runeArmInvestments[RuneArmProperty.Strength];
        _mainStats[MainStat.Dexterity] = runeArmInvestments[RuneArmProperty.Dexterity];
        _mainStats[MainStat.Speed] = 0;
        _mainStats[MainStat.Weight] = 0;
        
        CalculateOutOfCombatStats();
        CalculateGlobalRuneStats();
        // The cache is cleared before GetSpecialRuneNames runs, because a non-empty cache would be
        // returned unchanged instead of rebuilt.
        _specialRuneNames.Clear();
        GetSpecialRuneNames();
    }

    /// <summary>
    /// Adds the bonuses of every invested, matching rune into the caller's dictionary in place;
    /// only stats the caller already lists are changed, and the dictionary must also hold
    /// secondArrowNumber and chilledStacks when those extra increments fire.
    /// </summary>
    public void AddSecondaryStatChange(Dictionary<SecondaryStat, float> secondaryStatsToChange, Profession profession, DamageType damageType, bool isUnarmed = false)
    {
        foreach (KeyValuePair<int, Rune> activeRune in activeRunes)
        {
            int numInvestedRunePoints = investedRuneSlotPoints[activeRune.Key];
            Rune rune = activeRune.Value;
            if (rune == null || numInvestedRunePoints == 0)
            {
                continue;
            }
            // A base-profession rune becomes the player's advanced profession when it belongs to
            // one of that profession's two base professions, so the equality test below accepts
            // it.
            Profession professionToCheck = GetProfessionToCheck(rune.profession, profession);
            if (professionToCheck != Profession.All && professionToCheck != profession) // skip profession specific runes that don't match the player's profession
            {
                continue;
            }
            // A rune passes when its damage type is All or Poison, equals the given type, or its
            // title contains Fatality:.
            if (rune.damageType != DamageType.All && rune.damageType != DamageType.Poison & rune.damageType != damageType && !rune.title.Contains("Fatality:")) // skip damage type specific runes that don't match the player's damage type
            {
                continue;
            }
            foreach (KeyValuePair<SecondaryStat, float> stat in rune.GetScaledSecondaryStats(numInvestedRunePoints))
            {
                if (!secondaryStatsToChange.ContainsKey(stat.Key))
                {
                    continue;
                }
                // These three runes count only when isUnarmed is true.
                if (activeRune.Value.title == "Martial Arts" && !isUnarmed) // Martial Arts only applies when unarmed
                {
                    continue;
                }
                if (activeRune.Value.title == "Iron Fists" && !isUnarmed) // Iron Fists only applies when unarmed
                {
                    continue;
                }
                if (activeRune.Value.title == "Wisdom over Power" && !isUnarmed)
                {
                    continue;
                }
                // Each value is floored before adding, so a scaled 2.7 adds 2.
                secondaryStatsToChange[stat.Key] += Mathf.FloorToInt(stat.Value);
                // Each secondArrowDamage contribution also adds one to secondArrowNumber.
                if (stat.Key == SecondaryStat.secondArrowDamage)
                {
                    secondaryStatsToChange[SecondaryStat.secondArrowNumber] += 1;
                }
                // Hypothermia adds one chilled stack for each of its stats that gets through the
                // checks above.
                if (activeRune.Value.title == "Hypothermia")
                {
                    secondaryStatsToChange[SecondaryStat.chilledStacks] += 1;
                }
            }
        }
    }

    /// <summary>
    /// Returns the rune's own profession unless the player has an advanced profession and the rune
    /// has one of its two base professions: Paladin takes Knight and Priest, Warpriest takes Priest
    /// and Warrior, Reaper takes Warrior and Mage, Warlock takes Mage and Archer, Cannoneer takes
    /// Archer and Thief, and Beastmaster takes Knight and Warrior. A Priest rune checked for a
    /// Warlock stays Priest and is rejected.
    /// </summary>
    Profession GetProfessionToCheck(Profession runeProfession, Profession dwarfProfession)
    {
        Profession professionToCheck = runeProfession;
        if (dwarfProfession == Profession.Paladin)
        {
            if (runeProfession == Profession.Knight || runeProfession == Profession.Priest)
            {
                professionToCheck = Profession.Paladin;
            }
        }
        if (dwarfProfession == Profession.Warpriest)
        {
            if (runeProfession == Profession.Priest || runeProfession == Profession.Warrior)
            {
                professionToCheck = Profession.Warpriest;
            }
        }
        if (dwarfProfession == Profession.Reaper)
        {
            if (runeProfession == Profession.Warrior || runeProfession == Profession.Mage)
            {
                professionToCheck = Profession.Reaper;
            }
        }
        if (dwarfProfession == Profession.Warlock)
        {
            if (runeProfession == Profession.Mage || runeProfession == Profession.Archer)
            {
                professionToCheck = Profession.Warlock;
            }
        }
        if (dwarfProfession == Profession.Cannoneer)
        {
            if (runeProfession == Profession.Archer || runeProfession == Profession.Thief)
            {
                professionToCheck = Profession.Cannoneer;
            }
        }
        if (dwarfProfession == Profession.Beastmaster)
        {
            if (runeProfession == Profession.Knight || runeProfession == Profession.Warrior)
            {
                professionToCheck = Profession.Beastmaster;
            }
        }
        return professionToCheck;
    }

    /// <summary>
    /// Builds a fresh total with a zero for every OnUltimateStat, then adds the unfloored scaled
    /// values of each invested rune whose profession and damage type match.
    /// </summary>
    public Dictionary<OnUltimateStat, float> GetOnUltimateStats(Profession profession, DamageType damageType)
    {
        Dictionary<OnUltimateStat, float> onUltimateStats = new Dictionary<OnUltimateStat, float>();
        foreach (OnUltimateStat onUltimateStat in Enum.GetValues(typeof(OnUltimateStat)))
        {
            onUltimateStats.Add(onUltimateStat, 0);
        }
        foreach (KeyValuePair<int, Rune> activeRune in activeRunes)
        {
            int numInvestedRunePoints = investedRuneSlotPoints[activeRune.Key];
            Rune rune = activeRune.Value;
            if (rune == null || numInvestedRunePoints == 0)
            {
                continue;
            }
            Profession professionToCheck = GetProfessionToCheck(rune.profession, profession);
            if (professionToCheck != Profession.All && professionToCheck != profession) // skip profession specific runes that don't match the player's profession
            {
                continue;
            }
            // Stricter than AddSecondaryStatChange: Poison and Fatality runes get no exception
            // here.
            if (rune.damageType != DamageType.All && rune.damageType != damageType) // skip damage type specific runes that don't match the player's damage type
            {
                continue;
            }
            foreach (KeyValuePair<OnUltimateStat, float> stat in rune.GetScaledOnUltimateStats(numInvestedRunePoints))
            {
                onUltimateStats[stat.Key] += stat.Value;
            }
        }
        return onUltimateStats;
    }

    void CalculateOutOfCombatStats()
    {
        // Rebuilds the totals from scratch: arm bonuses first, then the scaled values of every
        // invested rune.
        _outOfCombatStats.Clear();
        foreach (OutOfCombatStat outOfCombatStat in Enum.GetValues(typeof(OutOfCombatStat)))
        {
            _outOfCombatStats.Add(outOfCombatStat, 0);
        }
        // 3 points in Wealth give 300 extra start gold; Fortune and Experience each give 2 per
        // point.
        _outOfCombatStats[OutOfCombatStat.extraStartGold] += runeArmInvestments[RuneArmProperty.Wealth] * 100;
        _outOfCombatStats[OutOfCombatStat.battleGoldGained] += runeArmInvestments[RuneArmProperty.Fortune] * 2;
        _outOfCombatStats[OutOfCombatStat.battleExpGained] += runeArmInvestments[RuneArmProperty.Experience] * 2;
        // Potion counters restart with the totals; each invested slot holding one of the
        // Experimental runes adds one, so the same rune in two slots counts twice.
        _numPotionsOfGrowth = 0;
        _numPotionsOfRebirth = 0;
        _numPotionsOfTraits = 0;
        foreach (KeyValuePair<int, Rune> activeRune in activeRunes)
        {
            int numInvestedRunePoints = investedRuneSlotPoints[activeRune.Key];
            Rune rune = activeRune.Value;
            if (rune == null || numInvestedRunePoints == 0)
            {
                continue;
            }
            if (rune.title == "Experimental Growth")
            {
                _numPotionsOfGrowth++;
            }
            else if (rune.title == "Experimental Rebirth")
            {
                _numPotionsOfRebirth++;
            }
            else if (rune.title == "Experimental Traits")
            {
                _numPotionsOfTraits++;
            }
            foreach (KeyValuePair<OutOfCombatStat, float> stat in rune.GetScaledOutOfCombatStats(numInvestedRunePoints))
            {
                _outOfCombatStats[stat.Key] += stat.Value;
            }
        }
    }

    public int GetNumPotionsOfGrowth()
    {
        return _numPotionsOfGrowth;
    }

    public int GetNumPotionsOfRebirth()
    {
        return _numPotionsOfRebirth;
    }

    public int GetNumPotionsOfTraits()
    {
        return _numPotionsOfTraits;
    }

    void CalculateGlobalRuneStats()
    {
        // Sums scaled global rune stats over the invested slots, starting from a zero for every
        // enum value.
        _globalRuneStats.Clear();
        foreach (GlobalRuneStat runeStat in Enum.GetValues(typeof(GlobalRuneStat)))
        {
            _globalRuneStats.Add(runeStat, 0);
        }
        foreach (KeyValuePair<int, Rune> activeRune in activeRunes)
        {
            int numInvestedRunePoints = investedRuneSlotPoints[activeRune.Key];
            Rune rune = activeRune.Value;
            if (rune == null || numInvestedRunePoints == 0)
            {
                continue;
            }
            foreach (KeyValuePair<GlobalRuneStat, float> stat in rune.GetScaledGlobalRuneStats(numInvestedRunePoints))
            {
                _globalRuneStats[stat.Key] += stat.Value;
            }
        }
    }

    public List<string> GetSpecialRuneNames()
    {
        // A non-empty cache is returned as it is; an empty one is rebuilt on every call, which
        // also happens whenever no special rune is placed.
        if (_specialRuneNames.Count > 0)
        {
            return _specialRuneNames;
        }
        _specialRuneNames.Clear();
        foreach (Rune rune in GetSpecialRunes())
        {
            _specialRuneNames.Add(rune.title);
        }
        return _specialRuneNames;
    }


    /// <summary>
    /// Collects the placed runes whose title matches one of ten special names, including runes in
    /// slots with no invested points.
    /// </summary>
    public List<Rune> GetSpecialRunes()
    {
        List<Rune> runeNames = new List<Rune>();
        foreach (KeyValuePair<int, Rune> activeRune in activeRunes)
        {
            if (activeRune.Value == null)
            {
                continue;
            }
            if (activeRune.Value.title == "Holy Fire")
            {
                runeNames.Add(activeRune.Value);
            }
            else if (activeRune.Value.title == "Way of the Fist")
            {
                runeNames.Add(activeRune.Value);
            }
            else if (activeRune.Value.title == "Ephemeral Echo")
            {
                runeNames.Add(activeRune.Value);
            }
            else if (activeRune.Value.title == "Iron Fists")
            {
                runeNames.Add(activeRune.Value);
            }
            else if (activeRune.Value.title == "Martial Arts")
            {
                runeNames.Add(activeRune.Value);
            }
            else if (activeRune.Value.title == "Wisdom over Power")
            {
                runeNames.Add(activeRune.Value);
            }
            else if (activeRune.Value.title == "Crown of Thorns")
            {
                runeNames.Add(activeRune.Value);
            }
            else if (activeRune.Value.title == "Inheritance")
            {
                runeNames.Add(activeRune.Value);
            }
            else if (activeRune.Value.title == "Multishot")
            {
                runeNames.Add(activeRune.Value);
            }
            else if (activeRune.Value.title == "Conquest V")
            {
                runeNames.Add(activeRune.Value);
            }
        }
        return runeNames;
    }
    
    public bool HasSpecialRune(string runeName)
    {
        // Reads the name cache, so it reflects the runes as of the last UpdateClanStats or cache
        // rebuild.
        return GetSpecialRuneNames().Contains(runeName);
    }
    
    /// <summary>
    /// Returns the first matching placed rune found, invested or not, or null when no rune has that
    /// title.
    /// </summary>
    public Rune GetActiveRune(string runeName)
    {
        foreach (KeyValuePair<int, Rune> activeRune in activeRunes)
        {
            if (activeRune.Value != null && activeRune.Value.title == runeName)
            {
                return activeRune.Value;
            }
        }
        return null;
    }
    
    public bool IsAnyAdvancedProfessionUnlocked()
    {
        // Returns true as soon as any profession in professionsUnlocked is marked unlocked.
        foreach (KeyValuePair<Profession, bool> kvp in professionsUnlocked)
        {
            if (kvp.Value)
            {
                return true;
            }
        }
        return false;
    }
}
