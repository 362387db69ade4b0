/*
 * Condition asset that reports whether the controller destroy mode is anything other than
 * dismantling.
 */
using UnityEngine;

using Ateo.Common;

using RewiredConsts.Inventory;


namespace Ateo.Conditions
{
	[CreateAssetMenu(fileName = "SellMode Condition", menuName = "Conditions/SellMode")]
	public class SellModeCondition : Condition
	{
		public override string _infoText()
		{
			return "Returns true when Destroy Mode for Controller is set to Selling instead of Dismantling";
		}

		public override bool IsValid()
		{
			// The check compares against Dismantle rather than a sell value, so any other mode
			// also counts as true.
			return ControllerItemSellDismantleManager.CurrentDestroyMode != ControllerItemSellDismantleManager.DestroyMode.Dismantle;
		}
	}
}
