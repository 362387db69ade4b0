using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Catalogue of the enemy-only equipment: the gear of chieftain, elite and biome orcs
/// (ItemHelpers.GetOrcItem) and the weapons, armour and hearts of the raid bosses
/// (EnemyDatabase). ItemDatabase.GetItemBase(string) falls back to this catalogue for titles it
/// does not hold. Each entry follows the player item it is modelled on (named in the comment);
/// a boss weapon carries the ultimate its raid's damage meter lists (DPSMeter).
/// </summary>
public class ItemOrcDatabase : MonoBehaviour
{
    public static ItemOrcDatabase Instance;
    public List<Item> items = new List<Item>();

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        BuildDatabase();
    }

    /// <summary>
    /// Exact, case-sensitive title match; null when the title is not an enemy item. The catalogue's
    /// own instance is returned, so callers copy it (new Item(...)) before changing it.
    /// </summary>
    public Item GetItemBase(string itemName)
    {
        return items.Find(item => item.title == itemName);
    }

    private static Dictionary<MainStat, int> Armour(int sta, int wis, int intel, int str, int dex, int spd, int wgt)
    {
        return new Dictionary<MainStat, int>
        {
            { MainStat.Stamina, sta },
            { MainStat.Wisdom, wis },
            { MainStat.Intelligence, intel },
            { MainStat.Strength, str },
            { MainStat.Dexterity, dex },
            { MainStat.Speed, spd },
            { MainStat.Weight, wgt },
        };
    }

    private static Dictionary<MainStat, int> Weapon(int sta, int wis, int intel, int str, int dex, int spd, int wgt,
        int attackMin, int attackMax, int attackSpeed, int attackMana)
    {
        Dictionary<MainStat, int> stats = Armour(sta, wis, intel, str, dex, spd, wgt);
        stats.Add(MainStat.AttackMin, attackMin);
        stats.Add(MainStat.AttackMax, attackMax);
        stats.Add(MainStat.AttackSpeed, attackSpeed);
        stats.Add(MainStat.AttackMana, attackMana);
        return stats;
    }

    private static Dictionary<string, int> Passive(string name, int value)
    {
        return new Dictionary<string, int> { { name, value } };
    }

    void BuildDatabase()
    {
        items = new List<Item>
        {
            // Raid bosses. Trolls fight with Blade Dance, the spider with Nightfall, each wyvern
            // with its element's staff ultimate and the demon with Avatar of Fire.
            new Item(300, "sword_troll", "Trollish Warblade", "Sword (2H)", "Blade Dance", Profession.Warrior, 0,
                Weapon(40, 0, 0, 20, 0, 0, 500, 20, 30, 80, 120), DamageType.Physical),
            new Item(301, "spear_troll", "Trollish Main Spear", "Spear (main-hand)", "Blade Dance", Profession.Warrior, 0,
                Weapon(30, 0, 0, 20, 10, 2, 300, 25, 35, 100, 120), DamageType.Physical),
            new Item(302, "spear_troll_offhand", "Trollish Secondary Spear", "Spear (off-hand)", "None", Profession.Warrior, 0,
                Weapon(20, 0, 0, 10, 10, 2, 200, 10, 20, 100, 100), DamageType.Physical),
            new Item(303, "shoulders_troll_chain", "Trollish Chain Shoulders", "Shoulders", "None", Profession.All, 0,
                Armour(30, 0, 0, 10, 0, 0, 200), DamageType.Physical),
            new Item(304, "axe_troll", "Trollish Axe", "Axe (main-hand)", "Blade Dance", Profession.Warrior, 0,
                Weapon(40, 0, 0, 25, 0, 0, 400, 30, 45, 90, 120), DamageType.Physical),
            new Item(305, "helmet_troll", "Trollish Helmet", "Helmet", "None", Profession.All, 0,
                Armour(40, 0, 0, 10, 0, 0, 300), DamageType.Physical),
            new Item(306, "fang_spider", "Spider Fang", "Dagger (main-hand)", "Nightfall", Profession.Thief, 0,
                Weapon(20, 0, 0, 10, 20, 4, 100, 15, 25, 150, 150), DamageType.Poison),
            new Item(307, "heart_wyvern_flame", "Heart of the Flame Wyvern", "Fire Staff (2H)", "Eruption", Profession.Mage, 0,
                Weapon(30, 10, 20, 0, 0, 0, 1000, 20, 30, 60, 150), DamageType.Fire),
            new Item(308, "heart_wyvern_ice", "Heart of the Ice Wyvern", "Ice Staff (2H)", "Avalanche", Profession.Mage, 0,
                Weapon(35, 15, 20, 0, 0, 0, 1000, 20, 30, 50, 150), DamageType.Ice),
            new Item(309, "heart_wyvern_storm", "Heart of the Storm Wyvern", "Thunder Staff (2H)", "Thunderstorm", Profession.Mage, 0,
                Weapon(40, 15, 25, 0, 0, 0, 1000, 10, 40, 70, 150), DamageType.Thunder),
            new Item(310, "heart_demon_forge", "Heart of the Forge Demon", "Fire Staff (2H)", "Avatar of Fire", Profession.Mage, 0,
                Weapon(50, 20, 30, 0, 0, 0, 2000, 30, 45, 60, 200), DamageType.Fire),

            // Chieftain orcs: each weapon carries the ultimate its RareOrc is named after.
            // Shamanic Staff / Staff of Water
            new Item(320, "staff_shaman", "Shamanic Rain Staff", "Holy Staff (2H)", "Healing Rain", Profession.Priest, 160,
                Weapon(5, 10, 6, 0, 0, 2, 60, 2, 5, 70, 150), DamageType.Ice),
            // Bastion
            new Item(321, "shield_reinforced", "Reinforced Barrier Shield", "Shield", "Barrier", Profession.Knight, 200,
                Armour(16, 6, 0, 0, 4, 1, 110), Passive("blockChance", 10), DamageType.Physical),
            // Pike, with the Bleeding Blade of the sharper spears
            new Item(322, "weapon_offhand_pike", "Sharp Pike", "Spear (1H)", "None", Profession.Knight, 150,
                Weapon(16, 0, 0, 10, 4, 3, 150, 6, 10, 100, 100), Passive("Bleeding Blade", 20), DamageType.Physical),
            // Dark Bow / Bow of the Sun Archer
            new Item(323, "bow_dark", "Dark Piercing Bow", "Bow (2H)", "Piercing Arrow", Profession.Archer, 200,
                Weapon(2, 2, 0, 0, 10, 3, 20, 12, 18, 95, 120), DamageType.Physical),
            // Dark Quiver / Quiver of Blight
            new Item(324, "quiver_blight", "Dark Poison Quiver", "Shoulders", "None", Profession.Archer, 150,
                Armour(2, 2, 0, 0, 8, 2, 10), Passive("Poison Arrows", 35), DamageType.Physical),
            // Moonlight Bow
            new Item(325, "bow_moonlight", "Dark Staggering Bow", "Bow (2H)", "Staggering Shot", Profession.Archer, 200,
                Weapon(6, 0, 6, 0, 4, 4, 20, 14, 18, 110, 60), DamageType.Physical),
            // Moonlight Quiver
            new Item(326, "quiver_moonlight", "Dark Ice Quiver", "Shoulders", "None", Profession.Archer, 150,
                Armour(4, 0, 6, 0, 4, 4, 10), Passive("Ice Arrows", 20), DamageType.Physical),
            // Elite Dirk with the Assassins Razor's poison
            new Item(327, "weapon_offhand_dagger_elite", "Elite Poison Dirk", "Dagger (off-hand)", "None", Profession.Thief, 250,
                Weapon(10, 0, 0, 5, 10, 4, 35, 6, 8, 250, 100), Passive("Poison Blade", 30), DamageType.Physical),
            // Orcish Staff of Thunder / Staff of Thunder
            new Item(328, "staff_thunder_orc", "Orcish Tornado Staff", "Thunder Staff (2H)", "Tornado", Profession.Mage, 200,
                Weapon(8, 2, 6, 0, 6, 0, 50, 1, 10, 75, 150), DamageType.Thunder),
            // Worldbreaker
            new Item(329, "weapon_hammer_rune", "Orcish Worldbreaker", "Hammer (2H)", "Earthquake", Profession.Warrior, 400,
                Weapon(20, 4, 0, 10, 0, 2, 350, 14, 21, 80, 150), DamageType.Physical),
            // Serpent Staff
            new Item(330, "staff_serpent", "Orcish Pyro Staff", "Ember Staff (2H)", "Pyromaniac", Profession.Mage, 300,
                Weapon(6, 6, 6, 0, 0, 2, 50, 2, 3, 80, 180), DamageType.Fire),
            // Orcish Staff of Fire / Staff of Fire
            new Item(331, "staff_fire_orc", "Orcish Eruption Staff", "Fire Staff (2H)", "Eruption", Profession.Mage, 200,
                Weapon(6, 4, 4, 0, 4, 0, 50, 5, 8, 60, 200), DamageType.Fire),
            // Winter
            new Item(332, "staff_winter", "Orcish Staff of Winter", "Ice Staff (2H)", "Blizzard", Profession.Mage, 250,
                Weapon(6, 7, 4, 0, 0, 0, 70, 7, 10, 40, 300), DamageType.Ice),
            // White Reavers Hood and Cape, worn by the glacier orcs
            new Item(333, "helmet_white_reaver", "White Orc Helmet", "Helmet", "None", Profession.All, 200,
                Armour(8, 0, 0, 4, 6, 2, 80), DamageType.Physical),
            new Item(334, "shoulders_white_reaver", "White Orc Shoulders", "Shoulders", "None", Profession.All, 180,
                Armour(6, 0, 0, 4, 4, 2, 50), DamageType.Physical),

            // Elite orcs (Reaper and Warlock): their class sets.
            new Item(340, "scythe_reaper", "Orcish Crimson Scythe", "Scythe (2H)", "Harvest", Profession.Reaper, 700,
                Weapon(10, 0, 10, 10, 6, 2, 75, 7, 11, 95, 120), DamageType.Dark),
            new Item(341, "helmet_warlock", "Orcish Night Hood", "Helmet", "None", Profession.Warlock, 560,
                Armour(3, 3, 6, 0, 6, 2, 10), DamageType.Physical),
            new Item(342, "shoulders_warlock", "Orcish Night Shoulders", "Shoulders", "None", Profession.Warlock, 420,
                Armour(2, 2, 6, 0, 4, 1, 15), DamageType.Physical),
            new Item(343, "staff_warlock", "Orcish Nightstaff", "Dark Staff (2H)", "Nightmare", Profession.Warlock, 700,
                Weapon(4, 4, 8, 0, 7, 2, 100, 7, 11, 60, 200), DamageType.Dark),

            // Biome orcs (level 150 and up).
            // Cleaver / Battle Axe
            new Item(350, "weapon_cleaver", "Skullsplitter", "Axe (2H)", "Execute", Profession.Warrior, 300,
                Weapon(16, 0, 0, 12, 4, 4, 250, 8, 16, 110, 100), DamageType.Physical),
            new Item(351, "helmet_war", "Strong White Orc Helmet", "Helmet", "None", Profession.All, 260,
                Armour(14, 0, 0, 8, 4, 1, 140), DamageType.Physical),
            new Item(352, "shoulders_war", "Strong White Orc Shoulders", "Shoulders", "None", Profession.All, 240,
                Armour(10, 0, 0, 6, 3, 1, 100), DamageType.Physical),
            // Frostsinger
            new Item(353, "staff_frostsinger", "Orcish Staff of Frost", "Ice Staff (2H)", "Avalanche", Profession.Mage, 250,
                Weapon(4, 6, 6, 0, 0, 0, 50, 5, 9, 35, 150), DamageType.Ice),
            // Divine Staff
            new Item(354, "staff_priest", "Acolyte Staff", "Holy Staff (2H)", "Stossgebet", Profession.Priest, 250,
                Weapon(8, 8, 4, 2, 0, 2, 80, 3, 6, 60, 100), DamageType.Holy),
            // Emberstrike and Flamefang
            new Item(355, "weapon_dagger_emberstrike", "Firefang", "Dagger (main-hand)", "Meteor Strike", Profession.Thief, 300,
                Weapon(8, 0, 8, 3, 8, 4, 35, 8, 10, 250, 80), DamageType.Fire),
            new Item(356, "weapon_offhand_dagger_flamefang", "Burning Blade Dagger", "Dagger (off-hand)", "None", Profession.Thief, 300,
                Weapon(8, 0, 8, 3, 8, 4, 35, 8, 10, 250, 100), Passive("Burning Blade", 30), DamageType.Fire),
            // Dark Bow and the archer quivers
            new Item(357, "bow_dark", "Bone Bow", "Bow (2H)", "Arrowgance", Profession.Archer, 250,
                Weapon(4, 0, 0, 0, 10, 4, 30, 12, 16, 90, 100), DamageType.Physical),
            new Item(358, "quiver_sun_archer", "Dark Fire Quiver", "Shoulders", "None", Profession.Archer, 150,
                Armour(4, 2, 6, 0, 4, 3, 10), Passive("Fire Arrows", 35), DamageType.Physical),
        };
    }
}
