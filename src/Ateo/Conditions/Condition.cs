/*
 * Asset base type: subclasses supply a description and a current yes/no check.
 */
using UnityEngine;

using Ateo.Common;

using RewiredConsts.Inventory;


namespace Ateo.Conditions
{
	public abstract class Condition : ScriptableObject
	{
		public abstract string _infoText();
		public abstract bool IsValid();
	}
}
