/*
 * Closes its own navigation layer when player 0 releases the UI cancel action. If that layer is
 * the current one, it fires OnClose and deactivates the object; otherwise it asks NavigationLayer
 * to escape a sub layer.
 */
using UnityEngine;
using UnityEngine.Events;

using OPS.AntiCheat;

using Rewired;

using Utility;
using Ateo.Common;

namespace Platforms.Ui
{
	public class CloseableNavigationLayer : MonoBehaviour
	{
		public UnityEvent OnClose;

		private NavigationLayer _self;
		private bool _cancelDown;

		private void Awake() {
			_self = GetComponent<NavigationLayer>();
		}

		private void Update() {
			// Received Escape Key / Mobile Back Button
			if (RewiredHelper.CheckActionUp(ReInput.players.GetPlayer(0), RewiredConsts.Action.UiCancel, ref _cancelDown, null)) {
				ActionReceived();
			}
		}

		private void ActionReceived() {
			if (NavigationLayer.CurrentLayer == _self) {
				OnClose?.Invoke();
				gameObject.SetActive(false);
			} else {
				NavigationLayer.EscapeSubLayer();
			}
		}
	}
}
