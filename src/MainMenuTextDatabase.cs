/*
 * Holds two parallel lists of Main Menu localization keys for the info pages. The entry at an
 * index in InfoTitle is the heading for the entry at the same index in InfoText, and list order is
 * page order.
 */
using System.Collections.Generic;

public static class MainMenuTextDatabase {
    public static List<string> InfoText = new List<string> {
        "MAIN STATS description",
        "SECONDARY STATS description",
        "MELEE ATTACK TYPES description",
        "RANGED ATTACK TYPES description",
        "MAGIC ATTACK TYPES description",
        "HEALING AND SUPPORT TYPES description",
        "BUFFS description",
        "DEBUFFS description",
        "BATTLE EFFECTS description",
        "LEVELING description",
        "PROFESSIONS description",
        "ADVANCED PROFESSIONS description"
    };

    /// <summary>
    /// Must keep the same length and order as InfoText, since the pagers index both lists with one
    /// page number.
    /// </summary>
    public static List<string> InfoTitle = new List<string> {
        "MAIN STATS",
        "SECONDARY STATS",
        "MELEE ATTACK TYPES",
        "RANGED ATTACK TYPES",
        "MAGIC ATTACK TYPES",
        "HEALING AND SUPPORT TYPES",
        "BUFFS",
        "DEBUFFS",
        "BATTLE EFFECTS",
        "LEVELING",
        "PROFESSIONS",
        "ADVANCED PROFESSIONS"
    };
}
