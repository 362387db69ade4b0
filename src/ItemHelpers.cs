using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The item rules: lookup and creation at a rarity, the shop and loot tables per biome and shop
/// tier, prices, the forge (upgrades, modifiers, mythril) and the growth an advanced class item
/// requires. Item data comes from ItemDatabase (and ItemOrcDatabase for enemy gear), sets and
/// class tables from DwarfDatabase, artifacts from ArtifactDatabase.
/// </summary>
public class ItemHelpers : MonoBehaviour
{
    public static ItemHelpers Instance;

    // Rarity order. value + 1 is an item's forge points (ForgeManager.GetRarityFromPoints) and an
    // artifact's level (ArtifactDatabase.CreateNewArtifact).
    public static Dictionary<string, int> rarityValues = new Dictionary<string, int>
    {
        { "normal", 0 }, { "good", 1 }, { "rare", 2 }, { "epic", 3 }, { "legendary", 4 }, { "mythic", 5 }
    };

    // Found everywhere, at every shop tier.
    public static List<string> basicItems = new List<string>
    {
        "Leather Helmet", "Leather Shoulders", "Copper Helmet", "Copper Shoulders", "Knight Helmet", "Knight Shoulders",
        "Steel Helmet", "Red Steel Shoulders", "Wizard Hat", "Cloth Shoulders", "Divine Crown", "Divine Shoulders",
        "Wooden Bow", "Wooden Spear", "Wooden Shield", "Pike", "Wizard Staff", "Divine Staff", "Battle Axe", "Cleaver",
        "Warhammer",
    };

    // Per biome, the items each shop tier unlocks: index 0 is tier 1; tier 17 is the last that adds any.
    public static List<List<string>> itemsForest = new List<List<string>>
    {
        new List<string> { "Shamanic Mask", "Shamanic Shoulders", "Shamanic Staff" },
        new List<string> { "Banner of Death", "Orchammer" },
        new List<string> { "Banner of War" },
        new List<string> { "Helmet of the Sun Archer", "Quiver of the Sun Archer" },
        new List<string> { "Quiver of Blight" },
        new List<string>(),
        new List<string> { "Spirit of the Kakapo" },
        new List<string>(),
        new List<string> { "Druid Cowl", "Druid Shoulderpads" },
        new List<string>(),
        new List<string> { "Oakenrod" },
        new List<string>(),
        new List<string> { "Scarecrow" },
        new List<string>(),
        new List<string> { "Helmet of the Boar", "Shoulders of the Boar" },
        new List<string>(),
        new List<string>(),
    };

    public static List<List<string>> itemsMountainPass = new List<List<string>>
    {
        new List<string> { "Helmet of War", "Shoulders of War" },
        new List<string> { "Reinforced Shield" },
        new List<string> { "Hammer of Wrath", "Helmet of Wrath", "Shoulders of Wrath" },
        new List<string> { "Bow of Wrath" },
        new List<string> { "Dwarven Helmet", "Dwarven Cloak" },
        new List<string> { "Dwarven Dual Axe" },
        new List<string> { "Bulwark" },
        new List<string> { "Golden Spear", "Golden Shield" },
        new List<string> { "Golden Knight Helmet", "Golden Pauldrons" },
        new List<string> { "Iron Mace" },
        new List<string> { "Banner of Courage" },
        new List<string> { "Centurion Helmet", "Centurion Mantle" },
        new List<string>(),
        new List<string> { "Centurion Banner" },
        new List<string>(),
        new List<string>(),
        new List<string> { "Savior" },
    };

    public static List<List<string>> itemsCave = new List<List<string>>
    {
        new List<string> { "Black Mage Hood", "Black Mage Shoulders", "Orcish Staff of Fire" },
        new List<string> { "Dark Helmet", "Dark Quiver" },
        new List<string> { "Dark Bow" },
        new List<string> { "Assassins Mask", "Assassins Shoulders" },
        new List<string> { "Assassins Blade", "Assassins Razor" },
        new List<string> { "Elite Helmet", "Elite Shoulders" },
        new List<string> { "Elite Dagger", "Elite Dirk" },
        new List<string>(),
        new List<string> { "Explosive Quiver" },
        new List<string> { "Emberstrike", "Flamefang" },
        new List<string>(),
        new List<string> { "Crimson Visage", "Crimson Shoulderguards" },
        new List<string>(),
        new List<string> { "Night Hood", "Night Shoulders" },
        new List<string>(),
        new List<string>(),
        new List<string>(),
    };

    public static List<List<string>> itemsRuins = new List<List<string>>
    {
        new List<string> { "Orcish Staff of Thunder" },
        new List<string> { "Electric Staff" },
        new List<string>(),
        new List<string> { "Djinn Headcover", "Djinn Shoulderwraps" },
        new List<string>(),
        new List<string> { "Djinn Staff" },
        new List<string> { "Warblade" },
        new List<string>(),
        new List<string> { "Titan Faceguard", "Titan Shoulderguards" },
        new List<string> { "Storm Cowl", "Storm Shoulders" },
        new List<string>(),
        new List<string> { "Stormforge" },
        new List<string> { "Banner of Hope" },
        new List<string>(),
        new List<string>(),
        new List<string> { "Bone Dome", "Tailpipe Shoulders" },
        new List<string>(),
    };

    public static List<List<string>> itemsGlacier = new List<List<string>>
    {
        new List<string> { "Frostsinger" },
        new List<string>(),
        new List<string> { "Moonlight Hood", "Moonlight Quiver" },
        new List<string>(),
        new List<string> { "White Reavers Hood", "White Reavers Cape" },
        new List<string> { "White Demise" },
        new List<string> { "Benediction" },
        new List<string> { "Glacial Crown", "Glacial Pauldrons" },
        new List<string>(),
        new List<string>(),
        new List<string>(),
        new List<string>(),
        new List<string> { "Holy Crown", "Holy Mantle" },
        new List<string> { "Holy Casque", "Holy Spaulders" },
        new List<string>(),
        new List<string>(),
        new List<string>(),
    };

    // The loot of each chieftain, as EnemyDatabase.GetRareOrcForLevel gives it.
    private static readonly Dictionary<EnemyDatabase.RareOrc, List<string>> RareOrcLoot = new Dictionary<EnemyDatabase.RareOrc, List<string>>
    {
        { EnemyDatabase.RareOrc.HealingRain, new List<string> { "Staff of Water" } },
        { EnemyDatabase.RareOrc.ChainHeal, new List<string> { "Oakenrod" } },
        { EnemyDatabase.RareOrc.Barrier, new List<string> { "Bastion" } },
        { EnemyDatabase.RareOrc.Shieldwall, new List<string> { "Bulwark" } },
        { EnemyDatabase.RareOrc.PiercingArrow, new List<string> { "Bow of the Sun Archer" } },
        { EnemyDatabase.RareOrc.StaggeringShot, new List<string> { "Moonlight Bow" } },
        { EnemyDatabase.RareOrc.Bloodseeker, new List<string> { "White Death" } },
        { EnemyDatabase.RareOrc.Kugelblitz, new List<string> { "Stormforge" } },
        { EnemyDatabase.RareOrc.Tornado, new List<string> { "Staff of Thunder" } },
        { EnemyDatabase.RareOrc.Earthquake, new List<string> { "Worldbreaker" } },
        { EnemyDatabase.RareOrc.CommandCharge, new List<string> { "Centurion Banner" } },
        { EnemyDatabase.RareOrc.Pyromaniac, new List<string> { "Serpent Staff" } },
        { EnemyDatabase.RareOrc.Eruption, new List<string> { "Staff of Fire" } },
        { EnemyDatabase.RareOrc.ChakramThrow, new List<string> { "Solstice", "Equinox" } },
        { EnemyDatabase.RareOrc.VoidSlash, new List<string> { "Void Sword" } },
        { EnemyDatabase.RareOrc.Blizzard, new List<string> { "Winter" } },
    };

    // A biome's special items are the loot of its own chieftains (EnemyDatabase.rareBiomeOrcs).
    // Ordinary orcs never drop them; the biome's shop sells them once that chieftain can appear.
    public static List<string> specialItemsForest = SpecialItemsOf(MainManager.Biome.Forest);
    public static List<string> specialItemsMountainPass = SpecialItemsOf(MainManager.Biome.MountainPass);
    public static List<string> specialItemsCave = SpecialItemsOf(MainManager.Biome.Cave);
    public static List<string> specialItemsRuins = SpecialItemsOf(MainManager.Biome.Ruins);
    public static List<string> specialItemsGlacier = SpecialItemsOf(MainManager.Biome.Glacier);

    // The stat modifiers the forge offers in each biome (names of SecondaryStat).
    public static Dictionary<MainManager.Biome, List<string>> statModifierOptionsForBiome = new Dictionary<MainManager.Biome, List<string>>
    {
        { MainManager.Biome.Forest, new List<string> { "critChance", "critDamage", "dodgeChance", "healReceivedIncrease" } },
        { MainManager.Biome.MountainPass, new List<string> { "armorPenetration", "thornDamage", "chanceToBleed", "damageAgainstBleeding" } },
        { MainManager.Biome.Cave, new List<string> { "burnDamage", "chanceToBurn", "resistFire", "lifeSteal" } },
        { MainManager.Biome.Ruins, new List<string> { "magicPenetration", "manaRegen", "chanceToShock", "resistThunder" } },
        { MainManager.Biome.Glacier, new List<string> { "healIncrease", "chanceToFreeze", "resistIce", "damageReduction" } },
        { MainManager.Biome.Basic, new List<string>() },
    };

    // Roll range of each stat modifier on a normal item; it grows with rarity like the stats do.
    private static readonly Dictionary<string, (int min, int max)> StatModifierRanges = new Dictionary<string, (int min, int max)>
    {
        { "critChance", (1, 3) }, { "critDamage", (3, 8) }, { "dodgeChance", (1, 3) }, { "healReceivedIncrease", (2, 6) },
        { "armorPenetration", (2, 5) }, { "thornDamage", (1, 3) }, { "chanceToBleed", (2, 5) }, { "damageAgainstBleeding", (3, 8) },
        { "burnDamage", (5, 15) }, { "chanceToBurn", (2, 5) }, { "resistFire", (3, 8) }, { "lifeSteal", (1, 3) },
        { "magicPenetration", (2, 5) }, { "manaRegen", (1, 3) }, { "chanceToShock", (2, 5) }, { "resistThunder", (3, 8) },
        { "healIncrease", (2, 6) }, { "chanceToFreeze", (2, 5) }, { "resistIce", (3, 8) }, { "damageReduction", (1, 3) },
    };

    // The mythic modifiers (first forge of a mythic item) per biome, with their fixed values.
    // blockChance fits shields, chanceToBleed melee weapons, rangeIncrease ranged weapons; manaCost
    // is the percent Dwarf.getMaxMana takes off the ultimate's cost.
    private static readonly Dictionary<MainManager.Biome, Dictionary<string, int>> MythicOptionsForBiome = new Dictionary<MainManager.Biome, Dictionary<string, int>>
    {
        { MainManager.Biome.Forest, new Dictionary<string, int> { { "rangeIncrease", 25 }, { "critChance", 10 }, { "dodgeChance", 8 } } },
        { MainManager.Biome.MountainPass, new Dictionary<string, int> { { "chanceToBleed", 25 }, { "blockChance", 10 }, { "armorPenetration", 15 } } },
        { MainManager.Biome.Cave, new Dictionary<string, int> { { "manaCost", 15 }, { "lifeSteal", 8 }, { "chanceToBurn", 20 } } },
        { MainManager.Biome.Ruins, new Dictionary<string, int> { { "manaCost", 10 }, { "magicPenetration", 20 }, { "chanceToShock", 20 } } },
        { MainManager.Biome.Glacier, new Dictionary<string, int> { { "damageReduction", 10 }, { "chanceToFreeze", 15 }, { "healIncrease", 20 } } },
        { MainManager.Biome.Basic, new Dictionary<string, int>() },
    };

    // Passives an Eagle Talon can take (ForgeManager's beastmaster recipe): the value and damage
    // type of the off-hand items that carry them.
    public static Dictionary<string, (int value, DamageType damageType)> beastmasterOffhandPassiveOptions = new Dictionary<string, (int value, DamageType damageType)>
    {
        { "Poison Blade", (30, DamageType.Poison) },
        { "Bleeding Blade", (30, DamageType.Physical) },
        { "Burning Blade", (30, DamageType.Fire) },
        { "Frost Blade", (15, DamageType.Ice) },
        { "Static Blade", (20, DamageType.Thunder) },
        { "Mana Blade", (20, DamageType.Physical) },
        { "Epiphany", (10, DamageType.Holy) },
        { "Retaliation", (100, DamageType.Dark) },
        { "Retribution", (20, DamageType.Physical) },
        { "Thorns", (10, DamageType.Physical) },
        { "Rimu Harvest", (1, DamageType.Holy) },
    };

    // Shells a Tailpipe Shoulders can load (CannonballBehaviour.Shell), with their damage type.
    private static readonly Dictionary<string, DamageType> CannoneerShellOptions = new Dictionary<string, DamageType>
    {
        { "Corrosive Shells", DamageType.Poison },
        { "Disruptor Shells", DamageType.Dark },
        { "Explosive Shells", DamageType.Physical },
        { "Galvanic Shells", DamageType.Thunder },
        { "Incendiary Shells", DamageType.Fire },
        { "Shattering Shells", DamageType.Holy },
        { "Shrapnel Shells", DamageType.Physical },
        { "Subzero Shells", DamageType.Ice },
    };

    private const string BEASTMASTER_PLACEHOLDER = "Random Passive Beastmaster";
    private const string CANNONEER_PLACEHOLDER = "Random Passive Cannoneer";

    // The champion orcs' sets (EnemyDatabase.GetChampionOrcForLevel).
    private static readonly string[] ChampionSets = { "Umbra Set", "Dragon Set", "Sky Set" };

    private static readonly MainManager.Biome[] AllBiomes =
    {
        MainManager.Biome.Forest, MainManager.Biome.MountainPass, MainManager.Biome.Cave, MainManager.Biome.Ruins, MainManager.Biome.Glacier
    };

    private static readonly string[] RarityNames = rarityValues.OrderBy(rarity => rarity.Value).Select(rarity => rarity.Key).ToArray();

    private static readonly Dictionary<string, Color32> RarityColors = new Dictionary<string, Color32>
    {
        { "normal", new Color32(255, 255, 255, 255) },
        { "good", new Color32(66, 221, 66, 255) },
        { "rare", new Color32(64, 140, 255, 255) },
        { "epic", new Color32(182, 93, 255, 255) },
        { "legendary", new Color32(255, 157, 30, 255) },
        { "mythic", new Color32(255, 59, 59, 255) },
    };
    // Rarities outside the table ("random" on the obtainable-items pages) show grey.
    private static readonly Color32 UnknownRarityColor = new Color32(176, 176, 176, 255);

    // The stats that grow with rarity and forging; speed, weight, attack speed and mana cost do not.
    private static readonly MainStat[] ScaledStats =
    {
        MainStat.Stamina, MainStat.Wisdom, MainStat.Intelligence, MainStat.Strength, MainStat.Dexterity, MainStat.AttackMin, MainStat.AttackMax
    };

    // Each rarity step adds 20 % to the scaled stats, as an artifact's effect grows by a fifth of
    // its normal value per level (mythic is twice normal).
    private const float RARITY_STAT_STEP = 0.2f;
    // Each forge level adds 10 % of the item's stat at its rarity (at least 1).
    private const float FORGE_STAT_STEP = 0.1f;
    private const float SELL_SHARE = 0.5f;
    // Growth an advanced class item needs in each of its class attributes.
    private const int REQUIREMENT_BASE = 10;
    private const int REQUIREMENT_PER_RARITY = 5;

    // Cumulative shop odds in percent of at least good, rare, epic, legendary and mythic: each
    // starts after its tier and approaches its cap, cap * (1 - 0.8^(tier - start)).
    private static readonly string[] RolledRarities = RarityNames.Skip(1).ToArray();
    private static readonly int[] RarityStartTier = { 1, 3, 6, 10, 14 };
    private static readonly float[] RarityChanceCap = { 100f, 90f, 70f, 45f, 20f };

    private List<string> _firstRoundItems = new List<string>();

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    // ---------------------------------------------------------------- lookup and creation

    /// <summary>
    /// A new item of the catalogue entry with this title (enemy gear included), or null when there
    /// is none (artifacts, consumables). "random" rolls the rarity as ArtifactDatabase.GetArtifact.
    /// </summary>
    public Item GetItem(string title, string rarity = "random", bool forPlayer = false)
    {
        Item baseItem = ItemDatabase.Instance.GetItemBase(title);
        if (baseItem == null)
        {
            return null;
        }
        return CreateNewItem(baseItem, rarity, forPlayer);
    }

    // Enemy gear: GetItem finds the enemy catalogue's titles through ItemDatabase.GetItemBase.
    public Item GetOrcItem(string title)
    {
        return GetItem(title);
    }

    /// <summary>
    /// A fresh copy of a catalogue item at the rarity: scaled stats, no forging, and a real passive
    /// in place of the Eagle Talon's or Tailpipe Shoulders' random placeholder.
    /// </summary>
    public Item CreateNewItem(Item item, string rarity, bool forPlayer)
    {
        Item newItem = new Item(item);
        newItem.rarity = ResolveRarity(rarity, forPlayer);
        newItem.forgeLevel = 0;
        newItem.locked = false;
        newItem.statModifiers.Clear();
        newItem.mythicModifiers.Clear();
        float factor = RarityFactor(newItem.rarity);
        foreach (MainStat stat in ScaledStats)
        {
            if (item.stats.TryGetValue(stat, out int value))
            {
                newItem.stats[stat] = Mathf.RoundToInt(value * factor);
            }
        }
        if (newItem.specialStats.ContainsKey(BEASTMASTER_PLACEHOLDER))
        {
            RandomizeBeastmasterOffhand(newItem, null);
        }
        if (newItem.specialStats.ContainsKey(CANNONEER_PLACEHOLDER))
        {
            RandomizeCannoneerShoulders(newItem, null);
        }
        newItem.InitChecksum();
        return newItem;
    }

    /// <summary>
    /// The item rebuilt from the current catalogue data, keeping its rarity, forge levels,
    /// modifiers, lock and slot (artifacts keep their grown stats and counters).
    /// </summary>
    public Item ReloadItem(Item item)
    {
        if (item == null)
        {
            return null;
        }
        if (item.type == "Artifact")
        {
            Item artifact = ArtifactDatabase.Instance.GetArtifact(item.title, item.rarity);
            if (artifact == null)
            {
                return item;
            }
            if (item.stats.Count > 0)
            {
                artifact.stats = new Dictionary<MainStat, int>(item.stats);
            }
            if (item.statModifiers.Count > 0)
            {
                artifact.statModifiers = new Dictionary<string, int>(item.statModifiers);
            }
            artifact.locked = item.locked;
            artifact.InventoryPosition = item.InventoryPosition;
            artifact.InitChecksum();
            return artifact;
        }
        return RebuildItem(item, item.title);
    }

    // A Golden Shield worn with the rest of the Golden Set becomes the Golden Aegis and back.
    public Item GoldenSetUpgrade(Item item)
    {
        if (item != null && item.title == "Golden Shield")
        {
            return RebuildItem(item, "Golden Aegis");
        }
        return item;
    }

    public Item GoldenSetDowngrade(Item item)
    {
        if (item != null && item.title == "Golden Aegis")
        {
            return RebuildItem(item, "Golden Shield");
        }
        return item;
    }

    // The catalogue item of this title carrying over the old item's rarity, forge levels,
    // modifiers, lock and slot; a randomized passive survives when the title stays the same.
    private Item RebuildItem(Item item, string title)
    {
        Item baseItem = ItemDatabase.Instance.GetItemBase(title);
        if (baseItem == null)
        {
            return item;
        }
        Item rebuilt = CreateNewItem(baseItem, item.rarity, false);
        if (item.title == title && (baseItem.specialStats.ContainsKey(BEASTMASTER_PLACEHOLDER) || baseItem.specialStats.ContainsKey(CANNONEER_PLACEHOLDER)))
        {
            rebuilt.specialStats = new Dictionary<string, int>(item.specialStats);
            rebuilt.damageType = item.damageType;
        }
        for (int i = 0; i < item.forgeLevel; i++)
        {
            UpgradeItem(rebuilt);
        }
        rebuilt.statModifiers = new Dictionary<string, int>(item.statModifiers);
        rebuilt.mythicModifiers = new Dictionary<string, int>(item.mythicModifiers);
        rebuilt.locked = item.locked;
        rebuilt.InventoryPosition = item.InventoryPosition;
        rebuilt.InitChecksum();
        return rebuilt;
    }

    // The first set of DwarfDatabase.ItemSets holding the item, and how many pieces it has. The
    // Golden Aegis's "Golden Set Substitute" is the Golden Set, as DwarfHelpers.GetItemSet names it.
    public (string set, int coat) GetSetForItem(Item item)
    {
        if (item != null)
        {
            foreach (KeyValuePair<string, List<string>> set in DwarfDatabase.ItemSets)
            {
                if (set.Value.Contains(item.title))
                {
                    return (set.Key == "Golden Set Substitute" ? "Golden Set" : set.Key, set.Value.Count);
                }
            }
        }
        return ("", 0);
    }

    public bool IsChampionItem(Item item)
    {
        return item != null && ChampionSets.Any(set => DwarfDatabase.ItemSets[set].Contains(item.title));
    }

    // A weapon is an item whose type has a basic attack (shields have none).
    public bool IsWeapon(Item item)
    {
        return item != null && item.type != "Fists" && DwarfDatabase.BasicAttackInfo.ContainsKey(item.type);
    }

    // ---------------------------------------------------------------- rarity, prices, colours

    public string GetNextRarity(string rarity)
    {
        return RarityNames[Mathf.Min(RarityValue(rarity) + 1, RarityNames.Length - 1)];
    }

    // Buying price: cost times (rarity value + 1) times (forge level + 1). Consumables keep their
    // own price.
    public int GetItemTotalCost(Item item)
    {
        if (item.type == "Consumable")
        {
            return item.cost;
        }
        return item.cost * (RarityValue(item.rarity) + 1) * (item.forgeLevel + 1);
    }

    public int GetItemSellValue(Item item)
    {
        return Mathf.FloorToInt(GetItemTotalCost(item) * SELL_SHARE);
    }

    // 1 for normal up to 6 for mythic, as ForgeManager.GetRarityFromPoints reads them.
    public int GetItemForgePoints(Item item)
    {
        return RarityValue(item.rarity) + 1;
    }

    public Color GetRarityColor(string rarity)
    {
        return RarityColors.TryGetValue(rarity ?? "", out Color32 color) ? color : UnknownRarityColor;
    }

    public string GetRarityColorHex(string rarity)
    {
        return "#" + ColorUtility.ToHtmlStringRGBA(GetRarityColor(rarity));
    }

    // ---------------------------------------------------------------- shop and loot tables

    /// <summary>
    /// Cumulative odds in percent: each key is the chance of that rarity or better ("normal" is
    /// 100), so the bands normal = 100 - good, good - rare, …, mythic sum to 100.
    /// </summary>
    public Dictionary<string, float> GetRarityChanceForShopTier(int shopTier)
    {
        Dictionary<string, float> chances = new Dictionary<string, float> { { "normal", 100f } };
        for (int i = 0; i < RolledRarities.Length; i++)
        {
            int steps = shopTier - RarityStartTier[i];
            chances[RolledRarities[i]] = steps > 0 ? RarityChanceCap[i] * (1f - Mathf.Pow(0.8f, steps)) : 0f;
        }
        return chances;
    }

    /// <summary>
    /// Rolls a rarity against the shop tier's odds. Gear an enemy wears (forPlayer false) rolls one
    /// tier lower, so orcs trail the shop the player sees.
    /// </summary>
    public string GetRarityForShopTier(int shopTier, bool forPlayer)
    {
        if (!forPlayer)
        {
            shopTier = Mathf.Max(1, shopTier - 1);
        }
        Dictionary<string, float> chances = GetRarityChanceForShopTier(shopTier);
        float roll = UnityEngine.Random.Range(0f, 100f);
        for (int i = RolledRarities.Length - 1; i >= 0; i--)
        {
            if (roll < chances[RolledRarities[i]])
            {
                return RolledRarities[i];
            }
        }
        return "normal";
    }

    /// <summary>
    /// The items of one biome unlocked up to the shop tier; optionally with the everywhere items
    /// and with the biome's chieftain loot the shop sells. Basic has no items of its own.
    /// </summary>
    public List<string> GetAvailableItemListForBiome(int shopTier, MainManager.Biome biome, bool includeBasicItems = false, bool includeSpecialItems = false)
    {
        List<string> list = new List<string>();
        if (includeBasicItems)
        {
            list.AddRange(basicItems);
        }
        List<List<string>> tiers = TierListsOf(biome);
        if (tiers == null)
        {
            return list;
        }
        for (int i = 0; i < shopTier && i < tiers.Count; i++)
        {
            list.AddRange(tiers[i]);
        }
        if (includeSpecialItems)
        {
            List<EnemyDatabase.RareOrc> possible = EnemyDatabase.Instance.GetAllPossibleRareOrcsForLevel(MainManager.Instance.level);
            foreach (EnemyDatabase.RareOrc rareOrc in EnemyDatabase.rareBiomeOrcs[biome])
            {
                if (possible.Contains(rareOrc))
                {
                    list.AddRange(RareOrcLoot[rareOrc]);
                }
            }
        }
        return list.Distinct().ToList();
    }

    /// <summary>
    /// The items of every biome the clan has reached (MainManager.GetAvailableBiomes) up to the shop
    /// tier, with or without the everywhere items and the chieftain loot sold in the shops.
    /// </summary>
    public List<string> GetAvailableItemList(int shopTier, bool includeBasicItems = true, bool includeSpecialItems = false)
    {
        List<string> list = includeBasicItems ? new List<string>(basicItems) : new List<string>();
        foreach (MainManager.Biome biome in MainManager.Instance.GetAvailableBiomes())
        {
            list.AddRange(GetAvailableItemListForBiome(shopTier, biome, false, includeSpecialItems));
        }
        return list.Distinct().ToList();
    }

    /// <summary>
    /// A random item of the shop tier: battle loot comes from the current biome (with the everywhere
    /// items); a shop or recruit offer (forShop) from every biome the clan has reached, chieftain
    /// loot included; anyBiome draws from all five biomes. "random" rolls the rarity for the player.
    /// </summary>
    public Item GetRandomItemForShopTier(int shopTier, string rarity = "random", bool anyBiome = false, bool forShop = false)
    {
        IEnumerable<MainManager.Biome> biomes;
        if (anyBiome)
        {
            biomes = AllBiomes;
        }
        else if (forShop)
        {
            biomes = MainManager.Instance.GetAvailableBiomes();
        }
        else
        {
            biomes = new[] { MainManager.Instance.GetBiome() };
        }
        List<string> pool = new List<string>(basicItems);
        foreach (MainManager.Biome biome in biomes)
        {
            pool.AddRange(GetAvailableItemListForBiome(shopTier, biome, false, forShop));
        }
        string title = pool[UnityEngine.Random.Range(0, pool.Count)];
        if (rarity == "random")
        {
            rarity = GetRarityForShopTier(shopTier, true);
        }
        return CreateNewItem(ItemDatabase.Instance.GetItemBase(title), rarity, true);
    }

    /// <summary>
    /// The share of this title among the loot of its biome (the current biome for the everywhere
    /// items) at the current shop tier: the chance that a dropped item is this one.
    /// </summary>
    public float GetDropChanceForItemByTitle(string title)
    {
        MainManager.Biome biome = CheckItemBiome(title);
        if (biome == MainManager.Biome.Basic)
        {
            biome = MainManager.Instance.GetBiome();
        }
        List<string> pool = GetAvailableItemListForBiome(MainManager.Instance.shopTier, biome, true, false);
        if (pool.Count == 0)
        {
            return 0f;
        }
        return pool.Count(entry => entry == title) / (float)pool.Count;
    }

    // Chance that a slain enemy drops an item: falls from about 46 % at level 1 towards 10 % as the
    // squads grow, raised by the rune circle's extra loot.
    public float GetDropChance(int level)
    {
        float chance = 0.1f + 0.4f / (1f + level / 10f);
        chance *= 1f + RuneStat(OutOfCombatStat.extraLootGained) / 100f;
        return Mathf.Min(1f, chance);
    }

    // Items one battle can drop: one more every 20 levels, at most 6.
    public int GetMaxNumberItems(int level)
    {
        return Mathf.Min(6, 1 + level / 20);
    }

    // Chance that a slain enemy drops mythril: 1 % plus 0.02 % per level up to 5 %, raised by the
    // rune circle's battle mythril.
    public float GetMythrilDropChance(int level)
    {
        float chance = Mathf.Min(0.01f + 0.0002f * level, 0.05f);
        return chance * (1f + RuneStat(OutOfCombatStat.battleMythrilGained) / 100f);
    }

    /// <summary>
    /// A first-round shop card: an everywhere weapon or shield not offered yet this clan, of a class
    /// not offered yet while one is left, so the first cards show different classes.
    /// </summary>
    public Item GetUniqueFirstRoundItem()
    {
        List<Item> pool = basicItems.Select(title => ItemDatabase.Instance.GetItemBase(title))
            .Where(item => item != null && (IsWeapon(item) || item.type.Contains("Shield"))).ToList();
        List<Item> candidates = pool.Where(item => !_firstRoundItems.Contains(item.title)).ToList();
        if (candidates.Count == 0)
        {
            _firstRoundItems.Clear();
            candidates = pool;
        }
        List<Profession> offered = pool.Where(item => _firstRoundItems.Contains(item.title)).Select(item => item.profession).ToList();
        List<Item> newClasses = candidates.Where(item => !offered.Contains(item.profession)).ToList();
        if (newClasses.Count > 0)
        {
            candidates = newClasses;
        }
        Item chosen = candidates[UnityEngine.Random.Range(0, candidates.Count)];
        _firstRoundItems.Add(chosen.title);
        return CreateNewItem(chosen, GetRarityForShopTier(MainManager.Instance.shopTier, true), true);
    }

    public void ResetFirstRoundItems()
    {
        _firstRoundItems.Clear();
    }

    // The biome an item title is found in; Basic for the everywhere items and anything unlisted.
    public MainManager.Biome CheckItemBiome(string title)
    {
        if (basicItems.Contains(title))
        {
            return MainManager.Biome.Basic;
        }
        foreach (MainManager.Biome biome in AllBiomes)
        {
            if (TierListsOf(biome).Any(tier => tier.Contains(title)) || SpecialItemsOf(biome).Contains(title))
            {
                return biome;
            }
        }
        return MainManager.Biome.Basic;
    }

    // ---------------------------------------------------------------- forge

    /// <summary>
    /// Breaks an item into mythril and adds it to MainManager.mythrilAmount; the caller removes the
    /// item. Null when it cannot be broken down (consumables, champion items).
    /// </summary>
    public List<string> DisassembleItem(Item item)
    {
        if (item == null || item.type == "Consumable" || IsChampionItem(item))
        {
            return null;
        }
        List<string> drops = GetMythrilDropList(item);
        foreach (string rarity in drops)
        {
            MainManager.Instance.mythrilAmount[rarity] += 1;
        }
        return drops;
    }

    /// <summary>
    /// The mythril an item gives, one rarity per piece, without adding it. An item gives its forge
    /// points - 1 pieces (none for normal): the first of its own rarity, the others of a random
    /// rarity up to its own. A mythril lode gives its mythrilAmount of its rarity. The rune circle's
    /// forge mythril is the chance for each piece to come twice.
    /// </summary>
    public List<string> GetMythrilDropList(Item item)
    {
        List<string> drops = new List<string>();
        if (item == null || item.type == "Consumable" || IsChampionItem(item))
        {
            return drops;
        }
        int rarityValue = RarityValue(item.rarity);
        string rarity = RarityNames[rarityValue];
        if (item.specialStats.TryGetValue("mythrilAmount", out int amount))
        {
            drops.AddRange(Enumerable.Repeat(rarity, amount));
        }
        else
        {
            for (int i = 0; i < GetItemForgePoints(item) - 1; i++)
            {
                drops.Add(i == 0 ? rarity : RarityNames[UnityEngine.Random.Range(0, rarityValue + 1)]);
            }
        }
        float bonusChance = RuneStat(OutOfCombatStat.forgeMythrilGained) / 100f;
        if (bonusChance > 0f)
        {
            int count = drops.Count;
            for (int i = 0; i < count; i++)
            {
                if (UnityEngine.Random.value < bonusChance)
                {
                    drops.Add(drops[i]);
                }
            }
        }
        return drops;
    }

    /// <summary>
    /// One forge level up: the scaled stats gain a tenth of their value at the item's rarity (at
    /// least 1, more with the Blacksmith rune). With createCopy the item stays as it is and an
    /// upgraded copy is returned (the forge's preview); otherwise the item itself is upgraded.
    /// </summary>
    public Item UpgradeItem(Item item, bool createCopy = false)
    {
        Item target = createCopy ? new Item(item) : item;
        foreach (KeyValuePair<MainStat, int> increase in GetForgeIncrease(target))
        {
            target.stats[increase.Key] += increase.Value;
        }
        target.forgeLevel++;
        target.InitChecksum();
        return target;
    }

    // What the next forge level adds, for every stat the item has (0 where nothing grows).
    public Dictionary<MainStat, int> GetUpgradeChanges(Item item)
    {
        Dictionary<MainStat, int> increase = GetForgeIncrease(item);
        Dictionary<MainStat, int> changes = new Dictionary<MainStat, int>();
        foreach (MainStat stat in item.stats.Keys)
        {
            changes[stat] = increase.TryGetValue(stat, out int value) ? value : 0;
        }
        return changes;
    }

    private Dictionary<MainStat, int> GetForgeIncrease(Item item)
    {
        Dictionary<MainStat, int> increase = new Dictionary<MainStat, int>();
        Item baseItem = item.type == "Artifact" ? null : ItemDatabase.Instance.GetItemBase(item.title);
        if (baseItem == null)
        {
            return increase;
        }
        float step = RarityFactor(item.rarity) * FORGE_STAT_STEP * (1f + RuneStat(OutOfCombatStat.ItemEnhancementBoost) / 100f);
        foreach (MainStat stat in ScaledStats)
        {
            if (baseItem.stats.TryGetValue(stat, out int value) && value > 0 && item.stats.ContainsKey(stat))
            {
                increase[stat] = Mathf.Max(1, Mathf.RoundToInt(value * step));
            }
        }
        return increase;
    }

    /// <summary>
    /// A stat modifier for the forge: a forged item improves one of the modifiers it has; otherwise
    /// one of the current biome's options (a random biome's when fromCurrentBiome is false). The
    /// value is rolled in the option's range at the item's rarity; isMaxRoll when it hit the top.
    /// </summary>
    public (string modIdentifier, int modValue, bool isMaxRoll) GetRandomStatModifier(Item item, bool fromCurrentBiome)
    {
        List<string> options = item.statModifiers.Keys.Where(StatModifierRanges.ContainsKey).ToList();
        if (item.forgeLevel == 0 || options.Count == 0)
        {
            MainManager.Biome biome = fromCurrentBiome ? MainManager.Instance.GetBiome() : AllBiomes[UnityEngine.Random.Range(0, AllBiomes.Length)];
            options = statModifierOptionsForBiome[biome];
            if (options.Count == 0)
            {
                options = AllBiomes.SelectMany(entry => statModifierOptionsForBiome[entry]).ToList();
            }
        }
        string identifier = options[UnityEngine.Random.Range(0, options.Count)];
        float factor = RarityFactor(item.rarity);
        int min = Mathf.Max(1, Mathf.RoundToInt(StatModifierRanges[identifier].min * factor));
        int max = Mathf.Max(min, Mathf.RoundToInt(StatModifierRanges[identifier].max * factor));
        int value = UnityEngine.Random.Range(min, max + 1);
        return (identifier, value, value == max);
    }

    /// <summary>
    /// The mythic modifiers of a biome with their values; for an item only those that fit it
    /// (null lists them all).
    /// </summary>
    public Dictionary<string, int> GetAllForgeMythicOptionsForBiome(Item item, MainManager.Biome biome)
    {
        Dictionary<string, int> options = new Dictionary<string, int>();
        if (MythicOptionsForBiome.TryGetValue(biome, out Dictionary<string, int> biomeOptions))
        {
            foreach (KeyValuePair<string, int> option in biomeOptions)
            {
                if (item == null || MythicOptionFits(item, option.Key))
                {
                    options[option.Key] = option.Value;
                }
            }
        }
        return options;
    }

    // A mythic modifier of the current biome that fits the item (any biome's when none fits).
    public (string modIdentifier, int modValue) GetRandomForgeMythicUpgrade(Item item)
    {
        Dictionary<string, int> options = GetAllForgeMythicOptionsForBiome(item, MainManager.Instance.GetBiome());
        if (options.Count == 0)
        {
            foreach (MainManager.Biome biome in AllBiomes)
            {
                foreach (KeyValuePair<string, int> option in GetAllForgeMythicOptionsForBiome(item, biome))
                {
                    options.TryAdd(option.Key, option.Value);
                }
            }
        }
        KeyValuePair<string, int> chosen = options.ElementAt(UnityEngine.Random.Range(0, options.Count));
        return (chosen.Key, chosen.Value);
    }

    private bool MythicOptionFits(Item item, string option)
    {
        bool ranged = DwarfDatabase.RangeInfo.ContainsKey(item.type);
        switch (option)
        {
            case "blockChance":
                return item.type.Contains("Shield");
            case "chanceToBleed":
                return IsWeapon(item) && !ranged;
            case "rangeIncrease":
                return IsWeapon(item) && ranged;
            default:
                return true;
        }
    }

    /// <summary>
    /// Gives the Eagle Talon the named off-hand passive with its value and damage type; a name that
    /// is not an option (the random placeholder, null) picks one at random.
    /// </summary>
    public void RandomizeBeastmasterOffhand(Item item, string passiveName)
    {
        if (passiveName == null || !beastmasterOffhandPassiveOptions.ContainsKey(passiveName))
        {
            passiveName = beastmasterOffhandPassiveOptions.Keys.ElementAt(UnityEngine.Random.Range(0, beastmasterOffhandPassiveOptions.Count));
        }
        (int value, DamageType damageType) option = beastmasterOffhandPassiveOptions[passiveName];
        item.specialStats = new Dictionary<string, int> { { passiveName, option.value } };
        item.damageType = option.damageType;
    }

    /// <summary>
    /// Loads the Tailpipe Shoulders with the named shells and their damage type; a name that is not
    /// a shell picks one at random.
    /// </summary>
    public void RandomizeCannoneerShoulders(Item item, string passiveName)
    {
        if (passiveName == null || !CannoneerShellOptions.ContainsKey(passiveName))
        {
            passiveName = CannoneerShellOptions.Keys.ElementAt(UnityEngine.Random.Range(0, CannoneerShellOptions.Count));
        }
        item.specialStats = new Dictionary<string, int> { { passiveName, 1 } };
        item.damageType = CannoneerShellOptions[passiveName];
    }

    // ---------------------------------------------------------------- class requirements

    /// <summary>
    /// Advanced class items (classes with two attributes in DwarfDatabase.ProfessionAttributes) need
    /// stat growth in each attribute: 10, plus 5 per rarity step; an attribute listed twice counts
    /// twice. Empty for every other item.
    /// </summary>
    public Dictionary<MainStat, int> GetProfessionRequirements(Item item)
    {
        Dictionary<MainStat, int> requirements = new Dictionary<MainStat, int>();
        if (item == null || !DwarfDatabase.ProfessionAttributes.TryGetValue(item.profession, out List<MainStat> attributes) || attributes.Count < 2)
        {
            return requirements;
        }
        int amount = REQUIREMENT_BASE + REQUIREMENT_PER_RARITY * RarityValue(item.rarity);
        foreach (MainStat stat in attributes)
        {
            requirements[stat] = requirements.TryGetValue(stat, out int value) ? value + amount : amount;
        }
        return requirements;
    }

    /// <summary>
    /// The requirement text ("STA 10, WIS 10"; empty when there is none) and whether it is met: by
    /// the dwarf, or without one by any dwarf of the clan.
    /// </summary>
    public (bool canUse, string jobreq) GetProfessionRequirementsDisplay(Item item, Dwarf dwarf = null)
    {
        Dictionary<MainStat, int> requirements = GetProfessionRequirements(item);
        if (requirements.Count == 0)
        {
            return (true, "");
        }
        string text = string.Join(", ", requirements.Select(requirement => DwarfDatabase.AttributesToShort[requirement.Key] + " " + requirement.Value));
        bool canUse = dwarf != null
            ? MeetsRequirements(dwarf, requirements)
            : MainManager.Instance.playerDwarfs.Any(member => MeetsRequirements(member, requirements));
        return (canUse, text);
    }

    private static bool MeetsRequirements(Dwarf dwarf, Dictionary<MainStat, int> requirements)
    {
        return requirements.All(requirement => dwarf.statsGrowth[requirement.Key] >= requirement.Value);
    }

    // ---------------------------------------------------------------- helpers

    // Rarities outside the table count as normal.
    private static int RarityValue(string rarity)
    {
        return rarity != null && rarityValues.TryGetValue(rarity, out int value) ? value : 0;
    }

    private static float RarityFactor(string rarity)
    {
        return 1f + RARITY_STAT_STEP * RarityValue(rarity);
    }

    // "random" is resolved as ArtifactDatabase.GetArtifact does: normal below level 20, then rolled
    // from the shop tier.
    private string ResolveRarity(string rarity, bool forPlayer)
    {
        if (rarity != "random")
        {
            return rarity;
        }
        if (MainManager.Instance.level < 20)
        {
            return "normal";
        }
        return GetRarityForShopTier(MainManager.Instance.shopTier, forPlayer);
    }

    private static float RuneStat(OutOfCombatStat stat)
    {
        return RuneCircleManager.Instance.GetOutOfCombatStats()[stat];
    }

    private static List<List<string>> TierListsOf(MainManager.Biome biome)
    {
        switch (biome)
        {
            case MainManager.Biome.Forest: return itemsForest;
            case MainManager.Biome.MountainPass: return itemsMountainPass;
            case MainManager.Biome.Cave: return itemsCave;
            case MainManager.Biome.Ruins: return itemsRuins;
            case MainManager.Biome.Glacier: return itemsGlacier;
            default: return null;
        }
    }

    private static List<string> SpecialItemsOf(MainManager.Biome biome)
    {
        if (!EnemyDatabase.rareBiomeOrcs.TryGetValue(biome, out List<EnemyDatabase.RareOrc> rareOrcs))
        {
            return new List<string>();
        }
        return rareOrcs.SelectMany(rareOrc => RareOrcLoot[rareOrc]).ToList();
    }
}
