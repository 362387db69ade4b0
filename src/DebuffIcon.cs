/*
 * Displays one status-effect icon and, while the pointer is over it, a tooltip built from
 * localized text and the effect's live numbers. Init stores the debuff and effect, fetches the
 * three localized strings and builds the text. Update then rebuilds and repositions the shared
 * tooltip every frame while the pointer is over the icon. Exiting or disabling the icon hides the
 * tooltip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DebuffIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	TooltipBase _tooltip;
	bool _isHovering = false;
	string _tooltipText = "";

	StatusHandler.Debuff _debuff;
	StatusHandler.EffectContainer _effect;

	/// <summary>
	/// Filled once in Init with "title", "description" and "time". The keys are added with Add,
	/// which throws on a repeated key, so Init must run only once per instance.
	/// </summary>
	Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

	TooltipFollowMouse.TooltipPosition _tooltipPosition;

	public void Init(StatusHandler.Debuff debuff, StatusHandler.EffectContainer effect, Sprite sprite, TooltipBase tooltip, TooltipFollowMouse.TooltipPosition position)
	{
		_debuff = debuff;
		_effect = effect;

		_tooltip = tooltip;

		_tooltipPosition = position;

		GetComponent<Image>().sprite = sprite;

		_localizedStrings.Add("title", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", _debuff.ToString()));
		_localizedStrings.Add("description", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", _debuff.ToString() + " description"));
		_localizedStrings.Add("time", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "TIME_LEFT"));

		CreateTooltipText();
	}

	void CreateTooltipText()
	{
		_tooltipText = "";

		_tooltipText = "<color=#bd94ffff>" + _localizedStrings["title"];
		// A stack count is shown only when there are two or more stacks.
		if (_effect.numStacks > 1)
			_tooltipText += " (" + _effect.numStacks.ToString() + ")";
		_tooltipText += "</color><size=80%>";

		if (_debuff == StatusHandler.Debuff.Burning)
		{
			// Burning's per-tick value grows by 10% for each stack beyond the first. For example,
			// a tick amount of 2 with 3 stacks gives 2 × 1.1² = 2.42, shown as "2.4".
			float tick = _effect.tickAmount * Mathf.Pow(1.1f, _effect.numStacks - 1);
			_tooltipText += "\n" + string.Format(_localizedStrings["description"], tick.ToString("0.0"), _effect.tickOccurance.ToString("0.0"));
		}
		else if (_debuff == StatusHandler.Debuff.Poisoned)
			_tooltipText += "\n" + string.Format(_localizedStrings["description"], _effect.tickAmount.ToString("0.0"), _effect.tickOccurance.ToString("0.0"), _effect.combatOrigin.combatStats.GetMaxPoisonStacks());
		else if (_debuff == StatusHandler.Debuff.Feared)
			_tooltipText += "\n" + string.Format(_localizedStrings["description"], (_effect.numStacks * 5), (_effect.combatOrigin.combatStats.GetMaxFearStacks()));
		else if (_debuff == StatusHandler.Debuff.Chilled)
			_tooltipText += "\n" + string.Format(_localizedStrings["description"], (_effect.numStacks * 10), 5);
		else if (_debuff == StatusHandler.Debuff.Arrow)
		{
			// Arrow shows five per stack and returns early, so its tooltip has no time-left line.
			_tooltipText += "\n" + string.Format(_localizedStrings["description"], (_effect.numStacks * 5));
			return;
		}
		else if (_debuff == StatusHandler.Debuff.Bleeding || _debuff == StatusHandler.Debuff.Frozen || _debuff == StatusHandler.Debuff.Shocked || _debuff == StatusHandler.Debuff.Silenced)
			_tooltipText += "\n" + _localizedStrings["description"];
		else
			_tooltipText += "\n" + _localizedStrings["description"];

		// The remaining time is read from the effect on each rebuild, and Update rebuilds while
		// hovering, so the value counts down on screen.
		_tooltipText += "\n" + _localizedStrings["time"] + ": <color=#40c4ffff>" + _effect.activeTimer.ToString("0.0") + "</color>";
	}

	public void Update()
	{
		if (_isHovering)
		{
			CreateTooltipText();

			ShowTooltipAtPosition(_tooltipPosition);
		}
	}

	private void ShowTooltipAtPosition(TooltipFollowMouse.TooltipPosition position)
	{
		// An empty text leaves the tooltip untouched.
		if (_tooltipText == "") return;

		_tooltip.tooltipText.text = _tooltipText;
		// Layout is refreshed before the rect size is read, so the offsets below use the size of
		// the new text.
		_tooltip.UpdateLayoutAndActivate();

		Vector3 pos = transform.position;
		float width = ((RectTransform)_tooltip.gameObject.transform).rect.width;
		float height = ((RectTransform)_tooltip.gameObject.transform).rect.height;

		// The tooltip starts at the icon's position and is shifted left and/or up by a hundredth
		// of its width or height, depending on the corner. BottomRight keeps the icon position.
		switch (position)
		{
			case TooltipFollowMouse.TooltipPosition.TopLeft:
				pos.x -= width / 100;
				pos.y += height / 100;
				break;
			case TooltipFollowMouse.TooltipPosition.TopRight:
				pos.y += height / 100;
				break;
			case TooltipFollowMouse.TooltipPosition.BottomLeft:
				pos.x -= width / 100;
				break;
			case TooltipFollowMouse.TooltipPosition.BottomRight:
				break;
		}

		_tooltip.gameObject.transform.position = pos;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		_isHovering = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		_tooltip.gameObject.SetActive(false);
		_isHovering = false;
	}

	/// <summary>
	/// Hides the tooltip if the icon is disabled while hovered, so the shared tooltip does not stay
	/// visible.
	/// </summary>
	void OnDisable()
	{
		if (_isHovering)
		{
			_tooltip.gameObject.SetActive(false);
			_isHovering = false;
		}
	}
}
