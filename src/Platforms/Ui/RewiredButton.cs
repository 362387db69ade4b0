using System;
using Common;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utility;

namespace Platforms.Ui
{
	/// <summary>
	/// Button that tells when it is selected or deselected, and can also be clicked on gamepad with
	/// its own Rewired action (optionally only while its navigation layer is current).
	/// </summary>
	public class RewiredButton : Button
	{
		// As in RewiredSelectable, action 8 (the default) means the button has no action of its own.
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		[SerializeField] private int _inputAction = RewiredConsts.Action.None;
		[SerializeField] private NavigationLayer _onlyActiveOnLayer;

		private bool _pressed;

		public bool IsSelected { get; private set; }

		/// <summary>Raised on select and deselect, after IsSelected has changed.</summary>
		public event Action<BaseEventData> OnSelectionChanged;

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			IsSelected = true;
			OnSelectionChanged?.Invoke(eventData);
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			base.OnDeselect(eventData);
			IsSelected = false;
			OnSelectionChanged?.Invoke(eventData);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			_pressed = false;
			if (IsSelected)
			{
				IsSelected = false;
				OnSelectionChanged?.Invoke(null);
			}
		}

		protected virtual void Update()
		{
			if (!Application.isPlaying || _inputAction == RewiredConsts.Action.None || !IsInteractable())
			{
				return;
			}

			if (MainManager.CurrentControlScheme != EControlScheme.Gamepad ||
			    (_onlyActiveOnLayer != null && NavigationLayer.CurrentLayer != _onlyActiveOnLayer))
			{
				_pressed = false;
				return;
			}

			Player player = ReInput.players.GetPlayer(0);
			if (player != null && RewiredHelper.CheckActionUp(player, _inputAction, ref _pressed))
			{
				onClick.Invoke();
			}
		}
	}
}
