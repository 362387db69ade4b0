/*
 * Keeps tooltips mutually exclusive through a static slot and a static event. SetAsActiveTooltip
 * stores the caller and raises the event. Every enabled tooltip then shows its GameObject only if
 * it is the stored one, and a navigation layer change hides each enabled tooltip.
 */
using System;
using System.Collections;
using Platforms.Ui;
using UnityEngine;

public abstract class BaseTooltip : MonoBehaviour
{
	protected static BaseTooltip _activeTooltip;

	public static event Action OnActiveTooltipChanged;

	public virtual void OnEnable()
	{
		NavigationLayer.OnPreLayerChange += OnPreLayerChanged;
		OnActiveTooltipChanged += ActiveTooltipChanged;
	}

	public virtual void OnDisable()
	{
		NavigationLayer.OnPreLayerChange -= OnPreLayerChanged;
		OnActiveTooltipChanged -= ActiveTooltipChanged;
	}

	/// <summary>
	/// _activeTooltip is shared by all tooltips, so every other tooltip sees it differ from itself in
	/// ActiveTooltipChanged.
	/// </summary>
	protected void SetAsActiveTooltip()
	{
		_activeTooltip = this;
		OnActiveTooltipChanged?.Invoke();
	}

	public virtual void HideTooltip()
	{
		gameObject.SetActive(value: false);
	}

	private IEnumerator CloseOnTouch()
	{
		yield return null;
		yield return null;
		while (true)
		{
			if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
			{
				break;
			}
			yield return null;
		}
		gameObject.SetActive(value: false);
	}

	protected virtual void OnPreLayerChanged()
	{
		HideTooltip();
	}

	protected virtual void ActiveTooltipChanged()
	{
		// This also runs on the caller. A tooltip deactivated here unsubscribes in OnDisable and
		// no longer hears later changes.
		gameObject.SetActive(_activeTooltip == this);
	}
}
