/*
 * Shows the current gold in goldText as a localized label with a formatted number, rebuilding the
 * text only when the gold read from MainManager changes.
 */
using TMPro;
using UnityEngine;

public class GoldCounter : MonoBehaviour
{
	public TMP_Text goldText;
	/// <summary>
	/// Starting at -1 forces the first frame to write the text.
	/// </summary>
	private double _goldCount = -1;

	private void Start()
	{
	}

	private void Update()
	{
		if (_goldCount != MainManager.Instance.GetCurrentGold())
		{
			_goldCount = MainManager.Instance.GetCurrentGold();
			string goldValue = UIHelpers.NumberToDisplayString(_goldCount);
			goldText.text = $"{LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "gold")}: <color=yellow>{goldValue}</color>";
		}
	}
}
