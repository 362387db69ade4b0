/*
 * Formation button in the inventory that opens the formation scene. Its tooltip shows the active
 * formation and the clan's bonus formations. The bonus list is cached in _formations: it is filled
 * in Awake, refreshed whenever the player's clan changes, and the tooltip text is rebuilt from it
 * each time the tooltip is shown. On enable the button also shows a quest indicator. It stays
 * hidden until the formation hall is unlocked.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IconFormationInventory : IconButton
{
	protected override void Awake()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		if (!SaveDataManager.Instance.globalData.unlockedHalls.Contains("formation"))
		{
			base.gameObject.SetActive(false);
			return;
		}
		// This subscription is removed again in OnDestroy.
		ClanManager.Instance.onPlayerClanChanged += this.ClanChanged;
		this.CheckFormations();
		this._uiSymbol = base.GetComponent<UISymbol>();
		this._image = base.GetComponent<Image>();
	}

	protected override void CreateTooltipText()
	{
		this._tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "formation description") + "\n\n";
		this._tooltipText = this._tooltipText + "<color=#b0b0b0ff>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "ACTIVE_FORMATION") + ":</color> " + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", MainManager.Instance.activeFormation.ToString());
		// With no bonus formations, the tooltip ends after the active formation.
		if (this._formations.Count == 0)
		{
			return;
		}
		this._tooltipText += "\n\n";
		if (this._formations.Count == 1)
		{
			this._tooltipText = this._tooltipText + "<color=#b0b0b0ff>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BONUS_FORMATION") + ":</color>";
		}
		else
		{
			this._tooltipText = this._tooltipText + "<color=#b0b0b0ff>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BONUS_FORMATIONS") + " (" + this._formations.Count.ToString() + "):</color>";
		}
		this._tooltipText += "<color=green>";
		// Each bonus formation gets its own line, with its count added only when above 1. For {A:
		// 1, B: 3} the header reads "(2)" and the lines are "A" and "B - 3".
		foreach (KeyValuePair<ClanHelpers.Formation, int> formation in this._formations)
		{
			this._tooltipText = this._tooltipText + "\n" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", formation.Key.ToString());
			if (formation.Value > 1)
			{
				this._tooltipText = this._tooltipText + " - " + formation.Value.ToString();
			}
		}
		this._tooltipText += "</color>";
	}

	public override void SymbolClicked()
	{
		SceneControlManager.Instance.NavigateScene(NavigationOption.Formation);
	}

	protected override void ShowTooltip()
	{
		this.CreateTooltipText();
		base.ShowTooltip();
	}

	public void ClanChanged(object sender, EventArgs e)
	{
		this.CheckFormations();
	}

	private void CheckFormations()
	{
		this._formations = ClanHelpers.GetFormations(false);
	}

	protected override void OnDestroy()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		ClanManager.Instance.onPlayerClanChanged -= this.ClanChanged;
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		this._isHovering = true;
		// While time is paused, the hover timer is set straight to its activation time, since a
		// clock driven by scaled time does not advance at timeScale 0.
		if (Time.timeScale == 0f)
		{
			this._hoverTime = this.hoverActivationTime;
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		TooltipBase tooltipBase = this.tooltip;
		if (tooltipBase != null)
		{
			tooltipBase.gameObject.SetActive(false);
		}
		this._isHovering = false;
		this._hoverTime = 0f;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (!Application.isPlaying)
		{
			return;
		}
		// Keeps the highest quest status. Status 2 (a completed quest with an uncollected reward)
		// wins over 1 (a quest in progress) and shows a green "!"; status 1 shows a yellow "?". If
		// every quest is 0, the outline stays white and inactive and no indicator appears.
		this.indicatorText.gameObject.SetActive(false);
		string indicator = "";
		int highestStatus = 0;
		foreach (KeyValuePair<int, Quest> questEntry in QuestManager.Instance.currentQuests)
		{
			int questStatus = this.CheckQuestStatus(questEntry.Value);
			if (questStatus > highestStatus)
			{
				highestStatus = questStatus;
			}
		}
		this._uiSymbol.SetOutlineColor(Color.white);
		this._uiSymbol.SetOutlineInactive();
		if (highestStatus == 1)
		{
			indicator = "<color=yellow>?</color>";
			this._uiSymbol.SetOutlineColor(Color.yellow);
			this._uiSymbol.SetOutlineActive();
			this.indicatorText.text = indicator;
			this.indicatorText.gameObject.SetActive(true);
			return;
		}
		if (highestStatus == 2)
		{
			indicator = "<color=green>!</color>";
			this._uiSymbol.SetOutlineColor(Color.green);
			this._uiSymbol.SetOutlineActive();
			this.indicatorText.text = indicator;
			this.indicatorText.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Returns 0 for a completed quest whose reward is collected, 2 for a completed quest still
	/// waiting for its reward, and 1 for an unfinished or null quest.
	/// </summary>
	private int CheckQuestStatus(Quest quest)
	{
		if (quest == null)
		{
			return 1;
		}
		if (quest.IsComplete())
		{
			if (quest.rewardCollected)
			{
				return 0;
			}
			return 2;
		}
		return 1;
	}

	public bool overrideColor;

	public TMP_Text indicatorText;

	public Color outlineColor = new Color(1f, 1f, 1f);

	private UISymbol _uiSymbol;

	private Image _image;

	private Dictionary<ClanHelpers.Formation, int> _formations;
}
