/*
 * Works out which party formations a list of dwarves qualifies for, and supplies the counting and
 * lookup helpers behind those tests. CalculateAllFormations runs each rule in a fixed order and
 * builds a map from formation to either 1 or the number of qualifying dwarves. The damage and
 * debuff rules go through CheckForDamageTypeAndDebuffs, which tests each dwarf against base damage
 * type, equipment effects, artifacts, rune circle, passives and mythic forge. Other helpers
 * compute phalanx and maximum speeds, search and strip items by title across dwarves and item
 * lists, and give per-formation scaling factors. Most data comes from the ClanManager,
 * MainManager, DwarfHelpers and RuneCircleManager singletons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ClanHelpers
{
	public enum Formation
	{
		Crusade,
		BurningLegion,
		PackOfThieves,
		Bannerlords,
		Ragtag,
		Berserkers,
		Rangers,
		Wizardry,
		BattleruneInferno,
		BattleruneCelestialArrows,
		BattleruneCataclysm,
		SoldiersOfHeaven,
		OrderOfFrost,
		BloodHunters,
		HolyAlliance,
		DarkPact,
		RidersOnTheStorm,
		SquiresOfFires,
		Icebreakers,
		BludgeonCompany
	}

	/// <summary>
	/// Returns ClanManager's formation map for the player party, or for the tavern party when
	/// isTavern is true.
	/// </summary>
	public static Dictionary<Formation, int> GetFormations(bool isTavern = false)
	{
		if (!isTavern)
		{
			return ClanManager.Instance.GetFormationsPlayer();
		}
		return ClanManager.Instance.GetFormationsTavern();
	}

	/// <summary>
	/// Each formation is added at most once, so Add never meets a duplicate key. Presence-only
	/// formations map to 1. Count-based ones map to the qualifying count, which is recomputed after
	/// the threshold test. The dwarvesN locals all refer to the same list. One dwarf can feed
	/// several formations: a Thunder dwarf counts toward both SoldiersOfHeaven and
	/// RidersOnTheStorm.
	/// </summary>
	public static Dictionary<Formation, int> CalculateAllFormations(List<Dwarf> dwarves)
	{
		Dictionary<Formation, int> dictionary = new Dictionary<Formation, int>();
		if (IsCrusade(dwarves))
		{
			dictionary.Add(Formation.Crusade, 1);
		}
		List<Dwarf> dwarves2 = dwarves;
		DamageType damageType = DamageType.Fire;
		List<SecondaryStat> burnStats = new List<SecondaryStat>();
		burnStats.Add(SecondaryStat.chanceToBurn);
		burnStats.Add(SecondaryStat.chanceToBurnMeleeAttacker);
		List<SecondaryStat> chanceToDebuffs = burnStats;
		// The 0.8 threshold asks for about 80% of the party to qualify; the rounding is done in
		// CheckForDamageTypeAndDebuffs.
		if (CheckForDamageTypeAndDebuffs(dwarves2, damageType, chanceToDebuffs, "Burning", 0.8f))
		{
			dictionary.Add(Formation.BurningLegion, 1);
		}
		List<Dwarf> dwarves3 = dwarves;
		damageType = DamageType.Thunder;
		List<SecondaryStat> shockStats = new List<SecondaryStat>();
		shockStats.Add(SecondaryStat.chanceToShock);
		shockStats.Add(SecondaryStat.chanceToShockMeleeAttacker);
		chanceToDebuffs = shockStats;
		if (CheckForDamageTypeAndDebuffs(dwarves3, damageType, chanceToDebuffs, "Shocked", 0.8f))
		{
			dictionary.Add(Formation.SoldiersOfHeaven, 1);
		}
		List<Dwarf> dwarves4 = dwarves;
		damageType = DamageType.Ice;
		List<SecondaryStat> freezeStats = new List<SecondaryStat>();
		freezeStats.Add(SecondaryStat.chanceToFreeze);
		freezeStats.Add(SecondaryStat.chanceToFreezeMeleeAttacker);
		chanceToDebuffs = freezeStats;
		if (CheckForDamageTypeAndDebuffs(dwarves4, damageType, chanceToDebuffs, "Frozen", 0.8f))
		{
			dictionary.Add(Formation.OrderOfFrost, 1);
		}
		List<Dwarf> dwarves5 = dwarves;
		damageType = DamageType.Physical;
		List<SecondaryStat> bleedStats = new List<SecondaryStat>();
		bleedStats.Add(SecondaryStat.chanceToBleed);
		// bleedOnShock only counts when CheckSingleDwarfForDamageTypeAndDebuffs finds that the
		// same dwarf also qualifies for shock.
		bleedStats.Add(SecondaryStat.bleedOnShock);
		chanceToDebuffs = bleedStats;
		if (CheckForDamageTypeAndDebuffs(dwarves5, damageType, chanceToDebuffs, "Bleeding", 0.8f))
		{
			dictionary.Add(Formation.BloodHunters, 1);
		}
		if (IsRagtag(dwarves))
		{
			dictionary.Add(Formation.Ragtag, 1);
		}
		// Profession formations need at least three matching dwarves, and weapon or damage-type
		// formations need five. For example, four Warriors give Berserkers mapped to 4.
		if (CountBerserkers(dwarves) >= 3)
		{
			dictionary.Add(Formation.Berserkers, CountBerserkers(dwarves));
		}
		if (CountProfession(dwarves, Profession.Thief) >= 3)
		{
			dictionary.Add(Formation.PackOfThieves, CountProfession(dwarves, Profession.Thief));
		}
		if (CountProfession(dwarves, Profession.Supporter) >= 3)
		{
			dictionary.Add(Formation.Bannerlords, CountProfession(dwarves, Profession.Supporter));
		}
		if (CountRangers(dwarves) >= 3)
		{
			dictionary.Add(Formation.Rangers, CountRangers(dwarves));
		}
		if (CountWeaponType(dwarves, "Staff (2H)") >= 5)
		{
			dictionary.Add(Formation.Wizardry, CountWeaponType(dwarves, "Staff (2H)"));
		}
		if (CheckUltimates(dwarves, "Phoenix", "Eruption", "Pyromaniac"))
		{
			dictionary.Add(Formation.BattleruneInferno, 1);
		}
		if (CheckUltimates(dwarves, "Staggering Shot", "Piercing Arrow", "Arrowgance"))
		{
			dictionary.Add(Formation.BattleruneCelestialArrows, 1);
		}
		if (CheckUltimates(dwarves, "Harvest", "Nightmare", "Void Slash"))
		{
			dictionary.Add(Formation.BattleruneCataclysm, 1);
		}
		if (CountDamageType(dwarves, DamageType.Holy) >= 5)
		{
			dictionary.Add(Formation.HolyAlliance, CountDamageType(dwarves, DamageType.Holy));
		}
		if (CountDamageType(dwarves, DamageType.Dark) >= 5)
		{
			dictionary.Add(Formation.DarkPact, CountDamageType(dwarves, DamageType.Dark));
		}
		if (CountDamageType(dwarves, DamageType.Thunder) >= 5)
		{
			dictionary.Add(Formation.RidersOnTheStorm, CountDamageType(dwarves, DamageType.Thunder));
		}
		if (CountDamageType(dwarves, DamageType.Fire) >= 5)
		{
			dictionary.Add(Formation.SquiresOfFires, CountDamageType(dwarves, DamageType.Fire));
		}
		if (CountDamageType(dwarves, DamageType.Ice) >= 5)
		{
			dictionary.Add(Formation.Icebreakers, CountDamageType(dwarves, DamageType.Ice));
		}
		if (CountDamageType(dwarves, DamageType.Physical) >= 5)
		{
			dictionary.Add(Formation.BludgeonCompany, CountDamageType(dwarves, DamageType.Physical));
		}
		return dictionary;
	}

	/// <summary>
	/// Each name matches as a substring of a dwarf's ultimate string, and a name counts once
	/// however many dwarves have it. The result is true only when every name is found. An empty
	/// name list gives true, and a repeated name leaves the count short of ultimates.Length, so the
	/// result is false.
	/// </summary>
	public static bool CheckUltimates(List<Dwarf> dwarves, params string[] ultimates)
	{
		List<string> foundUltimates = new List<string>();
		foreach (string ultimate in ultimates)
		{
			foreach (Dwarf dwarf in dwarves)
			{
				if (dwarf.getUltimate().Contains(ultimate) && !foundUltimates.Contains(ultimate))
				{
					foundUltimates.Add(ultimate);
				}
			}
		}
		return foundUltimates.Count == ultimates.Length;
	}

	/// <summary>
	/// Needs at least one dwarf of each of seven base professions. Advanced professions such as
	/// Paladin neither help nor block. Each check makes its own pass over the list.
	/// </summary>
	public static bool IsRagtag(List<Dwarf> dwarves)
	{
		if (CountProfession(dwarves, Profession.Knight) == 0)
		{
			return false;
		}
		if (CountProfession(dwarves, Profession.Priest) == 0)
		{
			return false;
		}
		if (CountProfession(dwarves, Profession.Warrior) == 0)
		{
			return false;
		}
		if (CountProfession(dwarves, Profession.Mage) == 0)
		{
			return false;
		}
		if (CountProfession(dwarves, Profession.Thief) == 0)
		{
			return false;
		}
		if (CountProfession(dwarves, Profession.Archer) == 0)
		{
			return false;
		}
		if (CountProfession(dwarves, Profession.Supporter) == 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns false at once for any dwarf that is not a Priest, Knight, Paladin or Warpriest.
	/// Paladins and Warpriests are allowed but not counted. So 3 Priests, 3 Knights and 1 Paladin
	/// pass, while 2 Priests and 4 Knights fail.
	/// </summary>
	public static bool IsCrusade(List<Dwarf> dwarves)
	{
		int priests = 0;
		int knights = 0;
		foreach (Dwarf dwarf in dwarves)
		{
			if (dwarf.GetProfession() == Profession.Priest)
			{
				priests++;
			}
			else if (dwarf.GetProfession() == Profession.Knight)
			{
				knights++;
			}
			else if (dwarf.GetProfession() != Profession.Paladin && dwarf.GetProfession() != Profession.Warpriest)
			{
				return false;
			}
		}
		if (priests < 3 || knights < 3)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Warriors, Reapers and Warpriests each add one.
	/// </summary>
	public static int CountBerserkers(List<Dwarf> dwarves)
	{
		int count = 0;
		foreach (Dwarf dwarf in dwarves)
		{
			switch (dwarf.GetProfession())
			{
			case Profession.Warrior:
				count++;
				break;
			case Profession.Reaper:
				count++;
				break;
			case Profession.Warpriest:
				count++;
				break;
			}
		}
		return count;
	}

	/// <summary>
	/// Archers and Cannoneers each add one.
	/// </summary>
	public static int CountRangers(List<Dwarf> dwarves)
	{
		int count = 0;
		foreach (Dwarf dwarf in dwarves)
		{
			switch (dwarf.GetProfession())
			{
			case Profession.Archer:
				count++;
				break;
			case Profession.Cannoneer:
				count++;
				break;
			}
		}
		return count;
	}

	public static bool CheckForDamageTypeAndDebuffs(List<Dwarf> dwarves, DamageType damageType, List<SecondaryStat> chanceToDebuffs, string debuffName, float dwarfPercThreshold)
	{
		int qualifyingDwarves = 0;
		foreach (Dwarf dwarf in dwarves)
		{
			if (CheckSingleDwarfForDamageTypeAndDebuffs(dwarf, damageType, chanceToDebuffs, debuffName))
			{
				qualifyingDwarves++;
			}
		}
		// Subtracting 0.01 before rounding up lets a share exactly at the threshold pass. With
		// 0.8, 5 dwarves need ceil(5 × 0.79) = ceil(3.95) = 4, and 10 need ceil(7.9) = 8. An empty
		// list needs ceil(0) = 0 and returns true.
		return qualifyingDwarves >= Mathf.CeilToInt((float)dwarves.Count * (dwarfPercThreshold - 0.01f));
	}

	/// <summary>
	/// Tests base damage type first, then status effects from equipment by name, then secondary
	/// stats; the first hit returns true.
	/// </summary>
	public static bool CheckSingleDwarfForDamageTypeAndDebuffs(Dwarf dwarf, DamageType damageType, List<SecondaryStat> chanceToDebuffs, string debuffName)
	{
		if (DwarfHelpers.Instance.GetDamageType(dwarf) == damageType)
		{
			return true;
		}
		foreach (string statusEffect in DwarfHelpers.Instance.GetSpecialStatusEffectsFromEquipment(dwarf))
		{
			if (statusEffect == debuffName)
			{
				return true;
			}
		}
		Dictionary<string, int> specialStatsFromArtifacts = DwarfHelpers.Instance.GetSpecialStatsFromArtifacts(dwarf);
		// Stats start at 0 so the Add* calls below accumulate only bonuses. Only stats in statsToCheck are
		// tested, and thornDamage is kept apart for the Crown of Thorns check.
		Dictionary<SecondaryStat, float> dictionary = new Dictionary<SecondaryStat, float>();
		List<SecondaryStat> statsToCheck = new List<SecondaryStat>();
		foreach (SecondaryStat debuffStat in chanceToDebuffs)
		{
			if (debuffStat == SecondaryStat.bleedOnShock)
			{
				// The nested call passes the shock stats, which lack bleedOnShock, so the
				// recursion stops after one level. If the dwarf cannot shock, bleedOnShock is left
				// out of both collections and never tested.
				if (CheckSingleDwarfForDamageTypeAndDebuffs(dwarf, DamageType.Thunder, new List<SecondaryStat>
				{
					SecondaryStat.chanceToShock,
					SecondaryStat.chanceToShockMeleeAttacker
				}, "Shocked"))
				{
					dictionary.Add(debuffStat, 0f);
					statsToCheck.Add(debuffStat);
				}
			}
			else
			{
				// A stat repeated in chanceToDebuffs would make Add throw ArgumentException.
				dictionary.Add(debuffStat, 0f);
				statsToCheck.Add(debuffStat);
			}
		}
		if (debuffName == "Bleeding")
		{
			// This key is added whenever debuffName is Bleeding, which lets the Crown of Thorns
			// lookup below find it.
			dictionary.Add(SecondaryStat.thornDamage, 0f);
		}
		bool isFists = dwarf.GetWeaponType() == "Fists";
		// Bonuses from the rune circle, passives and mythic forge are written into the map in
		// place before any stat is tested.
		RuneCircleManager.Instance.AddSecondaryStatChange(dictionary, dwarf.GetProfession(), DwarfHelpers.Instance.GetDamageType(dwarf), isFists);
		DwarfHelpers.Instance.AddSecondaryStatChangeFromPassives(dwarf, dictionary);
		DwarfHelpers.Instance.AddSecondaryStatChangeFromMythicForge(dwarf, dictionary);
		foreach (SecondaryStat stat in statsToCheck)
		{
			// Artifact stats are keyed by the enum's name string, and any present entry counts
			// whatever its value.
			if (specialStatsFromArtifacts.ContainsKey(stat.ToString()))
			{
				return true;
			}
			// statsToCheck holds only keys added to the map above, so this lookup cannot miss.
			if (dictionary[stat] > 0f)
			{
				return true;
			}
		}
		// For Bleeding only, an artifact bleed-on-reflect stat also qualifies, as does thorn
		// damage above 0 while the Crown of Thorns rune is active.
		if (debuffName == "Bleeding")
		{
			if (specialStatsFromArtifacts.ContainsKey("chanceToBleedOnReflect"))
			{
				return true;
			}
			if (RuneCircleManager.Instance.GetSpecialRuneNames().Contains("Crown of Thorns") && dictionary[SecondaryStat.thornDamage] > 0f)
			{
				return true;
			}
		}
		return false;
	}

	public static int CountProfession(List<Dwarf> dwarves, Profession profession)
	{
		int count = 0;
		foreach (Dwarf dwarf in dwarves)
		{
			if (dwarf.GetProfession() == profession)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Matches by substring, so any weapon type string containing the query, such as "Staff (2H)",
	/// is counted.
	/// </summary>
	public static int CountWeaponType(List<Dwarf> dwarves, string weaponTypeQuery)
	{
		int count = 0;
		foreach (Dwarf dwarf in dwarves)
		{
			(string, string) weaponTypeAndUltimate = DwarfHelpers.Instance.GetWeaponTypeAndUltimate(dwarf);
			string weaponType = weaponTypeAndUltimate.Item1;
			if (weaponType.Contains(weaponTypeQuery))
			{
				count++;
			}
		}
		return count;
	}

	public static int CountDamageType(List<Dwarf> dwarves, DamageType damageTypeQuery)
	{
		int count = 0;
		foreach (Dwarf dwarf in dwarves)
		{
			if (DwarfHelpers.Instance.GetDamageType(dwarf) == damageTypeQuery)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Returns the lowest total Speed among the query dwarf and every dwarf at a lower Position,
	/// and caches it per position in ClanManager. While GetPhalanxSpeedNeedsUpdate is false, the
	/// cached value is returned and the dwarves argument is ignored. For example, positions 0, 1
	/// and 2 with Speed 7, 4 and 9 give the dwarf at 2 a speed of 4, and the dwarf at 0 keeps its
	/// own 7.
	/// </summary>
	public static int GetPhalanxSpeed(List<Dwarf> dwarves, Dwarf queryDwarf)
	{
		if (!ClanManager.Instance.GetPhalanxSpeedNeedsUpdate(queryDwarf.Position))
		{
			return ClanManager.Instance.phalanxSpeeds[queryDwarf.Position];
		}
		int slowestSpeed = DwarfHelpers.Instance.GetTotalStats(queryDwarf)[MainStat.Speed];
		int position = queryDwarf.Position;
		foreach (Dwarf dwarf in dwarves)
		{
			if (dwarf.Position < position)
			{
				int speed = DwarfHelpers.Instance.GetTotalStats(dwarf)[MainStat.Speed];
				if (speed < slowestSpeed)
				{
					slowestSpeed = speed;
				}
			}
		}
		ClanManager.Instance.SetPhalanxSpeed(queryDwarf.Position, slowestSpeed);
		return slowestSpeed;
	}

	/// <summary>
	/// Starts from currentSpeed and raises it to the highest item-inclusive Speed among player
	/// dwarves; tavern dwarves are not read. For example, 5 with player dwarves at 3 and 8 gives 8.
	/// </summary>
	public static int GetMaxSpeed(int currentSpeed)
	{
		int maxSpeed = currentSpeed;
		foreach (Dwarf playerDwarf in MainManager.Instance.playerDwarfs)
		{
			int speed = DwarfHelpers.Instance.GetMainStatsFromDwarfWithItems(playerDwarf)[MainStat.Speed];
			if (maxSpeed < speed)
			{
				maxSpeed = speed;
			}
		}
		return maxSpeed;
	}

	/// <summary>
	/// Compares by title only. It searches equipped slots of player dwarves, then tavern dwarves,
	/// then the player and storage item lists. Null equipment slots are skipped.
	/// </summary>
	public static bool HasItem(Item item)
	{
		foreach (Dwarf playerDwarf in MainManager.Instance.playerDwarfs)
		{
			IEnumerable<Item> values = playerDwarf.items.Values;
			foreach (Item dwarfItem in values)
			{
				if (dwarfItem != null && dwarfItem.title == item.title)
				{
					return true;
				}
			}
		}
		foreach (Dwarf tavernDwarf in MainManager.Instance.tavernDwarfs)
		{
			IEnumerable<Item> values2 = tavernDwarf.items.Values;
			foreach (Item dwarfItem in values2)
			{
				if (dwarfItem != null && dwarfItem.title == item.title)
				{
					return true;
				}
			}
		}
		foreach (Item playerItem in MainManager.Instance.playerItems)
		{
			if (playerItem.title == item.title)
			{
				return true;
			}
		}
		foreach (Item storageItem in MainManager.Instance.storageItems)
		{
			if (storageItem.title == item.title)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Removes every item with this title from both item lists. Matching equipment slots are set to
	/// null, so the slot keys remain.
	/// </summary>
	public static void RemoveAllItemsByTitle(string itemTitle)
	{
		MainManager.Instance.playerItems.RemoveAll((Item x) => x.title == itemTitle);
		MainManager.Instance.storageItems.RemoveAll((Item x) => x.title == itemTitle);
		foreach (Dwarf playerDwarf in MainManager.Instance.playerDwarfs)
		{
			// The keys are copied with ToList, so slots can be written while looping.
			foreach (string slot in playerDwarf.items.Keys.ToList())
			{
				Item slotItem = playerDwarf.items[slot];
				if (slotItem != null && slotItem.title == itemTitle)
				{
					playerDwarf.items[slot] = null;
				}
			}
		}
		foreach (Dwarf tavernDwarf in MainManager.Instance.tavernDwarfs)
		{
			foreach (string slot in tavernDwarf.items.Keys.ToList())
			{
				Item slotItem = tavernDwarf.items[slot];
				if (slotItem != null && slotItem.title == itemTitle)
				{
					tavernDwarf.items[slot] = null;
				}
			}
		}
	}

	/// <summary>
	/// Multiplies a per-dwarf factor by the dwarf count. Formations without a case, such as
	/// Crusade, return 0. For example, Berserkers with 4 dwarves give 0.32, and BludgeonCompany
	/// with 6 gives 0.03.
	/// </summary>
	public static float GetScalingNumberForFormation(Formation formation, int dwarfAmount)
	{
		float result = 0f;
		switch (formation)
		{
		case Formation.PackOfThieves:
			result = 0.1f * (float)dwarfAmount;
			break;
		case Formation.Berserkers:
			result = 0.08f * (float)dwarfAmount;
			break;
		case Formation.Rangers:
			result = 0.05f * (float)dwarfAmount;
			break;
		case Formation.Wizardry:
			result = 0.05f * (float)dwarfAmount;
			break;
		case Formation.DarkPact:
			result = 0.2f * (float)dwarfAmount;
			break;
		case Formation.HolyAlliance:
			result = 0.05f * (float)dwarfAmount;
			break;
		case Formation.Icebreakers:
			result = 0.08f * (float)dwarfAmount;
			break;
		case Formation.BludgeonCompany:
			result = 0.005f * (float)dwarfAmount;
			break;
		case Formation.SquiresOfFires:
			result = 0.04f * (float)dwarfAmount;
			break;
		case Formation.RidersOnTheStorm:
			result = 0.05f * (float)dwarfAmount;
			break;
		}
		return result;
	}

	/// <summary>
	/// Returns true as soon as any dwarf has one of the six listed advanced professions.
	/// </summary>
	public static bool HasAdvancedProfession(List<Dwarf> dwarves)
	{
		foreach (Dwarf dwarf in dwarves)
		{
			Profession profession = dwarf.GetProfession();
			if (profession == Profession.Paladin || profession == Profession.Warpriest || profession == Profession.Reaper || profession == Profession.Warlock || profession == Profession.Cannoneer || profession == Profession.Beastmaster)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Compares each dwarf with the first dwarf's profession; an empty list throws
	/// ArgumentOutOfRangeException at dwarves[0].
	/// </summary>
	public static bool HasSingleProfession(List<Dwarf> dwarves)
	{
		Profession profession = dwarves[0].GetProfession();
		foreach (Dwarf dwarf in dwarves)
		{
			if (dwarf.GetProfession() != profession)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Only professions present in the list get a key, so reading an absent profession from the
	/// result throws.
	/// </summary>
	public static Dictionary<Profession, int> GetProfessionCounts(List<Dwarf> dwarves)
	{
		Dictionary<Profession, int> dictionary = new Dictionary<Profession, int>();
		foreach (Dwarf dwarf in dwarves)
		{
			Profession profession = dwarf.GetProfession();
			if (dictionary.ContainsKey(profession))
			{
				dictionary[profession]++;
			}
			else
			{
				dictionary[profession] = 1;
			}
		}
		return dictionary;
	}
}
