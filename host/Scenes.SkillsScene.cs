// SkillsScene (nothing in the game loads it): the skill tree with a symbol per skill, its points
// and gems display, and the buy, reset and back buttons.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Each name becomes both the object name and the skillNameString of one SkillSymbol, 28 in
    /// all.
    /// </summary>
    static readonly string[] SkillNames =
    {
        "Knight's Devotion", "Priest's Knowledge", "Warrior's Vigor", "Mage's Wrath", "Thief's Greed", "Archer's Aim",
        "Block", "Blessing of Protection", "Scent of Blood", "Elementalist", "Focus", "Duality",
        "Stone Skin", "Hope", "Magic Resistance", "Plea", "Blood Thirst", "Frostbringer", "Eternal Flame", "Overcharged", "Havoc", "Heavy Fire", "Advanced Warfare",
        "Paladin", "Warpriest", "Reaper", "Warlock", "Cannoneer",
    };

    /// <summary>
    /// Build finds this method by reflection from the scene name.
    /// </summary>
    static void BuildSkillsScene()
    {
        var canvas = View();
        Make<TooltipInfoSkill>("TooltipInfoSkill", canvas);
        var tree = Make<SkillTree>("SkillTree", canvas);
        // The reset popout is a plain group that starts inactive.
        var buttons = Make<ButtonsSkills>("ButtonsSkills", canvas, ("resetPopout", (object)Group("ResetPopout", canvas, false).gameObject));
        Make<UIManagerSkills>("UIManagerSkills", canvas, ("buttonsAndEvents", (object)buttons.gameObject));
        foreach (var name in SkillNames)
        {
            // Every symbol gets the buttons object as buttonsAndEvents, plus a child Image used as
            // its progress bar.
            var symbol = Make<SkillSymbol>(name, tree, ("skillNameString", (object)name), ("buttonsAndEvents", (object)buttons.gameObject));
            symbol.progressBar = Make<Image>("ProgressBar", symbol).gameObject;
        }
        // The buy, reset and halls buttons are children of the ButtonsSkills object.
        Make<BuyButtonSkills>("BuyButton", buttons);
        Make<ResetButtonSkills>("ResetButton", buttons);
        Make<HallsButtonSkills>("HallsButton", buttons);
    }
}
