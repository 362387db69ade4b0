/*
 * Drives one dwarf's battle portrait. Start caches the bars' original scales, the starting
 * experience and an experience multiplier. Each Update then rescales the health, mana, shield and
 * experience bars along x from the combat stats, until the dwarf dies; at that point the portrait
 * is blacked out and bar updates stop. Experience is tracked locally from startLevel and startExp,
 * so the "+N" text counts only levels gained in this battle. While the pointer hovers, the tooltip
 * text is rebuilt every frame from buffs, combat stats, kills, companions and artifacts, and is
 * placed at the parent frame's position.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DwarfPortrait : RewiredSelectable
{
	/// <summary>
	/// Stays empty until CreateTooltipText runs with a status handler present, and
	/// ShowTooltipAtPosition shows nothing while it is empty.
	/// </summary>
	private string _tooltipText = "";

	public TMP_Text levelUpText;

	public TMP_Text nameText;

	public Transform healthBar;

	public Transform manaBar;

	public Transform expBar;

	public Transform shieldBar;

	public Image faceImage;

	public Image helmetImage;

	public Image hairImage;

	/// <summary>
	/// Invoked on pointer down after the focus state has flipped, with this portrait as the
	/// argument.
	/// </summary>
	public Action<DwarfPortrait> onClickAction;

	[HideInInspector]
	public TooltipBase tooltip;

	/// <summary>
	/// Level and experience the dwarf had when the portrait was created; level-ups and the
	/// experience bar are measured from these.
	/// </summary>
	[HideInInspector]
	public int startLevel;

	[HideInInspector]
	public int startExp;

	[HideInInspector]
	public DwarfStats characterStats;

	[HideInInspector]
	public DwarfCombat dwarfCombat;

	[HideInInspector]
	public Dwarf dwarfData;

	[HideInInspector]
	public bool isFocused;

	/// <summary>
	/// Original bar scales are cached in Start and only their x component is overwritten later, so
	/// each bar keeps its authored y and z.
	/// </summary>
	private Vector3 _healthBarScale;

	private Vector3 _manaBarScale;

	private Vector3 _expBarScale;

	private Vector3 _shieldBarScale;

	/// <summary>
	/// Number of levels gained during this battle, shown as "+N" in levelUpText.
	/// </summary>
	private int _levelUps;

	/// <summary>
	/// Last scaled battle experience already applied to the bar, so each Update feeds only the
	/// difference into _currentExp.
	/// </summary>
	private int _expGained;

	private int _currentExp;

	/// <summary>
	/// Cleared once the death state has been drawn, so later frames skip all bar work.
	/// </summary>
	private bool _updateBars;

	private TeamManager _enemyManager;

	private float _expMultiplier;

	private float _healthPerc;

	private float _manaPerc;

	private float _shieldPerc;

	private int _scaledExp;

	private bool _isHovering;

	private float _hoverTime;

	/// <summary>
	/// Seconds of unscaled time the mouse must hover before the tooltip appears; with a gamepad
	/// there is no wait.
	/// </summary>
	private float _hoverActivationTime = 0.25f;

	private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

	private readonly Vector3[] _corners = new Vector3[4];

	private static Color DEATH_COLOR = Color.black;

	protected override void Awake()
	{
		// Outside play mode nothing is set up; Start and Update use the same guard before touching
		// runtime managers.
		if (!Application.isPlaying)
		{
			return;
		}
		// CreateTooltipText looks up these keys, so Awake must have filled the dictionary before
		// any tooltip is built.
		_localizedStrings.Add("LEVEL", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "level"));
		_localizedStrings.Add("KILLS", LocalizationManager.Instance.GetLocalizedString("Battle Results", "kills"));
		_localizedStrings.Add("BUFFS", LocalizationManager.Instance.GetLocalizedString("Main Menu", "BUFFS"));
		_localizedStrings.Add("HP", LocalizationManager.Instance.GetLocalizedString("Battlefield", "HEALTH"));
		_localizedStrings.Add("MANA", LocalizationManager.Instance.GetLocalizedString("Battlefield", "MANA"));
		_localizedStrings.Add("COMPANIONS", LocalizationManager.Instance.GetLocalizedString("Battlefield", "COMPANIONS"));
		_localizedStrings.Add("CURRENT_DAMAGE_MODIFIER", LocalizationManager.Instance.GetLocalizedString("Battlefield", "CURRENT_DAMAGE_MODIFIER"));
		_localizedStrings.Add("CURRENT_CRIT_CHANCE", LocalizationManager.Instance.GetLocalizedString("Battlefield", "CURRENT_CRIT_CHANCE"));
		_localizedStrings.Add("CURRENT_ATTACK_SPEED", LocalizationManager.Instance.GetLocalizedString("Battlefield", "CURRENT_ATTACK_SPEED"));
	}

	private void CreateTooltipText()
	{
		// Without a status handler no tooltip is built, and _tooltipText keeps whatever it held
		// before.
		if (dwarfCombat.statusHandler == null)
		{
			return;
		}
		_tooltipText = "<align=center><b>" + dwarfData.name + "</b>\n";
		_tooltipText += "</color><size=80%>";
		// Shows the level as the start value plus gains, for example "5 (+1)" after one level-up
		// in this battle.
		_tooltipText = _tooltipText + _localizedStrings["LEVEL"] + ": " + startLevel.ToString() + " (+" + _levelUps.ToString() + ")</align>\n\n<align=left>";
		string buffsText = "";
		// Walks every value of the buff enum and lists only the buffs the handler reports as
		// present.
		foreach (StatusHandler.Buff buff in Enum.GetValues(typeof(StatusHandler.Buff)))
		{
			if (!dwarfCombat.statusHandler.HasBuff(buff))
			{
				continue;
			}
			// A positive quantity is shown rounded. The four named buffs store a fraction and are
			// shown as a percent, so 0.25 becomes 25%. Buffs without a quantity show only their
			// name.
			if (dwarfCombat.statusHandler.buffs[buff].quantity > 0f)
			{
				float buffQuantity = dwarfCombat.statusHandler.buffs[buff].quantity;
				if (buff == StatusHandler.Buff.AttackUp || buff == StatusHandler.Buff.BlessingOfProtection || buff == StatusHandler.Buff.HeavyFire
				|| buff == StatusHandler.Buff.Overcharged)
				{
					buffQuantity *= 100f;
					buffsText = buffsText + LocalizationManager.Instance.GetLocalizedString("Battlefield", buff.ToString()) + " (" + buffQuantity.ToString("0") + "%), ";
				}
				else
				{
					buffsText = buffsText + LocalizationManager.Instance.GetLocalizedString("Battlefield", buff.ToString()) + " (" + buffQuantity.ToString("0") + "), ";
				}
			}
			else
			{
				buffsText = buffsText + LocalizationManager.Instance.GetLocalizedString("Battlefield", buff.ToString()) + ", ";
			}
		}
		// Each entry ends in ", ", so the last two characters are cut before the list is appended.
		if (buffsText != "")
		{
			_tooltipText = _tooltipText + _localizedStrings["BUFFS"] + ": " + UIHelpers.lightBlueColorString + buffsText.Substring(0, buffsText.Length - 2) + "</color>\n\n";
		}
		// The multiplier is shown as a signed offset from 1: 1.2 shows as 20% and 0.9 as -10%.
		float damageModifierPercent = (dwarfCombat.combatStats.GetCombatDamageMultiplier() - 1f) * 100f;
		_tooltipText = _tooltipText + _localizedStrings["CURRENT_DAMAGE_MODIFIER"] + ": " + damageModifierPercent.ToString("0") + "%\n";
		float critChancePercent = dwarfCombat.combatStats.GetCurrentCritChance() * 100f;
		_tooltipText = _tooltipText + _localizedStrings["CURRENT_CRIT_CHANCE"] + ": " + critChancePercent.ToString("0") + "%\n";
		float attackSpeed = dwarfCombat.combatStats.GetCurrentAttackSpeed();
		_tooltipText = _tooltipText + _localizedStrings["CURRENT_ATTACK_SPEED"] + ": " + attackSpeed.ToString("0.00") + "\n\n";
		_tooltipText = _tooltipText + _localizedStrings["HP"] + ": " + dwarfCombat.combatStats.GetCurrentHealth().ToString("0") + "/" + dwarfCombat.combatStats.GetCurrentMaxHealth().ToString("0") + "\n";
		_tooltipText = _tooltipText + _localizedStrings["MANA"] + ": " + dwarfCombat.dwarfStats.GetCurrentMana().ToString("0") + "/" + dwarfCombat.dwarfStats.getMaxMana().ToString("0") + "\n\n";
		_tooltipText = _tooltipText + _localizedStrings["KILLS"] + ": " + dwarfCombat.combatStats.battleStats.killCount.ToString() + "\n";
		// The companions line and each artifact line appear only when they apply.
		if (dwarfCombat.summons.Count > 0)
		{
			_tooltipText = _tooltipText + _localizedStrings["COMPANIONS"] + ": " + dwarfCombat.summons.Count.ToString() + "\n";
		}
		if (dwarfCombat.artifactController.artifact1 != null)
		{
			_tooltipText = _tooltipText + LocalizationManager.Instance.GetLocalizedString("Artifacts", dwarfCombat.artifactController.artifact1.title) + ": " + dwarfCombat.artifactController.artifact1Count.ToString() + "\n";
		}
		if (dwarfCombat.artifactController.artifact2 != null)
		{
			_tooltipText = _tooltipText + LocalizationManager.Instance.GetLocalizedString("Artifacts", dwarfCombat.artifactController.artifact2.title) + ": " + dwarfCombat.artifactController.artifact2Count.ToString() + "\n";
		}
	}

	protected override void Start()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		levelUpText.text = "";
		_updateBars = true;
		// Opponent team whose totalExp is read by CalculateExp every frame.
		_enemyManager = BattleManager.Instance.GetTeamManagerOpponent(true);
		_healthBarScale = healthBar.localScale;
		_manaBarScale = manaBar.localScale;
		_expBarScale = expBar.localScale;
		_shieldBarScale = shieldBar.localScale;
		_currentExp = startExp;
		_expMultiplier = DwarfHelpers.Instance.GetExpMultiplier(dwarfData);
		faceImage.sprite = dwarfData.GetSpriteFromName("Face");
		helmetImage.sprite = dwarfData.GetSpriteFromName("Helmet");
		hairImage.sprite = dwarfData.GetSpriteFromName("Hair");
		// A missing helmet or hair sprite is made fully transparent, so the image draws nothing
		// instead of a plain white rectangle.
		if (helmetImage.sprite == null)
		{
			helmetImage.color = Color.clear;
		}
		if (hairImage.sprite == null)
		{
			hairImage.color = Color.clear;
		}
		// Adding zero still lets GetExpPerc roll over one level if startExp already reaches the
		// threshold.
		float expPerc = GetExpPerc(0);
		_expBarScale.x = expPerc;
		expBar.localScale = _expBarScale;
		nameText.text = dwarfData.name;
	}

	protected override void Update()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		// Hover time uses unscaled time, so the delay still passes while the game is paused. Once
		// it has passed, the tooltip is rebuilt and repositioned every frame so its values stay
		// current.
		if (_isHovering)
		{
			_hoverTime += Time.unscaledDeltaTime;
			if (MainManager.CurrentControlScheme == EControlScheme.Gamepad ||  _hoverTime >= _hoverActivationTime)
			{
				CreateTooltipText();
				ShowTooltipAtPosition();
			}
		}
		// Bar updates stop after death has been drawn, or while combat stats are not yet assigned.
		if (!_updateBars || dwarfCombat.combatStats == null)
		{
			return;
		}
		// Runs only once: the portrait is tinted black, the health and mana bars are emptied and
		// _updateBars is cleared. Helmet and hair are tinted only if they have a sprite, so
		// transparent ones stay clear.
		if (characterStats.isDead)
		{
			faceImage.color = DEATH_COLOR;
			if (helmetImage.sprite != null)
			{
				helmetImage.color = DEATH_COLOR;
			}
			if (hairImage.sprite != null)
			{
				hairImage.color = DEATH_COLOR;
			}
			nameText.color = DEATH_COLOR;
			_healthBarScale.x = 0f;
			healthBar.localScale = _healthBarScale;
			_manaBarScale.x = 0f;
			manaBar.localScale = _manaBarScale;
			_updateBars = false;
			return;
		}
		_healthPerc = dwarfCombat.combatStats.GetHealthPerc();
		_healthBarScale.x = _healthPerc;
		healthBar.localScale = _healthBarScale;
		_manaPerc = characterStats.getManaPerc();
		_manaBarScale.x = _manaPerc;
		manaBar.localScale = _manaBarScale;
		// Shield is shown as a fraction of current max health, capped at 1: 30 shield on 100 max
		// health gives 0.3, and 150 gives 1. The bar object is hidden when there is no shield.
		_shieldPerc = Mathf.Min(1f, dwarfCombat.statusHandler.GetShieldQuantity() / dwarfCombat.combatStats.GetCurrentMaxHealth());
		if (_shieldPerc > 0f)
		{
			shieldBar.gameObject.SetActive(true);
			_shieldBarScale.x = _shieldPerc;
			shieldBar.localScale = _shieldBarScale;
		}
		else
		{
			shieldBar.gameObject.SetActive(false);
		}
		// Only a change in scaled battle experience is fed to GetExpPerc. For example, going from
		// 10 to 14 adds 4 to _currentExp.
		_scaledExp = CalculateExp();
		if (_expGained != _scaledExp)
		{
			float expPerc = GetExpPerc(_scaledExp - _expGained);
			_expBarScale.x = expPerc;
			expBar.localScale = _expBarScale;
			_expGained = _scaledExp;
		}
	}

	private int CalculateExp()
	{
		// The opponents' total is cut to an int, scaled by this dwarf's multiplier and floored:
		// multiplier 1.5 with a total of 7 gives 10.
		int result = Mathf.FloorToInt(_expMultiplier * (int)_enemyManager.totalExp);
		// A passive item with this title adds one experience per kill.
		if (dwarfData.items.ContainsKey("Passive") && dwarfData.items["Passive"].title == "Quick Learner")
		{
			result += dwarfCombat.combatStats.battleStats.killCount;
		}
		return result;
	}

	private float GetExpPerc(int expDifference)
	{
		// Mutates _currentExp and _levelUps. The threshold is checked once per call, so one call
		// grants at most one level; any surplus stays in _currentExp and the returned fill is
		// clamped to 1.
		_currentExp += expDifference;
		// For example, at level 4 the threshold is 12: with 10 experience plus 5, 3 remain,
		// _levelUps becomes 1 and the text shows "+1".
		if (_currentExp >= GetExpForNextLevel(startLevel + _levelUps))
		{
			_currentExp -= GetExpForNextLevel(startLevel + _levelUps);
			_levelUps++;
			levelUpText.text = "+" + _levelUps.ToString();
		}
		return Mathf.Clamp(1f * (float)_currentExp / (float)GetExpForNextLevel(startLevel + _levelUps), 0f, 1f);
	}

	private int GetExpForNextLevel(int level)
	{
		// Level to the power 1.5, floored, plus 4: level 1 needs 5, level 4 needs 12 and level 9
		// needs 31.
		return Mathf.FloorToInt(Mathf.Pow((float)level, 1.5f)) + 4;
	}

	private void ShowTooltipAtPosition()
	{
		if (_tooltipText == "")
		{
			return;
		}
		RectTransform tooltipRectTransform = tooltip.gameObject.GetComponent<RectTransform>();
		tooltip.tooltipText.text = _tooltipText;
		tooltip.UpdateLayoutAndActivate();
		// The tooltip is placed at the TooltipFrameReference found among this portrait's parents,
		// not at the pointer.
		RectTransform frameRectTransform = GetComponentInParent<TooltipFrameReference>().RectTransform;
		tooltip.transform.position = frameRectTransform.position;
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		_isHovering = true;
		// While time is stopped, the hover delay counts as already passed, so the tooltip appears
		// on the next Update.
		if (Time.timeScale == 0f)
		{
			_hoverTime = _hoverActivationTime;
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		tooltip.gameObject.SetActive(value: false);
		_isHovering = false;
		_hoverTime = 0f;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Hides the shared tooltip if the portrait is disabled while hovered, so it does not stay
		// open.
		if (_isHovering)
		{
			tooltip.gameObject.SetActive(value: false);
			_isHovering = false;
			_hoverTime = 0f;
		}
	}

	public override void SymbolClicked()
	{
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		// Focus flips before onClickAction runs, so the handler sees the new state.
		SetFocused(!isFocused);

		onClickAction?.Invoke(this);
	}

	public void SetFocused(bool focused)
	{
		// Sets the name colour outright, which also replaces the death colour on a dead dwarf's
		// name.
		isFocused = focused;

		if (isFocused)
		{
			nameText.color = Color.green;
		}
		else
		{
			nameText.color = Color.white;
		}
	}
}
