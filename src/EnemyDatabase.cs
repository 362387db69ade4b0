using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using OPS.AntiCheat.Field;

public class EnemyDatabase : MonoBehaviour {
	/// <summary>
	/// Set by the first Awake to run; any later copy destroys itself, so callers keep reaching the
	/// first instance and its drop rate.
	/// </summary>
	public static EnemyDatabase Instance;
	/// <summary>
	/// Chance that a champion orc drops a set item. The initializer reads the static base rate,
	/// which is already set when an instance is created, and Awake then multiplies it by the loot
	/// bonus.
	/// </summary>
	private float _championItemDropRateAdjusted = CHAMPION_ITEM_DROP_RATE;

	/// <summary>
	/// First names for rare and champion orcs; one is picked uniformly and joined to a title with a
	/// space.
	/// </summary>
	public static List<string> OrcNames = new List<string>{
		"Urghat", "Bagamul", "Urag", "Gorlak", "Urzog", "Bazur", "Grukk", "Naguk",
		"Korgath", "Boruk", "Magdur", "Gholug", "Knorgh", "Xoruk", "Buramok", "Raguk",
		"Agzu", "Ushnug", "Azakh", "Xurokh", "Vakmu", "Shurkul", "Xnath", "Durzak",
		"Nugroth", "Ghamork", "Burul", "Gnarz", "Zugaroth", "Narkh", "Ogrul", "Waruk",
		"Urmok"
	};
	/// <summary>
	/// Titles for rare orcs only; GetRareOrcForLevel draws one uniformly, whatever the rare type
	/// is.
	/// </summary>
	public static List<string> OrcTitles = new List<string>{
		"The Vicious", "The Defiler", "The Defiant", "The Crooked",
		"The Drunkard", "The Mutilator", "The Wicked", "The Noxious"
	};
	/// <summary>
	/// Indexed by the integer value of ChampionOrc, so its order and length must follow that enum:
	/// TheScourge 0, TheDragonkeeper 1, TheTempest 2.
	/// </summary>
	public static List<string> OrcChampionTitles = new List<string>{
		"The Scourge", "The Dragonkeeper", "The Tempest"
	};

	/// <summary>
	/// Groups rare orc types by biome across five biomes; each of the first twelve RareOrc members
	/// appears exactly once, and the last four appear in no list.
	/// </summary>
	public static Dictionary<MainManager.Biome, List<RareOrc>> rareBiomeOrcs = new Dictionary<MainManager.Biome, List<RareOrc>>{
		{MainManager.Biome.Forest, new List<RareOrc>{RareOrc.HealingRain, RareOrc.PiercingArrow}},
		{MainManager.Biome.MountainPass, new List<RareOrc>{RareOrc.Barrier, RareOrc.ChakramThrow}},
		{MainManager.Biome.Cave, new List<RareOrc>{RareOrc.Pyromaniac, RareOrc.Eruption}},
		{MainManager.Biome.Ruins, new List<RareOrc>{RareOrc.Tornado, RareOrc.Earthquake, RareOrc.VoidSlash}},
		{MainManager.Biome.Glacier, new List<RareOrc>{RareOrc.Blizzard, RareOrc.StaggeringShot, RareOrc.Bloodseeker}}
	};

	/// <summary>
	/// Base champion drop chance of 5 percent, before the loot bonus.
	/// </summary>
	private static float CHAMPION_ITEM_DROP_RATE = 0.05f;

	private void Awake() {
		// A second copy is destroyed at once and returns early, so the stored Instance and its
		// computed drop rate are never replaced.
		if(Instance != null) {
			GameObject.Destroy(gameObject);
			return;
		}
		Instance = this;
		// Keeps the object across scene loads, so the drop rate computed below stays in effect
		// after scene changes.
		GameObject.DontDestroyOnLoad(gameObject);

		// The extra loot stat is a percentage, and casting to float before the division keeps
		// fractions. A value of 20 gives a multiplier of 1.2 and a drop rate of 0.05 * 1.2 = 0.06.
		// The stat is read only here, so later rune circle changes do not reach this instance.
		float multiplier = 1 + ((float)RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.extraLootGained] / 100);
		_championItemDropRateAdjusted = CHAMPION_ITEM_DROP_RATE * multiplier;
	}

	/// <summary>
	/// Builds the elite orc with id 100 on the elite base stats. The gear goes on before
	/// experience, and the bounty is a flat 500 scaled by the gold bonus rather than multiplied by
	/// level.
	/// </summary>
	public Dwarf GetEliteOrcForLevel(int lvl) {
		Dwarf orc = GetEliteOrcBase(lvl);
		orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Helmet", "random"));
		orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Shoulders", "random"));
		orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Dagger", "random"));
		// From level 26 a second blade is added to the dagger.
		if(lvl > 25) {
			orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Dirk", "random"));
		}
		// From level 99 both artifact slots change to a Pickaxe and a Poison Vial; below that,
		// both slots hold a Ring of Blood.
		if(lvl >= 99) {
			orc.items["Artifact1"] = ArtifactDatabase.Instance.GetArtifact("Pickaxe", "random");
			orc.items["Artifact2"] = ArtifactDatabase.Instance.GetArtifact("Poison Vial", "random");
		} else {
			orc.items["Artifact1"] = ArtifactDatabase.Instance.GetArtifact("Ring of Blood", "random");
			orc.items["Artifact2"] = ArtifactDatabase.Instance.GetArtifact("Ring of Blood", "random");
		}
		orc.bounty = 500;
		// Id 100 is the value GetMaxSquadNum checks in order to size elite squads by elite level
		// instead of by the normal squad rules.
		orc.id = 100;
		orc.name = "Elite Orc";
		orc.bounty = GetScaledBounty(orc.bounty);
		Dictionary<string, double> lastBattleData = new Dictionary<string, double>();
		// The experience estimated for the requested level is granted in one call, and the
		// returned level-up count is stored under levelUps. DwarfHelpers reads that map to work
		// out growth, so GainExpBattle must run before GetStatIncreaseFromLastBattle.
		lastBattleData.Add("levelUps", orc.GainExpBattle(GetEstimatedExpForLevel(lvl)));
		//if no growth yet gained, earn level ups only
		orc.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(orc, lastBattleData));
		return orc;
	}

	/// <summary>
	/// Adds the rune circle's battle-gold percentage, rounded up. With a bonus of 10, 500 gives 500
	/// + ceil(50) = 550; with a bonus of 3, 50 gives 50 + ceil(1.5) = 52. A zero bonus returns the
	/// input unchanged. The stat is read on every call, unlike the drop rate.
	/// </summary>
	private int GetScaledBounty(int bounty) {
		return bounty + Mathf.CeilToInt(((float)bounty)*RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.battleGoldGained]/100);
	}

	/// <summary>
	/// Follows the same build order as the elite orc, with a fixed scythe, a fixed artifact pair
	/// and id 101, which GetMaxSquadNum treats like the other ids from 101 to 149.
	/// </summary>
	public Dwarf GetEliteOrcReaperForLevel(int lvl) {
		Dwarf orc = GetEliteOrcBase(lvl);
		orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Helmet", "random"));
		orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Shoulders", "random"));
		orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Orcish Crimson Scythe"));
		orc.items["Artifact1"] = ArtifactDatabase.Instance.GetArtifact("Tome of Insight", "random");
		orc.items["Artifact2"] = ArtifactDatabase.Instance.GetArtifact("Ring of Restoration", "random");
		orc.bounty = 500;
		orc.id = 101;
		orc.name = "Elite Orc Reaper";
		orc.bounty = GetScaledBounty(orc.bounty);
		Dictionary<string, double> lastBattleData = new Dictionary<string, double>();
		lastBattleData.Add("levelUps", orc.GainExpBattle(GetEstimatedExpForLevel(lvl)));
		//if no growth yet gained, earn level ups only
		orc.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(orc, lastBattleData));
		return orc;
	}

	/// <summary>
	/// Uses the same build order again, with a night-themed orcish set and id 102.
	/// </summary>
	public Dwarf GetEliteOrcWarlockForLevel(int lvl) {
		Dwarf orc = GetEliteOrcBase(lvl);
		orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Orcish Night Hood"));
		orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Orcish Night Shoulders"));
		orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Orcish Nightstaff"));
		orc.items["Artifact1"] = ArtifactDatabase.Instance.GetArtifact("Amulet of Warding", "random");
		orc.items["Artifact2"] = ArtifactDatabase.Instance.GetArtifact("Ring of Blood", "random");
		orc.bounty = 500;
		orc.id = 102;
		orc.name = "Elite Orc Warlock";
		orc.bounty = GetScaledBounty(orc.bounty);
		Dictionary<string, double> lastBattleData = new Dictionary<string, double>();
		lastBattleData.Add("levelUps", orc.GainExpBattle(GetEstimatedExpForLevel(lvl)));
		//if no growth yet gained, earn level ups only
		orc.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(orc, lastBattleData));
		return orc;
	}

	/// <summary>
	/// Picks uniformly among the rare types that GetAllPossibleRareOrcsForLevel unlocks at this
	/// level, so at level 45 each of eight types has a 1 in 8 chance. An empty list falls back to
	/// HealingRain.
	/// </summary>
	public Dwarf GetRandomRareOrcForLevelAndBiome(int lvl, MainManager.Biome biome) {
		List<RareOrc> rareOrcs = GetAllPossibleRareOrcsForLevel(lvl);
		if(rareOrcs.Count == 0) {
			return GetRareOrcForLevel(lvl, RareOrc.HealingRain);
		}
		RareOrc rareOrcType = rareOrcs[Random.Range(0, rareOrcs.Count)];
		return GetRareOrcForLevel(lvl, rareOrcType);
	}

	/// <summary>
	/// Unlocks rare types cumulatively by level. Below 20 only HealingRain is available; 20 adds
	/// three types, 30 adds three more, then one each at 40, 50, 60, 80 and 100, for twelve from
	/// level 100 on. The unlock order matches the enum order, and the four members after
	/// ChakramThrow are never added here.
	/// </summary>
	public List<RareOrc> GetAllPossibleRareOrcsForLevel(int lvl) {
		List<RareOrc> result = new List<RareOrc>();
		result.Add(RareOrc.HealingRain);
		if (lvl >= 20) {
			result.Add(RareOrc.Barrier);
			result.Add(RareOrc.PiercingArrow);
			result.Add(RareOrc.StaggeringShot);
		}
		if(lvl >= 30) {
			result.Add(RareOrc.Bloodseeker);
			result.Add(RareOrc.Tornado);
			result.Add(RareOrc.Earthquake);
		}
		if(lvl >= 40) {
			result.Add(RareOrc.Pyromaniac);
		}
		if(lvl >= 50) {
			result.Add(RareOrc.Eruption);
		}
		if(lvl >= 60) {
			result.Add(RareOrc.VoidSlash);
		}
		if(lvl >= 80) {
			result.Add(RareOrc.Blizzard);
		}
		if(lvl >= 100) {
			result.Add(RareOrc.ChakramThrow);
		}
		return result;
	}

	/// <summary>
	/// Builds a rare orc on the rare base. The order matters: gear first, then name, artifacts and
	/// passive, with the orc passed to the artifact picker after its gear is on. Experience and
	/// growth come next, and the bounty comes last because it multiplies the level reached after
	/// growth.
	/// </summary>
	public Dwarf GetRareOrcForLevel(int lvl, RareOrc rareOrc) {
		Dwarf orc = GetRareOrcBase(lvl);
		//pick title for base; won't match up with elite/boss orcs though
		string title = OrcTitles[Random.Range(0, OrcTitles.Count)];
		// Ids follow the enum order from 151 to 166, for example HealingRain 151 and ChakramThrow
		// 162. Every one is above 150, which makes GetMaxSquadNum return a squad of one, and
		// reordering RareOrc changes these ids.
		orc.id = 151 + (int)rareOrc;
		orc.typeID = orc.id;
		// Default per-level bounty for types whose case does not set one, such as Barrier or
		// Earthquake.
		int bounty = 80;
		switch(rareOrc) {
			case RareOrc.HealingRain:
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Shamanic Rain Staff"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Shamanic Mask", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Shamanic Shoulders", "random"));
				bounty = 50;
				// The loot item is built separately from the equipped gear, with the extra true
				// argument that every drop in this file passes.
				orc.lootItem = ItemHelpers.Instance.GetItem("Staff of Water", "random", true);
				break;
			case RareOrc.ChainHeal:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Oakenrod", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Shamanic Mask", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Shamanic Shoulders", "random"));
				orc.lootItem = ItemHelpers.Instance.GetItem("Oakenrod", "random", true);
				break;
			case RareOrc.Barrier:
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Reinforced Barrier Shield"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Sharp Pike"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Helmet of War", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Shoulders", "random"));
				orc.lootItem = ItemHelpers.Instance.GetItem("Bastion", "random", true);
				break;
			case RareOrc.Shieldwall:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Reinforced Shield", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Sharp Pike"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Helmet of War", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Shoulders", "random"));
				orc.lootItem = ItemHelpers.Instance.GetItem("Bulwark", "random", true);
				break;
			case RareOrc.PiercingArrow:
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Dark Piercing Bow"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Dark Poison Quiver"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Helmet", "random"));
				orc.lootItem = ItemHelpers.Instance.GetItem("Bow of the Sun Archer", "random", true);
				break;
			case RareOrc.StaggeringShot:
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Dark Staggering Bow"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Dark Ice Quiver"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Helmet of War", "random"));
				orc.lootItem = ItemHelpers.Instance.GetItem("Moonlight Bow", "random", true);
				break;
			case RareOrc.Bloodseeker:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Dagger", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Elite Poison Dirk"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Helmet", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Shoulders", "random"));
				orc.lootItem = ItemHelpers.Instance.GetItem("White Death", "random", true);
				break;
			case RareOrc.Kugelblitz:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Stormforge", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Black Mage Hood", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Black Mage Shoulders", "random"));
				orc.lootItem = ItemHelpers.Instance.GetItem("Stormforge", "random", true);
				break;
			case RareOrc.Tornado:
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Orcish Tornado Staff"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Black Mage Hood", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Black Mage Shoulders", "random"));
				orc.lootItem = ItemHelpers.Instance.GetItem("Staff of Thunder", "random", true);
				bounty = 120;
				break;
			case RareOrc.Earthquake:
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Orcish Worldbreaker"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Helmet", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Shoulders", "random"));
				orc.lootItem = ItemHelpers.Instance.GetItem("Worldbreaker", "random", true);
				break;
			case RareOrc.CommandCharge:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Centurion Banner", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Helmet", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Shoulders", "random"));
				orc.lootItem = ItemHelpers.Instance.GetItem("Centurion Banner", "random", true);
				break;
			case RareOrc.Pyromaniac:
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Orcish Pyro Staff"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Black Mage Hood", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Black Mage Shoulders", "random"));
				orc.lootItem = ItemHelpers.Instance.GetItem("Serpent Staff", "random", true);
				bounty = 100;
				break;
			case RareOrc.Eruption:
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Orcish Eruption Staff"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Black Mage Hood", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Black Mage Shoulders", "random"));
				orc.lootItem = ItemHelpers.Instance.GetItem("Staff of Fire", "random", true);
				bounty = 100;
				break;
			case RareOrc.ChakramThrow:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Solstice", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Equinox", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("White Orc Helmet"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("White Orc Shoulders"));
				// An even coin flip decides which of the two equipped chakrams is dropped.
				if(Random.Range(0f, 1f) < 0.5f) {
					orc.lootItem = ItemHelpers.Instance.GetItem("Solstice", "random", true);
				} else {
					orc.lootItem = ItemHelpers.Instance.GetItem("Equinox", "random", true);
				}
				bounty = 150;
				break;
			case RareOrc.VoidSlash:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Void Sword", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Helmet of War", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Elite Shoulders", "random"));
				orc.lootItem = ItemHelpers.Instance.GetItem("Void Sword", "random", true);
				bounty = 200;
				break;
			case RareOrc.Blizzard:
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Orcish Staff of Winter"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("White Orc Helmet"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("White Orc Shoulders"));
				orc.lootItem = ItemHelpers.Instance.GetItem("Winter", "random", true);
				bounty = 200;
				break;
		}
		orc.name = OrcNames[Random.Range(0, OrcNames.Count)] + " " + title;
		// Rare orcs always fill both artifact slots and get a random passive, unlike normal orcs,
		// whose artifacts depend on a level-based chance.
		orc.items["Artifact1"] = ArtifactDatabase.Instance.GetRandomArtifactForOrc(lvl, orc);
		orc.items["Artifact2"] = ArtifactDatabase.Instance.GetRandomArtifactForOrc(lvl, orc);
		orc.items["Passive"] = ItemPassiveDatabase.Instance.GetRandomPassiveItem();
		Dictionary<string, double> lastBattleData = new Dictionary<string, double>();
		lastBattleData.Add("levelUps", orc.GainExpBattle(GetEstimatedExpForLevel(lvl)));
		//if no growth yet gained, earn level ups only
		orc.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(orc, lastBattleData));
		// Uses orc.level as set by the experience just granted. A Pyromaniac at level 40 gives 40
		// * 100 = 4000 before the gold bonus.
		orc.bounty = GetScaledBounty(orc.level * bounty);
		return orc;
	}

	/// <summary>
	/// Builds one of three champion orcs on the rare base with ids 201 to 203, which are also above
	/// 150, so champions fight alone. Each gets fixed set gear, a named passive and a bounty of 250
	/// per level.
	/// </summary>
	public Dwarf GetChampionOrcForLevel(int lvl, ChampionOrc championOrc) {
		Dwarf orc = GetRareOrcBase(lvl);
		orc.id = 201 + (int)championOrc;
		orc.typeID = orc.id;
		// The title is read from OrcChampionTitles by enum value, so an enum value beyond the end
		// of the list would throw.
		string title = ((string)(OrcChampionTitles[(int)championOrc]));
		int bounty = 80;
		switch(championOrc) {
			case ChampionOrc.TheScourge:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Umbra Sentinel", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Umbra Flail", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Umbra Visor", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Umbra Wings", "random"));
				orc.items["Passive"] = ItemPassiveDatabase.Instance.GetChampionPassive("Heart of Darkness");
				bounty = 250;
				// A single roll against the adjusted rate (0.05 before bonuses) decides whether
				// any drop happens. On success, the first set piece in the fixed order below that
				// is not yet in MainManager.championItems becomes the loot, so the set is handed
				// out one piece at a time in that order. If every piece is already owned, lootItem
				// is not assigned.
				if(Random.value < _championItemDropRateAdjusted) {
					if(!MainManager.Instance.championItems.Contains("Umbra Sentinel")) {
						orc.lootItem = ItemHelpers.Instance.GetItem("Umbra Sentinel", "random", true);
					} else if(!MainManager.Instance.championItems.Contains("Umbra Flail")) {
						orc.lootItem = ItemHelpers.Instance.GetItem("Umbra Flail", "random", true);
					} else if(!MainManager.Instance.championItems.Contains("Umbra Visor")) {
						orc.lootItem = ItemHelpers.Instance.GetItem("Umbra Visor", "random", true);
					} else if(!MainManager.Instance.championItems.Contains("Umbra Wings")) {
						orc.lootItem = ItemHelpers.Instance.GetItem("Umbra Wings", "random", true);
					}
				}
				break;
			case ChampionOrc.TheDragonkeeper:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Dragon Staff", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Dragon Gaze", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Dragon Wings", "random"));
				orc.items["Passive"] = ItemPassiveDatabase.Instance.GetChampionPassive("Heart of Fire");
				bounty = 250;
				if(Random.value < _championItemDropRateAdjusted) {
					if(!MainManager.Instance.championItems.Contains("Dragon Staff")) {
						orc.lootItem = ItemHelpers.Instance.GetItem("Dragon Staff", "random", true);
					} else if(!MainManager.Instance.championItems.Contains("Dragon Gaze")) {
						orc.lootItem = ItemHelpers.Instance.GetItem("Dragon Gaze", "random", true);
					} else if(!MainManager.Instance.championItems.Contains("Dragon Wings")) {
						orc.lootItem = ItemHelpers.Instance.GetItem("Dragon Wings", "random", true);
					}
				}
				break;
			case ChampionOrc.TheTempest:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Skybreaker", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Sky Visor", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Sky Wings", "random"));
				orc.items["Passive"] = ItemPassiveDatabase.Instance.GetChampionPassive("Heart of Thunder");
				bounty = 250;
				if(Random.value < _championItemDropRateAdjusted) {
					if(!MainManager.Instance.championItems.Contains("Skybreaker")) {
						orc.lootItem = ItemHelpers.Instance.GetItem("Skybreaker", "random", true);
					} else if(!MainManager.Instance.championItems.Contains("Sky Visor")) {
						orc.lootItem = ItemHelpers.Instance.GetItem("Sky Visor", "random", true);
					} else if(!MainManager.Instance.championItems.Contains("Sky Wings")) {
						orc.lootItem = ItemHelpers.Instance.GetItem("Sky Wings", "random", true);
					}
				}
				break;
		}
		// The name joins a random first name with the champion title instead of a random rare
		// title.
		orc.name = OrcNames[Random.Range(0, OrcNames.Count)] + " " + title;
		// No random passive is added after the switch, so the champion passive set in each case
		// stays in place.
		orc.items["Artifact1"] = ArtifactDatabase.Instance.GetRandomArtifactForOrc(lvl, orc);
		orc.items["Artifact2"] = ArtifactDatabase.Instance.GetRandomArtifactForOrc(lvl, orc);
		Dictionary<string, double> lastBattleData = new Dictionary<string, double>();
		lastBattleData.Add("levelUps", orc.GainExpBattle(GetEstimatedExpForLevel(lvl)));
		//if no growth yet gained, earn level ups only
		orc.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(orc, lastBattleData));
		// Level-scaled like rare orcs: at level 60 the bounty is 60 * 250 = 15000 before the gold
		// bonus.
		orc.bounty = GetScaledBounty(orc.level * bounty);
		return orc;
	}

	/// <summary>
	/// Picks one normal or biome orc id for the level, steering away from ids in idListPrimary, and
	/// builds that orc. When the steering fails, it chooses among the ids that are not in
	/// idListSecondary.
	/// </summary>
	public Dwarf GetRandomOrcForLevel(int lvl, MainManager.Biome biome, List<int> idListPrimary, List<int> idListSecondary) {
		// Exclusive upper bound on NormalOrc ids, which grows with level: 2 at levels 1 to 2, 3
		// from 3, 5 from 8, 8 from 16, 10 from 21, 11 from 26 and 12 from 31. The last value
		// covers all twelve NormalOrc members.
		int max = 2;
		if(lvl > 2) {
			max++;
		}
		if(lvl > 7) {
			max+=2;
		}
		if(lvl > 15) {
			max+=3;
		}
		if(lvl > 20) {
			max+=2;
		}
		if(lvl > 25) {
			max++;
		}
		if(lvl > 30) {
			max++;
		}
		// The lower bound drops the earliest types at high levels: from 101 SpearOrc and ArcherOrc
		// are gone, from 151 BucklerOrc is gone too, and from 201 ShamanOrc as well.
		int min = 0;
		if(lvl > 100) {
			min = 2;
		}
		if(lvl > 150) {
			min = 3;
		}
		if(lvl > 200) {
			min = 4;
		}
		// Range takes a start and a count, so the list holds min up to max - 1. At level 160 that
		// is Range(3, 9), which gives ids 3 through 11.
		List<int> availOrcs = Enumerable.Range(min, max-min).ToList();
		// From level 150 one biome orc joins the pool. Its BiomeOrc value is offset by 1000 so it
		// cannot collide with NormalOrc ids in the pool or in the caller's lists. At exactly 150
		// min is still 2, so the pool is ids 2 to 11 plus the biome id.
		if(lvl >= 150) {
			switch(biome) {
				case MainManager.Biome.Forest: availOrcs.Add((int)BiomeOrc.RangerOrc+1000); break;
				case MainManager.Biome.MountainPass: availOrcs.Add((int)BiomeOrc.AxeOrc+1000); break;
				case MainManager.Biome.Cave: availOrcs.Add((int)BiomeOrc.FirefangOrc+1000); break;
				case MainManager.Biome.Ruins: availOrcs.Add((int)BiomeOrc.AcolyteOrc+1000); break;
				case MainManager.Biome.Glacier: availOrcs.Add((int)BiomeOrc.FrostOrc+1000); break;
			}
		}
		// The first pick is uniform. If it is in idListPrimary, one reroll is made, which can land
		// on the same id or another listed one.
		int idInd = Random.Range(0, availOrcs.Count);
		if(idListPrimary.Contains(availOrcs[idInd])) {
			idInd = Random.Range(0, availOrcs.Count);
		}
		// Ids in idListSecondary are removed only for the fallback pick; the first pick above
		// ignores that list.
		List<int> availOrcsFilter = availOrcs.Except(idListSecondary).ToList();
		int useID = 0;
		// Checked again after the reroll: a pick still in idListPrimary is replaced by a uniform
		// choice from the filtered pool.
		if(idListPrimary.Contains(availOrcs[idInd])) {
			idInd = Random.Range(0, availOrcsFilter.Count);
			useID = availOrcsFilter[idInd];
		} else {
			useID = availOrcs[idInd];
		}
		Dwarf orc = null;
		// Ids below 1000 are NormalOrc values; an offset biome id is converted back to its
		// BiomeOrc value.
		if(useID < 1000) {
			orc = GetNormalOrcForLevel(lvl, (NormalOrc)useID);
		} else {
			orc = GetBiomeOrcForLevel(lvl, (BiomeOrc)(useID-1000));
		}
		return orc;
	}

	/// <summary>
	/// Builds a biome orc on the common base with a flat 150 bounty and fixed gear, then hands it
	/// to AdjustOrcForLevel for bounty scaling, optional artifacts and growth. orc.id is the raw
	/// BiomeOrc value, without the 1000 offset used in the random pool.
	/// </summary>
	public Dwarf GetBiomeOrcForLevel(int lvl, BiomeOrc biomeOrc) {
		Dwarf orc = GetOrcBase(lvl);
		orc.id = (int)biomeOrc;
		orc.bounty = 150;
		switch(biomeOrc) {
			case BiomeOrc.AxeOrc:
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Skullsplitter"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Strong White Orc Helmet"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Strong White Orc Shoulders"));
				orc.name = "Skullsplitter Orc";
				break;
			case BiomeOrc.FrostOrc:
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Orcish Staff of Frost"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("White Orc Helmet"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("White Orc Shoulders"));
				orc.name = "Frost Orc";
				break;
			case BiomeOrc.AcolyteOrc:
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Acolyte Staff"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("White Orc Helmet"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("White Orc Shoulders"));
				orc.name = "Acolyte Orc";
				break;
			case BiomeOrc.FirefangOrc:
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Firefang"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Burning Blade Dagger"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("White Orc Helmet"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("White Orc Shoulders"));
				orc.name = "Firefang Orc";
				break;
			case BiomeOrc.RangerOrc:
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Bone Bow"));
				orc.GiveItem(ItemHelpers.Instance.GetOrcItem("White Orc Helmet"));
				// The quiver roll gives fire below 0.25, ice below 0.5 and poison otherwise, for
				// odds of 25, 25 and 50 percent.
				float quiverType = Random.Range(0f, 1f);
				if(quiverType < 0.25f) {
					orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Dark Fire Quiver"));
				} else if(quiverType < 0.5f) {
					orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Dark Ice Quiver"));
				} else {
					orc.GiveItem(ItemHelpers.Instance.GetOrcItem("Dark Poison Quiver"));
				}
				orc.name = "Ranger Orc";
				break;
		}
		AdjustOrcForLevel(orc, lvl);
		return orc;
	}

	/// <summary>
	/// Builds a common orc: leather armour for every type, a level-based chance of war armour, then
	/// type gear and bounty from the switch. AdjustOrcForLevel finishes it with scaling and growth.
	/// </summary>
	public Dwarf GetNormalOrcForLevel(int lvl, NormalOrc normalOrc) {
		Dwarf orc = GetOrcBase(lvl);
		orc.id = (int)normalOrc;
		//base bounty for an orc
		orc.bounty = 50;
		orc.GiveItem(ItemHelpers.Instance.GetItem("Leather Helmet", "random"));
		orc.GiveItem(ItemHelpers.Instance.GetItem("Leather Shoulders", "random"));
		//add armour check
		float warArmourChance = 0f;
		if(lvl >= 15) {
			warArmourChance += 0.25f;
		}
		if(lvl >= 20) {
			warArmourChance += 0.25f;
		}
		if(lvl >= 30) {
			warArmourChance += 0.25f;
		}
		if(lvl >= 50) {
			warArmourChance += 0.25f;
		}
		if(Random.Range(0f, 1f) < warArmourChance) {
			orc.GiveItem(ItemHelpers.Instance.GetItem("Helmet of War", "random"));
			orc.GiveItem(ItemHelpers.Instance.GetItem("Shoulders of War", "random"));
			// This +40 is overwritten for types whose case assigns the bounty outright instead of
			// adding to it: Shaman, Fire Mage, Black Archer and Thunder Mage.
			orc.bounty += 40;
		}
		switch(normalOrc) {
			case NormalOrc.SpearOrc:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Wooden Spear", "random"));
				orc.name = "Spear Orc";
				break;
			case NormalOrc.ArcherOrc:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Wooden Bow", "random"));
				orc.name = "Archer Orc";
				break;
			case NormalOrc.BucklerOrc:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Wooden Spear", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Wooden Shield", "random"));
				orc.name = "Buckler Orc";
				orc.bounty += 10;
				break;
			case NormalOrc.ShamanOrc:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Shamanic Mask", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Shamanic Staff", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Shamanic Shoulders", "random"));
				// This is an assignment, not an addition, so a Shaman Orc's bounty is 80 whether
				// or not it rolled war armour.
				orc.bounty = 80;
				orc.name = "Shaman Orc";
				break;
			case NormalOrc.CleaverOrc:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Cleaver", "random"));
				orc.bounty += 40;
				orc.name = "Cleaver Orc";
				break;
			case NormalOrc.PikeOrc:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Pike", "random"));
				// Pike orcs also get a wooden shield from level 50.
				if(lvl >= 50) {
					orc.GiveItem(ItemHelpers.Instance.GetItem("Wooden Shield", "random"));
				}
				orc.bounty += 25;
				orc.name = "Pike Orc";
				break;
			case NormalOrc.DefenderOrc:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Pike", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Reinforced Shield", "random"));
				orc.bounty += 40;
				orc.name = "Defender Orc";
				break;
			case NormalOrc.FireMageOrc:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Black Mage Hood", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Black Mage Shoulders", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Orcish Staff of Fire", "random"));
				orc.bounty = 125;
				orc.name = "Fire Mage Orc";
				break;
			case NormalOrc.BlackArcherOrc:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Dark Helmet", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Dark Quiver", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Dark Bow", "random"));
				orc.bounty = 125;
				orc.name = "Black Archer Orc";
				break;
			case NormalOrc.ThunderMageOrc:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Black Mage Hood", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Black Mage Shoulders", "random"));
				orc.GiveItem(ItemHelpers.Instance.GetItem("Orcish Staff of Thunder", "random"));
				orc.bounty = 150;
				orc.name = "Thunder Mage Orc";
				break;
			case NormalOrc.BannerOrc:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Banner of Death", "random"));
				orc.bounty += 50;
				orc.name = "Banner Orc";
				break;
			case NormalOrc.HammerOrc:
				orc.GiveItem(ItemHelpers.Instance.GetItem("Orchammer", "random"));
				orc.bounty += 60;
				orc.name = "Hammer Orc";
				break;
			// Reached only for values outside the twelve named members, such as a cast from an id
			// out of range. The orc is still finished and returned, with leather armour but no
			// type weapon.
			default:
				Debug.LogError("Normal Orc not found: " + normalOrc.ToString());
				break;
		}
		AdjustOrcForLevel(orc, lvl);
		return orc;
	}

	/// <summary>
	/// Shared finish for normal and biome orcs. The bounty is scaled here from its flat value and
	/// is not multiplied by level, unlike rare and champion orcs.
	/// </summary>
	private void AdjustOrcForLevel(Dwarf orc, int lvl) {
		orc.bounty = GetScaledBounty(orc.bounty);
		//calculate if add artifacts
		float artifactChance1 = 0f;
		float artifactChance2 = 0f;
		if(lvl > 75) {
			artifactChance1 += 0.25f;
		}
		if(lvl > 100) {
			artifactChance1 += 0.25f;
		}
		if(lvl > 125) {
			artifactChance1 += 0.50f;
			artifactChance2 += 0.25f;
		}
		if(lvl > 150) {
			artifactChance2 += 0.25f;
		}
		if(lvl > 175) {
			artifactChance2 += 0.50f;
		}
		// Each slot is rolled separately, and artifacts go on before experience, as in the other
		// builders.
		if(Random.Range(0f, 1f) < artifactChance1) {
			orc.items["Artifact1"] = ArtifactDatabase.Instance.GetRandomArtifactForOrc(lvl, orc);
		}
		if(Random.Range(0f, 1f) < artifactChance2) {
			orc.items["Artifact2"] = ArtifactDatabase.Instance.GetRandomArtifactForOrc(lvl, orc);
		}
		Dictionary<string, double> lastBattleData = new Dictionary<string, double>();
		// Uses the random estimated experience, unlike the fixed GetExpForLevel curve that trolls
		// and bosses use.
		int esimatedExp = GetEstimatedExpForLevel(lvl);
		lastBattleData.Add("levelUps", orc.GainExpBattle(esimatedExp));
		//if no growth yet gained, earn level ups only
		orc.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(orc, lastBattleData));
	}

	/// <summary>
	/// Approximates total experience up to a level. For each level from 1 to lvl it multiplies a
	/// sampled count of enemy types by a sampled squad size and adds the products. The sum is then
	/// scaled by a random factor between 0.4 and 0.7, shifted up by lvl/100: 0.9 to 1.2 at level 50
	/// and 1.4 to 1.7 at level 100. A level of 0 or below returns 0, and two calls for the same
	/// level usually differ.
	/// </summary>
	public int GetEstimatedExpForLevel(int lvl) {
		int exp = 0;
		for(int i = 0; i < lvl; i++) {
			(int numUniqueEnemies ,_) = GetNumUniqueEnemies(i+1, 0);
			(int squadNum, _) = GetMaxSquadNum(i+1, 0, 0);
			exp += (numUniqueEnemies * squadNum);
		}
		float avgGrowthIncrease = lvl / 100f;
		float dividend = Random.Range(0.4f + avgGrowthIncrease, 0.7f + avgGrowthIncrease);
		exp = Mathf.FloorToInt(exp * dividend);
		return exp;
	}

	/// <summary>
	/// Deterministic curve: the sum of floor(k^1.5) + 4 for each k from lvl down to 2. Level 2
	/// gives 6 and level 3 gives 6 + 9 = 15, while level 1 or below gives 0.
	/// </summary>
	public int GetExpForLevel(int lvl) {
		int level = lvl;
		int exp = 0;
		while(level > 1) {
			exp += Mathf.FloorToInt(Mathf.Pow(level, 1.5f))+4;
			level--;
		}
		return exp;
	}

	/// <summary>
	/// Adds random variation to the given dictionary in place. Weight gains 0 to half of itself:
	/// for 120 that is 0 to 60, because the int upper bound is exclusive and the +1 makes the half
	/// reachable. Speed gains 0 to 7. Other stats are untouched, and missing keys are simply
	/// skipped.
	/// </summary>
	public void RollStats(Dictionary<MainStat, int> stats) {
		// The keys are copied into a list so that writing stats[stat] inside the loop does not
		// change the collection being enumerated.
		foreach(MainStat stat in new List<MainStat>(stats.Keys)) {
			if(stat == MainStat.Weight) {
				stats[stat] += Random.Range(0, (stats[stat]/2)+1);
			}
			if(stat == MainStat.Speed) {
				stats[stat] += Random.Range(0, 8);
			}
		}
	}

	/// <summary>
	/// Returns a random count of distinct enemy types for an encounter and the midpoint of its
	/// range, drawn with Random.Range(min, max), where max is exclusive. Level 1 gives 1 or 2 with
	/// median 2. Level 40 has min 4 and max 7, giving 4 to 6 with median 5. Level 80 has min 6 and
	/// max 7, so it always gives 6.
	/// </summary>
	public (int ,int) GetNumUniqueEnemies(int level, int eliteLevel) {
		int min = 1;
		int max = 3;
		if(level >= 5) {
			max++;
		}
		if(level >= 10) {
			min++;
			max++;
		}
		if(level >= 20) {
			min++;
		}
		if(level >= 30) {
			max++;
		}
		if(level >= 40) {
			min++;
			max++;
		}
		if(level >= 55) {
			min++;
		}
		if(level > 75) {
			min++;
		}
		// Any positive elite level overrides the level rules and returns the same fixed count
		// twice: 3 at elite level 1, 4 at 2 or 3, 5 at 4 to 6, and 6 from 7.
		if(eliteLevel > 0) {
			int eliteValue = 3;
			if(eliteLevel > 1) {
				eliteValue++;
			}
			if(eliteLevel > 3) {
				eliteValue++;
			}
			if(eliteLevel > 6) {
				eliteValue++;
			}
			return (eliteValue,eliteValue);
		}
		int median = (min+max)/2;
		return (Random.Range(min, max), median);
	}

	/// <summary>
	/// Sizes a squad of one orc type and returns the drawn size with a median. Two bounds grow at
	/// level thresholds and are cut for mages, black archers and banner orcs. Special ids then
	/// return early: ids above 150 get 1, and id 100, plus ids 101 to 149 from level 100, get a
	/// count derived from the elite level.
	/// </summary>
	public (int maxSquad, int median) GetMaxSquadNum(int level, int eliteLevel, int orcID) {
		// min starts above max, and the final draw passes max first and min second.
		int min = 2;
		int max = 1;
		if(level > 4) {
			min++;
		}
		if(level > 9) {
			min++;
		}
		if(level > 19) {
			max++;
		}
		if(level > 29) {
			min++;
		}
		if(level > 49) {
			max++;
		}
		if(level > 69) {
			min++;
		}
		if(level > 89) {
			max++;
		}
		// Beyond level 99, one more point is added for each started block of 15 levels,
		// alternating between min and max. Level 130 gives ceil(31/15) = 3 extras, so min gains 2
		// and max gains 1, ending at min 8 and max 5.
		if(level > 99) {
			//min and max now alternate +1 every 15 lvls
			int extras = (int)Mathf.Ceil((float)(level - 99)/15);
			for(int i = 0; i < extras; i++) {
				if(i%2 == 0) {
					min++;
				} else {
					max++;
				}
			}
		}
		//orc mages and black archers get -30% squad #
		if(orcID == (int)NormalOrc.FireMageOrc || orcID == (int)NormalOrc.BlackArcherOrc || orcID == (int)NormalOrc.ThunderMageOrc) {
			// Each bound loses 30 percent rounded up: 8 becomes 8 - 3 = 5 and 5 becomes 5 - 2 = 3.
			min -= Mathf.CeilToInt(min*0.3f);
			max -= Mathf.CeilToInt(max*0.3f);
		}
		//banner orcs get -50% squad #
		if(orcID == (int)NormalOrc.BannerOrc) {
			// Halves each bound rounding up, so 5 becomes 3 and 1 stays 1.
			min = Mathf.CeilToInt(min/2f);
			max = Mathf.CeilToInt(max/2f);
		}
		// Rare ids (151 and up) and champion ids (201 and up) always return one; the reductions
		// above have no effect on them.
		if(orcID > 150) {
			return (1, 1);
		}
		// The multiple starts at 1 and gains one for each 2 the elite level exceeds 2: elite
		// levels 0 to 2 give 1, 3 or 4 give 2, and 5 or 6 give 3.
		int bossStatMultiple = 1;
		while(eliteLevel  > 2) {
			bossStatMultiple++;
			eliteLevel-= 2;
		}
		//elite orc
		if(orcID == 100) {
			// On every tenth level from 100, the elite orc count is halved and rounded down, so a
			// multiple of 3 gives 1 there.
			if(level >= 100 && level % 10 == 0) {
				int newMult = Mathf.FloorToInt((float)bossStatMultiple/2);
				return (newMult, newMult);
			}
			return (bossStatMultiple, bossStatMultiple);
		}
		// Other elite ids from level 100 scale by a factor that rises from 0.25 at level 100 to
		// 0.5 from level 200 on. At level 150 the factor is 0.375, so a multiple of 4 gives
		// floor(1.5) = 1. Below level 100 these ids fall through to the normal rules.
		if(orcID > 100 && orcID < 150 && level >= 100) {
			float mult = 0.5f;
			if(level < 200) {
				//0.25x at 100, rising towards 0.5x at 200.
				mult = 0.25f + ((0.25f*(level-100))/100);
			}
			int newMult = Mathf.FloorToInt((float)bossStatMultiple*mult);
			return (newMult, newMult);
		}
		// These floors keep the normal draw at min 2 and max 1 or higher after the cuts, and the
		// median is their integer average.
		if(min < 2) {
			min = 2;
		}
		if(max < 1) {
			max = 1;
		}
		//real quick check to make sure it's not negative (most sq orcs at high levels)
		int median = (max+min)/2;
		return (Random.Range(max, min), median);
	}

	/// <summary>
	/// Starting stats for common orcs; only Stamina depends on level, and the other values are
	/// fixed.
	/// </summary>
	private Dwarf GetOrcBase(int level) {
		Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>{
			{MainStat.Stamina, GetMinOrcBaseStaminaForLevel(level)},
			{MainStat.Wisdom, 0},
			{MainStat.Intelligence, 0},
			{MainStat.Strength, 5},
			{MainStat.Dexterity, 3},
			{MainStat.Speed, 8},
			{MainStat.Weight, 120}
		};
		Dwarf orc = new Dwarf(0, 1, "Orc", new Dictionary<MainStat, int>(stats));
		orc.race = Race.Orc;
		orc.bodyId = 1;
		return orc;
	}

	/// <summary>
	/// 5 plus half of level^1.3, rounded down: level 10 gives 5 + 9 = 14 and level 100 gives 5 +
	/// 199 = 204. From level 1000 a second term on level - 999 is added, so level 1000 adds 1 more.
	/// </summary>
	public int GetMinOrcBaseStaminaForLevel(int level) {
		int staminaGrowth = Mathf.FloorToInt(Mathf.Pow(level, 1.3f)/2);
		if(level >= 1000) {
			staminaGrowth += Mathf.FloorToInt(Mathf.Pow(level-999, 1.3f));
		}
		return 5+staminaGrowth;
	}

	/// <summary>
	/// Elite start: a flat 70 stamina plus half of level^1.4, for example 70 + 315 = 385 at level
	/// 100, with an extra term from level 1000 that uses the same exponent.
	/// </summary>
	private Dwarf GetEliteOrcBase(int level) {
		//higher min and max, same growth rate
		int staminaGrowth = Mathf.FloorToInt(Mathf.Pow(level, 1.4f)/2);
		if(level >= 1000) {
			staminaGrowth += Mathf.FloorToInt(Mathf.Pow(level-999, 1.4f));
		}
		Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>{
			{MainStat.Stamina, 70+staminaGrowth},
			{MainStat.Wisdom, 5},
			{MainStat.Intelligence, 0},
			{MainStat.Strength, 5},
			{MainStat.Dexterity, 5},
			{MainStat.Speed, 8},
			{MainStat.Weight, 120}
		};
		Dwarf orc = new Dwarf(0, 1, "Orc", new Dictionary<MainStat, int>(stats));
		orc.race = Race.Orc;
		orc.bodyId = 1;
		return orc;
	}

	/// <summary>
	/// Rare and champion start: stamina of 70 plus half of level^1.5, which is 570 at level 100.
	/// From level 1000 an extra term on level - 999 uses exponent 1.6. Weight is 150 plus 3 per
	/// level, and body 2 is used where the other orc bases use 1.
	/// </summary>
	private Dwarf GetRareOrcBase(int level) {
		//higher min and max, same growth rate
		int staminaGrowth = Mathf.FloorToInt(Mathf.Pow(level, 1.5f)/2);
		if(level >= 1000) {
			staminaGrowth += Mathf.FloorToInt(Mathf.Pow(level-999, 1.6f));
		}
		Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>{
			{MainStat.Stamina, 70+staminaGrowth},
			{MainStat.Wisdom, 15},
			{MainStat.Intelligence, 15},
			{MainStat.Strength, 15},
			{MainStat.Dexterity, 15},
			{MainStat.Speed, 12},
			{MainStat.Weight, 150+level*3}
		};
		Dwarf orc = new Dwarf(0, 2, "Orc", new Dictionary<MainStat, int>(stats));
		orc.race = Race.Orc;
		orc.bodyId = 2;
		return orc;
	}

	/// <summary>
	/// Trolls use linear stamina and weight and fixed gear built directly from ItemOrcDatabase.
	/// They take the deterministic GetExpForLevel curve instead of the random estimate, and their
	/// bounty is a flat TrollInfo amount that skips GetScaledBounty.
	/// </summary>
	public Dwarf GetCaveTroll(int level) {
		Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>{
			{MainStat.Stamina, 500 + (30 * level)},
			{MainStat.Wisdom, 0},
			{MainStat.Intelligence, 0},
			{MainStat.Strength, 21},
			{MainStat.Dexterity, 0},
			{MainStat.Speed, 10},
			{MainStat.Weight, 3000 + level*30}
		};
		Dwarf troll = new Dwarf(0, 1, "Cave Troll", new Dictionary<MainStat, int>(stats));
		troll.race = Race.Troll;
		troll.bodyId = 1;
		troll.GiveItem(new Item(ItemOrcDatabase.Instance.GetItemBase("Trollish Warblade")));

		Dictionary<string, double> lastBattleData = new Dictionary<string, double>();
		lastBattleData.Add("levelUps", troll.GainExpBattle(GetExpForLevel(level)));
		//if no growth yet gained, earn level ups only
		troll.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(troll, lastBattleData));
		troll.Position = 1;
		troll.bounty = TrollInfo.gold;
		return troll;
	}

	/// <summary>
	/// Stronger linear stats than the cave troll; the second spear is placed directly in the
	/// WeaponOffhand slot instead of going through GiveItem.
	/// </summary>
	public Dwarf GetMountainTroll(int level) {
		Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>{
			{MainStat.Stamina, 1000 + (40 * level)},
			{MainStat.Wisdom, 0},
			{MainStat.Intelligence, 0},
			{MainStat.Strength, 81},
			{MainStat.Dexterity, 0},
			{MainStat.Speed, 14},
			{MainStat.Weight, 3000 + level*40}
		};
		Dwarf troll = new Dwarf(0, 1, "Mountain Troll", new Dictionary<MainStat, int>(stats));
		troll.race = Race.Troll;
		troll.bodyId = 2;
		troll.GiveItem(new Item(ItemOrcDatabase.Instance.GetItemBase("Trollish Main Spear")));
		troll.items["WeaponOffhand"] = new Item(ItemOrcDatabase.Instance.GetItemBase("Trollish Secondary Spear"));
		troll.GiveItem(new Item(ItemOrcDatabase.Instance.GetItemBase("Trollish Chain Shoulders")));

		Dictionary<string, double> lastBattleData = new Dictionary<string, double>();
		lastBattleData.Add("levelUps", troll.GainExpBattle(GetExpForLevel(level)));
		//if no growth yet gained, earn level ups only
		troll.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(troll, lastBattleData));
		troll.Position = 1;
		troll.bounty = TrollInfo.gold;
		return troll;
	}

	/// <summary>
	/// The strongest of the three trolls: 50 stamina and weight per level, with the same offhand
	/// placement as the mountain troll.
	/// </summary>
	public Dwarf GetForestTroll(int level) {
		Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>{
			{MainStat.Stamina, 1000 + (50 * level)},
			{MainStat.Wisdom, 0},
			{MainStat.Intelligence, 0},
			{MainStat.Strength, 151},
			{MainStat.Dexterity, 0},
			{MainStat.Speed, 18},
			{MainStat.Weight, 3000 + level*50}
		};
		Dwarf troll = new Dwarf(0, 1, "Forest Troll", new Dictionary<MainStat, int>(stats));
		troll.race = Race.Troll;
		troll.bodyId = 3;
		troll.GiveItem(new Item(ItemOrcDatabase.Instance.GetItemBase("Trollish Axe")));
		troll.items["WeaponOffhand"] = new Item(ItemOrcDatabase.Instance.GetItemBase("Trollish Secondary Spear"));
		troll.GiveItem(new Item(ItemOrcDatabase.Instance.GetItemBase("Trollish Chain Shoulders")));
		troll.GiveItem(new Item(ItemOrcDatabase.Instance.GetItemBase("Trollish Helmet")));

		Dictionary<string, double> lastBattleData = new Dictionary<string, double>();
		lastBattleData.Add("levelUps", troll.GainExpBattle(GetExpForLevel(level)));
		//if no growth yet gained, earn level ups only
		troll.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(troll, lastBattleData));
		troll.Position = 1;
		troll.bounty = TrollInfo.gold;
		return troll;
	}

	/// <summary>
	/// Reward constants shared by all three trolls; gold becomes the bounty of each troll built
	/// here.
	/// </summary>
	public static class TrollInfo {
		public static int gold = 25000;
		public static int exp = 150;
		public static int gems = 50;
	}

	/// <summary>
	/// The display name comes from the caller's title, and stamina and strength grow with level.
	/// Like the trolls, it uses the fixed experience curve and a flat bounty.
	/// </summary>
	public Dwarf GetSpider(int level, string title) {
		Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>{
			{MainStat.Stamina, 5000 + (100 * level)},
			{MainStat.Wisdom, 20},
			{MainStat.Intelligence, 0},
			{MainStat.Strength, 100+level},
			{MainStat.Dexterity, 151},
			{MainStat.Speed, 35},
			{MainStat.Weight, 8000}
		};
		Dwarf spider = new Dwarf(0, 1, title, new Dictionary<MainStat, int>(stats));
		spider.race = Race.Spider;

		spider.GiveItem(new Item(ItemOrcDatabase.Instance.GetItemBase("Spider Fang")));

		Dictionary<string, double> lastBattleData = new Dictionary<string, double>();
		lastBattleData.Add("levelUps", spider.GainExpBattle(GetExpForLevel(level)));
		//if no growth yet gained, earn level ups only
		spider.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(spider, lastBattleData));
		spider.Position = 1;
		spider.bounty = SpiderInfo.gold;
		return spider;
	}

	public static class SpiderInfo {
		public static int gold = 50000;
		public static int exp = 200;
		public static int gems = 100;
	}

	/// <summary>
	/// Each wyvern carries its heart item and drops a locked ring whose rarity comes from
	/// GetRarityForBossArtifact. Stamina grows by 300 per level here, and by 350 and 400 in the
	/// other two wyverns.
	/// </summary>
	public Dwarf GetFlameWyvern(int level) {
		Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>{
			{MainStat.Stamina, 10000 + (300 * level)},
			{MainStat.Wisdom, 60},
			{MainStat.Intelligence, 1+(1*level)},
			{MainStat.Strength, 0+(1*level)},
			{MainStat.Dexterity, 0},
			{MainStat.Speed, 0},
			{MainStat.Weight, 150000}
		};
		Dwarf wyvern = new Dwarf(0, 1, "Flame Wyvern", new Dictionary<MainStat, int>(stats));
		wyvern.race = Race.Dragon;
		wyvern.GiveItem(new Item(ItemOrcDatabase.Instance.GetItemBase("Heart of the Flame Wyvern")));
		
		wyvern.lootItem = ArtifactDatabase.Instance.GetArtifact("Ashbringer Ring", GetRarityForBossArtifact(), true);
		wyvern.lootItem.locked = true;

		Dictionary<string, double> lastBattleData = new Dictionary<string, double>();
		lastBattleData.Add("levelUps", wyvern.GainExpBattle(GetExpForLevel(level)));
		//if no growth yet gained, earn level ups only
		wyvern.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(wyvern, lastBattleData));
		wyvern.Position = 1;
		wyvern.bounty = DragonInfo.gold;
		return wyvern;
	}

	public Dwarf GetIceWyvern(int level) {
		Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>{
			{MainStat.Stamina, 20000 + (350 * level)},
			{MainStat.Wisdom, 80},
			{MainStat.Intelligence, 1+(1*level)},
			{MainStat.Strength, 0+(1*level)},
			{MainStat.Dexterity, 0},
			{MainStat.Speed, 0},
			{MainStat.Weight, 180000}
		};
		Dwarf wyvern = new Dwarf(0, 1, "Ice Wyvern", new Dictionary<MainStat, int>(stats));
		wyvern.race = Race.Dragon;
		wyvern.GiveItem(new Item(ItemOrcDatabase.Instance.GetItemBase("Heart of the Ice Wyvern")));
		
		wyvern.lootItem = ArtifactDatabase.Instance.GetArtifact("Frostbringer Ring", GetRarityForBossArtifact(), true);
		wyvern.lootItem.locked = true;

		Dictionary<string, double> lastBattleData = new Dictionary<string, double>();
		lastBattleData.Add("levelUps", wyvern.GainExpBattle(GetExpForLevel(level)));
		//if no growth yet gained, earn level ups only
		wyvern.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(wyvern, lastBattleData));
		wyvern.Position = 1;
		wyvern.bounty = DragonInfo.gold;
		return wyvern;
	}

	public Dwarf GetStormWyvern(int level) {
		Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>{
			{MainStat.Stamina, 40000 + (400 * level)},
			{MainStat.Wisdom, 100},
			{MainStat.Intelligence, 1+(1*level)},
			{MainStat.Strength, 0+(1*level)},
			{MainStat.Dexterity, 0},
			{MainStat.Speed, 0},
			{MainStat.Weight, 220000}
		};
		Dwarf wyvern = new Dwarf(0, 1, "Storm Wyvern", new Dictionary<MainStat, int>(stats));
		wyvern.race = Race.Dragon;
		wyvern.GiveItem(new Item(ItemOrcDatabase.Instance.GetItemBase("Heart of the Storm Wyvern")));

		wyvern.lootItem = ArtifactDatabase.Instance.GetArtifact("Stormbringer Ring", GetRarityForBossArtifact(), true);
		wyvern.lootItem.locked = true;
		
		Dictionary<string, double> lastBattleData = new Dictionary<string, double>();
		lastBattleData.Add("levelUps", wyvern.GainExpBattle(GetExpForLevel(level)));
		//if no growth yet gained, earn level ups only
		wyvern.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(wyvern, lastBattleData));
		wyvern.Position = 1;
		wyvern.bounty = DragonInfo.gold;
		return wyvern;
	}

	/// <summary>
	/// Reward constants shared by the three wyverns; gold becomes each one's bounty.
	/// </summary>
	public static class DragonInfo {
		public static int gold = 100000;
		public static int exp = 400;
		public static int gems = 200;
	}

	/// <summary>
	/// The largest boss: 500000 base stamina plus 1000 per level. Its Arkenstone loot uses the
	/// fixed rarity normal instead of a rolled one.
	/// </summary>
	public Dwarf GetForgeDemon(int level) {
		Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>{
			{MainStat.Stamina, 500000 + (1000 * level)},
			{MainStat.Wisdom, 100},
			{MainStat.Intelligence, 101+(1*level)},
			{MainStat.Strength, 0+(1*level)},
			{MainStat.Dexterity, 0},
			{MainStat.Speed, 10},
			{MainStat.Weight, 500000}
		};
		Dwarf demon = new Dwarf(0, 1, "Forge Demon", new Dictionary<MainStat, int>(stats));
		demon.race = Race.Demon;
		demon.GiveItem(new Item(ItemOrcDatabase.Instance.GetItemBase("Heart of the Forge Demon")));

		demon.lootItem = ArtifactDatabase.Instance.GetArtifact("Arkenstone", "normal", true);
		demon.lootItem.locked = true;

		Dictionary<string, double> lastBattleData = new Dictionary<string, double>();
		lastBattleData.Add("levelUps", demon.GainExpBattle(GetExpForLevel(level)));
		//if no growth yet gained, earn level ups only
		demon.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(demon, lastBattleData));
		demon.Position = 1;
		demon.bounty = DemonInfo.gold;
		return demon;
	}

	public static class DemonInfo {
		public static int gold = 500000;
		public static int exp = 1000;
		public static int gems = 500;
	}

	/// <summary>
	/// Rolls boss artifact rarity: mythic below 0.02, legendary below 0.25 and epic otherwise, for
	/// odds of 2, 23 and 75 percent.
	/// </summary>
	public string GetRarityForBossArtifact() {
		string artifactRarity = "epic";
		float chance = UnityEngine.Random.Range(0f, 1f);
		if(chance < 0.02f) {
			artifactRarity = "mythic";
		} else if (chance < 0.25f) {
			artifactRarity = "legendary";
		}
		return artifactRarity;
	}

	/// <summary>
	/// These values are stored in the random pool offset by 1000, and they are the raw orc.id of
	/// biome orcs.
	/// </summary>
	public enum BiomeOrc {
		FrostOrc=0, AxeOrc, AcolyteOrc, FirefangOrc, RangerOrc
	}

	/// <summary>
	/// The order must match OrcChampionTitles; champion ids are 201 plus the value.
	/// </summary>
	public enum ChampionOrc {
		TheScourge=0, TheDragonkeeper, TheTempest
	}

	/// <summary>
	/// Twelve members, used as pool ids 0 to 11 in GetRandomOrcForLevel, whose top bound of 12
	/// matches this count. A new member only appears in the pool if that bound is raised.
	/// GetMaxSquadNum compares several of these values.
	/// </summary>
	public enum NormalOrc {
		SpearOrc=0, ArcherOrc, BucklerOrc, ShamanOrc, CleaverOrc,
		PikeOrc, DefenderOrc, FireMageOrc, BlackArcherOrc,
		ThunderMageOrc, BannerOrc, HammerOrc
	};

	/// <summary>
	/// Ids are 151 plus the value. The first twelve members follow the level unlock order, and each
	/// of them belongs to one biome list.
	/// </summary>
	public enum RareOrc {
		HealingRain=0, Barrier, PiercingArrow, StaggeringShot, Bloodseeker, 
		Tornado, Earthquake, Pyromaniac, Eruption, VoidSlash, Blizzard, ChakramThrow, 
		Shieldwall, CommandCharge, Kugelblitz, ChainHeal
	}
}
