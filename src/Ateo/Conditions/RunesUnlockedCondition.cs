/*
 * Condition asset that is true only when the save manager exists and its global unlocked-halls
 * list contains "runes"; without a save manager it returns false.
 */
using UnityEngine;

using Ateo.Common;

namespace Ateo.Conditions
{
	[CreateAssetMenu(fileName = "RuneCircle Unlocked", menuName = "Conditions/RuneCircle")]
	public class RunesUnlockedCondition : Condition
	{
		public override string _infoText()
		{
			return "Returns true when the Rune Circle Feature is enabled";
		}

		public override bool IsValid()
		{
			if (SaveDataManager.Instance == null) {
			return false;
			}
			
			return SaveDataManager.Instance.globalData.unlockedHalls.Contains("runes");
		}
	}
}
