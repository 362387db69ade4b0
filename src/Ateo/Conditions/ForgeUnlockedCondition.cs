/*
 * Condition asset that is true only when the save manager exists and its global unlocked-halls
 * list contains "forge".
 */
using UnityEngine;

using Ateo.Common;

namespace Ateo.Conditions
{
	[CreateAssetMenu(fileName = "Forge Unlocked", menuName = "Conditions/Forge")]
	public class ForgeUnlockedCondition : Condition
	{
		public override string _infoText()
		{
			return "Returns True when Forge is Unlocked";
		}

		public override bool IsValid()
		{
			if (SaveDataManager.Instance == null) {
				return false;
			}
			return SaveDataManager.Instance.globalData.unlockedHalls.Contains("forge");
		}
	}
}
