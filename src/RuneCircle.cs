/*
 * Runs the rune circle screen as a single instance. Awake finds every RuneArm, RuneUpgradeButton
 * and AdvancedClassButton in the scene, Start copies the saved state held by RuneCircleManager
 * into them, and SaveRunes writes their state back. Purchases, refunds and cost formulas all live
 * here and change RuneCircleManager's point and gem counters, after which UpdateUI redraws the two
 * counters. Rune arm points cost one more than all arm points together, slot upgrades grow
 * linearly per tier, and runes are priced by tier, subtype and uniqueness. Downgrade mode, which
 * arms watch through OnDowngradeStateChanged, can only be switched while canReset is set.
 */
using Common;
using OPS.AntiCheat;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class RuneCircle : MonoBehaviour
{
	public static RuneCircle Instance;

	public UIRuneInventory uIRuneInventory;
	public TMP_Text gemText;
	public TMP_Text pointText;

	public ButtonSellRunes sellButton;

	public RuneSelectionPanel runeSelectionPanel;

	public LoadoutVisibility loadoutVisibilityButton;

	[SerializeField]
	private Sprite _downgradeSmall;
	[SerializeField]
	private Sprite _downgradeLarge;
	[SerializeField]
	private Sprite _upgradeSmall;
	[SerializeField]
	private Sprite _upgradeLarge;

	private bool _isDowngrading;

	/// <summary>
	/// The icons follow the downgrade flag, and RuneArm swaps its image when the event fires.
	/// </summary>
	public Sprite GetSmallDownOrUpgradeIcon { get { return _isDowngrading == false ? _upgradeSmall : _downgradeSmall; } }
	public Sprite GetLargeDownOrUpgradeIcon { get { return _isDowngrading == false ? _upgradeLarge : _downgradeLarge; } }

	public bool IsDowngrading
	{
		get
		{
			return _isDowngrading;
		}
		set
		{
			// Changes are refused while canReset is false, and the event fires only on a real
			// change.
			if (canReset == false)
				return;
			if (_isDowngrading == value)
				return;

			_isDowngrading = value;
			OnDowngradeStateChanged?.Invoke();
		}
	}

	public void ToggleDowngrade()
	{
		IsDowngrading = !_isDowngrading;
	}
	public event Action OnDowngradeStateChanged;

	[HideInInspector]
	public bool canReset;

	[HideInInspector]
	public TooltipInfoRunes tooltip;

	private RuneUpgradeButton[] _runeUpgradeButtons;
	private AdvancedClassButton[] _classUpgradeButtons;
	private RuneArm[] _runeArms;

	private UIRuneSlot _selectedRune;

	private void Awake()
	{
		// A second instance destroys its own object and keeps the first one as Instance.
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;

		_selectedRune = GameObject.Find("SelectedRune").GetComponent<UIRuneSlot>();
		tooltip = PersistentSingleton<FindableManager>.Singleton.GetFindable<TooltipInfoRunes>();

		// Inactive objects are included, so hidden arms and buttons are loaded and saved too.
		_runeUpgradeButtons = FindObjectsByType<RuneUpgradeButton>(FindObjectsInactive.Include, FindObjectsSortMode.None);
		_classUpgradeButtons = FindObjectsByType<AdvancedClassButton>(FindObjectsInactive.Include, FindObjectsSortMode.None);
		_runeArms = FindObjectsByType<RuneArm>(FindObjectsInactive.Include, FindObjectsSortMode.None);
	}

	private void Start()
	{
		// Set directly, so no OnDowngradeStateChanged event fires at startup.
		_isDowngrading = false;
		canReset = RuneCircleManager.Instance.canReset;
		RuneCircleManager.Instance.gems = SaveDataManager.Instance.globalData.gems;
		InitializeRuneCircle();
	}

	/// <summary>
	/// Arms are loaded first. Slots then get either the default layout for a fresh save or the
	/// stored runes, then professions are set, and finally the counters are drawn.
	/// </summary>
	public void InitializeRuneCircle()
	{
		InitRuneArms();

		if (SaveDataManager.Instance.ShouldInitializeDefaultRunes())
		{
			InitDefaultRuneLayout();
		}
		else
		{
			InitActiveRunes();
		}

		InitAdvancedProfessions();

		UpdateUI();
	}

	/// <summary>
	/// After a 10 second wait, fifteen rounds over the arms sorted by property raise each arm one
	/// point per round. Each slot button then gets five upgrades and each class button one. The
	/// delay starts at 0.2 seconds and shrinks by 2% after every step, so the tenth wait is about
	/// 0.2 × 0.98^9 ≈ 0.167 seconds.
	/// </summary>
	private IEnumerator ShowcaseCoroutine()
	{
		List<RuneArm> sortedRuneArms = _runeArms.OrderBy(x => x.property).ToList();

		yield return new WaitForSeconds(10f);
		float waitRound1 = 0.2f;
		float reductionFactor = 0.98f;
		for (int i = 0; i < 5; i++)
		{
			foreach (RuneArm runeArm in sortedRuneArms)
			{
				runeArm.UpgradeRuneArmShowcase();
				yield return new WaitForSeconds(waitRound1);
				waitRound1 *= reductionFactor;
			}
		}

		for (int i = 0; i < 5; i++)
		{
			foreach (RuneArm runeArm in sortedRuneArms)
			{
				runeArm.UpgradeRuneArmShowcase();
				yield return new WaitForSeconds(waitRound1);
				waitRound1 *= reductionFactor;
			}
		}

		for (int i = 0; i < 5; i++)
		{
			foreach (RuneArm runeArm in sortedRuneArms)
			{
				runeArm.UpgradeRuneArmShowcase();
				yield return new WaitForSeconds(waitRound1);
				waitRound1 *= reductionFactor;
			}
		}

		foreach (RuneUpgradeButton runeUpgradeButton in _runeUpgradeButtons)
		{
			for (int i = 0; i < 5; i++)
			{
				runeUpgradeButton.UpgradeRuneShowcase();
				yield return new WaitForSeconds(waitRound1);
				waitRound1 *= reductionFactor;
			}
		}

		foreach (AdvancedClassButton advancedClassButton in _classUpgradeButtons)
		{
			advancedClassButton.UpgradeRuneShowcase();
		}
	}

	public bool IsSellingCursor()
	{
		return sellButton.isSellingCursor;
	}

	public bool SellSelectedRune()
	{
		// A locked rune is reported as handled without calling SellThisRune.
		if (_selectedRune.rune != null && _selectedRune.rune.locked)
			return true;

		if (_selectedRune.SellThisRune())
		{
			return true;
		}

		return false;
	}

	public void UpdateUI()
	{
		// The gem count is written after an opening TextMeshPro color tag.
		gemText.text = LocalizationManager.Instance.GetLocalizedString("Runes", "gems") + ": <color=#40c4ffff>" + RuneCircleManager.Instance.gems;
		pointText.text = LocalizationManager.Instance.GetLocalizedString("Runes", "rune points") + ": " + RuneCircleManager.Instance.availableRunePoints;
	}

	private void InitRuneArms()
	{
		foreach (RuneArm runeArm in _runeArms)
		{
			runeArm.SetInvestedPoints(RuneCircleManager.Instance.runeArmInvestments[runeArm.property]);
		}
	}

	/// <summary>
	/// For each slot, restores its upgrade points and takes the stored rune, or the default for
	/// that id, adding that default to the inventory if no matching rune is owned. It then fetches
	/// the current database version by title, type, tier, profession and damage type. If the
	/// database returns none, the default is used. A version not yet owned replaces the old object
	/// in the inventory before the slot shows it.
	/// </summary>
	private void InitActiveRunes()
	{
		Dictionary<int, Rune> defaultRunes = GetDefaultRunes();
		foreach (RuneUpgradeButton runeSlotButton in _runeUpgradeButtons)
		{
			runeSlotButton.SetInvestedPoints(RuneCircleManager.Instance.investedRuneSlotPoints[runeSlotButton.id]);

			Rune rune = RuneCircleManager.Instance.activeRunes[runeSlotButton.id];

			if (rune == null)
			{
				rune = defaultRunes[runeSlotButton.id];
				if (!IsRuneUnlocked(rune))
				{
					RuneCircleManager.Instance.inventoryRunes.Add(rune);
				}
				
			}

			Rune newRuneVersion = RuneDatabase.Instance.GetRune(rune.title, rune.runeType, rune.tier, rune.profession, rune.damageType);

			if(newRuneVersion == null)
			{
				newRuneVersion = defaultRunes[runeSlotButton.id];
			}
			if (!IsRuneUnlocked(newRuneVersion))
			{
				RuneCircleManager.Instance.inventoryRunes.Remove(rune);
				RuneCircleManager.Instance.inventoryRunes.Add(newRuneVersion);
			}

			runeSlotButton.runeSlot.UpdateRune(newRuneVersion);
		}
	}

	private void InitAdvancedProfessions()
	{
		foreach (AdvancedClassButton advancedClassButton in _classUpgradeButtons)
		{
			// Professions missing from the saved map are added as locked, so the lookup below
			// always finds a key.
			if (!RuneCircleManager.Instance.professionsUnlocked.ContainsKey(advancedClassButton.profession))
			{
				RuneCircleManager.Instance.professionsUnlocked.Add(advancedClassButton.profession, false);
			}

			if (RuneCircleManager.Instance.professionsUnlocked[advancedClassButton.profession])
			{
				advancedClassButton.SetInvestedPoints(1);
			}
			else
			{
				advancedClassButton.SetInvestedPoints(0);
			}
		}
	}

	/// <summary>
	/// A fresh save puts each slot's default rune in place, marks it locked, adds it to the
	/// inventory and stores the layout in slots 1 to 6.
	/// </summary>
	private void InitDefaultRuneLayout()
	{
		Dictionary<int, Rune> defaultRunes = GetDefaultRunes();
		foreach (RuneUpgradeButton runeSlotButton in _runeUpgradeButtons)
		{
			runeSlotButton.SetInvestedPoints(0);

			defaultRunes[runeSlotButton.id].locked = true;

			runeSlotButton.runeSlot.UpdateRune(defaultRunes[runeSlotButton.id]);
			RuneCircleManager.Instance.inventoryRunes.Add(defaultRunes[runeSlotButton.id]);
		}

		for (int i = 1; i <= 6; i++)
		{
			SaveRunes(i);
		}
	}

	private Dictionary<int, Rune> GetDefaultRunes()
	{
		// All 24 ids are added first, so a lookup by any button id in that range finds a key even
		// when the database lookup returned null.
		Dictionary<int, Rune> defaultRunes = new Dictionary<int, Rune>();

		for (int i = 0; i < 24; i++)
		{
			defaultRunes.Add(i, null);
		}

		defaultRunes[0] = RuneDatabase.Instance.GetRune("Block", RuneType.Defensive, 1, Profession.All, DamageType.All);
		defaultRunes[1] = RuneDatabase.Instance.GetRune("Stone Skin", RuneType.Defensive, 2, Profession.All, DamageType.All);
		defaultRunes[2] = RuneDatabase.Instance.GetRune("Hope", RuneType.Ultimate, 3, Profession.All, DamageType.All);

		defaultRunes[3] = RuneDatabase.Instance.GetRune("Gold Rush", RuneType.Support, 1, Profession.All, DamageType.All);
		defaultRunes[4] = RuneDatabase.Instance.GetRune("Pain Suppression", RuneType.Ultimate, 2, Profession.All, DamageType.All);
		defaultRunes[5] = RuneDatabase.Instance.GetRune("Protection", RuneType.Defensive, 3, Profession.All, DamageType.All);

		defaultRunes[6] = RuneDatabase.Instance.GetRune("Vampiric", RuneType.Defensive, 3, Profession.All, DamageType.All);
		defaultRunes[7] = RuneDatabase.Instance.GetRune("Fatality: Bleed", RuneType.Offensive, 3, Profession.All, DamageType.All);
		defaultRunes[8] = RuneDatabase.Instance.GetRune("Rage", RuneType.Ultimate, 3, Profession.Warrior, DamageType.All);

		defaultRunes[9] = RuneDatabase.Instance.GetRune("Overcharged", RuneType.Ultimate, 2, Profession.Mage, DamageType.All);
		defaultRunes[10] = RuneDatabase.Instance.GetRune("Affliction: Freeze", RuneType.Offensive, 3, Profession.Mage, DamageType.All);
		defaultRunes[11] = RuneDatabase.Instance.GetRune("Focus", RuneType.Offensive, 3, Profession.All, DamageType.All);

		defaultRunes[12] = RuneDatabase.Instance.GetRune("Plunder", RuneType.Support, 1, Profession.All, DamageType.All);
		defaultRunes[13] = RuneDatabase.Instance.GetRune("Wrath", RuneType.Offensive, 2, Profession.Archer, DamageType.All);
		defaultRunes[14] = RuneDatabase.Instance.GetRune("Heavy Fire", RuneType.Ultimate, 3, Profession.All, DamageType.All);

		defaultRunes[15] = RuneDatabase.Instance.GetRune("Venom", RuneType.Offensive, 1, Profession.All, DamageType.All);
		defaultRunes[16] = RuneDatabase.Instance.GetRune("Gold Rush", RuneType.Support, 2, Profession.All, DamageType.All);
		defaultRunes[17] = RuneDatabase.Instance.GetRune("Toxic", RuneType.Offensive, 3, Profession.All, DamageType.All);

		defaultRunes[18] = RuneDatabase.Instance.GetRune("Havoc", RuneType.Offensive, 1, Profession.All, DamageType.All);
		defaultRunes[19] = RuneDatabase.Instance.GetRune("Ascension", RuneType.Support, 3, Profession.All, DamageType.All);
		defaultRunes[20] = RuneDatabase.Instance.GetRune("Martyrdom", RuneType.Defensive, 3, Profession.All, DamageType.All);
		// Id 20 falls back to another rune when the first lookup returns null.
		if(defaultRunes[20] == null)
		{
			defaultRunes[20] = RuneDatabase.Instance.GetRune("Magic Resistance: Fire", RuneType.Defensive, 3, Profession.All, DamageType.All);
		}

		defaultRunes[21] = RuneDatabase.Instance.GetRune("Magic Resistance: Fire", RuneType.Defensive, 1, Profession.All, DamageType.All);
		defaultRunes[22] = RuneDatabase.Instance.GetRune("Reputation", RuneType.Support, 2, Profession.All, DamageType.All);
		defaultRunes[23] = RuneDatabase.Instance.GetRune("Solace: Freeze", RuneType.Defensive, 3, Profession.All, DamageType.All);

		return defaultRunes;
	}

	/// <summary>
	/// True only for a unique rune whose title already sits in a slot other than checkID.
	/// Non-unique runes always return false.
	/// </summary>
	public bool CheckUnique(Rune rune, int checkID)
	{
		if (!rune.isUnique)
			return false;

		foreach (RuneUpgradeButton runeSlotButton in _runeUpgradeButtons)
		{
			Rune rune2 = runeSlotButton.runeSlot.rune;
			if (rune2 == null)
				continue;
			if (rune.title != rune2.title)
				continue;
			if (runeSlotButton.id == checkID)
				continue;
			return true;
		}
		return false;
	}

	public void ResetAll()
	{
		// Arm points were bought at 1, 2, 3 and so on in turn, so this adds 0 + 1 + … + total.
		// With 4 arm points the cost is 5, and 10 is returned. This must run before the arms are
		// zeroed, since the cost is read from them.
		for (int i = 0; i < GetRuneArmUpgradeCost(); i++)
		{
			RuneCircleManager.Instance.availableRunePoints += i;
		}

		foreach (RuneArm runeArm in _runeArms)
		{
			runeArm.SetInvestedPoints(0);
		}

		foreach (RuneUpgradeButton runeSlotButton in _runeUpgradeButtons)
		{
			// Refunds each slot upgrade at the price it had: a tier 1 slot with 2 points gets back
			// 10 + 5 = 15.
			for (int i = runeSlotButton.GetInvestedPoints(); i > 0; i--)
			{
				RuneCircleManager.Instance.availableRunePoints += GetRuneSlotUpgradeCost(runeSlotButton.tier, i - 1);
			}
			runeSlotButton.SetInvestedPoints(0);
		}

		foreach (AdvancedClassButton advancedClassButton in _classUpgradeButtons)
		{
			if (advancedClassButton.GetInvestedPoints() > 0)
			{
				// A class button with any points refunds the flat 50.
				RuneCircleManager.Instance.availableRunePoints += GetAdvancedProfessionUpgradeCost();
			}
			advancedClassButton.SetInvestedPoints(0);
		}

		RuneCircleManager.Instance.investedRunePoints = 0;

		UpdateUI();
	}

	/// <summary>
	/// Copies slot runes and points, profession unlocks (one point or more) and arm points into
	/// RuneCircleManager, recomputes clan stats, then saves. slotID is passed on unchanged, with -1
	/// as the default.
	/// </summary>
	public void SaveRunes(int slotID = -1)
	{
		foreach (RuneUpgradeButton runeSlotButton in _runeUpgradeButtons)
		{
			int id = runeSlotButton.id;
			RuneCircleManager.Instance.investedRuneSlotPoints[id] = runeSlotButton.GetInvestedPoints();

			RuneCircleManager.Instance.activeRunes[id] = runeSlotButton.runeSlot.rune;
		}

		foreach (AdvancedClassButton advancedClassButton in _classUpgradeButtons)
		{
			RuneCircleManager.Instance.professionsUnlocked[advancedClassButton.profession] = advancedClassButton.GetInvestedPoints() >= 1;
		}

		foreach (RuneArm runeArm in _runeArms)
		{
			RuneCircleManager.Instance.runeArmInvestments[runeArm.property] = runeArm.GetInvestedPoints();
		}

		RuneCircleManager.Instance.UpdateClanStats();

		RuneCircleManager.Instance.SaveRuneCircle(slotID);
	}

	public bool BuyRuneCircleUpgrade(int cost, bool deductCost = true)
	{
		// Points and gems together must cover the cost. With deductCost false, this only checks.
		if (RuneCircleManager.Instance.availableRunePoints + RuneCircleManager.Instance.gems >= cost)
		{
			if (!deductCost) return true;
			
			RuneCircleManager.Instance.availableRunePoints -= cost;
			RuneCircleManager.Instance.investedRunePoints += cost;
			// Any shortfall in points is taken from gems and added to totalRunePoints. With 3
			// points, 10 gems and a cost of 5, points end at 0, gems at 8, and totalRunePoints
			// rises by 2.
			if (RuneCircleManager.Instance.availableRunePoints < 0)
			{
				RuneCircleManager.Instance.gems += RuneCircleManager.Instance.availableRunePoints;
				RuneCircleManager.Instance.totalRunePoints -= RuneCircleManager.Instance.availableRunePoints;
				RuneCircleManager.Instance.availableRunePoints = 0;
			}

			UpdateUI();
			loadoutVisibilityButton.CheckVisibility();

			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Subtracts the buy cost from gems as is, adds the rune to the inventory, redraws and saves.
	/// </summary>
	public void BuyRune(Rune rune)
	{
		int cost = GetRuneBuyCost(rune);
		RuneCircleManager.Instance.gems -= cost;
		RuneCircleManager.Instance.inventoryRunes.Add(rune);

		UpdateUI();

		SaveRunes();
	}

	public void SellRune(Rune rune)
	{
		RuneCircleManager.Instance.gems += GetRuneRefundValue(rune);

		UpdateUI();
	}

	public int GetRuneRefundValue(Rune rune)
	{
		// The refund is 75% of the buy cost rounded down, so a 90 gem rune returns 67.
		return Mathf.FloorToInt(Instance.GetRuneBuyCost(rune) * 0.75f);
	}

	public void ReturnRunePoints(int amount)
	{
		RuneCircleManager.Instance.availableRunePoints += amount;
		RuneCircleManager.Instance.investedRunePoints -= amount;

		UpdateUI();
	}

	/// <summary>
	/// The sum of all arm points plus one, so the first arm point costs 1 and the fifth costs 5.
	/// </summary>
	public int GetRuneArmUpgradeCost()
	{
		int totalInvestedPoints = 0;
		foreach (RuneArm runeArm in _runeArms)
		{
			totalInvestedPoints += runeArm.GetInvestedPoints();
		}

		return totalInvestedPoints + 1;
	}

	/// <summary>
	/// Gives the cost of the next upgrade when a slot already has the given count: tier 2 with 3
	/// upgrades costs 10 + 3 × 10 = 40. Any other tier costs the upgrade count itself (base 0, step
	/// 1).
	/// </summary>
	public int GetRuneSlotUpgradeCost(int tier, int upgrades)
	{
		int baseCost = 0;
		int upgradeStep = 1;
		switch (tier)
		{
			case 1:
				baseCost = 5;
				upgradeStep = 5;
				break;
			case 2:
				baseCost = 10;
				upgradeStep = 10;
				break;
			case 3:
				baseCost = 20;
				upgradeStep = 20;
				break;
		}

		return baseCost + (upgrades * upgradeStep);
	}

	public int GetAdvancedProfessionUpgradeCost()
	{
		return 50;
	}

	/// <summary>
	/// Tier sets the base (10, 30 or 100, and 10 for other tiers). Specific triples it, DamageType
	/// and Profession add half, and unique doubles the result. A unique tier 2 Profession rune goes
	/// 30 → 45 → 90.
	/// </summary>
	public int GetRuneBuyCost(Rune rune)
	{
		int tier = rune.tier;
		int baseCost = 10;

		switch (tier)
		{
			case 1:
				baseCost = 10;
				break;
			case 2:
				baseCost = 30;
				break;
			case 3:
				baseCost = 100;
				break;
		}

		if (rune.runeSubType == RuneSubType.Specific)
		{
			baseCost *= 3;
		}
		else if (rune.runeSubType == RuneSubType.DamageType || rune.runeSubType == RuneSubType.Profession)
		{
			baseCost += baseCost / 2;
		}

		if (rune.isUnique)
		{
			baseCost *= 2;
		}

		return baseCost;
	}

	/// <summary>
	/// Matches on title, tier, damage type and profession rather than on the object, so a fresh
	/// database copy counts as owned when an equal rune is held. Rune type is not compared.
	/// </summary>
	public bool IsRuneUnlocked(Rune rune)
	{
		foreach(Rune r in RuneCircleManager.Instance.inventoryRunes)
		{
			if (r.title == rune.title
				&& r.tier == rune.tier
				&& r.damageType == rune.damageType
				&& r.profession == rune.profession)
			{
				return true;
			}
		}

		return false;
	}
}
