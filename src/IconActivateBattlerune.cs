/*
 * Tooltip icon that toggles auto-activation for the battlerune named in battleruneName. Each
 * toggle is reported to the BattleruneManager found among its parents and plays an activation or
 * deactivation animation. Building the tooltip also reads the saved auto setting and applies it.
 */
using Common;
using Common.UI;
using UnityEngine;

public class IconActivateBattlerune : IconButton
{
	private bool _toggleOn = true;

	public string battleruneName;

	private BattleruneManager _battleruneManager;

	private Animator _animator;

	protected override void Awake()
	{
		if (Application.isPlaying)
		{
			_animator = GetComponent<Animator>();
			_battleruneManager = GetComponentInParent<BattleruneManager>();
		}
	}

	protected override void CreateTooltipText()
	{
		switch (battleruneName)
		{
			case "Inferno":
				_tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BattleruneInferno");
				// For the three known names, the saved auto flag becomes the toggle state; any
				// other name keeps the current state.
				_toggleOn = SaveDataManager.Instance.playerSettings.battleRuneInfernoAuto;
				break;
			case "Celestial Arrows":
				_tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BattleruneCelestialArrows");
				_toggleOn = SaveDataManager.Instance.playerSettings.battleRuneCelestialArrowsAuto;
				break;
			case "Cataclysm":
				_tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BattleruneCataclysm");
				_toggleOn = SaveDataManager.Instance.playerSettings.battleRuneCataclysmAuto;
				break;
		}
		string tableKey = "Battlefield";
		// With a gamepad, the toggle hint comes from a different localization table.
		if (MainManager.CurrentControlScheme == EControlScheme.Gamepad)
		{
			tableKey = "Switch";
		}
		_tooltipText = _tooltipText + "\n\n" + LocalizationManager.Instance.GetLocalizedString(tableKey, "BATTLERUNE_TOGGLE");
		// Inverted here because SymbolClicked inverts it again, so the manager receives the saved
		// value and the matching animation plays.
		_toggleOn = !_toggleOn;
		SymbolClicked();
	}

	protected override void ShowTooltip()
	{
		base.ShowTooltip();
		tooltip.gameObject.transform.position = base.transform.position;
	}

	public override void SymbolClicked()
	{
		_toggleOn = !_toggleOn;
		_battleruneManager.BattleruneClicked(battleruneName, _toggleOn);
		if (_toggleOn)
		{
			// Both animations restart from their first frame on layer 0.
			_animator.Play("battlerune_activated", 0, 0f);
		}
		else
		{
			_animator.Play("battlerune_deactivated", 0, 0f);
		}
	}
}
