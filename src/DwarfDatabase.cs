/*
 * Keeps the game's fixed lookup data in one static class: name pools, item sets, forge entries,
 * per-profession stats, colours and symbols, targeting text, ranges, ability tags and sprite
 * indices. Most tables are static readonly collections built by their initializers when the class
 * is first touched, so they need no setup call. The battle message lists are the exception: they
 * stay null until Initialize runs and fills them from LocalizationManager. Several tables share
 * string keys. For example, the attack name at index 1 of each BasicAttackInfo value is a key of
 * BasicAttackSpriteIndex, so renaming a key in one table means checking the others.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// The class is static, so it has no instances. On its fields, readonly only pins the reference:
/// callers can still add, remove or change entries in any list or dictionary, and everyone sees the
/// change. A duplicate key in any dictionary initializer throws ArgumentException while the type
/// initializes, and that reaches callers as a TypeInitializationException on first use of any
/// member.
/// </summary>
public static class DwarfDatabase
{

	/// <summary>
	/// These are compile-time constants. Code that reads a const from another assembly has the
	/// value baked in when that assembly is built, so changing it here reaches that code only after
	/// it is rebuilt.
	/// </summary>
	public const int BEGINNER_HINT_MAX = 20;
	public const int INTERMEDIATE_HINT_MAX = 15;

	public const float WAIT_BETWEEN_SPAWNS = 0.05f;
	/// <summary>
	/// Ascending level numbers, 25 apart from 51 to 251, then a final step of 50 to 301. Contains
	/// is a linear scan over the ten items, and IndexOf gives a level's position, for example 126
	/// at index 3.
	/// </summary>
	public static readonly List<int> CONQUEST_V_LEVELS = new List<int>(){51, 76, 101, 126, 151, 176, 201, 226, 251, 301};

	/// <summary>
	/// Pool of 34 one-word names, so valid indices run 0 to 33. UnityEngine.Random.Range(0,
	/// DwarfNames.Count) stays inside that range because the int overload's maximum is exclusive.
	/// </summary>
	public static readonly List<string> DwarfNames = new List<string>{
		"Dalodurim",
		"Bofomir",
		"Fondomli",
		"Raggad",
		"Gammunli",
		"Thondin",
		"Bumrami",
		"Snabalum",
		"Duffundli",
		"Hommomri",
		"Nodgrumlir",
		"Folmunli",
		"Dwoddorlim",
		"Gromrotum",
		"Brodumlim",
		"Glorir",
		"Durimdarlum",
		"Dwomrum",
		"Thungodil",
		"Murgruni",
		"Numrom",
		"Torvir",
		"Doddirlun",
		"Durrulim",
		"Denmerlum",
		"Gambirlum",
		"Thramdorlum",
		"Hundrunri",
		"Nogramri",
		"Orildrumlir",
		"Rurim",
		"Nommdrum",
		"Drurim",
		"Khelmumlin"
	};

	/// <summary>
	/// Ten male first names. The female pool below holds seven and the last-name pool fourteen, so
	/// an index valid in one pool can be out of range in another, and each pool must be bounded by
	/// its own Count.
	/// </summary>
	public static readonly List<string> DwarfVeteranFirstNames = new List<string>{
		"Thorom",
		"Duran",
		"Faldur",
		"Noril",
		"Thuran",
		"Torim",
		"Gamri",
		"Darim",
		"Durgin",
		"Tharin"
	};

	public static readonly List<string> DwarfVeteranFirstNamesFemale = new List<string>{
		"Edda",
		"Thora",
		"Bruni",
		"Freya",
		"Helga",
		"Siv",
		"Liv"
	};

	public static readonly List<string> DwarfVeteranLastNames = new List<string>{
		"Ironbeard",
		"Rockhammer",
		"Fireforge",
		"Forgeheart",
		"Stonefoot",
		"Ironshield",
		"Steelheart",
		"Coppervein",
		"Goldenscale",
		"Steelshaper",
		"Ironjaw",
		"Goldbeard",
		"Goldhammer",
		"Earthshaker"
	};

	public static readonly List<string> DwarfClanNames = new List<string>{
		"Stoneseekers",
		"Ironhammers",
		"Emberbeards",
		"Forgehearts",
		"Gembreakers",
		"Steelshapers"
	};

	/// <summary>
	/// Three complete names, already joined with a space, unlike the veteran pools, which keep
	/// first and last names in separate lists.
	/// </summary>
	public static readonly List<string> DwarfChampionNames = new List<string>{
		"Grimnir Darkheart",
		"Dwamli Dragonborn",
		"Thoradin Stormforged"
	};
	/// <summary>
	/// Maps a biome to a reward item name. Only Forest, Cave, Ruins and Glacier are keyed.
	/// MountainPass and Basic, which BiomeColors does list, have no entry, so the indexer throws
	/// KeyNotFoundException for them and TryGetValue returns false.
	/// </summary>
	public static readonly Dictionary<MainManager.Biome, string> TROLLTOOTH_REWARDS = new Dictionary<MainManager.Biome, string>(){
		{MainManager.Biome.Forest, "Trolltooth Necklace (STR)"},
		{MainManager.Biome.Cave, "Trolltooth Necklace (DEX)"},
		{MainManager.Biome.Ruins, "Trolltooth Necklace (INT)"},
		{MainManager.Biome.Glacier, "Trolltooth Necklace (WIS)"}
	};

	/// <summary>
	/// These seven lists get no value at declaration and stay null until Initialize runs. Reading
	/// Count or indexing one earlier throws NullReferenceException.
	/// </summary>
	public static List<string> BattleStartMessages;
	public static List<string> DwarfHasFallenMessages;
	public static List<string> KillingSpreeMessages;
	public static List<string> LastPrayerMessages;
	public static List<string> SacrificeMessages;
	public static List<string> HealingMessages;
	public static List<string> FleeMessages;
	/// <summary>
	/// Fills every message list with strings fetched from the Battlefield table, so
	/// LocalizationManager.Instance must exist before this is called. Each string is read once and
	/// stored, so the lists hold the language that was active at that moment. Calling Initialize
	/// again replaces each list with a new instance, and code that kept a reference to an old list
	/// keeps the old text.
	/// </summary>
	public static void Initialize(){
		// Keys are a base text plus a running number, here 1 to 8. Adding a message means adding a
		// line with the next numbered key, and a random pick then needs no other change as long as
		// it is bounded by Count.
		BattleStartMessages = new List<string>{
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "battle start 1"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "battle start 2"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "battle start 3"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "battle start 4"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "battle start 5"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "battle start 6"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "battle start 7"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "battle start 8")
		};

		// Eight entries, like the battle start list. A random pick over Count gives each message a
		// one-in-eight chance.
		DwarfHasFallenMessages = new List<string>{
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "fallen 1"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "fallen 2"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "fallen 3"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "fallen 4"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "fallen 5"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "fallen 6"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "fallen 7"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "fallen 8")
		};

		// Five entries, fewer than the two lists above, so code indexing these lists must use each
		// list's own Count rather than a shared size.
		KillingSpreeMessages = new List<string>{
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "killing spree 1"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "killing spree 2"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "killing spree 3"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "killing spree 4"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "killing spree 5")
		};

		// Single-entry lists are still Lists, so callers can pick from them the same way as from
		// the longer ones. A random pick from one entry always returns that entry.
		LastPrayerMessages = new List<string>{	
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "last prayer 1")
		};

		SacrificeMessages = new List<string>{	
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "sacrifice 1")
		};

		HealingMessages = new List<string>{	
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "healing 1")
		};

		// Three entries, keyed flee 1 to flee 3.
		FleeMessages = new List<string>{
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "flee 1"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "flee 2"),
			LocalizationManager.Instance.GetLocalizedString("Battlefield", "flee 3")
		};

	}
	/// <summary>
	/// Lists the main stat or stats tied to each profession. The first seven professions have one
	/// stat and the rest two. Cannoneer's list names Dexterity in both slots, so a loop over it
	/// visits Dexterity twice and Count reports 2. Profession.All has no key here, so indexing with
	/// it throws KeyNotFoundException.
	/// </summary>
	public static readonly Dictionary<Profession, List<MainStat>> ProfessionAttributes = new Dictionary<Profession, List<MainStat>>(){
		{Profession.Warrior, new List<MainStat>{MainStat.Stamina}},
		{Profession.Priest, new List<MainStat>{MainStat.Wisdom}},
		{Profession.Knight, new List<MainStat>{MainStat.Strength}},
		{Profession.Mage, new List<MainStat>{MainStat.Intelligence}},
		{Profession.Thief, new List<MainStat>{MainStat.Dexterity}},
		{Profession.Archer, new List<MainStat>{MainStat.Dexterity}},
		{Profession.Supporter, new List<MainStat>{MainStat.Wisdom}},
		{Profession.Paladin, new List<MainStat>{MainStat.Stamina, MainStat.Wisdom}},
		{Profession.Warpriest, new List<MainStat>{MainStat.Wisdom, MainStat.Strength}},
		{Profession.Reaper, new List<MainStat>{MainStat.Strength, MainStat.Intelligence}},
		{Profession.Warlock, new List<MainStat>{MainStat.Intelligence, MainStat.Dexterity}},
		{Profession.Cannoneer, new List<MainStat>{MainStat.Dexterity, MainStat.Dexterity}},
		{Profession.Beastmaster, new List<MainStat>{MainStat.Stamina, MainStat.Strength}}
	};

	/// <summary>
	/// Three-letter labels for stats. Besides the five stats used in ProfessionAttributes, it also
	/// covers Speed and Weight.
	/// </summary>
	public static readonly Dictionary<MainStat, string> AttributesToShort = new Dictionary<MainStat, string>(){
		{MainStat.Stamina, "STA"},
		{MainStat.Wisdom, "WIS"},
		{MainStat.Strength, "STR"},
		{MainStat.Intelligence, "INT"},
		{MainStat.Dexterity, "DEX"},
		{MainStat.Speed, "SPD"},
		{MainStat.Weight, "WGT"}
	};

	/// <summary>
	/// Maps a set name to the items that make it up, three or four per set. The default string
	/// comparison is ordinal and case-sensitive, so an item's name must match here letter for
	/// letter. One item can sit in more than one set: Golden Set Substitute repeats three of Golden
	/// Set's items and swaps Golden Shield for Golden Aegis.
	/// </summary>
	public static readonly Dictionary<string, List<string>> ItemSets = new Dictionary<string, List<string>>(){
		{"Divine Set", new List<string>{"Divine Shoulders", "Divine Crown", "Divine Staff"}},
		{"Djinn Set", new List<string>{"Djinn Shoulderwraps", "Djinn Headcover", "Djinn Staff"}},
		{"Moonlight Set", new List<string>{"Moonlight Quiver", "Moonlight Hood", "Moonlight Bow"}},
		{"Sun Archer Set", new List<string>{"Quiver of the Sun Archer", "Helmet of the Sun Archer", "Bow of the Sun Archer"}},
		{"Titan Set", new List<string>{"Titan Shoulderguards", "Titan Faceguard", "Worldbreaker"}},
		{"Dwarven Set", new List<string>{"Dwarven Cloak", "Dwarven Helmet", "Dwarven Dual Axe"}},
		{"Assassin Set", new List<string>{"Assassins Shoulders", "Assassins Mask", "Assassins Blade", "Assassins Razor"}},
		{"White Reaver Set", new List<string>{"White Reavers Cape", "White Reavers Hood", "White Death", "White Demise"}},
		{"Golden Set", new List<string>{"Golden Pauldrons", "Golden Knight Helmet", "Golden Shield", "Golden Spear"}},
		{"Golden Set Substitute", new List<string>{"Golden Pauldrons", "Golden Knight Helmet", "Golden Aegis", "Golden Spear"}},
		{"Druid Set", new List<string>{"Druid Shoulderpads", "Druid Cowl", "Oakenrod"}},
		{"Holy Authority Set", new List<string>{"Holy Mantle", "Holy Crown", "Sentry of Heaven", "Justice"}},
		{"Holy Smite Set", new List<string>{"Holy Spaulders", "Holy Casque", "Oathkeeper"}},
		{"Crimson Set", new List<string>{"Crimson Shoulderguards", "Crimson Visage", "Crimson Scythe"}},
		{"Night Set", new List<string>{"Night Shoulders", "Night Hood", "Nightstaff"}},
		{"Engineer Set", new List<string>{"Tailpipe Shoulders", "Bone Dome", "Bronze Boomstick"}},
		{"Storm Set", new List<string>{"Storm Shoulders", "Storm Cowl", "Stormforge"}},
		{"Frost Set", new List<string>{"Glacial Pauldrons", "Glacial Crown", "Winter"}},
		{"Boar Set", new List<string>{"Shoulders of the Boar", "Helmet of the Boar", "Bearclaw", "Eagle Talon"}},
		{"Dragon Set", new List<string>{"Dragon Wings", "Dragon Gaze", "Dragon Staff"}},
		{"Sky Set", new List<string>{"Sky Wings", "Sky Visor", "Skybreaker"}},
		{"Umbra Set", new List<string>{"Umbra Wings", "Umbra Visor", "Umbra Sentinel", "Umbra Flail"}},
		{"Centurion Set", new List<string>{"Centurion Mantle", "Centurion Helmet", "Centurion Banner"}},
		{"Executioner Set", new List<string>{"Executioner Shoulders", "Executioner Mask", "Battle Axe"}},
		{"Crescent Set", new List<string>{"Crescent Shoulders", "Crescent Blindfold", "Lunar Crescent", "Glacial Crescent"}},
		{"Serpent Set", new List<string>{"Gown of the Serpent", "Hat of the Serpent", "Serpent Staff"}},
		{"Demon Hunter Set", new List<string>{"Demon Hunter Shoulders", "Demon Hunter Blindfold", "Solstice", "Equinox"}}
	};

	/// <summary>
	/// Each key maps to exactly three item names. Keys also appear inside other entries' lists,
	/// which links entries into chains. Starshard and Stormshard are both listed under Stormblade,
	/// and Serpent Staff is listed under Hat of the Serpent and Gown of the Serpent. Some listed
	/// names, such as Winter and Solstice, are also items of ItemSets, so both tables must spell
	/// them the same way.
	/// </summary>
	public static readonly Dictionary<string, List<string>> ForgeRecipeItems = new Dictionary<string, List<string>>(){
		{"Executioner Mask", new List<string>{"Steel Helmet", "Copper Helmet", "Knight Helmet"}},
		{"Executioner Shoulders", new List<string>{"Red Steel Shoulders", "Copper Shoulders", "Knight Shoulders"}},
		{"Starshard", new List<string>{"White Death", "Stormforge", "Staff of Thunder"}},
		{"Stormshard", new List<string>{"White Demise", "Stormforge", "Staff of Thunder"}},
		{"Stormblade", new List<string>{"Warblade", "Stormshard", "Starshard"}},
		{"Lunar Crescent", new List<string>{"Solstice", "Winter", "Frostsinger"}},
		{"Glacial Crescent", new List<string>{"Equinox", "Winter", "Frostsinger"}},
		{"Crescent Blindfold", new List<string>{"Assassins Mask", "White Reavers Hood", "Glacial Crown"}},
		{"Crescent Shoulders", new List<string>{"Assassins Shoulders", "White Reavers Cape", "Glacial Pauldrons"}},
		{"Serpent Staff", new List<string>{"Staff of Fire", "Stormforge", "Djinn Staff"}},
		{"Hat of the Serpent", new List<string>{"Serpent Staff", "Storm Cowl", "Djinn Headcover"}},
		{"Gown of the Serpent", new List<string>{"Serpent Staff", "Storm Shoulders", "Djinn Shoulderwraps"}},
		{"Demon Hunter Blindfold", new List<string>{"Solstice", "Equinox", "Crescent Blindfold"}},
		{"Demon Hunter Shoulders", new List<string>{"Solstice", "Equinox", "Crescent Shoulders"}},
		{"Marching Rations", new List<string>{"Ham Hock", "Blueberries", "Runner Beans"}}
	};
	/// <summary>
	/// Unity Color values, with channels from 0 to 1 and alpha left at 1 by the three-argument
	/// constructor. Glacier's channels are 0 to 255 values divided by 255f, for example 110/255f ≈
	/// 0.431. The f suffix makes the division floating point, whereas 110/255 would be integer
	/// division giving 0.
	/// </summary>
	public static readonly Dictionary<MainManager.Biome, Color> BiomeColors = new Dictionary<MainManager.Biome, Color>(){
		{MainManager.Biome.Forest, new Color(0, 1, 0)},
		{MainManager.Biome.MountainPass, new Color(1, 0, 0)},
		{MainManager.Biome.Cave, new Color(0.5f, 0, 1)},
		{MainManager.Biome.Ruins, new Color(1, 0.5f, 0)},
		{MainManager.Biome.Glacier, new Color(110/255f, 159/255f, 186/255f)},
		{MainManager.Biome.Basic, new Color(1, 1, 1)}
	};

	/// <summary>
	/// Each value is a pair of display strings. Index 0 is a targeting label such as Frontline AoE
	/// or Heal All, and index 1 is one of Attack Speed, Wisdom or Instant. The keys are the same
	/// set as those of UltimateTags, and all of them also appear in UltimateSpriteIndex, so keeping
	/// the three in step avoids a KeyNotFoundException when one is indexed with a key taken from
	/// another. The trailing comma after the last entry is legal in a collection initializer.
	/// </summary>
	public static readonly Dictionary<string, List<string>> UltimateInfo = new Dictionary<string, List<string>>(){
		{"None", new List<string>{"None", "Instant"}},
		{"Execute", new List<string>{"Frontline", "Attack Speed"}},
		{"Shatter", new List<string>{"Frontline AoE", "Attack Speed"}},
		{"Arrowgance", new List<string>{"Backline AoE", "Attack Speed"}},
		{"Shieldwall", new List<string>{"Self", "Instant"}},
		{"Phoenix", new List<string>{"Frontline AoE", "Wisdom"}},
		{"Inspire", new List<string>{"Heal All", "Wisdom"}},
		{"Blade Dance", new List<string>{"Self", "Attack Speed"}},
		{"Dancing Dagger", new List<string>{"Frontline", "Attack Speed"}},
		{"Healing Rain", new List<string>{"Heal Multiple", "Wisdom"}},
		{"Stossgebet", new List<string>{"Heal Single", "Wisdom"}},
		{"Barrier", new List<string>{"Self", "Instant"}},
		{"Piercing Arrow", new List<string>{"Frontline AoE", "Attack Speed"}},
		{"Axe Throw", new List<string>{"Frontline", "Instant"}},
		{"Thunderstorm", new List<string>{"Backline AoE", "Wisdom"}},
		{"Tornado", new List<string>{"Frontline AoE", "Instant"}},
		{"Eruption", new List<string>{"Frontline AoE", "Wisdom"}},
		{"Last Prayer", new List<string>{"Heal Single", "Instant"}},
		{"Bloodseeker", new List<string>{"Frontline", "Attack Speed"}},
		{"Avalanche", new List<string>{"Frontline AoE", "Wisdom"}},
		{"Guardian", new List<string>{"Heal Single", "Wisdom"}},
		{"Pyromaniac", new List<string>{"Multiple", "Wisdom"}},
		{"Avatar of Fire", new List<string>{"Frontline AoE", "Instant"}},
		{"Staggering Shot", new List<string>{"Frontline", "Attack Speed"}},
		{"Harvest", new List<string>{"Frontline AoE", "Attack Speed"}},
		{"Deliverance", new List<string>{"Multiple", "Attack Speed"}},
		{"Nightmare", new List<string>{"Multiple", "Wisdom"}},
		{"Leap of Faith", new List<string>{"Self", "Instant"}},
		{"Gas Grenade", new List<string>{"Backline AoE", "Attack Speed"}},
		{"Encouragement", new List<string>{"Heal All", "Wisdom"}},
		{"Last Stand", new List<string>{"Heal All", "Wisdom"}},
		{"Meteor Strike", new List<string>{"Frontline AoE", "Attack Speed"}},
		{"Void Slash", new List<string>{"Frontline AoE", "Attack Speed"}},
		{"Terrify", new List<string>{"Frontline AoE", "Wisdom"}},
		{"Call of the Rimu", new List<string>{"Heal Multiple", "Wisdom"}},
		{"Blizzard", new List<string>{"Multiple", "Wisdom"}},
		{"Sacrifice", new List<string>{"Heal Single", "Instant"}},
		{"Chakram Throw", new List<string>{"Frontline AoE", "Instant"}},
		{"Kugelblitz", new List<string>{"Multiple", "Wisdom"}},
		{"Vanguard", new List<string>{"Self", "Instant"}},
		{"Chain Heal", new List<string>{"Heal Multiple", "Wisdom"}},
		{"Summon Boar", new List<string>{"Frontline", "Attack Speed"}},
		{"Iron Storm", new List<string>{"Backline AoE", "Attack Speed"}},
		{"Black Hole", new List<string>{"Self", "Instant"}},
		{"Command: Charge", new List<string>{"Self", "Wisdom"}},
		{"Thundering Shuriken", new List<string>{"Frontline AoE", "Instant"}},
		{"Thunderwave", new List<string>{"Frontline AoE", "Attack Speed"}},
		{"Nightfall", new List<string>{"Frontline AoE", "Attack Speed"}},
		{"Earthquake", new List<string>{"Frontline AoE", "Attack Speed"}},
	};

	/// <summary>
	/// Keys are weapon labels with a hand suffix such as (2H), (1H), (main-hand) or (off-hand).
	/// Each value holds a targeting label at index 0 and an attack name at index 1. Every attack
	/// name at index 1 is a key of BasicAttackSpriteIndex: for example, Bow (2H) gives Arrow, which
	/// maps to 8.
	/// </summary>
	public static readonly Dictionary<string, List<string>> BasicAttackInfo = new Dictionary<string, List<string>>(){
		{"Fists", new List<string>{"Frontline", "Punch"}},
		{"Axe (2H)", new List<string>{"Frontline", "Strike"}},
		{"Hammer (2H)", new List<string>{"Frontline", "Strike"}},
		{"Bow (2H)", new List<string>{"Backline", "Arrow"}},
		{"Fire Staff (2H)", new List<string>{"Frontline", "Fireball"}},
		{"Ember Staff (2H)", new List<string>{"Single", "Scorch"}},
		{"Banner (2H)", new List<string>{"Heal Multiple", "Rally"}},
		{"Hammer (1H)", new List<string>{"Frontline", "Strike"}},
		{"Mace (1H)", new List<string>{"Frontline", "Strike"}},
		{"Spear (1H)", new List<string>{"Frontline", "Strike"}},
		{"Sword (2H)", new List<string>{"Frontline", "Strike"}},
		{"Dagger (main-hand)", new List<string>{"Frontline", "Strike"}},
		{"Dagger (off-hand)", new List<string>{"Frontline", "Strike"}},
		{"Holy Staff (2H)", new List<string>{"Heal Single", "Mend"}},
		{"Thunder Staff (2H)", new List<string>{"Backline", "Thunder"}},
		{"Ice Staff (2H)", new List<string>{"Frontline AoE", "Frost"}},
		{"Scythe (2H)", new List<string>{"Frontline AoE", "Cull"}},
		{"Holy Hammer (1H)", new List<string>{"Frontline", "Redemption"}},
		{"Holy Hammer (2H)", new List<string>{"Multiple", "Judge"}},
		{"Dark Staff (2H)", new List<string>{"Frontline AoE", "Corvus"}},
		{"Cannon (2H)", new List<string>{"Frontline", "Blast"}},
		{"Claw (main-hand)", new List<string>{"Frontline", "Slash"}},
		{"Claw (off-hand)", new List<string>{"Frontline", "Slash"}},
		{"Twinblade (main-hand)", new List<string>{"Frontline", "Strike"}},
		{"Twinblade (off-hand)", new List<string>{"Frontline", "Strike"}},
		{"Crossbow (2H)", new List<string>{"Frontline", "Bolt"}},
		{"Flail (1H)", new List<string>{"Frontline", "Strike"}},
		{"Spear (main-hand)", new List<string>{"Frontline", "Strike"}},
		{"Spear (off-hand)", new List<string>{"Frontline", "Strike"}},
		{"Axe (main-hand)", new List<string>{"Frontline", "Strike"}},
		{"Axe (off-hand)", new List<string>{"Frontline", "Strike"}}
	};

	/// <summary>
	/// Each value is a pair of floats whose first is never above the second; for example, Cannon
	/// (2H) spans 0.25 to 3.25, and None gives 0 to 0. Besides None and Wisdom over Power, the keys
	/// are the bow, crossbow, cannon, banner and staff labels of BasicAttackInfo. Melee labels such
	/// as Sword (2H) are absent, so looking them up with the indexer throws, while TryGetValue
	/// returns false.
	/// </summary>
	public static readonly Dictionary<string, List<float>> RangeInfo = new Dictionary<string, List<float>>(){
		{"None", new List<float>{0, 0}},
		{"Bow (2H)", new List<float>{0.5f, 2.5f}},
		{"Fire Staff (2H)", new List<float>{0.5f, 2.25f}},
		{"Ember Staff (2H)", new List<float>{0.5f, 2.25f}},
		{"Thunder Staff (2H)", new List<float>{0.5f, 2.25f}},
		{"Ice Staff (2H)", new List<float>{0.5f, 2}},
		{"Holy Staff (2H)", new List<float>{0f, 2}},
		{"Dark Staff (2H)", new List<float>{0.5f, 2}},
		{"Banner (2H)", new List<float>{0f, 0.5f}},
		{"Crossbow (2H)", new List<float>{0.5f, 2.75f}},
		{"Cannon (2H)", new List<float>{0.25f, 3.25f}},
		{"Wisdom over Power", new List<float>{0.5f, 2.5f}}
	};
	/// <summary>
	/// Sprite names per profession. Most are skill_ plus a number, but Supporter and Beastmaster
	/// use word suffixes, so these names cannot be built from a number alone. Profession.All has a
	/// colour below but no symbol here.
	/// </summary>
	public static readonly Dictionary<Profession, string> ProfessionSymbols = new Dictionary<Profession, string>(){
		{Profession.Knight, "skill_00"},
		{Profession.Priest, "skill_01"},
		{Profession.Warrior, "skill_02"},
		{Profession.Mage, "skill_03"},
		{Profession.Thief, "skill_04"},
		{Profession.Archer, "skill_05"},
		{Profession.Supporter, "skill_supporter"},
		{Profession.Paladin, "skill_23"},
		{Profession.Warpriest, "skill_24"},
		{Profession.Reaper, "skill_25"},
		{Profession.Warlock, "skill_26"},
		{Profession.Cannoneer, "skill_27"},
		{Profession.Beastmaster, "skill_beastmaster"}
	};

	/// <summary>
	/// Colours per profession, including Profession.All, which neither ProfessionAttributes nor
	/// ProfessionSymbols keys. Named Unity colours and explicit channel values mix freely, since
	/// both are Color structs.
	/// </summary>
	public static readonly Dictionary<Profession, Color> ProfessionColors = new Dictionary<Profession, Color>(){
		{Profession.All, Color.grey},
		{Profession.Knight, Color.yellow},
		{Profession.Priest, Color.white},
		{Profession.Warrior, Color.red},
		{Profession.Mage, new Color(0f, 0.6f, 1f)},
		{Profession.Thief, new Color(.5f, 0f, 1f)},
		{Profession.Archer, Color.green},
		{Profession.Supporter, Color.cyan},
		{Profession.Paladin, new Color(1f, 0.75f, 0.8f)},
		{Profession.Warpriest, new Color(1f, 0.65f, 0f)},
		{Profession.Reaper, new Color(0.5f, 0f, 0.5f)},
		{Profession.Warlock, new Color(0f, 0.5f, 0.5f)},
		{Profession.Cannoneer, new Color(0.5f, 0.5f, 0.0f)},
		{Profession.Beastmaster, new Color(0.55f, 0.27f, 0.08f)}
	};

	/// <summary>
	/// Maps a name to an icon index. Indices 1 to 3 belong to Cast Time, Mana and Mana
	/// Regeneration, which are not keys of UltimateInfo, and the ultimates start at 4 with Execute.
	/// Values run 0 to 51 with no gaps or repeats, so the next free value is 52. Order is not tied
	/// to UltimateInfo: Chain Heal is 42 and Vanguard 43, although UltimateInfo lists Vanguard
	/// first, and dictionary lookups do not depend on order.
	/// </summary>
	public static readonly Dictionary<string, int> UltimateSpriteIndex = new Dictionary<string, int>(){
		{"None", 0},
		{"Cast Time", 1},
		{"Mana", 2},
		{"Mana Regeneration", 3},
		{"Execute", 4},
		{"Shatter", 5},
		{"Arrowgance", 6},
		{"Shieldwall", 7},
		{"Phoenix", 8},
		{"Inspire", 9},
		{"Blade Dance", 10},
		{"Dancing Dagger", 11},
		{"Healing Rain", 12},
		{"Stossgebet", 13},
		{"Barrier", 14},
		{"Piercing Arrow", 15},
		{"Axe Throw", 16},
		{"Thunderstorm", 17},
		{"Tornado", 18},
		{"Eruption", 19},
		{"Last Prayer", 20},
		{"Bloodseeker", 21},
		{"Avalanche", 22},
		{"Guardian", 23},
		{"Pyromaniac", 24},
		{"Avatar of Fire", 25},
		{"Staggering Shot", 26},
		{"Harvest", 27},
		{"Deliverance", 28},
		{"Nightmare", 29},
		{"Leap of Faith", 30},
		{"Gas Grenade", 31},
		{"Encouragement", 32},
		{"Last Stand", 33},
		{"Meteor Strike", 34},
		{"Void Slash", 35},
		{"Terrify", 36},
		{"Call of the Rimu", 37},
		{"Blizzard", 38},
		{"Sacrifice", 39},
		{"Chakram Throw", 40},
		{"Kugelblitz", 41},
		{"Chain Heal", 42},
		{"Vanguard", 43},
		{"Summon Boar", 44},
		{"Iron Storm", 45},
		{"Black Hole", 46},
		{"Command: Charge", 47},
		{"Thundering Shuriken", 48},
		{"Thunderwave", 49},
		{"Nightfall", 50},
		{"Earthquake", 51},

	};

	/// <summary>
	/// Keys are the attack names at index 1 of BasicAttackInfo, plus Attack Speed at 1, which is
	/// the same text UltimateInfo uses at index 1. Values run 0 to 16 with no repeats.
	/// </summary>
	public static readonly Dictionary<string, int> BasicAttackSpriteIndex = new Dictionary<string, int>(){
		{"Strike", 0},
		{"Attack Speed", 1},
		{"Scorch", 2},
		{"Fireball", 3},
		{"Thunder", 4},
		{"Frost", 5},
		{"Mend", 6},
		{"Rally", 7},
		{"Arrow", 8},
		{"Redemption", 9},
		{"Judge", 10},
		{"Cull", 11},
		{"Corvus", 12},
		{"Blast", 13},
		{"Slash", 14},
		{"Bolt", 15},
		{"Punch", 16},
	};

	/// <summary>
	/// Values mostly rise by one from 0 to 43, but Random Passive Beastmaster and Random Passive
	/// Cannoneer share 34, and Corrosive Shells carries on at 35. Because of the shared value,
	/// turning this table into an index-to-name lookup would lose one of those two names.
	/// </summary>
	public static readonly Dictionary<string, int> PassiveSpriteIndex = new Dictionary<string, int>(){
		{"None", 0},
		{"Poison Arrows", 1},
		{"Poison Blade", 2},
		{"Ice Arrows", 3},
		{"Frost Blade", 4},
		{"Fire Arrows", 5},
		{"Burning Blade", 6},
		{"Berserker", 7},
		{"Sharp", 8},
		{"Born Defender", 9},
		{"Agile", 10},
		{"Fast Reflexes", 11},
		{"Bleeding Blade", 12},
		{"Mana Blade", 13},
		{"Hot Tempered", 14},
		{"Cold Blooded", 15},
		{"Static", 16},
		{"Quick Learner", 17},
		{"Wise", 18},
		{"Prodigy", 19},
		{"Retribution", 20},
		{"Thorns", 21},
		{"Epiphany", 22},
		{"Explosive Arrows", 23},
		{"Alcoholic", 24},
		{"Reckless", 25},
		{"Call of Thunder", 26},
		{"Call of Fire", 27},
		{"Call of Darkness", 28},
		{"Retaliation", 29},
		{"Heart of Darkness", 30},
		{"Heart of Fire", 31},
		{"Heart of Thunder", 32},
		{"Static Blade", 33},
		{"Random Passive Beastmaster", 34},
		{"Random Passive Cannoneer", 34},
		{"Corrosive Shells", 35},
		{"Disruptor Shells", 36},
		{"Explosive Shells", 37},
		{"Galvanic Shells", 38},
		{"Incendiary Shells", 39},
		{"Shattering Shells", 40},
		{"Shrapnel Shells", 41},
		{"Subzero Shells", 42},
		{"Rimu Harvest", 43}
	};

	/// <summary>
	/// Tags per BasicAttack enum value, with sixteen keys. Any member not listed has no entry, so
	/// the indexer throws for it and TryGetValue returns false. A list can hold several tags, which
	/// callers can test one at a time with Contains.
	/// </summary>
	public static readonly Dictionary<BasicAttack, List<AbilityTag>> BasicAttackTags = new Dictionary<BasicAttack, List<AbilityTag>>(){
		{BasicAttack.Fists, new List<AbilityTag>{AbilityTag.Melee}},
		{BasicAttack.FireStaff, new List<AbilityTag>{AbilityTag.Undodgeable, AbilityTag.Unblockable, AbilityTag.Burning}},
		{BasicAttack.EmberStaff, new List<AbilityTag>{AbilityTag.Projectile, AbilityTag.Burning}},
		{BasicAttack.Bow, new List<AbilityTag>{AbilityTag.Undodgeable}},
		{BasicAttack.ThunderStaff, new List<AbilityTag>{AbilityTag.Halting}},
		{BasicAttack.HolyStaff, new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Healing}},
		{BasicAttack.Banner, new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Healing}},
		{BasicAttack.Crossbow, new List<AbilityTag>{AbilityTag.Projectile}},
		{BasicAttack.Cannon, new List<AbilityTag>{AbilityTag.Melee, AbilityTag.Healing}},
		{BasicAttack.HolyHammer1, new List<AbilityTag>{AbilityTag.Melee, AbilityTag.Smite, AbilityTag.Healing, AbilityTag.Halting}},
		{BasicAttack.Sword, new List<AbilityTag>{AbilityTag.Melee}},
		{BasicAttack.DarkStaff, new List<AbilityTag>{AbilityTag.Projectile, AbilityTag.Feared}},
		{BasicAttack.IceStaff, new List<AbilityTag>{AbilityTag.Projectile}},
		{BasicAttack.Scythe, new List<AbilityTag>{AbilityTag.Melee}},
		{BasicAttack.Spear, new List<AbilityTag>{AbilityTag.Projectile}},
		{BasicAttack.Medic, new List<AbilityTag>{AbilityTag.Melee}}
	};

	/// <summary>
	/// Tags per ultimate, keyed by the same strings as UltimateInfo. The None entry holds
	/// AbilityTag.None, while Kugelblitz holds an empty list, so checking Count == 0 and checking
	/// Contains(AbilityTag.None) pick out different entries. Tag members are used as the enum
	/// spells them, including lower-case ones such as parryChance.
	/// </summary>
	public static readonly Dictionary<string, List<AbilityTag>> UltimateTags = new Dictionary<string, List<AbilityTag>>(){
		{"None", new List<AbilityTag>(){AbilityTag.None}},
		{"Execute", new List<AbilityTag>{AbilityTag.Melee, AbilityTag.Unblockable, AbilityTag.Undodgeable, AbilityTag.TrueDamage}},
		{"Shatter", new List<AbilityTag>{AbilityTag.Melee}},
		{"Arrowgance", new List<AbilityTag>{AbilityTag.Projectile}},
		{"Shieldwall", new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Channeling}},
		{"Phoenix", new List<AbilityTag>{AbilityTag.Projectile}},
		{"Inspire", new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Buff}},
		{"Blade Dance", new List<AbilityTag>{AbilityTag.Channeling, AbilityTag.parryChance}},
		{"Dancing Dagger", new List<AbilityTag>{AbilityTag.Melee, AbilityTag.dodgeChance}},
		{"Healing Rain", new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Healing, AbilityTag.Buff}},
		{"Stossgebet", new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Healing}},
		{"Barrier", new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Channeling}},
		{"Piercing Arrow", new List<AbilityTag>{AbilityTag.Projectile}},
		{"Axe Throw", new List<AbilityTag>{AbilityTag.Projectile, AbilityTag.Unblockable, AbilityTag.Undodgeable}},
		{"Thunderstorm", new List<AbilityTag>{AbilityTag.Undodgeable}},
		{"Tornado", new List<AbilityTag>{AbilityTag.Projectile}},
		{"Eruption", new List<AbilityTag>{AbilityTag.Halting}},
		{"Last Prayer", new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Healing}},
		{"Bloodseeker", new List<AbilityTag>{AbilityTag.Melee, AbilityTag.Unblockable, AbilityTag.Undodgeable}},
		{"Avalanche", new List<AbilityTag>{AbilityTag.Halting}},
		{"Guardian", new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Buff}},
		{"Pyromaniac", new List<AbilityTag>{AbilityTag.Unblockable, AbilityTag.Undodgeable}},
		{"Avatar of Fire", new List<AbilityTag>{AbilityTag.Channeling}},
		{"Staggering Shot", new List<AbilityTag>{AbilityTag.Projectile, AbilityTag.Halting}},
		{"Harvest", new List<AbilityTag>{AbilityTag.Melee}},
		{"Deliverance", new List<AbilityTag>{AbilityTag.Smite, AbilityTag.Healing, AbilityTag.Halting}},
		{"Nightmare", new List<AbilityTag>{AbilityTag.Unblockable, AbilityTag.Undodgeable}},
		{"Leap of Faith", new List<AbilityTag>{AbilityTag.Melee, AbilityTag.Channeling, AbilityTag.blockChance}},
		{"Gas Grenade", new List<AbilityTag>{AbilityTag.Unblockable, AbilityTag.Undodgeable}},
		{"Encouragement", new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Buff}},
		{"Last Stand", new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Buff}},
		{"Meteor Strike", new List<AbilityTag>{AbilityTag.Melee}},
		{"Void Slash", new List<AbilityTag>{AbilityTag.Melee, AbilityTag.Channeling}},
		{"Terrify", new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Unblockable, AbilityTag.Undodgeable}},
		{"Call of the Rimu", new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Healing, AbilityTag.Buff}},
		{"Blizzard", new List<AbilityTag>{AbilityTag.Projectile}},
		{"Sacrifice", new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Buff}},
		{"Chakram Throw", new List<AbilityTag>{AbilityTag.Projectile}},
		{"Kugelblitz", new List<AbilityTag>{}},
		{"Vanguard", new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Buff}},
		{"Chain Heal", new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Healing}},
		{"Summon Boar", new List<AbilityTag>{AbilityTag.Melee}},
		{"Iron Storm", new List<AbilityTag>{AbilityTag.Projectile}},
		{"Black Hole", new List<AbilityTag>{AbilityTag.Utility, AbilityTag.Immune, AbilityTag.Buff, AbilityTag.Channeling}},
		{"Command: Charge", new List<AbilityTag>{AbilityTag.Melee, AbilityTag.Channeling}},
		{"Thundering Shuriken", new List<AbilityTag>{AbilityTag.Projectile, AbilityTag.Channeling, AbilityTag.Undodgeable}},
		{"Thunderwave", new List<AbilityTag>{AbilityTag.Projectile, AbilityTag.Undodgeable, AbilityTag.Unblockable}},
		{"Nightfall", new List<AbilityTag>{AbilityTag.Melee}},
		{"Earthquake", new List<AbilityTag>{AbilityTag.Melee, AbilityTag.Undodgeable}},
	};

	/// <summary>
	/// Sprite number per debuff, running 0 to 10 with no gaps in the listed order. A debuff member
	/// not listed here throws on indexer lookup.
	/// </summary>
	public static readonly Dictionary<StatusHandler.Debuff, int> DEBUFF_SPRITE_NUM = new Dictionary<StatusHandler.Debuff, int>(){
		{StatusHandler.Debuff.Poisoned, 0},
		{StatusHandler.Debuff.Feared, 1},
		{StatusHandler.Debuff.Bleeding, 2},
		{StatusHandler.Debuff.Burning, 3},
		{StatusHandler.Debuff.Frozen, 4},
		{StatusHandler.Debuff.Chilled, 5},
		{StatusHandler.Debuff.Shocked, 6},
		{StatusHandler.Debuff.Arrow, 7},
		{StatusHandler.Debuff.Silenced, 8},
		{StatusHandler.Debuff.Pinned, 9},
		{StatusHandler.Debuff.Fractured, 10}
	};

	/// <summary>
	/// Colour strings in #RRGGBBAA hex form, each ending in ff for full opacity, with random mapped
	/// to white. Hex digits are read the same in either case, so the mixed case in black's value
	/// names the same colour as #1a1a1aff.
	/// </summary>
	public static readonly Dictionary<WyvernHatchlingColor, string> WyvernHatchlingColors = new Dictionary<WyvernHatchlingColor, string>(){
		{WyvernHatchlingColor.green, "#008000ff"},
		{WyvernHatchlingColor.blue, "#0000ffff"},
		{WyvernHatchlingColor.red, "#b60000ff"},
		{WyvernHatchlingColor.black, "#1a1a1Aff"},
		{WyvernHatchlingColor.orange, "#e68000ff"},
		{WyvernHatchlingColor.violet, "#500066ff"},
		{WyvernHatchlingColor.random, "#ffffffff"}
	};
}
