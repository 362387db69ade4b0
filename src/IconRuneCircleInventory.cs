/*
 * Inventory button that opens the rune scene. It stays hidden until the runes hall is unlocked.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class IconRuneCircleInventory : IconButton
{
	protected override void Awake()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		if (!SaveDataManager.Instance.globalData.unlockedHalls.Contains("runes"))
		{
			base.gameObject.SetActive(false);
			return;
		}
		// When no tooltip is assigned, it falls back to the first TooltipBase in the scene,
		// including inactive ones.
		if (this.tooltip == null)
		{
			this.tooltip = UnityEngine.Object.FindAnyObjectByType<TooltipBase>(FindObjectsInactive.Include);
		}
	}

	protected override void CreateTooltipText()
	{
		this._tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "runes description");
	}

	public override void SymbolClicked()
	{
		SceneControlManager.Instance.NavigateScene(NavigationOption.Runes);
	}
}
