/*
 * Condition asset that is true when the platform read from MainManager equals the platform chosen
 * in the inspector.
 */
using UnityEngine;

using Ateo.Common;

namespace Ateo.Conditions
{
	[CreateAssetMenu(fileName = "Platform Condition", menuName = "Conditions/Platform Condition")]
	public class PlatformCondition : Condition
	{
		[SerializeField] private EPlatform _platform;

		public override string _infoText()
		{
			return "Returns true when Platform is selected platform";
		}

		public override bool IsValid()
		{
			return MainManager.CurrentPlatform == _platform;
		}
	}
}
