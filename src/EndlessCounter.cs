/*
 * Shows the current wave number and, while hovered, a tooltip with waves defeated, progress in the
 * current wave, total orcs slain, orcs alive and current gold. The counts are public fields set
 * from outside, and the tooltip text is rebuilt every frame during hover so it follows them. The
 * starting wave comes from MainManager's level, which is also subtracted to get the waves
 * defeated.
 */
using System.Collections.Generic;
using System.Globalization;
using OPS.AntiCheat.Field;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class EndlessCounter : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	public TooltipBase tooltip;

	protected string _tooltipText = "";

	private TMP_Text _displayText;

	private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

	private bool _isHovering;

	private int _currentWave;

	[HideInInspector]
	public int orcsSlayn;

	[HideInInspector]
	public int orcsAlive;

	[HideInInspector]
	public int currentWaveSlayn;

	[HideInInspector]
	public int currentWaveGoal;

	private void Awake()
	{
		_displayText = GetComponentInChildren<TMP_Text>();
		_currentWave = (int)MainManager.Instance.level;
		_displayText.text = _currentWave.ToString() ?? "";
		_localizedStrings.Add("WAVES_DEFEATED", LocalizationManager.Instance.GetLocalizedString("Battlefield", "WAVES_DEFEATED"));
		_localizedStrings.Add("WAVE_PROGRESS", LocalizationManager.Instance.GetLocalizedString("Battlefield", "WAVE_PROGRESS"));
		_localizedStrings.Add("TOTAL_ORCS_SLAYN", LocalizationManager.Instance.GetLocalizedString("Battlefield", "TOTAL_ORCS_SLAYN"));
		_localizedStrings.Add("CURRENT_ORCS_ALIVE", LocalizationManager.Instance.GetLocalizedString("Battlefield", "CURRENT_ORCS_ALIVE"));
		// The gold label is converted to title case using the current culture.
		string titleCase = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "gold"));
		_localizedStrings.Add("GOLD", titleCase);
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (_isHovering)
		{
			UpdateTooltipText();
		}
	}

	public void UpdateWaveCounter(int counter)
	{
		// The display text is rewritten only when the wave actually changes.
		if (counter != _currentWave)
		{
			_currentWave = counter;
			_displayText.text = _currentWave.ToString() ?? "";
		}
	}

	private void UpdateTooltipText()
	{
		// Waves defeated is the current wave minus the starting level, so wave 7 after starting at
		// 3 shows 4.
		_tooltipText = _localizedStrings["WAVES_DEFEATED"] + ": " + ((ProtectedInt32)_currentWave - MainManager.Instance.level).ToString();
		_tooltipText = _tooltipText + "\n" + _localizedStrings["WAVE_PROGRESS"] + ": " + currentWaveSlayn + " / " + currentWaveGoal;
		_tooltipText = _tooltipText + "\n\n" + _localizedStrings["TOTAL_ORCS_SLAYN"] + ": " + orcsSlayn;
		_tooltipText = _tooltipText + "\n" + _localizedStrings["CURRENT_ORCS_ALIVE"] + ": " + orcsAlive;
		_tooltipText = _tooltipText + "\n\n" + _localizedStrings["GOLD"] + ": " + UIHelpers.NumberToDisplayString(BattleManager.Instance.GetCurrentBounty());
		tooltip.tooltipText.text = _tooltipText;
	}

	private void ShowTooltipAtPosition(TooltipFollowMouse.TooltipPosition position)
	{
		UpdateTooltipText();
		tooltip.UpdateLayoutAndActivate();
		Vector3 position2 = base.transform.position;
		// The tooltip's width and height, divided by 100, are used as world offsets. BottomLeft
		// shifts the tooltip left by its width, TopLeft shifts it left and up, and TopRight shifts
		// it only up.
		float width = ((RectTransform)tooltip.gameObject.transform).rect.width;
		float height = ((RectTransform)tooltip.gameObject.transform).rect.height;
		switch (position)
		{
			case TooltipFollowMouse.TooltipPosition.TopLeft:
				position2.x -= width / 100f;
				position2.y += height / 100f;
				break;
			case TooltipFollowMouse.TooltipPosition.TopRight:
				position2.y += height / 100f;
				break;
			case TooltipFollowMouse.TooltipPosition.BottomLeft:
				position2.x -= width / 100f;
				break;
		}
		tooltip.gameObject.transform.position = position2;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		_isHovering = true;
		// Only BottomLeft is used here, which places the tooltip to the left of the counter.
		ShowTooltipAtPosition(TooltipFollowMouse.TooltipPosition.BottomLeft);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		_isHovering = false;
		tooltip.gameObject.SetActive(value: false);
	}
}
