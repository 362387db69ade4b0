/*
 * Builds one raid boss for a raid selection panel and turns a click or gamepad confirm into a
 * battle. Initialize runs once per component. It picks the boss, its loot and its gold/exp/gems
 * reward from raidTitle, the battle mode and the run type, and caches them in _boss and the reward
 * fields. ShowAllInfo and ShowShadow then reveal or black out the panel, and StartBattle
 * dispatches on the boss race to a Battle method that loads MainManager's enemy list and starts
 * the battle. UISymbol components added in Awake serve as gamepad highlights, kept in step with
 * the control scheme and the shadow state by CheckIfOutlineIsEnabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BossInfo : RewiredSelectable, IPointerClickHandler, IEventSystemHandler
{
	/// <summary>
	/// Adds a disabled UISymbol to the panel and to each extra boss image, and collects them so all
	/// highlights can be switched together. Outside play mode it stops after the base call, so no
	/// components are added there.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		if (!Application.isPlaying)
		{
			return;
		}
		UISymbol panelSymbol = base.gameObject.AddComponent<UISymbol>();
		_controllerUiSymbols.Add(panelSymbol);
		panelSymbol.enabled = false;
		foreach (Image image in this.bossImageAdds)
		{
			UISymbol imageSymbol = image.gameObject.AddComponent<UISymbol>();
			_controllerUiSymbols.Add(imageSymbol);
			imageSymbol.enabled = false;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (!Application.isPlaying)
		{
			return;
		}
		// Initialize comes first because the delayed tooltip reads _boss. After the first call it
		// returns at once, so re-enabling the panel keeps the boss built the first time.
		Initialize();
		OnControlSchemeChanged(MainManager.CurrentControlScheme);
		if (MainManager.CurrentControlScheme == EControlScheme.Gamepad)
		{
			// Gamepad users get the tooltip without hovering; it is built one frame after enabling
			// rather than immediately.
			base.StartCoroutine(DelayedTooltipEnable());
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (!Application.isPlaying)
		{
			return;
		}
	}

	/// <summary>
	/// Waits a single frame, then fills the tooltip for _boss.
	/// </summary>
	private IEnumerator DelayedTooltipEnable()
	{
		yield return null;
		tooltip.GenerateTooltip(_boss);
		yield break;
	}

	private void Initialize()
	{
		if (_isInitialized)
		{
			return;
		}
		// Level is the raid's base entry plus this offset scaled per raid family: ×1 for trolls,
		// ×2 for spiders, ×3 for dragons, ×4 for the demon. For example, SpiderBlack in Eternal
		// mode gets 150 + 50×2 = 250, and DragonIce outside Eternal gets 350.
		int eternalLevelOffset = 0;
		if (MainManager.Instance.battleMode == MainManager.BattleMode.Eternal)
		{
			eternalLevelOffset = 50;
		}
		List<int> raidLevels = new List<int>(BossInfo.RAID_LEVELS);
		if (MainManager.Instance.IsConquestVRun())
		{
			// The Conquest V list is indexed the same way as RAID_LEVELS, so it needs at least ten
			// entries for DemonForge's index 9.
			raidLevels = DwarfDatabase.CONQUEST_V_LEVELS;
		}
		if (this.raidTitle == RaidTitle.TrollCave)
		{
			this._boss = EnemyDatabase.Instance.GetCaveTroll(raidLevels[0] + eternalLevelOffset);
			// Cave and mountain trolls drop a trolltooth artifact chosen by the current biome,
			// with rarity from the boss-artifact roll.
			string trolltoothReward = this.GetTrolltoothRewardForBiome(MainManager.Instance.currentBiome);
			this._boss.lootItem = ArtifactDatabase.Instance.GetArtifact(trolltoothReward, EnemyDatabase.Instance.GetRarityForBossArtifact(), true);
			this._boss.lootItem.locked = true;
		}
		else if (this.raidTitle == RaidTitle.TrollMountain)
		{
			this._boss = EnemyDatabase.Instance.GetMountainTroll(raidLevels[1] + eternalLevelOffset);
			string trolltoothReward = this.GetTrolltoothRewardForBiome(MainManager.Instance.currentBiome);
			this._boss.lootItem = ArtifactDatabase.Instance.GetArtifact(trolltoothReward, EnemyDatabase.Instance.GetRarityForBossArtifact(), true);
			this._boss.lootItem.locked = true;
		}
		else if (this.raidTitle == RaidTitle.TrollForest)
		{
			this._boss = EnemyDatabase.Instance.GetForestTroll(raidLevels[2] + eternalLevelOffset);
			this._boss.lootItem = ArtifactDatabase.Instance.GetArtifact("Blood Necklace", EnemyDatabase.Instance.GetRarityForBossArtifact(), true);
			this._boss.lootItem.locked = true;
		}
		else if (this.raidTitle == RaidTitle.SpiderBlack)
		{
			this._boss = EnemyDatabase.Instance.GetSpider(raidLevels[3] + eternalLevelOffset * 2, "Black Widow");
			this._boss.lootItem = ArtifactDatabase.Instance.GetArtifact("Spider Idol (Lower Half)", EnemyDatabase.Instance.GetRarityForBossArtifact(), true);
			this._boss.lootItem.locked = true;
		}
		else if (this.raidTitle == RaidTitle.SpiderShadow)
		{
			this._boss = EnemyDatabase.Instance.GetSpider(raidLevels[4] + eternalLevelOffset * 2, "Shadow Twins");
			this._boss.lootItem = ArtifactDatabase.Instance.GetArtifact("Spider Idol (Upper Half)", EnemyDatabase.Instance.GetRarityForBossArtifact(), true);
			this._boss.lootItem.locked = true;
		}
		else if (this.raidTitle == RaidTitle.SpiderTrinity)
		{
			this._boss = EnemyDatabase.Instance.GetSpider(raidLevels[5] + eternalLevelOffset * 2, "Venomous Trinity");
			this._boss.lootItem = ArtifactDatabase.Instance.GetArtifact("Black Lotus Ring", EnemyDatabase.Instance.GetRarityForBossArtifact(), true);
			this._boss.lootItem.locked = true;
		}
		else if (this.raidTitle == RaidTitle.DragonFire)
		{
			this._boss = EnemyDatabase.Instance.GetFlameWyvern(raidLevels[6] + eternalLevelOffset * 3);
		}
		else if (this.raidTitle == RaidTitle.DragonIce)
		{
			this._boss = EnemyDatabase.Instance.GetIceWyvern(raidLevels[7] + eternalLevelOffset * 3);
		}
		else if (this.raidTitle == RaidTitle.DragonStorm)
		{
			this._boss = EnemyDatabase.Instance.GetStormWyvern(raidLevels[8] + eternalLevelOffset * 3);
		}
		else if (this.raidTitle == RaidTitle.DemonForge)
		{
			this._boss = EnemyDatabase.Instance.GetForgeDemon(raidLevels[9] + eternalLevelOffset * 4);
		}
		// The RewardPreview is looked up on rewardPreviewImage on first use and cached.
		if (this._rewardPreview == null)
		{
			this._rewardPreview = this.rewardPreviewImage.GetComponent<RewardPreview>();
		}
		this._rewardPreview.SetRewardItem(this._boss.lootItem.title);
		// Reward amounts come from the race's shared info. A race outside these four keeps the
		// field defaults of 1000 gold, 100 exp and 10 gems.
		if (this._boss.race == Race.Troll)
		{
			this._bossGold = EnemyDatabase.TrollInfo.gold;
			this._bossExp = EnemyDatabase.TrollInfo.exp;
			this._bossGems = EnemyDatabase.TrollInfo.gems;
		}
		else if (this._boss.race == Race.Spider)
		{
			this._bossGold = EnemyDatabase.SpiderInfo.gold;
			this._bossExp = EnemyDatabase.SpiderInfo.exp;
			this._bossGems = EnemyDatabase.SpiderInfo.gems;
		}
		else if (this._boss.race == Race.Dragon)
		{
			this._bossGold = EnemyDatabase.DragonInfo.gold;
			this._bossExp = EnemyDatabase.DragonInfo.exp;
			this._bossGems = EnemyDatabase.DragonInfo.gems;
		}
		else if (this._boss.race == Race.Demon)
		{
			this._bossGold = EnemyDatabase.DemonInfo.gold;
			this._bossExp = EnemyDatabase.DemonInfo.exp;
			this._bossGems = EnemyDatabase.DemonInfo.gems;
		}
		// The localized format gets gold, exp and gems as arguments 0, 1 and 2. The title is
		// looked up in the "Orcs" table by boss name.
		this.rewardText.text = string.Format(LocalizationManager.Instance.GetLocalizedString("Raid", "reward info"), this._bossGold, this._bossExp, this._bossGems);
		this.titleText.text = LocalizationManager.Instance.GetLocalizedString("Orcs", this._boss.name);
		this._isInitialized = true;
	}

	/// <summary>
	/// Returns the reward mapped to the biome. An unmapped biome falls back to a random mapped
	/// entry; integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can be
	/// drawn.
	/// </summary>
	private string GetTrolltoothRewardForBiome(MainManager.Biome biome)
	{
		string result;
		if (DwarfDatabase.TROLLTOOTH_REWARDS.TryGetValue(biome, out result))
		{
			return result;
		}
		List<MainManager.Biome> biomes = new List<MainManager.Biome>(DwarfDatabase.TROLLTOOTH_REWARDS.Keys);
		return DwarfDatabase.TROLLTOOTH_REWARDS[biomes[UnityEngine.Random.Range(0, biomes.Count)]];
	}

	/// <summary>
	/// Rebuilds the enemy list from scratch. The forest raid adds a second troll copied from the
	/// boss with no loot, so only one of the pair carries the drop. The raid title is read from
	/// MainManager, not from this panel's raidTitle.
	/// </summary>
	public void BattleTroll()
	{
		MainManager.Instance.ClearAllEnemies();
		MainManager.Instance.enemyTrolls.Add(this._boss);
		if (MainManager.Instance.GetCurrentRaidTitle() == RaidTitle.TrollForest)
		{
			Dwarf bossCopy = new Dwarf(this._boss);
			bossCopy.lootItem = null;
			MainManager.Instance.enemyTrolls.Add(bossCopy);
		}
		MainManager.Instance.battleChosen = true;
		MainManager.Instance.battleType = MainManager.BattleType.RaidTroll;
		SoundManager.Instance.PlaySound("drum", false, 0.8f, 1.2f);
		SceneControlManager.Instance.StartBattle();
	}

	/// <summary>
	/// A Shadow raid fights two spiders and a Trinity raid three. The added copies have no loot, so
	/// only the original carries a drop.
	/// </summary>
	public void BattleSpider()
	{
		MainManager.Instance.ClearAllEnemies();
		MainManager.Instance.enemySpiders.Add(this._boss);
		if (MainManager.Instance.GetCurrentRaidTitle() == RaidTitle.SpiderShadow)
		{
			Dwarf bossCopy = new Dwarf(this._boss);
			bossCopy.lootItem = null;
			MainManager.Instance.enemySpiders.Add(bossCopy);
		}
		if (MainManager.Instance.GetCurrentRaidTitle() == RaidTitle.SpiderTrinity)
		{
			Dwarf bossCopy1 = new Dwarf(this._boss);
			bossCopy1.lootItem = null;
			MainManager.Instance.enemySpiders.Add(bossCopy1);
			Dwarf bossCopy2 = new Dwarf(this._boss);
			bossCopy2.lootItem = null;
			MainManager.Instance.enemySpiders.Add(bossCopy2);
		}
		MainManager.Instance.battleChosen = true;
		MainManager.Instance.battleType = MainManager.BattleType.RaidSpider;
		SoundManager.Instance.PlaySound("drum", false, 0.8f, 1.2f);
		SceneControlManager.Instance.StartBattle();
	}

	public void BattleDragon()
	{
		MainManager.Instance.ClearAllEnemies();
		MainManager.Instance.enemyDragons.Add(this._boss);
		MainManager.Instance.battleChosen = true;
		MainManager.Instance.battleType = MainManager.BattleType.RaidDragon;
		SoundManager.Instance.PlaySound("drum", false, 0.8f, 1.2f);
		SceneControlManager.Instance.StartBattle();
	}

	public void BattleDemon()
	{
		MainManager.Instance.ClearAllEnemies();
		MainManager.Instance.enemyDemons.Add(this._boss);
		MainManager.Instance.battleChosen = true;
		MainManager.Instance.battleType = MainManager.BattleType.RaidDemon;
		SoundManager.Instance.PlaySound("drum", false, 0.8f, 1.2f);
		SceneControlManager.Instance.StartBattle();
	}

	/// <summary>
	/// nextBiome is set before dispatching on race. A race outside the four handled here changes
	/// nothing else.
	/// </summary>
	public void StartBattle()
	{
		MainManager.Instance.nextBiome = this.bossBiome;
		if (this._boss.race == Race.Dragon)
		{
			this.BattleDragon();
			return;
		}
		if (this._boss.race == Race.Troll)
		{
			this.BattleTroll();
			return;
		}
		if (this._boss.race == Race.Spider)
		{
			this.BattleSpider();
			return;
		}
		if (this._boss.race == Race.Demon)
		{
			this.BattleDemon();
			return;
		}
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		this.tooltip.GenerateTooltip(this._boss);
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		this.tooltip.gameObject.SetActive(false);
	}

	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
		this.CheckIfOutlineIsEnabled();
	}

	/// <summary>
	/// All highlights are deselected before the outline check, so one selected earlier does not
	/// stay lit.
	/// </summary>
	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect(eventData);
		this.ForceUiSymbolDeselect();
		this.CheckIfOutlineIsEnabled();
	}

	/// <summary>
	/// The shadow flag is cleared before Initialize and the outline check so highlights can come
	/// back. Text is rewritten here because ShowShadow replaces it with question marks.
	/// </summary>
	public void ShowAllInfo()
	{
		this._isShadow = false;
		this.Initialize();
		this.bossImage.color = Color.white;
		this.rewardPreviewImage.color = Color.white;
		if (this.bossImageAdds.Count > 0)
		{
			foreach (Image image in this.bossImageAdds)
			{
				image.color = Color.white;
			}
		}
		this.passivePanel.SetActive(true);
		this.rewardText.text = string.Format(LocalizationManager.Instance.GetLocalizedString("Raid", "reward info"), this._bossGold, this._bossExp, this._bossGems);
		this.titleText.text = LocalizationManager.Instance.GetLocalizedString("Orcs", this._boss.name);
		if (MainManager.CurrentControlScheme == EControlScheme.Gamepad)
		{
			this.tooltip.GenerateTooltip(this._boss);
		}
		this.CheckIfOutlineIsEnabled();
	}

	public void ShowShadow()
	{
		this._isShadow = true;
		this.Initialize();
		this.bossImage.color = Color.black;
		this.rewardPreviewImage.color = Color.black;
		if (this.bossImageAdds.Count > 0)
		{
			foreach (Image image in this.bossImageAdds)
			{
				image.color = Color.black;
			}
		}
		this.passivePanel.SetActive(false);
		// The mask length equals raidTitle's numeric value; for example, a value of 4 shows
		// "????".
		this.rewardText.text = new string('?', (int)this.raidTitle);
		this.titleText.text = new string('?', (int)this.raidTitle);
		// Highlights are turned off directly here. With _isShadow set, later outline checks also
		// keep them disabled.
		if (this._controllerUiSymbols.Count > 0)
		{
			foreach (UISymbol uisymbol in this._controllerUiSymbols)
			{
				uisymbol.OnDeselect(null);
				uisymbol.enabled = false;
			}
		}
	}

	/// <summary>
	/// Only the raid whose numeric value equals MainManager's available raid can be fought. Any
	/// other raid shows the cannot-challenge message anchored to this object.
	/// </summary>
	public override void SymbolClicked()
	{
		if ((int)this.raidTitle == MainManager.Instance.GetAvailableRaid())
		{
			this.StartBattle();
			return;
		}
		InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_CHALLENGE_RAID", base.gameObject);
	}

	protected override void OnControlSchemeChanged(EControlScheme scheme)
	{
		base.OnControlSchemeChanged(scheme);
		this.CheckIfOutlineIsEnabled();
	}

	/// <summary>
	/// Without a gamepad, each symbol is deselected and disabled. With a gamepad while shadowed,
	/// symbols are disabled. With a gamepad while revealed, symbols are enabled, and also selected
	/// when this selectable is currently selected.
	/// </summary>
	private void CheckIfOutlineIsEnabled()
	{
		bool usingGamepad = MainManager.CurrentControlScheme == EControlScheme.Gamepad;
		bool selectedWithGamepad = base.currentSelectionState == Selectable.SelectionState.Selected && usingGamepad;
		foreach (UISymbol uisymbol in this._controllerUiSymbols)
		{
			if (!usingGamepad)
			{
				uisymbol.OnDeselect(null);
			}
			uisymbol.enabled = (usingGamepad && !this._isShadow);
			if (selectedWithGamepad && !this._isShadow)
			{
				uisymbol.OnSelect(null);
			}
		}
	}

	private void ForceUiSymbolDeselect()
	{
		foreach (UISymbol uisymbol in this._controllerUiSymbols)
		{
			uisymbol.OnDeselect(null);
		}
	}

	/// <summary>
	/// On touch, a click is ignored while TouchController reports no active press. If no
	/// TouchController exists, the click goes through.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData)
	{
		if (MainManager.CurrentControlScheme == EControlScheme.Touch && TouchController.Instance != null && !TouchController.Instance.PressActive)
		{
			return;
		}
		this.SymbolClicked();
	}

	/// <summary>
	/// Base boss level per raid, indexed in the order Initialize uses: TrollCave at 0 through
	/// DemonForge at 9.
	/// </summary>
	public static readonly List<int> RAID_LEVELS = new List<int>
	{
		50,
		75,
		100,
		150,
		200,
		250,
		300,
		350,
		400,
		500
	};

	public TMP_Text rewardText;

	public TMP_Text titleText;

	public GameObject passivePanel;

	public Image bossImage;

	public Image rewardPreviewImage;

	public RaidTitle raidTitle;

	public MainManager.Biome bossBiome;

	/// <summary>
	/// Dereferenced on hover, on gamepad reveal and in the delayed enable, so it must be assigned
	/// before any of these run.
	/// </summary>
	[HideInInspector]
	public TooltipEnemy tooltip;

	/// <summary>
	/// Recolored together with the boss image, and each one gets its own highlight symbol in Awake.
	/// </summary>
	public List<Image> bossImageAdds = new List<Image>();

	/// <summary>
	/// Null until Initialize runs. StartBattle and the Battle methods read it without a check.
	/// </summary>
	private Dwarf _boss;

	private int _bossGold = 1000;

	private int _bossExp = 100;

	private int _bossGems = 10;

	/// <summary>
	/// Set at the end of Initialize and never cleared here, so a boss is built at most once per
	/// component.
	/// </summary>
	private bool _isInitialized;

	private bool _isShadow;

	private RewardPreview _rewardPreview;

	private List<UISymbol> _controllerUiSymbols = new List<UISymbol>();
}
