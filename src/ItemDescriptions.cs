/*
 * Holds the tooltip text for ultimate abilities and passive items as two static lookup tables
 * keyed by the exact display name. The values are rich-text templates: colour tags mark numbers
 * and status effects, and numbered placeholders mark where numeric values go. Both tables are
 * built once, when the class is first used. After that, any code that holds the class can read
 * them or change their contents.
 */
using System.Collections.Generic;

/// <summary>
/// Centralised descriptions for all ultimate abilities and passive items.
/// </summary>
public static class ItemDescriptions
{
    /// <summary>
    /// Maps each ultimate's name to its template. Keys use the default string comparer, so they are
    /// case-sensitive and must match exactly, spaces included; reading a missing name with the
    /// indexer throws KeyNotFoundException. The collection initializer calls Add, so a repeated key
    /// would throw ArgumentException while the type initializes, and every later use of the class
    /// would then fail. Placeholders refer to argument indexes, not their order in the text.
    /// Thunderstorm shows {1} (target count) before {0} (damage), so string.Format("...", 40, 3)
    /// reads "Attacks 3 random enemies for 40 damage each." A template that uses {1} needs at least
    /// two arguments or string.Format throws FormatException. Entries without placeholders, such as
    /// Shatter, come back unchanged, and string.Format ignores any extra arguments.
    /// </summary>
    public static Dictionary<string, string> UltimateDescriptions = new Dictionary<string, string>()
    {
        { "Phoenix",         "Shoots a fiery projectile that deals <color=#40c4ffff>{0}</color> damage and pierces up to <color=#40c4ffff>{1}</color> enemies with a 50% chance to <color=#bd94ffff>burn</color>." },
        { "Piercing Arrow",  "Shoots an arrow that deals <color=#40c4ffff>{0} - {1}</color> damage and pierces up to <color=#40c4ffff>{2}</color> enemies." },
        { "Pyromaniac",      "Deals <color=#40c4ffff>{0}</color> damage to all <color=#bd94ffff>burning</color> enemies and extends duration by 5 seconds. Cannot critically hit." },
        { "Shatter",         "Deals damage in an area. Pushback and damage increase with weight of opponent." },
        { "Arrowgance",      "Shoots 7 arrows at once." },

        { "Shieldwall",      "Reduces impact force by a factor of 4 and halves damage received for 3.5 seconds." },
        { "Dancing Dagger",  "<color=#42dd42ff>Dodges</color> all incoming attacks until the next attack which deals <color=#40c4ffff>{0} - {1}</color> critical damage." },
        { "Healing Rain",    "Removes <color=#bd94ffff>burning</color> and restores <color=#40c4ffff>{0}</color> HP over 3 seconds for 2 allies." },
        { "Stossgebet",      "Heals the lowest ally critically for <color=#40c4ffff>{0}</color> HP and removes all arrows." },
        { "Axe Throw",       "Throws an axe upon landing that deals <color=#40c4ffff>{0} - {1}</color> damage and applies <color=#bd94ffff>bleeding</color>." },

        { "Thunderstorm",    "Attacks <color=#40c4ffff>{1}</color> random enemies for <color=#40c4ffff>{0}</color> damage each. Prefers ranged units." },
        { "Last Prayer",     "If an ally falls below 25% health, instantly removes all debuffs and restores all health. Starts with full mana." },
        { "Execute",         "Deals <color=#40c4ffff>{0} - {1}</color> damage (+25% per kill) and causes <color=#bd94ffff>bleeding</color>. Kills any target below 25% health. Activates Execute again on kill." },
        { "Bloodseeker",     "Deals <color=#40c4ffff>{0} - {1}</color> damage and recovers 50% (100% if target is bleeding) of damage dealt as health." },
        { "Avalanche",       "Summons an avalanche that hits all enemies in the area up to 5 times for <color=#40c4ffff>{0}</color> damage. 10% chance to <color=#bd94ffff>freeze</color> for 2.5 seconds." },

        { "Inspire",            "Increases speed and attack speed of all allies by 25% for 5 seconds." },
        { "Guardian",           "Shields from <color=#40c4ffff>{0}</color> damage for 30 seconds. Targets the unit with the lowest max HP that currently has no active shield." },
        { "Barrier",            "Creates a barrier for 3.5 seconds when hit by a projectile. The barrier blocks and destroys all incoming projectiles." },
        { "Staggering Shot",    "Shoots a straight projectile for <color=#40c4ffff>{0} - {1}</color> damage that stops any forward movement." },
        { "Harvest",            "Deals <color=#40c4ffff>{0} - {1}</color> in an area with increased damage against low health targets. Restores 25% health on kill and activates Harvest again." },
        { "Blade Dance",        "Increases speed by 25% and <color=#42dd42ff>parries</color> all incoming melee attacks for 3.5 seconds." },
        { "Deliverance",        "Depending if allied health is lower than enemies, either heals all allies or <color=yellow>smites</color> all enemies below 50% health. Scales with target health." },

        { "Nightmare",          "Deals <color=#40c4ffff>{0}</color> damage per stack of <color=#bd94ffff>fear</color> to affected enemies. Refreshes duration and adds 1 stack of <color=#bd94ffff>fear</color>." },

        { "Leap of Faith",      "Leaps forward upon landing and <color=#42dd42ff>blocks</color> all incoming damage until the next attack which has increased knockback." },
        { "Gas Grenade",        "Tosses a grenade that detonates for <color=#40c4ffff>{0}</color> damage and applies <color=#bd94ffff>poisoned</color> to all affected enemies." },
    };

    /// <summary>
    /// Maps each passive item's name to its template, with the same key and duplicate rules as the
    /// ultimate table. Only Fire Arrows and Ice Arrows have a placeholder, {0}, for the added
    /// damage, marked INT in the text. The other passives are fixed text and need no arguments.
    /// </summary>
    public static Dictionary<string, string> PassiveDescriptions = new Dictionary<string, string>()
    {
        // Arrow types
        { "Fire Arrows",     "Adds <color=#40c4ffff>{0}</color> (INT) damage to all attacks and converts all damage to Fire. 25% chance to <color=#bd94ffff>burn</color>." },
        { "Poison Arrows",   "25% chance to <color=#bd94ffff>poison</color>." },
        { "Ice Arrows",      "Adds <color=#40c4ffff>{0}</color> (INT) damage to all attacks and converts all damage to Ice. 25% chance to <color=#bd94ffff>freeze</color>." },

        // Poison Blade
        { "Poison Blade",    "50% chance to <color=#bd94ffff>poison</color>." },

        // Bleeding Blade
        { "Bleeding Blade",  "50% chance to cause <color=#bd94ffff>bleeding</color> for 10 seconds." },
    };
}
