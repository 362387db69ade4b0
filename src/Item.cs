/*
 * Holds one item's identity, stats, forge data and inventory slot, plus a checksum summed from its
 * numeric values. Constructors set the core fields and load the icon by name, and the copy
 * constructor duplicates each dictionary. InitChecksum stores the sum and CompareChecksum
 * recomputes and compares it, so any edit to these values needs InitChecksum afterwards, as the
 * stat-granting methods do. The InventoryPosition setter remembers the last valid slot for
 * ReturnToPreviousPosition.
 */
using System.Collections.Generic;
using OPS.AntiCheat.Field;
using UnityEngine;

public class Item
{
    public int id;
    public string iconName, title, type, ultimate;
    public Sprite icon;
    public Profession profession;
    public DamageType damageType = DamageType.Physical;
    public Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>();
    public Dictionary<string, int> specialStats = new Dictionary<string, int>();
    public Dictionary<string, int> statModifiers = new Dictionary<string, int>();
    public string description = "";
    public int cost;
    public string rarity;
    /// <summary>
    /// Slot held before the last InventoryPosition assignment; it is written only while the current
    /// slot is 0 or more.
    /// </summary>
    private int _previousInventoryPosition;

    public int InventoryPosition
    {
        get { return inventoryPosition; }
        set
        {
            // Reads the current slot through the getter, so the -1 "no slot" value is never saved
            // as a previous position.
            if (InventoryPosition >= 0)
            {
                _previousInventoryPosition = inventoryPosition;
            }

            inventoryPosition = value;
        }
    }

    public int inventoryPosition = -1;
    public ProtectedInt32 checksum;

    // forging stats below
    public Dictionary<string, int> mythicModifiers = new Dictionary<string, int>();
    public bool locked;
    public int forgeLevel;

    public Item(int id, string iconName, string title, string type, string ultimate, Profession profession, int cost,
        Dictionary<MainStat, int> stats, DamageType damageType = DamageType.Physical)
    {
        this.id = id;
        this.iconName = iconName;
        this.title = title;
        this.type = type;
        this.ultimate = ultimate;
        this.profession = profession;
        this.cost = cost;
        this.rarity = "normal";
        // Resources.Load returns null for a missing sprite, so a bad icon name leaves icon null
        // instead of throwing.
        this.icon = Resources.Load<Sprite>("Sprites/Items/" + iconName);
        this.stats = stats;
        this.damageType = damageType;

        // AttackMana defaults to 100 for items with AttackMin; because stats is kept by reference,
        // the entry also lands in the caller's dictionary.
        if (stats.ContainsKey(MainStat.AttackMin) && !stats.ContainsKey(MainStat.AttackMana))
        {
            this.stats[MainStat.AttackMana] = 100;
        }

        // Shield types get the same default, and the key check skips it if the line above already
        // set it.
        if (type.Contains("Shield") && !stats.ContainsKey(MainStat.AttackMana))
        {
            this.stats[MainStat.AttackMana] = 100;
        }
    }

    public Item(int id, string iconName, string title, string type, string ultimate, Profession profession, int cost,
        Dictionary<MainStat, int> stats,
        Dictionary<string, int> specialStats, DamageType damageType = DamageType.Physical)
        : this(id, iconName, title, type, ultimate, profession, cost, stats, damageType)
    {
        this.specialStats = specialStats;
    }

    /// <summary>
    /// Form for items without stats: profession and damage type become All, and the stat
    /// dictionaries keep their empty initial values.
    /// </summary>
    public Item(int id, string iconName, string title, string type, int cost)
    {
        this.id = id;
        this.iconName = iconName;
        this.title = title;
        this.type = type;
        ultimate = "None";
        profession = Profession.All;
        damageType = DamageType.All;
        this.cost = cost;
        this.rarity = "normal";
        this.icon = Resources.Load<Sprite>("Sprites/Items/" + iconName);
        this.description = "";
    }

    public Item(Item item)
    {
        id = item.id;
        iconName = item.iconName;
        title = item.title;
        type = item.type;
        ultimate = item.ultimate;
        profession = item.profession;
        cost = item.cost;
        rarity = item.rarity;
        icon = Resources.Load<Sprite>("Sprites/Items/" + iconName);
        if (item.stats != null)
        {
            stats = new Dictionary<MainStat, int>(item.stats);
        }

        if (item.specialStats != null)
        {
            specialStats = new Dictionary<string, int>(item.specialStats);
        }

        if (item.statModifiers != null)
        {
            statModifiers = new Dictionary<string, int>(item.statModifiers);
        }

        description = item.description;
        // Set through the property while this copy's slot is still -1, so no previous position is
        // recorded.
        InventoryPosition = item.InventoryPosition;
        damageType = item.damageType;
        forgeLevel = item.forgeLevel;
        locked = item.locked;

        if (item.mythicModifiers != null)
        {
            mythicModifiers = new Dictionary<string, int>(item.mythicModifiers);
        }

        // The checksum is copied, not recomputed, so the copy passes CompareChecksum exactly when
        // the source would.
        checksum = item.checksum;
    }

    private ProtectedInt32 CalculateChecksum()
    {
        // Sum of id, cost, the constant 1337 and every value in the four dictionaries, e.g. id 2,
        // cost 10 and stats {AttackMin 5, AttackMana 100} give 1454; keys and other fields do not
        // count.
        ProtectedInt32 value = new ProtectedInt32(id + cost + 1337);
        foreach (KeyValuePair<MainStat, int> stat in stats)
        {
            value += stat.Value;
        }

        foreach (KeyValuePair<string, int> stat in specialStats)
        {
            value += stat.Value;
        }

        foreach (KeyValuePair<string, int> stat in statModifiers)
        {
            value += stat.Value;
        }

        foreach (KeyValuePair<string, int> stat in mythicModifiers)
        {
            value += stat.Value;
        }

        return value;
    }

    public void InitChecksum()
    {
        checksum = CalculateChecksum();
    }

    public bool CompareChecksum()
    {
        ProtectedInt32 value = CalculateChecksum();
        if (checksum == value)
        {
            return true;
        }
        else
        {
            Debug.Log("Checksum does not match for item " + title);
            Debug.Log("checksum: " + checksum + ", value: " + value);
            return false;
        }
    }

    public void GrantStatGrowth(Dictionary<MainStat, int> increasedStats)
    {
        foreach (KeyValuePair<MainStat, int> stat in increasedStats)
        {
            // Zero increases add no new keys, e.g. stats {AttackMin 5} plus {AttackMin 3,
            // AttackMana 0} gives {AttackMin 8}.
            if (stat.Value == 0)
            {
                continue;
            }

            if (stats.ContainsKey(stat.Key))
            {
                stats[stat.Key] += stat.Value;
            }
            else
            {
                stats[stat.Key] = stat.Value;
            }
        }

        // Re-stores the checksum so the new totals still pass CompareChecksum.
        InitChecksum();
    }

    public void GrantStatModifier(Dictionary<string, int> increasedStats)
    {
        // Same merge as GrantStatGrowth, applied to statModifiers.
        foreach (KeyValuePair<string, int> stat in increasedStats)
        {
            if (stat.Value == 0)
            {
                continue;
            }

            if (statModifiers.ContainsKey(stat.Key))
            {
                statModifiers[stat.Key] += stat.Value;
            }
            else
            {
                statModifiers[stat.Key] = stat.Value;
            }
        }

        InitChecksum();
    }

    public void ReturnToPreviousPosition()
    {
        // Moving back also records the slot being left, so a second call returns to it.
        if (_previousInventoryPosition >= 0)
        {
            InventoryPosition = _previousInventoryPosition;
        }
    }
}
