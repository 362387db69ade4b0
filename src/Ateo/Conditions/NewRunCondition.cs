/*
 * Condition asset that mirrors the rune circle manager's canReset flag, and returns false while
 * that manager is absent.
 */
using UnityEngine;

using Ateo.Common;

namespace Ateo.Conditions
{
	[CreateAssetMenu(fileName = "NewRun Condition", menuName = "Conditions/New Run")]
	public class NewRunCondition : Condition
	{
		public override string _infoText()
		{
			return "Returns True when file is a new Run";
		}

		public override bool IsValid()
		{
			if (RuneCircleManager.Instance == null) {
				return false;
			}
			return RuneCircleManager.Instance.canReset;
		}
	}
}
