/*
 * Shows a live damage meter as a list of bar objects, either one per combatant or one per enemy
 * ability. Awake restores the panel's saved screen position and picks how damage is totalled: per
 * combatant by default, or per ability for the Troll, Dragon, Spider and Demon raids when this
 * meter is not the player's. The CreateDPSBar methods add bars to a shared list or re-initialise
 * existing ones. Update re-ranks that list and refreshes its visuals twice a second. OnDisable
 * writes the position back to the same settings slot Awake read from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility;
using UnityEngine;
using UnityEngine.EventSystems;

public class DPSMeter : MonoBehaviour
{
	public bool isPlayer = true;

	public GameObject dpsBarPrefab;
	public Transform barAnchor;

	/// <summary>
	/// Every bar this meter owns; each ranking pass reads it, and CalculateStatsForProfessions may
	/// remove and destroy entries from it.
	/// </summary>
	List<DPSBar> _dpsBars = new List<DPSBar>();
	/// <summary>
	/// Scratch list rebuilt on every stats pass; it only holds pairs of a bar and its damage.
	/// </summary>
	List<DPSLog> _dpsLogs = new List<DPSLog>();

	/// <summary>
	/// Seconds accumulated since the last stats pass.
	/// </summary>
	float _currentTick;
	/// <summary>
	/// Set once in Awake. Update and OnEnable call through it, so they work the same way for both
	/// the combatant and the ability layouts.
	/// </summary>
	Action _calculateStats;

	void Awake()
	{
		_currentTick = 0;
		_calculateStats = CalculateStatsForProfessions;

		var rect = transform as RectTransform;

		// Applies a saved position only if IsCornerInsideParent accepts it; otherwise the panel
		// keeps its layout position.
		void CheckAnchorOverride(Vector2 anchoredPosition)
		{
			if (rect.IsCornerInsideParent(anchoredPosition))
			{
				rect.anchoredPosition = anchoredPosition;
			}
		}

		// The null check comes after the local function is declared but before it is first called,
		// so `rect` is never dereferenced while null. The delegate is already assigned above, so a
		// meter without a RectTransform still updates.
		if (rect == null) return;

		// The player meter and the enemy meter keep separate saved positions;
		// SavePositionToPlayerSettings writes back to the slot chosen by the same flag.
		if (isPlayer)
			CheckAnchorOverride(SaveDataManager.Instance.playerSettings.dpsMeterDwarvesPosition);
		else
		{
			CheckAnchorOverride(SaveDataManager.Instance.playerSettings.dpsMeterEnemyPosition);

			// Only the four raid types switch to per-ability totals. Orc, Brawl, Endless and any
			// other type keep the per-combatant calculation.
			switch (MainManager.Instance.battleType)
			{
				case MainManager.BattleType.Orc:
					break;
				case MainManager.BattleType.RaidTroll:
					_calculateStats = CalculateStatsForAbilities;
					break;
				case MainManager.BattleType.RaidDragon:
					_calculateStats = CalculateStatsForAbilities;
					break;
				case MainManager.BattleType.Brawl:
					break;
				case MainManager.BattleType.Endless:
					break;
				case MainManager.BattleType.RaidSpider:
					_calculateStats = CalculateStatsForAbilities;
					break;
				case MainManager.BattleType.RaidDemon:
					_calculateStats = CalculateStatsForAbilities;
					break;
				default:
					break;
			}
		}
	}

	//professions
	public void CreateDPSBar(DwarfStats stats, Dwarf dwarfData, DwarfCombat dwarfCombat)
	{
		GameObject clone = Instantiate(dpsBarPrefab, new Vector3(0, 0, 0), Quaternion.identity, barAnchor);

		DPSBar bar = clone.GetComponent<DPSBar>();
		bar.InitBarSingle(dwarfCombat);

		_dpsBars.Add(bar);

		clone.transform.localPosition = new Vector3(0, 0, 0);
	}

	/// <summary>
	/// A repeated call for the same dwarf name re-initialises that bar through InitBarMultiple
	/// instead of adding a duplicate.
	/// </summary>
	public void CreateDPSBarOrc(DwarfStats stats, Dwarf dwarfData, DwarfCombat dwarfCombat)
	{
		// In the Demon raid, added orcs get no bar of their own. Their stats go onto the existing
		// "trial_by_fire" ability bar. If that bar has not been created yet, the call does
		// nothing.
		if (MainManager.Instance.battleType == MainManager.BattleType.RaidDemon)
		{
			DPSBar existingBar = _dpsBars.Find(o => o.GetAbilityName() == "trial_by_fire");

			if (existingBar != null)
			{
				existingBar.AddBarOrcAdd(dwarfCombat.combatStats);
			}

			return;
		}

		DPSBar dpsBar = _dpsBars.Find(o => o.GetBarName() == dwarfCombat.dwarfStats.dwarfName);

		if (dpsBar != null)
		{
			dpsBar.InitBarMultiple(dwarfCombat);
			return;
		}

		GameObject clone = Instantiate(dpsBarPrefab, new Vector3(0, 0, 0), Quaternion.identity, barAnchor);

		DPSBar bar = clone.GetComponent<DPSBar>();
		bar.InitBarMultiple(dwarfCombat);

		_dpsBars.Add(bar);

		clone.transform.localPosition = new Vector3(0, 0, 0);
	}

	/// <summary>
	/// Static table of ability keys and colours, built once per type from
	/// DwarfDatabase.ProfessionColors; each entry becomes one bar.
	/// </summary>
	static Dictionary<string, Color> abilitiesTroll = new()
	{
		{ "battlecry", DwarfDatabase.ProfessionColors[Profession.Warlock] },
		{ "cleave", DwarfDatabase.ProfessionColors[Profession.Warrior] },
		{ "ultimate_bladedance", DwarfDatabase.ProfessionColors[Profession.Knight] },
	};

	public void CreateDPSBarTroll(DwarfStats stats, Dwarf dwarfData, TrollCombat dwarfCombat)
	{
		// A bar whose ability key already exists is re-initialised. Because the method then
		// returns, abilities later in the table are not handled in that call.
		foreach (var ability in abilitiesTroll)
		{
			DPSBar dpsBar = _dpsBars.Find(o => o.GetAbilityName() == ability.Key);

			if (dpsBar != null)
			{
				dpsBar.InitBarTroll(dwarfCombat, ability.Key, ability.Value);
				return;
			}

			GameObject clone = Instantiate(dpsBarPrefab, new Vector3(0, 0, 0), Quaternion.identity, barAnchor);

			DPSBar bar = clone.GetComponent<DPSBar>();
			bar.InitBarTroll(dwarfCombat, ability.Key, ability.Value);

			_dpsBars.Add(bar);

			clone.transform.localPosition = new Vector3(0, 0, 0);
		}
	}

	static Dictionary<string, Color> abilitiesSpider = new()
	{
		{ "poison_domain", DwarfDatabase.ProfessionColors[Profession.Warlock] },
		{ "poison_fangs", DwarfDatabase.ProfessionColors[Profession.Archer] },
		{ "arachnid", DwarfDatabase.ProfessionColors[Profession.Priest] },
		{ "ultimate_nightfall", DwarfDatabase.ProfessionColors[Profession.Thief] },
	};

	/// <summary>
	/// Follows the same find-or-create pattern as CreateDPSBarTroll, using the spider ability
	/// table.
	/// </summary>
	public void CreateDPSBarSpider(DwarfStats stats, Dwarf dwarfData, SpiderCombat dwarfCombat)
	{
		foreach (var ability in abilitiesSpider)
		{
			DPSBar dpsBar = _dpsBars.Find(o => o.GetAbilityName() == ability.Key);

			if (dpsBar != null)
			{
				dpsBar.InitBarSpider(dwarfCombat, ability.Key, ability.Value);
				return;
			}

			GameObject clone = Instantiate(dpsBarPrefab, new Vector3(0, 0, 0), Quaternion.identity, barAnchor);

			DPSBar bar = clone.GetComponent<DPSBar>();
			bar.InitBarSpider(dwarfCombat, ability.Key, ability.Value);

			_dpsBars.Add(bar);

			clone.transform.localPosition = new Vector3(0, 0, 0);
		}
	}

	static Dictionary<string, Color> abilitiesFlameWyvern = new()
	{
		{ "dragonstorm", DwarfDatabase.ProfessionColors[Profession.Warlock] },
		{ "stormbite", DwarfDatabase.ProfessionColors[Profession.Thief] },
		{ "ashbringer", DwarfDatabase.ProfessionColors[Profession.Warrior] },
		{ "dragoncurse", DwarfDatabase.ProfessionColors[Profession.Warpriest] },
		{ "ultimate_eruption", DwarfDatabase.ProfessionColors[Profession.Knight] },
	};

	static Dictionary<string, Color> abilitiesIceWyvern = new()
	{
		{ "dragonstorm", DwarfDatabase.ProfessionColors[Profession.Warlock] },
		{ "stormbite", DwarfDatabase.ProfessionColors[Profession.Thief] },
		{ "frozentomb", DwarfDatabase.ProfessionColors[Profession.Mage] },
		{ "basic_frost", DwarfDatabase.ProfessionColors[Profession.Mage] },
		{ "ultimate_avalanche", DwarfDatabase.ProfessionColors[Profession.Mage] },
	};

	static Dictionary<string, Color> abilitiesStormWyvern = new()
	{
		{ "dragonstorm", DwarfDatabase.ProfessionColors[Profession.Warlock] },
		{ "stormbite", DwarfDatabase.ProfessionColors[Profession.Thief] },
		{ "mirrorscales", DwarfDatabase.ProfessionColors[Profession.Reaper] },
		{ "manaburn", Color.magenta },
		{ "basic_thunder", DwarfDatabase.ProfessionColors[Profession.Knight] },
		{ "ultimate_thunderstorm", DwarfDatabase.ProfessionColors[Profession.Knight] },
	};

	/// <summary>
	/// The current raid title selects which wyvern table to use; any other title creates no bars.
	/// Bars are always created here without looking for existing ones, so each call adds a full
	/// set.
	/// </summary>
	public void CreateDPSBarDragon(DwarfStats stats, Dwarf dwarfData, DragonCombat dragonCombat)
	{
		RaidTitle titleType = MainManager.Instance.GetCurrentRaidTitle();

		if (titleType == RaidTitle.DragonFire)
		{
			foreach (var ability in abilitiesFlameWyvern)
			{
				GameObject clone = Instantiate(dpsBarPrefab, new Vector3(0, 0, 0), Quaternion.identity, barAnchor);

				DPSBar bar = clone.GetComponent<DPSBar>();
				bar.InitBarDragon(dragonCombat, ability.Key, ability.Value);

				_dpsBars.Add(bar);

				clone.transform.localPosition = new Vector3(0, 0, 0);
			}
		}
		else if (titleType == RaidTitle.DragonIce)
		{
			foreach (var ability in abilitiesIceWyvern)
			{
				GameObject clone = Instantiate(dpsBarPrefab, new Vector3(0, 0, 0), Quaternion.identity, barAnchor);

				DPSBar bar = clone.GetComponent<DPSBar>();
				bar.InitBarDragon(dragonCombat, ability.Key, ability.Value);

				_dpsBars.Add(bar);

				clone.transform.localPosition = new Vector3(0, 0, 0);
			}
		}
		else if (titleType == RaidTitle.DragonStorm)
		{
			foreach (var ability in abilitiesStormWyvern)
			{
				GameObject clone = Instantiate(dpsBarPrefab, new Vector3(0, 0, 0), Quaternion.identity, barAnchor);

				DPSBar bar = clone.GetComponent<DPSBar>();
				bar.InitBarDragon(dragonCombat, ability.Key, ability.Value);

				_dpsBars.Add(bar);

				clone.transform.localPosition = new Vector3(0, 0, 0);
			}
		}
	}

	static Dictionary<string, Color> abilitiesForgeDemon = new()
	{
		{ "heat", DwarfDatabase.ProfessionColors[Profession.Warrior] },
		{ "disintegrate", DwarfDatabase.ProfessionColors[Profession.Reaper] },
		{ "living_flame", DwarfDatabase.ProfessionColors[Profession.Warlock] },
		{ "purging_flames", DwarfDatabase.ProfessionColors[Profession.Priest] },
		{ "trial_by_fire", DwarfDatabase.ProfessionColors[Profession.Knight] },
		{ "ultimate_avatar_of_fire", DwarfDatabase.ProfessionColors[Profession.Mage] },
	};

	/// <summary>
	/// Creates one new bar per forge-demon ability on every call. CreateDPSBarOrc later looks for
	/// the "trial_by_fire" bar made here.
	/// </summary>
	public void CreateDPSBarDemon(DwarfStats stats, Dwarf dwarfData, DemonCombat demonCombat)
	{
		foreach (var ability in abilitiesForgeDemon)
		{
			GameObject clone = Instantiate(dpsBarPrefab, new Vector3(0, 0, 0), Quaternion.identity, barAnchor);

			DPSBar bar = clone.GetComponent<DPSBar>();
			bar.InitBarDemon(demonCombat, ability.Key, ability.Value);

			_dpsBars.Add(bar);

			clone.transform.localPosition = new Vector3(0, 0, 0);
		}
	}

	void Update()
	{
		_currentTick += Time.deltaTime;

		// Throttles the stats pass to at most once every half second. Time beyond 0.5 is discarded
		// when the counter resets.
		if (_currentTick < 0.5f) return;

		_currentTick = 0;

		_calculateStats();
	}

	void CalculateStatsForProfessions()
	{
		_dpsLogs.Clear();

		foreach (var bar in _dpsBars)
		{
			var stats = bar.GetBattleStats();
			// A bar's total is the sum of its six damage categories.
			double totalDamage = stats.damageAutoAttack + stats.damageUltimate + stats.damageDoT + stats.damageReflected + stats.damageBattlerune + stats.damageOther;
			_dpsLogs.Add(new DPSLog(bar, totalDamage, Time.time - bar.GetStartTime()));
		}

		double totalDPS = _dpsLogs.Sum(o => o.totalDamage);

		// If every bar is at zero, the pass returns before any division by the total, and the
		// visuals keep their previous state.
		if (totalDPS == 0) return;

		// The loop iterates a separate sorted copy, which is why removing bars from _dpsBars
		// inside it is allowed.
		var sortedBars = _dpsLogs.OrderByDescending(o => o.totalDamage).ToList();

		for (int b = 0; b < sortedBars.Count; b++)
		{
			DPSLog log = sortedBars[b];

			// The bar's rank is its index in descending order, and its share is a percentage of
			// the summed damage. For example, bars with 300 and 100 damage get rank 0 at 75% and
			// rank 1 at 25%.
			log.dpsBar.UpdateVisuals(b, log.GetDPSString(), (float)(100 * log.totalDamage / totalDPS));

			// Ranks 0 to 29 are always kept. From rank 30 onward, a bar is destroyed only when it
			// reports CanBeRemoved.
			if (b < 30) continue;

			if (log.dpsBar.CanBeRemoved())
			{
				_dpsBars.Remove(log.dpsBar);
				Destroy(log.dpsBar.gameObject);
			}
		}
	}

	/// <summary>
	/// Same ranking as the combatant version, but each bar's damage comes from GetAbilityDamage,
	/// and no bars are ever removed.
	/// </summary>
	void CalculateStatsForAbilities()
	{
		_dpsLogs.Clear();

		foreach (var bar in _dpsBars)
		{
			double totalDamage = bar.GetAbilityDamage();
			_dpsLogs.Add(new DPSLog(bar, totalDamage, Time.time - bar.GetStartTime()));
		}

		double totalDPS = _dpsLogs.Sum(o => o.totalDamage);

		if (totalDPS == 0) return;

		var sortedBars = _dpsLogs.OrderByDescending(o => o.totalDamage).ToList();

		for (int b = 0; b < sortedBars.Count; b++)
		{
			DPSLog log = sortedBars[b];

			log.dpsBar.UpdateVisuals(b, log.GetDPSString(), (float)(100 * log.totalDamage / totalDPS));
		}
	}

	public bool IsPointerOverUIElement()
	{
		// Create a PointerEventData based on the current mouse position
		PointerEventData eventData = new PointerEventData(EventSystem.current)
		{
			position = Input.mousePosition
		};

		// Create a list to hold the raycast results
		List<RaycastResult> results = new List<RaycastResult>();

		// Raycast against all UI elements
		EventSystem.current.RaycastAll(eventData, results);

		// Check if any of the raycast results match the target UI element
		foreach (var result in results)
		{
			// Only a hit on this exact object counts, not a hit on its children.
			if (result.gameObject == gameObject)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Saving on disable keeps a position the player dragged for the next time Awake runs.
	/// </summary>
	void OnDisable()
	{
		SavePositionToPlayerSettings();
	}

	public void SavePositionToPlayerSettings()
	{
		if (isPlayer)
			SaveDataManager.Instance.playerSettings.dpsMeterDwarvesPosition = GetComponent<RectTransform>().anchoredPosition;
		else
			SaveDataManager.Instance.playerSettings.dpsMeterEnemyPosition = GetComponent<RectTransform>().anchoredPosition;
	}

    void OnEnable()
    {
		// Unity runs Awake before OnEnable, so the delegate is assigned by the time this refreshes
		// the bars as soon as the meter is shown.
		_calculateStats();
    }
}
