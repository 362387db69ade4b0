/*
 * Holds a fixed, in-code catalogue of item definitions in a scene-surviving singleton and answers
 * lookups against it by numeric id or by title. When the first copy of the component wakes up,
 * Awake registers it as the shared instance, keeps its GameObject alive across scene loads and
 * fills the list through BuildDatabase; any later copy destroys its own GameObject before touching
 * that state. Both lookups scan the same `items` list in order and return the first match. A title
 * that misses here is passed on to ItemOrcDatabase's instance, so name lookups can reach a second
 * catalogue while id lookups stay within this one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A MonoBehaviour, so Unity creates it and calls Awake. Lookups are only useful after the
/// surviving instance's Awake has run BuildDatabase. Until then `items` holds whatever Unity
/// deserialized, or the empty list from the field initializer.
/// </summary>
public class ItemDatabase : MonoBehaviour
{
    /// <summary>
    /// Shared handle to the one surviving component. Awake sets it once on the first instance and
    /// never clears it. It stays null until that Awake runs, so a script that reads it from its own
    /// Awake can see null, because Unity does not guarantee Awake order across objects unless
    /// execution order is configured.
    /// </summary>
    public static ItemDatabase Instance;
    /// <summary>
    /// Public, so Unity serializes it and shows it in the Inspector. Any entries edited there are
    /// thrown away, because BuildDatabase assigns a brand-new list in Awake. The empty list from
    /// the initializer only matters before Awake. Both GetItemBase overloads read this field and
    /// depend on its order for which match wins.
    /// </summary>
    public List<Item> items = new List<Item>();

    /// <summary>
    /// Singleton guard followed by one-time setup. Every later copy of the component, for example
    /// one placed in a scene that is loaded again, arrives here with Instance already set and
    /// removes itself. The first copy claims Instance, survives scene changes and builds the
    /// catalogue exactly once for the life of the game session.
    /// </summary>
    void Awake()
    {
        // A non-null Instance means an earlier component already owns the catalogue. This copy
        // must not overwrite the static field or rebuild the list, because other scripts may
        // already hold the original.
        if (Instance != null)
        {
            // Destroys the whole GameObject, not just this component. Any other components placed
            // on the same object as a duplicate database go with it. Unity defers the actual
            // destruction to the end of the frame, which is why the method still has to exit
            // explicitly.
            Destroy(gameObject);
            // Without this early exit the duplicate would fall through and replace Instance with
            // an object that is about to be destroyed. It would also call DontDestroyOnLoad and
            // rebuild a list nobody keeps.
            return;
        }

        // Claims the singleton before building. As a result, Instance is already set while
        // BuildDatabase runs, and stays set if that build throws.
        Instance = this;
        // Keeps this GameObject alive across scene loads so Instance keeps pointing at a living
        // object. Unity applies this only to root objects, so the component needs to sit on a
        // GameObject without a parent for the call to take effect.
        DontDestroyOnLoad(gameObject);
        // Fills `items` here in Awake rather than in Start. This way, scripts that look items up
        // from their own Start find the catalogue complete, since every Awake in a scene runs
        // before any Start.
        BuildDatabase();
    }

    /// <summary>
    /// Looks an item up by the `id` field of each entry in `items`. The search is a plain linear
    /// scan, so its cost grows with the catalogue. Unlike the title lookup, a miss here does not
    /// consult any other database.
    /// </summary>
    public Item GetItemBase(int id)
    {
        // List.Find walks the list from the front and returns the first entry whose id equals the
        // argument. It returns default(Item) when nothing matches, and that includes lookups made
        // before BuildDatabase has run. If two entries share an id, only the earlier one is ever
        // returned. Callers need to check the result before using it.
        return items.Find(item => item.id == id);
    }
    
    /// <summary>
    /// Looks an item up by exact title, first in this catalogue and then in ItemOrcDatabase's
    /// catalogue. Titles found here take precedence: an item with the same title in the second
    /// catalogue can never be reached through this method.
    /// </summary>
    public Item GetItemBase(string itemName)
    {
        // String equality in C# is ordinal and case-sensitive, so "Pike" matches but "pike" or
        // "Pike " does not. As with the id lookup, the first entry in list order wins when titles
        // repeat. A null itemName matches only entries whose title is itself null.
        Item item = items.Find(item => item.title == itemName);
        
        // Runs only on a miss here, and passes the same name on to ItemOrcDatabase's instance.
        // Name lookups that fail locally therefore need ItemOrcDatabase.Instance to be set by
        // then. Whatever that call returns, including a miss, becomes this method's result.
        if (item == null)
            item = ItemOrcDatabase.Instance.GetItemBase(itemName);
        
        // Either the local match, or whatever the second catalogue produced for the same title.
        // Callers cannot tell from the returned value which catalogue it came from.
        return item;
    }

    /// <summary>
    /// Replaces `items` with the complete hard-coded catalogue. The old list object is dropped
    /// rather than cleared, so code still holding a reference to it keeps seeing the old contents.
    /// Called only from Awake on the surviving instance, so the list is built once per session.
    /// </summary>
    void BuildDatabase()
    {
        // Each entry passes, in order: a leading integer, four strings, a Profession, another
        // integer and a MainStat-to-int dictionary, then optionally a string-to-int dictionary,
        // then a DamageType. In this list the leading integers run from 0 to 155 in list order.
        // The stat dictionaries do not all hold the same keys. Helmet and shoulder entries carry
        // seven stats, while weapons add AttackMin, AttackMax and AttackSpeed, and only some add
        // AttackMana. A few shields carry AttackMana with no attack range, so code reading these
        // dictionaries must handle absent keys. Literals like 070, 04, 05 and 00 are plain decimal
        // in C#, meaning 70, 4, 5 and 0. Repeating a key inside one dictionary initializer throws
        // ArgumentException when this list is built.
        items = new List<Item>
        {
            new Item(
                0,"weapon_axe","Battle Axe","Axe (2H)","Execute",
                Profession.Warrior,110, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 16 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 12 },
                    { MainStat.Dexterity, 4 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 200 },
                    { MainStat.AttackMin, 3 },
                    { MainStat.AttackMax, 10 },
                    { MainStat.AttackSpeed, 125 },
                }, DamageType.Physical),
            new Item(
                1, "weapon_hammer","Warhammer","Hammer (2H)","Shatter",
                Profession.Warrior,140, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 16 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 10 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 250 },
                    { MainStat.AttackMin, 4 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 65 },
                }, DamageType.Physical),
            new Item(
                2, "bow_paladin","Bow of Wrath","Bow (2H)","Arrowgance",
                Profession.Archer,160, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 4 },
                    { MainStat.Wisdom, 2 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 5 },
                    { MainStat.Weight, 20 },
                    { MainStat.AttackMin, 20 },
                    { MainStat.AttackMax, 25 },
                    { MainStat.AttackSpeed, 100 },
                    { MainStat.AttackMana, 80 },
                }, DamageType.Physical),
            new Item(
                3, "helmet_paladin","Helmet of Wrath","Helmet","None",
                Profession.All,120, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 4 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 4 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 4 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 60 },
                }, DamageType.Physical),
            new Item(
                4, "shoulders_paladin","Shoulders of Wrath","Shoulders","None",
                Profession.All,100, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 4 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 4 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 4 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 30 },
                }, DamageType.Physical),
            new Item(
                5,"helmet_copper","Copper Helmet","Helmet","None",
                Profession.All,60,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 4 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 2 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 40 },
                }, DamageType.Physical),
            new Item(
                6,"helmet_knight","Knight Helmet","Helmet","None",
                Profession.All,70,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 1 },
                    { MainStat.Weight, 80 },
                }, DamageType.Physical),
            new Item(
                7,"helmet_knight_gold","Golden Knight Helmet","Helmet","None",
                Profession.All,580, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 2 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 5 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 120 },
                }, DamageType.Physical),
            new Item(
                8,"helmet_steel","Steel Helmet","Helmet","None",
                Profession.All,80,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 6 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 60 },
                }, DamageType.Physical),
            new Item(
                9,"helmet_wizard","Wizard Hat","Helmet","None",
                Profession.All,75,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 8 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 10 },
                }, DamageType.Physical),
            new Item(
                10,"shield_gold","Golden Shield","Shield","None",
                Profession.Knight,80,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 80 },
                }, new Dictionary<string, int>
                {
			        { "blockChance", 5 }
                }, DamageType.Physical),
            new Item(
                11, "shield_paladin","Bulwark","Shield","Shieldwall",
                Profession.Knight,320, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 22 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 150 },
                }, new Dictionary<string, int>
                {
			        { "blockChance", 10 }
                }, DamageType.Physical),
            new Item(
                12,"shoulders_copper","Copper Shoulders","Shoulders","None",
                Profession.All,60,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 2 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 2 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 15 },
                }, DamageType.Physical),
            new Item(
                13,"shoulders_knight","Knight Shoulders","Shoulders","None",
                Profession.All,65,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 2 },
                    { MainStat.Dexterity, 2 },
                    { MainStat.Speed, 1 },
                    { MainStat.Weight, 50 },
                }, DamageType.Physical),
            new Item(
                14,"shoulders_steel_red","Red Steel Shoulders","Shoulders","None",
                Profession.All,70,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 6 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 40 },
                }, DamageType.Physical),
            new Item(
                15,"shoulders_wizard","Cloth Shoulders","Shoulders","None",
                Profession.All,50,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 3 },
                    { MainStat.Intelligence, 6 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 5 },
                }, DamageType.Physical),
            new Item(
                16,"staff_mage","Wizard Staff","Fire Staff (2H)","Phoenix",
                Profession.Mage,105, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 6 },
                    { MainStat.Intelligence, 6 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 30 },
                    { MainStat.AttackMin, 2 },
                    { MainStat.AttackMax, 4 },
                    { MainStat.AttackSpeed, 50 },
                    { MainStat.AttackMana, 120 },
                }, DamageType.Fire),
            new Item(
                17, "weapon_banner","Banner of War","Banner (2H)","Inspire",
                Profession.Paladin,220, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 5 },
                    { MainStat.Weight, 50 },
                    { MainStat.AttackMin, 1 },
                    { MainStat.AttackMax, 2 },
                    { MainStat.AttackSpeed, 30 },
                    { MainStat.AttackMana, 160 },
                }, DamageType.Holy),
            new Item(
                18, "weapon_offhand_hammer","Hammer of Wrath","Hammer (1H)","None",
                Profession.Knight,125, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 5 },
                    { MainStat.Strength, 5 },
                    { MainStat.Dexterity, 5 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 120 },
                    { MainStat.AttackMin, 5 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 100 },
                }, new Dictionary<string, int>
                {
			        { "Retribution", 20 }
                }, DamageType.Physical),
            new Item(
                19, "weapon_offhand_spear_gold","Golden Spear","Spear (1H)","None",
                Profession.Knight,420, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 2 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 12 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 8 },
                    { MainStat.Weight, 60 },
                    { MainStat.AttackMin, 8 },
                    { MainStat.AttackMax, 10 },
                    { MainStat.AttackSpeed, 175 },
                }, new Dictionary<string, int>
                {
			        { "Bleeding Blade", 30 }
                }, DamageType.Physical),
            new Item(
                20, "weapon_sword","Warblade","Sword (2H)","Blade Dance",
                Profession.Warrior,210, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 20 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 12 },
                    { MainStat.Dexterity, 5 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 350 },
                    { MainStat.AttackMin, 3 },
                    { MainStat.AttackMax, 10 },
                    { MainStat.AttackSpeed, 110 },
                    { MainStat.AttackMana, 80 },
                }, DamageType.Physical),
            new Item(
                21, "bow_wood","Wooden Bow","Bow (2H)","None",
                Profession.Archer,35, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 2 },
                    { MainStat.Speed, 1 },
                    { MainStat.Weight, 10 },
                    { MainStat.AttackMin, 4 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 75 },
                }, DamageType.Physical),
            new Item(
                22, "helmet_leather","Leather Helmet","Helmet","None",
                Profession.All,30,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 3 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 1 },
                    { MainStat.Dexterity, 2 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 30 },
                }, DamageType.Physical),
            new Item(
                23, "shield_wood","Wooden Shield","Shield","None",
                Profession.Knight,35, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 30 },
                }, new Dictionary<string, int>
                {
			        { "blockChance", 5 }
                }, DamageType.Physical),
            new Item(
                24, "shoulders_leather","Leather Shoulders","Shoulders","None",
                Profession.All,30,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 2 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 2 },
                    { MainStat.Dexterity, 2 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 10 },
                }, DamageType.Physical),
            new Item(
                25, "weapon_cleaver","Cleaver","Axe (2H)","Execute",
                Profession.Warrior,120, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 5 },
                    { MainStat.Dexterity, 2 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 150 },
                    { MainStat.AttackMin, 4 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 85 },
                }, DamageType.Physical),
            new Item(
                26, "weapon_offhand_spear","Wooden Spear","Spear (1H)","None",
                Profession.Knight,30, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 3 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 3 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 10 },
                    { MainStat.AttackMin, 1 },
                    { MainStat.AttackMax, 3 },
                    { MainStat.AttackSpeed, 100 },
                }, DamageType.Physical),
            new Item(
                27, "weapon_dagger","Assassins Blade","Dagger (main-hand)","Dancing Dagger",
                Profession.Thief,160, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 3 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 5 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 10 },
                    { MainStat.AttackMin, 5 },
                    { MainStat.AttackMax, 6 },
                    { MainStat.AttackSpeed, 200 },
                    { MainStat.AttackMana, 35 },
                }, DamageType.Physical),
            new Item(
                28, "helmet_assassin","Assassins Mask","Helmet","None",
                Profession.All,150,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 5 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 2 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 5 },
                    { MainStat.Weight, 10 },
                }, DamageType.Physical),
            new Item(
                29, "shoulders_assassin","Assassins Shoulders","Shoulders","None",
                Profession.All,130,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 5 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 2 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 5 },
                }, DamageType.Physical),
            new Item(
                30, "staff_water","Staff of Water","Holy Staff (2H)","Healing Rain",
                Profession.Priest,240, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 5 },
                    { MainStat.Wisdom, 12 },
                    { MainStat.Intelligence, 8 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 60 },
                    { MainStat.AttackMin, 3 },
                    { MainStat.AttackMax, 6 },
                    { MainStat.AttackSpeed, 70 },
                    { MainStat.AttackMana, 150 },
                }, DamageType.Ice),
            new Item(
                31, "staff_priest","Divine Staff","Holy Staff (2H)","Stossgebet",
                Profession.Priest,120, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 6 },
                    { MainStat.Intelligence, 4 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 80 },
                    { MainStat.AttackMin, 2 },
                    { MainStat.AttackMax, 4 },
                    { MainStat.AttackSpeed, 60 },
                    { MainStat.AttackMana, 100 },
                }, DamageType.Holy),
            new Item(
                32, "helmet_priest","Divine Crown","Helmet","None",
                Profession.All,100,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 8 },
                    { MainStat.Intelligence, 3 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 30 },
                }, DamageType.Physical),
            new Item(
                33, "shoulders_priest","Divine Shoulders","Shoulders","None",
                Profession.All,90,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 4 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 4 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 5 },
                    { MainStat.Weight, 5 },
                }, DamageType.Physical),
            new Item(
                34, "helmet_iron","Recruit Helmet","Helmet","None",
                Profession.All,30,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                }, DamageType.Physical),
            new Item(
                35, "weapon_offhand_spear_iron","Recruit Spear","Spear (1H)","None",
                Profession.Knight,30, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                    { MainStat.AttackMin, 4 },
                    { MainStat.AttackMax, 6 },
                    { MainStat.AttackSpeed, 100 },
                }, DamageType.Physical),
            new Item(
                36, "shield_blue_magic","Bastion","Shield","Barrier",
                Profession.Knight,320, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 18 },
                    { MainStat.Wisdom, 8 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 5 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 100 },
                }, new Dictionary<string, int>
                {
			        { "blockChance", 10 }
                }, DamageType.Physical),
            new Item(
                37, "helmet_shaman","Shamanic Mask","Helmet","None",
                Profession.All,120, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 6 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 40 },
                }, DamageType.Physical),
            new Item(
                38, "helmet_war","Helmet of War","Helmet","None",
                Profession.All,120, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 3 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 140 },
                }, DamageType.Physical),
            new Item(
                39, "shoulders_shaman","Shamanic Shoulders","Shoulders","None",
                Profession.All,100, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 2 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 3 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 10 },
                }, DamageType.Physical),
            new Item(
                40, "shoulders_war","Shoulders of War","Shoulders","None",
                Profession.All,100, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 80 },
                }, DamageType.Physical),
            new Item(
                41, "weapon_offhand_pike","Pike","Spear (1H)","None",
                Profession.Knight,100, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 20 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 10 },
                    { MainStat.Dexterity, 4 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 150 },
                    { MainStat.AttackMin, 4 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 100 },
                }, DamageType.Physical),
            new Item(
                42, "staff_shaman","Shamanic Staff","Holy Staff (2H)","Stossgebet",
                Profession.Priest,110, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 6 },
                    { MainStat.Intelligence, 5 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 2 },
                    { MainStat.Speed, 1 },
                    { MainStat.Weight, 80 },
                    { MainStat.AttackMin, 2 },
                    { MainStat.AttackMax, 4 },
                    { MainStat.AttackSpeed, 40 },
                }, DamageType.Holy),
            new Item(
                43, "shield_reinforced","Reinforced Shield","Shield","Shieldwall",
                Profession.Knight,120, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 20 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 120 },
                }, new Dictionary<string, int>
                {
			        { "blockChance", 10 }
                }, DamageType.Physical),
            new Item(
                44, "bow_dark","Dark Bow","Bow (2H)","Arrowgance",
                Profession.Archer,100, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 20 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 15 },
                    { MainStat.AttackSpeed, 90 },
                    { MainStat.AttackMana, 80 },
                }, DamageType.Physical),
            new Item(
                45, "helmet_dark","Dark Helmet","Helmet","None",
                Profession.All,100,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 5 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 7 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 40 },
                }, DamageType.Physical),
            new Item(
                46, "shoulders_dark_quiver","Dark Quiver","Shoulders","None",
                Profession.All,100,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 2 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 10 },
                }, DamageType.Physical),
            new Item(
                47, "bow_sun_archer","Bow of the Sun Archer","Bow (2H)","Piercing Arrow",
                Profession.Archer,250, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 5 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 12 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 20 },
                    { MainStat.AttackMin, 15 },
                    { MainStat.AttackMax, 20 },
                    { MainStat.AttackSpeed, 100 },
                    { MainStat.AttackMana, 120 },
                }, DamageType.Physical),
            new Item(
                48, "helmet_sun_archer","Helmet of the Sun Archer","Helmet","None",
                Profession.All,220, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 5 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 40 },
                }, DamageType.Physical),
            new Item(
                49, "quiver_sun_archer","Quiver of the Sun Archer","Shoulders","None",
                Profession.Archer,200, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 6 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 10 },
                }, new Dictionary<string, int>
                {
			        { "Fire Arrows", 35 },
                }, DamageType.Physical),
            new Item(
                50, "weapon_axe_dwarven","Dwarven Dual Axe","Axe (2H)","Axe Throw",
                Profession.Warrior,240, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 16 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 12 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 150 },
                    { MainStat.AttackMin, 1 },
                    { MainStat.AttackMax, 6 },
                    { MainStat.AttackSpeed, 125 },
                    { MainStat.AttackMana, 50 },
                }, DamageType.Physical),
            new Item(
                51, "helmet_dwarven","Dwarven Helmet","Helmet","None",
                Profession.All,220,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 8 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 30 },
                }, DamageType.Physical),
            new Item(
                52, "shoulders_dwarven","Dwarven Cloak","Shoulders","None",
                Profession.All,200, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 6 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 20 },
                }, DamageType.Physical),
            new Item(
                53, "staff_thunder","Electric Staff","Thunder Staff (2H)","Thunderstorm",
                Profession.Mage,240, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 4 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 50 },
                    { MainStat.AttackMin, 1 },
                    { MainStat.AttackMax, 10 },
                    { MainStat.AttackSpeed, 70 },
                    { MainStat.AttackMana, 120 },
                }, DamageType.Thunder),
            new Item(
                54, "staff_thunder_2","Staff of Thunder","Thunder Staff (2H)","Tornado",
                Profession.Mage,260, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 50 },
                    { MainStat.AttackMin, 1 },
                    { MainStat.AttackMax, 15 },
                    { MainStat.AttackSpeed, 80 },
                    { MainStat.AttackMana, 200 },
                }, DamageType.Thunder),
            new Item(
                55, "staff_thunder_orc","Orcish Staff of Thunder","Thunder Staff (2H)","Thunderstorm",
                Profession.Mage,160, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 2 },
                    { MainStat.Intelligence, 2 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 50 },
                    { MainStat.AttackMin, 1 },
                    { MainStat.AttackMax, 5 },
                    { MainStat.AttackSpeed, 70 },
                    { MainStat.AttackMana, 120 },
                }, DamageType.Thunder),
            new Item(
                56, "staff_fire","Staff of Fire","Fire Staff (2H)","Eruption",
                Profession.Mage,260, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 7 },
                    { MainStat.Intelligence, 7 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 50 },
                    { MainStat.AttackMin, 8 },
                    { MainStat.AttackMax, 12 },
                    { MainStat.AttackSpeed, 60 },
                    { MainStat.AttackMana, 200 },
                }, DamageType.Fire),
            new Item(
                57, "staff_fire_orc","Orcish Staff of Fire","Fire Staff (2H)","Phoenix",
                Profession.Mage,160, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 2 },
                    { MainStat.Intelligence, 2 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 50 },
                    { MainStat.AttackMin, 2 },
                    { MainStat.AttackMax, 4 },
                    { MainStat.AttackSpeed, 50 },
                    { MainStat.AttackMana, 120 },
                }, DamageType.Fire),
            new Item(
                58, "helmet_black_mage","Black Mage Hood","Helmet","None",
                Profession.All,120, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 4 },
                    { MainStat.Wisdom, 3 },
                    { MainStat.Intelligence, 3 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 2 },
                    { MainStat.Speed, 1 },
                    { MainStat.Weight, 40 },
                }, DamageType.Physical),
            new Item(
                59, "shoulders_black_mage","Black Mage Shoulders","Shoulders","None",
                Profession.All,100, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 2 },
                    { MainStat.Wisdom, 3 },
                    { MainStat.Intelligence, 2 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 2 },
                    { MainStat.Speed, 1 },
                    { MainStat.Weight, 20 },
                }, DamageType.Physical),
            new Item(
                60, "staff_benediction","Benediction","Holy Staff (2H)","Last Prayer",
                Profession.Priest,380, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 10 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 60 },
                    { MainStat.AttackMin, 5 },
                    { MainStat.AttackMax, 10 },
                    { MainStat.AttackSpeed, 70 },
                    { MainStat.AttackMana, 300 },
                }, DamageType.Holy),
            new Item(
                61, "weapon_dagger_white_death","White Death","Dagger (main-hand)","Bloodseeker",
                Profession.Thief,350, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 5 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 35 },
                    { MainStat.AttackMin, 6 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 250 },
                    { MainStat.AttackMana, 40 },
                }, DamageType.Physical),
            new Item(
                62, "helmet_white_reaver","White Reavers Hood","Helmet","None",
                Profession.All,300, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 2 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 50 },
                }, DamageType.Physical),
            new Item(
                63, "shoulders_white_reaver","White Reavers Cape","Shoulders","None",
                Profession.All,280, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 7 },
                    { MainStat.Wisdom, 2 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 35 },
                }, DamageType.Physical),
            new Item(
                64, "weapon_hammer_rune","Worldbreaker","Hammer (2H)","Earthquake",
                Profession.Warrior,580, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 30 },
                    { MainStat.Wisdom, 6 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 15 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 400 },
                    { MainStat.AttackMin, 20 },
                    { MainStat.AttackMax, 30 },
                    { MainStat.AttackSpeed, 80 },
                    { MainStat.AttackMana, 150 },
                }, DamageType.Physical),
            new Item(
                65, "helmet_rune","Titan Faceguard","Helmet","None",
                Profession.All,540, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 16 },
                    { MainStat.Wisdom, 6 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 16 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 160 },
                }, DamageType.Physical),
            new Item(
                66, "shoulders_rune","Titan Shoulderguards","Shoulders","None",
                Profession.All,520, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 12 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 90 },
                }, DamageType.Physical),
            new Item(
                67, "staff_frostsinger","Frostsinger","Ice Staff (2H)","Avalanche",
                Profession.Mage,220, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 2 },
                    { MainStat.Wisdom, 8 },
                    { MainStat.Intelligence, 5 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 50 },
                    { MainStat.AttackMin, 4 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 30 },
                    { MainStat.AttackMana, 150 },
                }, DamageType.Ice),
            new Item(
                68, "banner_orc","Banner of Death","Banner (2H)","Inspire",
                Profession.Paladin,120, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 5 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 5 },
                    { MainStat.Weight, 50 },
                    { MainStat.AttackMin, 1 },
                    { MainStat.AttackMax, 2 },
                    { MainStat.AttackSpeed, 30 },
                }, DamageType.Holy),
            new Item(
                69, "hammer_orc","Orchammer","Hammer (2H)","Shatter",
                Profession.Warrior,100, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 20 },
                    { MainStat.Wisdom, 2 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 6 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 200 },
                    { MainStat.AttackMin, 3 },
                    { MainStat.AttackMax, 6 },
                    { MainStat.AttackSpeed, 65 },
                }, DamageType.Physical),
            new Item(
                70, "weapon_dagger_elite","Elite Dagger","Dagger (main-hand)","Bloodseeker",
                Profession.Thief,250, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 5 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 35 },
                    { MainStat.AttackMin, 6 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 250 },
                    { MainStat.AttackMana, 40 },
                }, DamageType.Physical),
            new Item(
                71, "helmet_elite","Elite Helmet","Helmet","None",
                Profession.All,200, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 50 },
                }, DamageType.Physical),
            new Item(
                72, "shoulders_elite","Elite Shoulders","Shoulders","None",
                Profession.All,180, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 35 },
                }, DamageType.Physical),
            new Item(
                73, "helmet_djinn","Djinn Headcover","Helmet","None",
                Profession.All,280, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 9 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 5 },
                    { MainStat.Weight, 10 },
                }, DamageType.Physical),
            new Item(
                74, "staff_djinn","Djinn Staff","Holy Staff (2H)","Guardian",
                Profession.Priest,320, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 12 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 5 },
                    { MainStat.Weight, 100 },
                    { MainStat.AttackMin, 8 },
                    { MainStat.AttackMax, 16 },
                    { MainStat.AttackSpeed, 80 },
                }, DamageType.Holy),
            new Item(
                75, "shoulders_djinn","Djinn Shoulderwraps","Shoulders","None",
                Profession.All,240, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 8 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 15 },
                }, DamageType.Physical),
            new Item(
                76, "staff_serpent","Serpent Staff","Ember Staff (2H)","Pyromaniac",
                Profession.Mage,600, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 10 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 50 },
                    { MainStat.AttackMin, 2 },
                    { MainStat.AttackMax, 4 },
                    { MainStat.AttackSpeed, 80 },
                    { MainStat.AttackMana, 180 },
                }, DamageType.Fire),
            new Item(
                77, "staff_dragon","Dragon Staff","Fire Staff (2H)","Avatar of Fire",
                Profession.Mage,600, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 12 },
                    { MainStat.Intelligence, 12 },
                    { MainStat.Strength, 12 },
                    { MainStat.Dexterity, 12 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 100 },
                    { MainStat.AttackMin, 8 },
                    { MainStat.AttackMax, 14 },
                    { MainStat.AttackSpeed, 50 },
                    { MainStat.AttackMana, 500 },
                }, DamageType.Fire),
            new Item(
                78, "quiver_blight","Quiver of Blight","Shoulders","None",
                Profession.Archer,200, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 12 },
                    { MainStat.Speed, 5 },
                    { MainStat.Weight, 10 },
                }, new Dictionary<string, int>
                {
			        { "Poison Arrows", 35 }
                }, DamageType.Physical),
            new Item(
                79, "shoulders_golden","Golden Pauldrons","Shoulders","None",
                Profession.Knight,520, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 105 },
                }, DamageType.Physical),
            new Item(
                80, "bow_moonlight","Moonlight Bow","Bow (2H)","Staggering Shot",
                Profession.Archer,280, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 20 },
                    { MainStat.AttackMin, 20 },
                    { MainStat.AttackMax, 25 },
                    { MainStat.AttackSpeed, 125 },
                    { MainStat.AttackMana, 25 },
                }, DamageType.Physical),
            new Item(
                81, "helmet_moonlight","Moonlight Hood","Helmet","None",
                Profession.All,250, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 12 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 50 },
                }, DamageType.Physical),
            new Item(
                82, "quiver_moonlight","Moonlight Quiver","Shoulders","None",
                Profession.Archer,200, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 10 },
                }, new Dictionary<string, int>
                {
			        { "Ice Arrows", 20 },
                }, DamageType.Physical),
            new Item(
                83, "weapon_offhand_dagger","Assassins Razor","Dagger (off-hand)","None",
                Profession.Thief,160, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 3 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 5 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 10 },
                    { MainStat.AttackMin, 5 },
                    { MainStat.AttackMax, 6 },
                    { MainStat.AttackSpeed, 200 },
                    { MainStat.AttackMana, 35 },
                }, new Dictionary<string, int>
                {
			        { "Poison Blade", 30 }
                }, DamageType.Physical),
            new Item(
                84, "weapon_offhand_dagger_white_death","White Demise","Dagger (off-hand)","None",
                Profession.Thief,350, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 5 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 35 },
                    { MainStat.AttackMin, 6 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 250 },
                }, new Dictionary<string, int>
                {
			        { "Bleeding Blade", 30 }
                }, DamageType.Physical),
            new Item(
                85, "weapon_offhand_dagger_elite","Elite Dirk","Dagger (off-hand)","None",
                Profession.Thief,250, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 5 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 35 },
                    { MainStat.AttackMin, 6 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 250 },
                }, new Dictionary<string, int>
                {
			        { "Bleeding Blade", 30 }
                }, DamageType.Physical),
            new Item(
                86, "scythe_reaper","Crimson Scythe","Scythe (2H)","Harvest",
                Profession.Reaper,1000, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 15 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 15 },
                    { MainStat.Strength, 15 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 75 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 16 },
                    { MainStat.AttackSpeed, 95 },
                    { MainStat.AttackMana, 120 },
                }, DamageType.Dark),
            new Item(
                87, "helmet_reaper","Crimson Visage","Helmet","None",
                Profession.Reaper,800, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 12 },
                    { MainStat.Strength, 12 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 80 },
                }, DamageType.Physical),
            new Item(
                88, "shoulders_reaper","Crimson Shoulderguards","Shoulders","None",
                Profession.Reaper,600, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 8 },
                    { MainStat.Strength, 8 },
                    { MainStat.Dexterity, 4 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 50 },
                }, DamageType.Physical),
            new Item(
                89, "hammer_holy","Oathkeeper","Holy Hammer (2H)","Deliverance",
                Profession.Warpriest,1000, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 30 },
                    { MainStat.Wisdom, 8 },
                    { MainStat.Intelligence, 15 },
                    { MainStat.Strength, 10 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 200 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 14 },
                    { MainStat.AttackSpeed, 75 },
                    { MainStat.AttackMana, 100 },
                }, DamageType.Holy),
            new Item(
                90, "helmet_holy","Holy Crown","Helmet","None",
                Profession.Paladin,800, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 7 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 12 },
                    { MainStat.Dexterity, 5 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 110 },
                }, DamageType.Physical),
            new Item(
                91, "shoulders_holy","Holy Mantle","Shoulders","None",
                Profession.Paladin,600, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 6 },
                    { MainStat.Intelligence, 6 },
                    { MainStat.Strength, 12 },
                    { MainStat.Dexterity, 5 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 070 },
                }, DamageType.Physical),
            new Item(
                92,"helmet_warlock","Night Hood","Helmet","None",
                Profession.Warlock,800,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 04 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 9 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 10 },
                }, DamageType.Physical),
            new Item(
                93, "staff_warlock","Nightstaff","Dark Staff (2H)","Nightmare",
                Profession.Warlock,1000, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 05 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 12 },
                    { MainStat.Strength, 00 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 100 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 16 },
                    { MainStat.AttackSpeed, 60 },
                    { MainStat.AttackMana, 200 },
                }, DamageType.Dark),
            new Item(
                94, "shoulders_warlock","Night Shoulders","Shoulders","None",
                Profession.Warlock,600, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 3 },
                    { MainStat.Wisdom, 3 },
                    { MainStat.Intelligence, 8 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 15 },
                }, DamageType.Physical),
            new Item(
                95, "helmet_bucket","Bucket","Helmet","None",
                Profession.All,0, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                }, DamageType.Physical),
            new Item(
                96, "shield_holy","Sentry of Heaven","Holy Shield","Leap of Faith",
                Profession.Paladin,1000, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 25 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 10 },
                    { MainStat.Dexterity, 5 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 100 },
                    { MainStat.AttackMana, 75 },
                }, new Dictionary<string, int>
                {
			        { "blockChance", 15 }
                }, DamageType.Physical),
            new Item(
                97, "hammer_offhand_holy","Justice","Hammer (1H)","None",
                Profession.Paladin,600, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 6 },
                    { MainStat.Intelligence, 6 },
                    { MainStat.Strength, 12 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 150 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 12 },
                    { MainStat.AttackSpeed, 125 },
                }, new Dictionary<string, int>
                {
			        { "Epiphany", 10 }
                }, DamageType.Holy),
            new Item(
                98, "helmet_warpriest","Holy Casque","Helmet","None",
                Profession.Warpriest,800, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 7 },
                    { MainStat.Intelligence, 15 },
                    { MainStat.Strength, 10 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 90 },
                }, DamageType.Physical),
            new Item(
                99, "shoulders_warpriest","Holy Spaulders","Shoulders","None",
                Profession.Warpriest,600, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 6 },
                    { MainStat.Intelligence, 12 },
                    { MainStat.Strength, 8 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 60 },
                }, DamageType.Physical),
            new Item(
                100, "cannon_bronze","Bronze Boomstick","Cannon (2H)","Gas Grenade",
                Profession.Cannoneer,1000, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 15 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 100 },
                    { MainStat.AttackMin, 30 },
                    { MainStat.AttackMax, 45 },
                    { MainStat.AttackSpeed, 100 },
                    { MainStat.AttackMana, 200 },
                }, DamageType.Physical),
            new Item(
                101, "helmet_cannoneer","Bone Dome","Helmet","None",
                Profession.Cannoneer,800, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 3 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 15 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 40 },
                }, DamageType.Physical),
            new Item(
                102, "shoulders_cannoneer","Tailpipe Shoulders","Shoulders","None",
                Profession.Cannoneer,600, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 3 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 12 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 30 },
                }, new Dictionary<string, int>
                {
			        { "Random Passive Cannoneer", 1 },
                }, DamageType.Physical),
            new Item(
                103, "helmet_veteran","Veteran Helmet","Helmet","None",
                Profession.All,300,new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                }, DamageType.Physical),
            new Item(
                104, "weapon_offhand_hammer_veteran","Veteran Hammer","Hammer (1H)","None",
                Profession.Knight,300, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 0 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 0 },
                    { MainStat.AttackMin, 8 },
                    { MainStat.AttackMax, 12 },
                    { MainStat.AttackSpeed, 120 },
                }, DamageType.Physical),
            new Item(
                105, "banner_courage","Banner of Courage","Banner (2H)","Encouragement",
                Profession.Paladin,320, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 100 },
                    { MainStat.AttackMin, 1 },
                    { MainStat.AttackMax, 2 },
                    { MainStat.AttackSpeed, 35 },
                    { MainStat.AttackMana, 200 },
                }, DamageType.Holy),
            new Item(
                106, "banner_hope","Banner of Hope","Banner (2H)","Last Stand",
                Profession.Paladin,340, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 20 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 250 },
                    { MainStat.AttackMin, 1 },
                    { MainStat.AttackMax, 2 },
                    { MainStat.AttackSpeed, 50 },
                    { MainStat.AttackMana, 300 },
                }, DamageType.Holy),
            new Item(
                107, "weapon_dagger_emberstrike","Emberstrike","Dagger (main-hand)","Meteor Strike",
                Profession.Thief,350, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 12 },
                    { MainStat.Strength, 3 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 35 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 12 },
                    { MainStat.AttackSpeed, 250 },
                    { MainStat.AttackMana, 80 },
                }, DamageType.Fire),
            new Item(
                108, "weapon_offhand_dagger_flamefang","Flamefang","Dagger (off-hand)","None",
                Profession.Thief,350, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 12 },
                    { MainStat.Strength, 3 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 35 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 12 },
                    { MainStat.AttackSpeed, 250 },
                }, new Dictionary<string, int>
                {
			        { "Burning Blade", 30 }
                }, DamageType.Fire),
            new Item(
                109, "sword_void","Void Sword","Sword (2H)","Void Slash",
                Profession.Warrior,400, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 20 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 10 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 300 },
                    { MainStat.AttackMin, 15 },
                    { MainStat.AttackMax, 25 },
                    { MainStat.AttackSpeed, 100 },
                    { MainStat.AttackMana, 120 },
                }, DamageType.Dark),
            new Item(
                110, "banner_scarecrow","Scarecrow","Banner (2H)","Terrify",
                Profession.Paladin,360, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 25 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 10 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 200 },
                    { MainStat.AttackMin, 20 },
                    { MainStat.AttackMax, 25 },
                    { MainStat.AttackSpeed, 50 },
                    { MainStat.AttackMana, 150 },
                }, DamageType.Dark),
            new Item(
                111, "staff_kakapo","Spirit of the Kakapo","Holy Staff (2H)","Call of the Rimu",
                Profession.Priest,320, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 14 },
                    { MainStat.Wisdom, 8 },
                    { MainStat.Intelligence, 6 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 100 },
                    { MainStat.AttackMin, 4 },
                    { MainStat.AttackMax, 8 },
                    { MainStat.AttackSpeed, 65 },
                    { MainStat.AttackMana, 120 },
                }, DamageType.Holy),
            new Item(
                112, "staff_winter","Winter","Ice Staff (2H)","Blizzard",
                Profession.Mage,350, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 10 },
                    { MainStat.Intelligence, 6 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 70 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 15 },
                    { MainStat.AttackSpeed, 40 },
                    { MainStat.AttackMana, 300 },
                }, DamageType.Ice),
            new Item(
                113, "shield_savior","Savior","Shield","Sacrifice",
                Profession.Knight,700, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 25 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 10 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 0 },
                    { MainStat.Weight, 300 },
                    { MainStat.AttackMana, 300 },
                }, new Dictionary<string, int>
                {
			        { "blockChance", 20 }
                }, DamageType.Physical),
            new Item(
                114, "weapon_twinblade_solstice","Solstice","Twinblade (main-hand)","Chakram Throw",
                Profession.Thief,350, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 10 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 90 },
                    { MainStat.AttackMin, 12 },
                    { MainStat.AttackMax, 16 },
                    { MainStat.AttackSpeed, 110 },
                    { MainStat.AttackMana, 200 },
                }, DamageType.Physical),
            new Item(
                115, "weapon_offhand_twinblade_equinox","Equinox","Twinblade (off-hand)","None",
                Profession.Thief,350, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 10 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 90 },
                    { MainStat.AttackMin, 12 },
                    { MainStat.AttackMax, 16 },
                    { MainStat.AttackSpeed, 110 },
                }, new Dictionary<string, int>
                {
			        { "Mana Blade", 20 },
                }, DamageType.Physical),
            new Item(
                116, "staff_stormforge","Stormforge","Thunder Staff (2H)","Kugelblitz",
                Profession.Mage,500, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 14 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 80 },
                    { MainStat.AttackMin, 1 },
                    { MainStat.AttackMax, 12 },
                    { MainStat.AttackSpeed, 85 },
                    { MainStat.AttackMana, 200 },
                }, DamageType.Thunder),
            new Item(
                117, "mace_offhand_iron","Iron Mace","Mace (1H)","None",
                Profession.Knight,350, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 10 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 100 },
                    { MainStat.AttackMin, 6 },
                    { MainStat.AttackMax, 12 },
                    { MainStat.AttackSpeed, 90 },
                }, new Dictionary<string, int>
                {
			        { "Thorns", 10 },
                }, DamageType.Physical),
            new Item(
                118, "quiver_explosive","Explosive Quiver","Shoulders","None",
                Profession.Archer,400, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 40 },
                }, new Dictionary<string, int>
                {
			        { "Explosive Arrows", 1 },
                }, DamageType.Physical),
            new Item(
                119, "shield_golden_aegis","Golden Aegis","Shield","Vanguard",
                Profession.Knight,100, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 25 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 4 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 180 },
                    { MainStat.AttackMana, 100 },
                }, new Dictionary<string, int>
                {
			        { "blockChance", 18 },
                }, DamageType.Physical),
            new Item(
                120, "helmet_druid","Druid Cowl","Helmet","None",
                Profession.Priest,380, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 8 },
                    { MainStat.Intelligence, 8 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 10 },
                }, DamageType.Physical),
            new Item(
                121, "staff_druid","Oakenrod","Holy Staff (2H)","Chain Heal",
                Profession.Priest,420, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 10 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 100 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 15 },
                    { MainStat.AttackSpeed, 60 },
                    { MainStat.AttackMana, 220 },
                }, DamageType.Holy),
            new Item(
                122, "shoulders_druid","Druid Shoulderpads","Shoulders","None",
                Profession.Priest,340, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 6 },
                    { MainStat.Intelligence, 6 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 15 },
                }, DamageType.Physical),
            new Item(
                123, "helmet_storm","Storm Cowl","Helmet","None",
                Profession.All,400, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 12 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 5 },
                    { MainStat.Weight, 10 },
                }, DamageType.Physical),
            new Item(
                124, "shoulders_storm","Storm Shoulders","Shoulders","None",
                Profession.All,380, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 4 },
                    { MainStat.Wisdom, 3 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 15 },
                }, DamageType.Physical),
            new Item(
                125, "helmet_frost","Glacial Crown","Helmet","None",
                Profession.Mage,400, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 12 },
                    { MainStat.Intelligence, 6 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 100 },
                }, DamageType.Physical),
            new Item(
                126, "shoulders_frost","Glacial Pauldrons","Shoulders","None",
                Profession.Mage,300, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 4 },
                    { MainStat.Wisdom, 10 },
                    { MainStat.Intelligence, 5 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 45 },
                }, DamageType.Physical),
            new Item(
                127, "weapon_fist_bearclaw","Bearclaw","Claw (main-hand)","Summon Boar",
                Profession.Beastmaster,1000, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 12 },
                    { MainStat.Dexterity, 5 },
                    { MainStat.Speed, 5 },
                    { MainStat.Weight, 100 },
                    { MainStat.AttackMin, 20 },
                    { MainStat.AttackMax, 30 },
                    { MainStat.AttackSpeed, 100 },
                    { MainStat.AttackMana, 500 },
                }, DamageType.Physical),
            new Item(
                128, "weapon_offhand_fist_eagle_talon","Eagle Talon","Claw (off-hand)","None",
                Profession.Beastmaster,600, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 12 },
                    { MainStat.Dexterity, 5 },
                    { MainStat.Speed, 5 },
                    { MainStat.Weight, 100 },
                    { MainStat.AttackMin, 20 },
                    { MainStat.AttackMax, 30 },
                    { MainStat.AttackSpeed, 100 },
                }, new Dictionary<string, int>
                {
			        { "Random Passive Beastmaster", 1 },
                }, DamageType.Physical),
            new Item(
                129, "helmet_beastmaster","Helmet of the Boar","Helmet","None",
                Profession.Beastmaster,800, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 14 },
                    { MainStat.Wisdom, 6 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 12 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 5 },
                    { MainStat.Weight, 160 },
                }, DamageType.Physical),
            new Item(
                130, "shoulders_beastmaster","Shoulders of the Boar","Shoulders","None",
                Profession.Beastmaster,600, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 10 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 100 },
                }, DamageType.Physical),
            new Item(
                131, "helmet_dragon","Dragon Gaze","Helmet","None",
                Profession.All,500, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 8 },
                    { MainStat.Intelligence, 8 },
                    { MainStat.Strength, 8 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 60 },
                }, DamageType.Physical),
            new Item(
                132, "shoulders_dragon","Dragon Wings","Shoulders","None",
                Profession.All,400, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 6 },
                    { MainStat.Intelligence, 6 },
                    { MainStat.Strength, 6 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 25 },
                }, new Dictionary<string, int>
                {
			        { "Call of Fire", 10 },
                }, DamageType.Physical),
            new Item(
                133, "crossbow_skybreaker","Skybreaker","Crossbow (2H)","Iron Storm",
                Profession.Archer,600, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 12 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 12 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 80 },
                    { MainStat.AttackMin, 30 },
                    { MainStat.AttackMax, 40 },
                    { MainStat.AttackSpeed, 90 },
                    { MainStat.AttackMana, 125 },
                }, DamageType.Physical),
            new Item(
                134, "helmet_skybreaker","Sky Visor","Helmet","None",
                Profession.All,500, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 60 },
                }, DamageType.Physical),
            new Item(
                135, "shoulders_skybreaker","Sky Wings","Shoulders","None",
                Profession.All,400, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 8 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 20 },
                }, new Dictionary<string, int>
                {
			        { "Call of Thunder", 35 },
                }, DamageType.Physical),
            new Item(
                136, "helmet_umbra","Umbra Visor","Helmet","None",
                Profession.All,500, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 15 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 15 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 150 },
                }, DamageType.Physical),
            new Item(
                137, "shoulders_umbra","Umbra Wings","Shoulders","None",
                Profession.All,400, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 3 },
                    { MainStat.Intelligence, 8 },
                    { MainStat.Strength, 12 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 100 },
                }, new Dictionary<string, int>
                {
			        { "Call of Darkness", 10 },
                }, DamageType.Physical),
            new Item(
                138, "shield_umbra","Umbra Sentinel","Shield","Black Hole",
                Profession.Knight,600, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 25 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 15 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 250 },
                    { MainStat.AttackMana, 250 },
                }, new Dictionary<string, int>
                {
			        { "blockChance", 20 },
                }, DamageType.Physical),
            new Item(
                139, "weapon_offhand_flail_umbra","Umbra Flail","Flail (1H)","None",
                Profession.Knight,500, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 16 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 6 },
                    { MainStat.Strength, 12 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 2 },
                    { MainStat.Weight, 150 },
                    { MainStat.AttackMin, 20 },
                    { MainStat.AttackMax, 30 },
                    { MainStat.AttackSpeed, 65 },
                }, new Dictionary<string, int>
                {
			        { "Retaliation", 100 },
                }, DamageType.Dark),
            new Item(
                140, "banner_centurion","Centurion Banner","Banner (2H)","Command: Charge",
                Profession.Paladin,380, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 15 },
                    { MainStat.Wisdom, 5 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 15 },
                    { MainStat.Dexterity, 5 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 150 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 20 },
                    { MainStat.AttackSpeed, 50 },
                    { MainStat.AttackMana, 250 },
                }, DamageType.Thunder),
            new Item(
                141, "helmet_centurion","Centurion Helmet","Helmet","None",
                Profession.All,360, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 8 },
                    { MainStat.Dexterity, 4 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 120 },
                }, DamageType.Physical),
            new Item(
                142, "shoulders_centurion","Centurion Mantle","Shoulders","None",
                Profession.All,320, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 3 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 6 },
                    { MainStat.Dexterity, 3 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 80 },
                }, DamageType.Physical),
            new Item(
                143, "twinblade_moon","Lunar Crescent","Twinblade (main-hand)","Nightfall",
                Profession.Thief,650, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 6 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 70 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 20 },
                    { MainStat.AttackSpeed, 100 },
                    { MainStat.AttackMana, 180 },
                }, DamageType.Ice),
            new Item(
                144, "twinblade_moon_offhand","Glacial Crescent","Twinblade (off-hand)","None",
                Profession.Thief,650, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 6 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 70 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 20 },
                    { MainStat.AttackSpeed, 100 },
                }, new Dictionary<string, int>
                {
			        { "Frost Blade", 15 },
                }, DamageType.Ice),
            new Item(
                145, "dagger_storm","Starshard","Dagger (main-hand)","Thundering Shuriken",
                Profession.Thief,350, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 8 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 40 },
                    { MainStat.AttackMin, 8 },
                    { MainStat.AttackMax, 14 },
                    { MainStat.AttackSpeed, 220 },
                    { MainStat.AttackMana, 120 },
                }, DamageType.Thunder),
            new Item(
                146, "dagger_storm_offhand","Stormshard","Dagger (off-hand)","None",
                Profession.Thief,350, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 8 },
                    { MainStat.Dexterity, 8 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 40 },
                    { MainStat.AttackMin, 8 },
                    { MainStat.AttackMax, 14 },
                    { MainStat.AttackSpeed, 220 },
                }, new Dictionary<string, int>
                {
			        { "Static Blade", 20 },
                }, DamageType.Thunder),
            new Item(
                147, "sword_storm","Stormblade","Sword (2H)","Thunderwave",
                Profession.Warrior,350, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 20 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 16 },
                    { MainStat.Dexterity, 4 },
                    { MainStat.Speed, 7 },
                    { MainStat.Weight, 150 },
                    { MainStat.AttackMin, 10 },
                    { MainStat.AttackMax, 40 },
                    { MainStat.AttackSpeed, 120 },
                    { MainStat.AttackMana, 200 },
                }, DamageType.Thunder),
            new Item(
                148, "helmet_executioner","Executioner Mask","Helmet","None",
                Profession.All,180, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 3 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 8 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 60 },
                }, DamageType.Physical),
            new Item(
                149, "shoulders_executioner","Executioner Shoulders","Shoulders","None",
                Profession.All,160, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 2 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 6 },
                    { MainStat.Dexterity, 6 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 40 },
                }, DamageType.Physical),
            new Item(
                150, "helmet_moon","Crescent Blindfold","Helmet","None",
                Profession.All,450, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 10 },
                    { MainStat.Wisdom, 4 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 2 },
                    { MainStat.Dexterity, 12 },
                    { MainStat.Speed, 6 },
                    { MainStat.Weight, 10 },
                }, DamageType.Physical),
            new Item(
                151, "shoulders_moon","Crescent Shoulders","Shoulders","None",
                Profession.All,300, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 3 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 2 },
                    { MainStat.Dexterity, 10 },
                    { MainStat.Speed, 5 },
                    { MainStat.Weight, 10 },
                }, DamageType.Physical),
            new Item(
                152, "helmet_serpent","Hat of the Serpent","Helmet","None",
                Profession.All,600, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 8 },
                    { MainStat.Wisdom, 10 },
                    { MainStat.Intelligence, 10 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 30 },
                }, DamageType.Physical),
            new Item(
                153, "shoulders_serpent","Gown of the Serpent","Shoulders","None",
                Profession.All,520, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 6 },
                    { MainStat.Wisdom, 8 },
                    { MainStat.Intelligence, 8 },
                    { MainStat.Strength, 0 },
                    { MainStat.Dexterity, 0 },
                    { MainStat.Speed, 3 },
                    { MainStat.Weight, 20 },
                }, DamageType.Physical),
            new Item(
                154, "helmet_demon_hunter","Demon Hunter Blindfold","Helmet","None",
                Profession.Thief,500, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 12 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 12 },
                    { MainStat.Dexterity, 12 },
                    { MainStat.Speed, 5 },
                    { MainStat.Weight, 60 },
                }, DamageType.Physical),
            new Item(
                155, "shoulders_demon_hunter","Demon Hunter Shoulders","Shoulders","None",
                Profession.Thief,350, new Dictionary<MainStat, int>
                {
                    { MainStat.Stamina, 9 },
                    { MainStat.Wisdom, 0 },
                    { MainStat.Intelligence, 0 },
                    { MainStat.Strength, 9 },
                    { MainStat.Dexterity, 9 },
                    { MainStat.Speed, 4 },
                    { MainStat.Weight, 30 },
                }, DamageType.Physical),
        };
    }
}
