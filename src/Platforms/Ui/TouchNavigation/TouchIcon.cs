using System;
using DG.Tweening;
using Platforms.Ui.Radial;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Platforms.Ui.TouchNavigation
{
	/// <summary>
	/// One icon of the touch navigation bar: a tap asks to change to its option, and the icon of the
	/// current screen stands raised out of the bar.
	/// </summary>
	public class TouchIcon : RadialIcon, IPointerClickHandler
	{
		public static event Action<NavigationOption> OnNavigationChangeRequested;

		[SerializeField] private float _selectedOffset = 20f;
		[SerializeField] private float _moveDuration = 0.2f;

		private Vector2 _restPosition;
		private bool _restPositionKnown;

		public void OnPointerClick(PointerEventData eventData)
		{
			OnNavigationChangeRequested?.Invoke(_navigationOption);
		}

		/// <summary>
		/// Raises the icon when it is the current screen's, lowers it to its rest position otherwise.
		/// </summary>
		public void MoveToPosition(bool isSelected, bool instant)
		{
			RectTransform rectTransform = RectTransform;
			if (!_restPositionKnown)
			{
				_restPosition = rectTransform.anchoredPosition;
				_restPositionKnown = true;
			}

			Vector2 target = isSelected ? _restPosition + Vector2.up * _selectedOffset : _restPosition;
			rectTransform.DOKill();
			if (instant)
			{
				rectTransform.anchoredPosition = target;
			}
			else
			{
				rectTransform.DOAnchorPos(target, _moveDuration);
			}
		}
	}
}
