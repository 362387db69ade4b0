using Common.UI;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using Utility;

namespace Platforms.Ui
{
	/// <summary>
	/// Raises OnActionTriggered when its Rewired action is pressed with the set press behaviour, so
	/// a component can react to a button without polling the input itself.
	/// </summary>
	public class RewiredActionHandler : MonoBehaviour
	{
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		[SerializeField] private int _inputAction = RewiredConsts.Action.None;
		[SerializeField] private PressBehaviour _pressBehaviour = PressBehaviour.Any;

		public UnityEvent OnActionTriggered = new UnityEvent();

		private bool _pressed;
		private float _pressedTime;

		public int InputAction => _inputAction;

		private void Update()
		{
			if (Common.Bootstrapper.Loading)
			{
				return;
			}

			Player player = ReInput.players.GetPlayer(0);
			if (player == null)
			{
				return;
			}

			if (RewiredHelper.CheckActionUp(player, _inputAction, ref _pressed, _pressBehaviour, ref _pressedTime))
			{
				OnActionTriggered.Invoke();
			}
		}

		private void OnDisable()
		{
			// A press started before disabling must not fire after enabling again.
			_pressed = false;
		}
	}
}
