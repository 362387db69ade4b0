/*
 * Shows a tooltip that breaks each of a dwarf's stats into base, growth, item and special parts.
 * Awake builds the localized, colour-coded header once as a format string with a {0} slot, then
 * hides the object. GenerateTooltip fills that slot with one line per stat and shows the object.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TooltipBaseStats : FindableBaseTooltip
{
	private TMP_Text tooltipText;

	private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

	private string _localizedText;

	protected override void Awake()
	{
		base.Awake();
		_localizedStrings.Add("stats", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "stats"));
		_localizedStrings.Add("base", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "base"));
		_localizedStrings.Add("growth", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "growth"));
		_localizedStrings.Add("items", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "items"));
		_localizedStrings.Add("special", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "special"));
		// The header doubles as a legend: each label is coloured like its value in the stat lines
		// below.
		_localizedText = "<size=120%><b>" + _localizedStrings["stats"] + ": " + _localizedStrings["base"] + " " + UIHelpers.growthColorString;
		_localizedText = _localizedText + _localizedStrings["growth"] + "</color> <color=green>" + _localizedStrings["items"] + "</color> <color=#ffe15dff>";
		_localizedText = _localizedText + _localizedStrings["special"] + "</color></b></size>\n\n{0}";
		tooltipText = GetComponentInChildren<TMP_Text>();
		// Stays hidden until GenerateTooltip is called.
		base.gameObject.SetActive(false);
	}

	public void GenerateTooltip(Dwarf dwarf)
	{
		string result = "";
		string statLines = "";
		Dictionary<MainStat, int> mainStatIncreaseFromItems = DwarfHelpers.Instance.GetMainStatIncreaseFromItems(dwarf);
		Dictionary<MainStat, int> mainStatChangeForSpecialStats = DwarfHelpers.Instance.GetMainStatChangeForSpecialStats(dwarf);
		Dictionary<MainStat, int> mainStats = RuneCircleManager.Instance.GetMainStats();
		// A dwarf with no stats gets only the header. Every key of dwarf.stats is looked up in
		// statsGrowth and in the three dictionaries above, so each must contain it.
		if (dwarf.stats.Count > 0)
		{
			foreach (KeyValuePair<MainStat, int> stat in dwarf.stats)
			{
				// The special part adds the special-stat change to the rune circle value; for
				// example -3 and 5 give 2, shown as "(+2)". Zero shows nothing.
				int specialChange = mainStatChangeForSpecialStats[stat.Key] + mainStats[stat.Key];
				// Base is the total minus growth; a stat of 12 with growth 4 shows "8 (+4)".
				int baseValue = stat.Value - dwarf.statsGrowth[stat.Key];
				statLines = statLines + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString()) + ":<indent=100>" + baseValue;
				if (dwarf.statsGrowth[stat.Key] > 0)
				{
					statLines = statLines + " (" + UIHelpers.growthColorString + "+" + dwarf.statsGrowth[stat.Key] + "</color>)";
				}
				if (mainStatIncreaseFromItems[stat.Key] > 0)
				{
					statLines = statLines + " (<color=green>+" + mainStatIncreaseFromItems[stat.Key] + "</color>)";
				}
				if (specialChange > 0)
				{
					statLines = statLines + " (<color=#ffe15dff>+" + specialChange + "</color>)";
				}
				if (specialChange < 0)
				{
					statLines = statLines + " (<color=#ffe15dff>" + specialChange + "</color>)";
				}
				statLines += "</indent>\n";
			}
		}
		result += string.Format(_localizedText, statLines);
		tooltipText.text = result;
		base.gameObject.SetActive(true);
	}
}
