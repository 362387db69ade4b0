/*
 * Keeps one Unity-wide catalogue of passive Item definitions, split into a general list and a
 * champion list, both built in code. The first instance to wake claims the static Instance,
 * survives scene loads and fills both lists; any later copy destroys itself. Lookups match on
 * exact title, checking the general list before the champion list. Random picks draw from one of
 * the two lists after removing excluded titles, and which list is used depends on the first
 * excluded title. Every entry has InitChecksum called once its list has been built.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemPassiveDatabase : MonoBehaviour
{
    /// <summary>
    /// Assigned only in Awake, so it stays null until the first instance wakes; code that reads it
    /// from another Awake depends on Unity's script execution order.
    /// </summary>
    public static ItemPassiveDatabase Instance;

    /// <summary>
    /// Replaced with a freshly built list in Awake, so any entries set in the Inspector are
    /// discarded.
    /// </summary>
    public List<Item> items;
    public List<Item> championPassives;

    private void Awake()
    {
        // A second instance, for example from reloading the scene that holds this object, is
        // destroyed. The return keeps it from overwriting Instance and rebuilding the lists.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        // Keeps the surviving instance alive across scene changes so Instance never points to a
        // destroyed object.
        DontDestroyOnLoad(gameObject);
        // Both builds must finish before any lookup, because GetItemBase and the random picks read
        // both lists.
        BuildDatabase();
        BuildChampionDatabase();
    }

    /// <summary>
    /// Matching is exact and case-sensitive string equality. If a title existed in both lists, the
    /// general entry would win. "Sharp" returns id 0, "Heart of Fire" returns id 14, and an unknown
    /// title returns null.
    /// </summary>
    public Item GetItemBase(string itemName)
    {
        Item item = items.Find(item => item.title == itemName);
        if (item != null)
        {
            return item;
        }
        item = championPassives.Find(item => item.title == itemName);
        return item;
    }

    public Item GetRandomPassiveItem()
    {
        // The int overload of Random.Range excludes its upper bound, so with 13 items the index
        // falls in 0..12. The list must not be empty, because Range(0, 0) yields 0 and items[0]
        // would be out of range.
        int randomIndex = Random.Range(0, items.Count);
        return items[randomIndex];
    }

    /// <summary>
    /// Only excludeList[0] chooses the pool. With ["Heart of Fire", "Sharp"], the pool is the
    /// champion list, and the result is Heart of Darkness or Heart of Thunder. With ["Sharp",
    /// "Heart of Fire"], the pool stays general, so no champion passive can be returned.
    /// </summary>
    public Item GetRandomPassiveItem(List<string> excludeList)
    {
        // Copying the list means the RemoveAll calls below leave the shared items list untouched.
        // The Item objects themselves are the same references.
        List<Item> filteredItems = new List<Item>(items);

        // The Count check comes first so that excludeList[0] is never read from an empty list; &&
        // stops evaluation when Count is 0.
        if (excludeList.Count > 0 && championPassives.Any(item => item.title == excludeList[0]))
        {
            filteredItems = new List<Item>(championPassives);
        }

        foreach (string itemName in excludeList)
        {
            // RemoveAll drops every entry with that title. Titles repeated in excludeList, or
            // titles not in the pool, change nothing.
            filteredItems.RemoveAll(item => item.title == itemName);
        }

        if (filteredItems.Count == 0)
        {
            // This happens when every title in the chosen pool is excluded, for example all three
            // champion titles. Callers must handle a null result.
            return null;
        }

        // Same exclusive upper bound as above. The count is at least 1 here because the empty case
        // has already returned.
        int randomIndex = Random.Range(0, filteredItems.Count);
        return filteredItems[randomIndex];
    }

    /// <summary>
    /// Searches the champion list only, so a general title such as "Sharp" returns null here even
    /// though GetItemBase would find it.
    /// </summary>
    public Item GetChampionPassive(string itemName)
    {
        return championPassives.Find(item => item.title == itemName);
    }


    /// <summary>
    /// Builds 13 general passives with ids 0 through 12. Every main stat is 0 in every entry.
    /// Entries that carry extra effects pass a string-keyed dictionary of ints, and the rest use
    /// the constructor form without it. Effect values are plain integers and can be negative, as in
    /// Reckless's damageReduction of -25 alongside damageIncrease of 50.
    /// </summary>
    private void BuildDatabase()
    {
        items = new List<Item>()
        {
            new Item(0, "helmet_veteran", "Sharp", "Passive", "None", 0, 0, new Dictionary<MainStat, int>
            {
                {MainStat.Stamina, 0},
                {MainStat.Wisdom, 0},
                {MainStat.Intelligence, 0},
                {MainStat.Strength, 0},
                {MainStat.Dexterity, 0},
                {MainStat.Speed, 0},
                {MainStat.Weight, 0}
            }, new Dictionary<string, int>
            {
                {"critChance", 10 }
            }, DamageType.Physical),
            new Item(1, "helmet_veteran", "Berserker", "Passive", "None", 0, 0, new Dictionary<MainStat, int>
            {
                {MainStat.Stamina, 0},
                {MainStat.Wisdom, 0},
                {MainStat.Intelligence, 0},
                {MainStat.Strength, 0},
                {MainStat.Dexterity, 0},
                {MainStat.Speed, 0},
                {MainStat.Weight, 0}
            }, DamageType.Physical),
            new Item(2, "helmet_veteran", "Quick Learner", "Passive", "None", 0, 0, new Dictionary<MainStat, int>
            {
                {MainStat.Stamina, 0},
                {MainStat.Wisdom, 0},
                {MainStat.Intelligence, 0},
                {MainStat.Strength, 0},
                {MainStat.Dexterity, 0},
                {MainStat.Speed, 0},
                {MainStat.Weight, 0}
            }, DamageType.Physical),
            new Item(3, "helmet_veteran", "Prodigy", "Passive", "None", 0, 0, new Dictionary<MainStat, int>
            {
                {MainStat.Stamina, 0},
                {MainStat.Wisdom, 0},
                {MainStat.Intelligence, 0},
                {MainStat.Strength, 0},
                {MainStat.Dexterity, 0},
                {MainStat.Speed, 0},
                {MainStat.Weight, 0}
            }, DamageType.Physical),
            new Item(4, "helmet_veteran", "Hot Tempered", "Passive", "None", 0, 0, new Dictionary<MainStat, int>
            {
                {MainStat.Stamina, 0},
                {MainStat.Wisdom, 0},
                {MainStat.Intelligence, 0},
                {MainStat.Strength, 0},
                {MainStat.Dexterity, 0},
                {MainStat.Speed, 0},
                {MainStat.Weight, 0}
            }, new Dictionary<string, int>
            {
                { "chanceToBurn", 5 }
            }, DamageType.Physical),
            new Item(5, "helmet_veteran", "Cold Blooded", "Passive", "None", 0, 0, new Dictionary<MainStat, int>
            {
                {MainStat.Stamina, 0},
                {MainStat.Wisdom, 0},
                {MainStat.Intelligence, 0},
                {MainStat.Strength, 0},
                {MainStat.Dexterity, 0},
                {MainStat.Speed, 0},
                {MainStat.Weight, 0}
            }, new Dictionary<string, int>
            {
                { "chanceToFreeze", 5 }
            }, DamageType.Physical),
            new Item(6, "helmet_veteran", "Static", "Passive", "None", 0, 0, new Dictionary<MainStat, int>
            {
                {MainStat.Stamina, 0},
                {MainStat.Wisdom, 0},
                {MainStat.Intelligence, 0},
                {MainStat.Strength, 0},
                {MainStat.Dexterity, 0},
                {MainStat.Speed, 0},
                {MainStat.Weight, 0}
            }, new Dictionary<string, int>
            {
                { "chanceToShock", 5 }
            }, DamageType.Physical),
            new Item(7, "helmet_veteran", "Wise", "Passive", "None", 0, 0, new Dictionary<MainStat, int>
            {
                {MainStat.Stamina, 0},
                {MainStat.Wisdom, 0},
                {MainStat.Intelligence, 0},
                {MainStat.Strength, 0},
                {MainStat.Dexterity, 0},
                {MainStat.Speed, 0},
                {MainStat.Weight, 0}
            }, new Dictionary<string, int>
            {
                { "manaRegenIncrease", 15 }
            }, DamageType.Physical),
            new Item(8, "helmet_veteran", "Born Defender", "Passive", "None", 0, 0, new Dictionary<MainStat, int>
            {
                {MainStat.Stamina, 0},
                {MainStat.Wisdom, 0},
                {MainStat.Intelligence, 0},
                {MainStat.Strength, 0},
                {MainStat.Dexterity, 0},
                {MainStat.Speed, 0},
                {MainStat.Weight, 0}
            }, new Dictionary<string, int>
            {
                { "blockChance", 10 }
            }, DamageType.Physical),
            new Item(9, "helmet_veteran", "Agile", "Passive", "None", 0, 0, new Dictionary<MainStat, int>
            {
                {MainStat.Stamina, 0},
                {MainStat.Wisdom, 0},
                {MainStat.Intelligence, 0},
                {MainStat.Strength, 0},
                {MainStat.Dexterity, 0},
                {MainStat.Speed, 0},
                {MainStat.Weight, 0}
            }, new Dictionary<string, int>
            {
                { "attackSpeed", 25 }
            }, DamageType.Physical),
            new Item(10, "helmet_veteran", "Fast Reflexes", "Passive", "None", 0, 0, new Dictionary<MainStat, int>
            {
                {MainStat.Stamina, 0},
                {MainStat.Wisdom, 0},
                {MainStat.Intelligence, 0},
                {MainStat.Strength, 0},
                {MainStat.Dexterity, 0},
                {MainStat.Speed, 0},
                {MainStat.Weight, 0}
            }, new Dictionary<string, int>
            {
                { "dodgeChance", 10 }
            }, DamageType.Physical),
            new Item(11, "helmet_veteran", "Alcoholic", "Passive", "None", 0, 0, new Dictionary<MainStat, int>
            {
                {MainStat.Stamina, 0},
                {MainStat.Wisdom, 0},
                {MainStat.Intelligence, 0},
                {MainStat.Strength, 0},
                {MainStat.Dexterity, 0},
                {MainStat.Speed, 0},
                {MainStat.Weight, 0}
            }, DamageType.Physical),
            new Item(12, "helmet_veteran", "Reckless", "Passive", "None", 0, 0, new Dictionary<MainStat, int>
            {
                {MainStat.Stamina, 0},
                {MainStat.Wisdom, 0},
                {MainStat.Intelligence, 0},
                {MainStat.Strength, 0},
                {MainStat.Dexterity, 0},
                {MainStat.Speed, 0},
                {MainStat.Weight, 0}
            }, new Dictionary<string, int>
            {
                { "damageReduction", -25 },
                { "damageIncrease", 50 }
            }, DamageType.Physical)
        };

        // Runs only after the whole list exists, so each item is fully constructed before
        // InitChecksum is called on it.
        foreach (Item item in items)
        {
            item.InitChecksum();
        }
    }

    private void BuildChampionDatabase()
    {
        // Champion ids continue at 13 through 15, after the general ids 0 through 12, so ids stay
        // distinct across both lists.
        championPassives = new List<Item>()
        {
            new Item(13, "helmet_veteran", "Heart of Darkness", "Passive", "None", 0, 0, new Dictionary<MainStat, int>
            {
                {MainStat.Stamina, 0},
                {MainStat.Wisdom, 0},
                {MainStat.Intelligence, 0},
                {MainStat.Strength, 0},
                {MainStat.Dexterity, 0},
                {MainStat.Speed, 0},
                {MainStat.Weight, 0}
            }, DamageType.Physical),
            new Item(14, "helmet_veteran", "Heart of Fire", "Passive", "None", 0, 0, new Dictionary<MainStat, int>
            {
                {MainStat.Stamina, 0},
                {MainStat.Wisdom, 0},
                {MainStat.Intelligence, 0},
                {MainStat.Strength, 0},
                {MainStat.Dexterity, 0},
                {MainStat.Speed, 0},
                {MainStat.Weight, 0}
            }, DamageType.Physical),
            new Item(15, "helmet_veteran", "Heart of Thunder", "Passive", "None", 0, 0, new Dictionary<MainStat, int>
            {
                {MainStat.Stamina, 0},
                {MainStat.Wisdom, 0},
                {MainStat.Intelligence, 0},
                {MainStat.Strength, 0},
                {MainStat.Dexterity, 0},
                {MainStat.Speed, 0},
                {MainStat.Weight, 0}
            }, DamageType.Physical)
        };

        // Same step as for the general list: each champion passive gets InitChecksum after the
        // list is complete.
        foreach (Item item in championPassives)
        {
            item.InitChecksum();
        }
    }
}
