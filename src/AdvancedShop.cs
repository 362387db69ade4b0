/*
 * Caches the child UIAdvancedItem components on Awake and makes each one recheck its unlocked
 * state every time the shop is enabled.
 */
using UnityEngine;

public class AdvancedShop : MonoBehaviour
{
	private UIAdvancedItem[] _advancedItems;

	private void Awake()
	{
		_advancedItems = GetComponentsInChildren<UIAdvancedItem>();
	}
	
	private void OnEnable()
	{
		UIAdvancedItem[] advancedItems = _advancedItems;
		foreach (UIAdvancedItem uiAdvancedItem in advancedItems)
		{
			uiAdvancedItem.CheckUnlocked();
		}
	}
}
