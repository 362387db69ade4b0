/*
 * Holds two fixed lists of hint strings, beginner and intermediate, already wrapped in TextMeshPro
 * rich text. The static constructor fills both lists once, before the first access to either
 * field, and nothing else in this class changes them. Unlike HintPanel, which fetches hints by key
 * from LocalizationManager, these texts are fixed English and are not localized.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Hints
{
	/// <summary>
	/// Holds ten entries once the static constructor has run. The list is public and mutable, so
	/// any caller can add, remove or reorder hints.
	/// </summary>
	public static List<string> intermediate_hints;
	/// <summary>
	/// Holds thirteen entries, each a single sentence without a trailing name tag.
	/// </summary>
	public static List<string> beginner_hints;
	
	/// <summary>
	/// C# runs this at most once, before the first use of either static field.
	/// </summary>
	static Hints()
	{
		List<string> intermediateStrings = new List<string>();
			// Each entry starts with a light-blue HINT: label and ends with a smaller yellow name
			// tag; the text between them is plain.
			intermediateStrings.Add(@"<color=#40c4ffff>HINT:</color> Dwarves won't do much with recruit spears, get weapons before more dwarves. <size=75%><color=yellow>StoneDelver</size></color>");
			intermediateStrings.Add(@"<color=#40c4ffff>HINT:</color> If you want to add a hint to the game, join the Discord! <size=75%><color=yellow>AnvilSinger</size></color>");
			intermediateStrings.Add(@"<color=#40c4ffff>HINT:</color> Most weapons are available to buy, but some only drop from specific enemies. <size=75%><color=yellow>AnvilSinger</size></color>");
			intermediateStrings.Add(@"<color=#40c4ffff>HINT:</color> Retire an unneeded dwarf, he'll distribute his exp to the rest of the clan. <size=75%><color=yellow>GreyLantern</size></color>");
			intermediateStrings.Add(@"<color=#40c4ffff>HINT:</color> All classes use Wisdom to charge their Ultimate abilities, not just casters. <size=75%><color=yellow>CopperMoss</size></color>");
			intermediateStrings.Add(@"<color=#40c4ffff>HINT:</color> Switching the class of a Dwarf can be helpful in getting the desired stats you want for another class. <size=75%><color=yellow>CopperMoss</size></color>");
			intermediateStrings.Add(@"<color=#40c4ffff>HINT:</color> If an artifact is UNIQUE then its effect doesn't stack. <size=75%><color=yellow>RuneKettle</size></color>");
			intermediateStrings.Add(@"<color=#40c4ffff>HINT:</color> Elite orcs are strong and sly - to defeat them, weight in the front line is key. <size=75%><color=yellow>Tunnel Warden</size></color>");
			intermediateStrings.Add(@"<color=#40c4ffff>HINT:</color> Attack stats on staves are only for melee hits, not healing or spells. <size=75%><color=yellow>IronPebble</size></color>");
			intermediateStrings.Add(@"<color=#40c4ffff>HINT:</color> By default, your dwarf's class is Knight. Knights can wear a 1H weapon and a Shield! <size=75%><color=yellow>IronPebble</size></color>");
		// Assigned only once the list is complete, so the public field goes straight from null to
		// the full list.
		intermediate_hints = intermediateStrings;
		
		List<string> beginnerStrings = new List<string>();
			// Uses the same light-blue label as the intermediate hints but has no trailing tag;
			// several entries name default keys such as ESC, R and D.
			beginnerStrings.Add(@"<color=#40c4ffff>HINT:</color> The game autosaves after every battle.");
			beginnerStrings.Add(@"<color=#40c4ffff>HINT:</color> Press 'ESC' to access the Guide for more information.");
			beginnerStrings.Add(@"<color=#40c4ffff>HINT:</color> You can use 'R' to reroll and 'D' to open the inventory.");
			beginnerStrings.Add(@"<color=#40c4ffff>HINT:</color> You can rename your dwarves by clicking on their name in the character sheet (click the EXP button in the inventory).");
			beginnerStrings.Add(@"<color=#40c4ffff>HINT:</color> The profession/class of a dwarf is determined by his weapon.");
			beginnerStrings.Add(@"<color=#40c4ffff>HINT:</color> Every battle yields bounty (gold) and EXP (experience to gain levels).");
			beginnerStrings.Add(@"<color=#40c4ffff>HINT:</color> Dwarves gain +1 stat according to their profession on level up.");
			beginnerStrings.Add(@"<color=#40c4ffff>HINT:</color> The base stats of new recruit dwarves vary - choose them carefully.");
			beginnerStrings.Add(@"<color=#40c4ffff>HINT:</color> The number behind an ultimate reflects the amount of mana it requires to activate it.");
			beginnerStrings.Add(@"<color=#40c4ffff>HINT:</color> Arrows stuck in a character lower his movement speed by 5% (up to 30%).");
			beginnerStrings.Add(@"<color=#40c4ffff>HINT:</color> Melee knockback is influenced by STR, Magic knockback by INT and Arrow knockback by DEX.");
			beginnerStrings.Add(@"<color=#40c4ffff>HINT:</color> Thieves can wear two weapons - a (main-hand) and an (off-hand) dagger.");
			beginnerStrings.Add(@"<color=#40c4ffff>HINT:</color> All healing will stop after 3 minutes to prevent eternal stalemates.");
		beginner_hints = beginnerStrings;
	}
}
