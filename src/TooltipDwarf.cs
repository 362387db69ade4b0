/*
 * Builds rich-text tooltips for a dwarf in two layouts. GenerateTooltip is the general layout:
 * attack lines, totals, and a comparison with the item held by the "SelectedItem" object.
 * GenerateTooltipTavern instead shows growth per level-up and a breakdown of each stat. Awake
 * caches the text components, the localized labels and the selected item, then hides the object.
 * Both generators remember the last dwarf, so Update can rebuild when the details key is pressed
 * or released. Extra passive details appear only when showItemDetails is "on" or that key is held;
 * GenerateTooltip also adds ultimate and basic-attack details then.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TooltipDwarf : FindableBaseTooltip
{
    private TMP_Text _tooltipText;

    private TMP_Text _tooltipTitle;

    /// <summary>
    /// Found once by name in Awake. If no object named "SelectedItem" exists it stays null, and
    /// item comparison never happens.
    /// </summary>
    private UIItem selectedItem;
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

    /// <summary>
    /// Key state from the previous frame, so Update rebuilds only when the key changes.
    /// </summary>
    private bool _detailsKeyPressed;
    private Dwarf _lastDwarf;
    /// <summary>
    /// Replayed into GenerateTooltip when Update rebuilds. GenerateTooltipTavern does not change
    /// it.
    /// </summary>
    private bool _lastIsRecruit;

    protected override void Awake()
    {
        base.Awake();
        // The object must have children named TooltipText and TooltipTitle, or these lookups fail.
        _tooltipText = transform.Find("TooltipText").GetComponent<TMP_Text>();
        _tooltipTitle = transform.Find("TooltipTitle").GetComponent<TMP_Text>();
        _localizedStrings.Add("damage", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "damage"));
        _localizedStrings.Add("heal", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "heal"));
        _localizedStrings.Add("attack speed", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "attack speed"));
        _localizedStrings.Add("bounty", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "bounty"));
        _localizedStrings.Add("level", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "level"));
        _localizedStrings.Add("no ultimate", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "no ultimate"));
        _localizedStrings.Add("ultimate", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "ultimate"));
        _localizedStrings.Add("passive", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "passive"));
        _localizedStrings.Add("requires growth", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "requires growth"));
        _localizedStrings.Add("stats", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "stats"));
        _localizedStrings.Add("base", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "base"));
        _localizedStrings.Add("growth", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "growth"));
        _localizedStrings.Add("items", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "items"));
        _localizedStrings.Add("special", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "special"));
        _localizedStrings.Add("GROWTH_PER_LEVEL_UP", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "GROWTH_PER_LEVEL_UP"));
        _localizedStrings.Add("HOLD_KEY_FOR_DETAILS_INFO", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "HOLD_KEY_FOR_DETAILS_INFO"));
        selectedItem = null;
        var selectedItemGo = GameObject.Find("SelectedItem");
        if (selectedItemGo != null)
        {
            selectedItem = selectedItemGo.GetComponent<UIItem>();
        }
        // Hidden until a generator activates it.
        base.gameObject.SetActive(false);
    }

    public void GenerateTooltip(Dwarf dwarf, bool isRecruit = false, bool activateTooltip = true)
    {
        // Stored first so Update can replay the same call later.
        _lastDwarf = dwarf;
        _lastIsRecruit = isRecruit;
        // Details are on when the setting is "on" or the details key is down at this moment.
        bool holdKeyDetails = SaveDataManager.Instance.playerSettings.showItemDetails == "on" || Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["HoldForDetailsKey"]);
        string statsText = "<line-height=85%>";
        string requirementsText = "";
        bool meetsRequirements = true;
        int attackMin = 0;
        int attackMax = 0;
        float attackSpeed = 0f;
        Dictionary<MainStat, float> itemComparison = null;
        Profession profession;
        // Comparison and growth requirements are computed only for a held item that is neither
        // Artifact nor Consumable.
        if (selectedItem != null && selectedItem.item != null && selectedItem.item.type != "Artifact" && selectedItem.item.type != "Consumable")
        {
            itemComparison = DwarfHelpers.Instance.CompareItem(dwarf, selectedItem.item);
            var requirements = ItemHelpers.Instance.GetProfessionRequirementsDisplay(selectedItem.item, dwarf);
            meetsRequirements = requirements.Item1;
            requirementsText = requirements.Item2;
            // A requirement line is added only when there is requirement text: green if met, red
            // if not.
            if (requirementsText != "")
            {
                string requirementColor = (meetsRequirements ? "<color=green>" : "<color=red>");
                requirementsText = "\n<size=80%>" + requirementColor + _localizedStrings["requires growth"] + ": </color>" + requirementsText + "</size>";
            }
        }

        // Secondary stats, including attack speed, are derived from the same totals that are
        // listed below.
        var totalStats = DwarfHelpers.Instance.GetTotalStats(dwarf, isRecruit, true);
        var statCalc = DwarfHelpers.Instance.GetSecondaryStats(dwarf, totalStats);

        if (totalStats.Count > 0)
        {
            foreach (KeyValuePair<MainStat, int> stat in totalStats)
            {
                // Stats of zero or less are left out entirely.
                if (stat.Value > 0)
                {
                    // Stats whose names contain "Attack" are kept off the list. AttackMin and
                    // AttackMax feed the damage line; any other attack stat is not listed.
                    if (!stat.Key.ToString().Contains("Attack"))
                    {
                        statsText += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString());
                        if (itemComparison != null)
                        {
                            // Positive differences show green with "+", negative show red, and
                            // zero shows nothing. The "0" format rounds, so 2.6 shows "+3".
                            float difference = itemComparison[stat.Key];
                            string differenceText = "";
                            if (difference > 0f)
                            {
                                differenceText = "<color=green>+" + difference.ToString("0") + "</color>";
                            }
                            else if (difference < 0f)
                            {
                                differenceText = "<color=red>" + difference.ToString("0") + "</color>";
                            }
                            // Indents 140 and 220 line up the value column and the difference
                            // column.
                            statsText = statsText + ":<indent=140>" + stat.Value + "<indent=220>" + differenceText + "</indent></indent>\n";
                        }
                        else
                        {
                            statsText = statsText + ":<indent=140>" + stat.Value + "</indent>\n";
                        }
                    }
                    else if (stat.Key == MainStat.AttackMin)
                    {
                        attackMin = stat.Value;
                    }
                    else if (stat.Key == MainStat.AttackMax)
                    {
                        attackMax = stat.Value;
                    }
                }
            }
            statsText += "</line-height>";
        }
        string content = "";
        // Attack speed is stored times 100; 125 shows as "1.25".
        attackSpeed = statCalc[SecondaryStat.attackSpeed] / 100f;
        var ultimate = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", dwarf.getUltimate());
        string damageDifference = "";
        string attackSpeedDifference = "";
        if (itemComparison != null)
        {
            // Unlike the stat lines, zero counts as positive here, so the damage difference shows
            // "+0". A result looks like "+2 - -1".
            if (itemComparison[MainStat.AttackMin] >= 0f)
            {
                damageDifference = "<color=green>+" + itemComparison[MainStat.AttackMin] + " - </color>";
            }
            else if (itemComparison[MainStat.AttackMin] < 0f)
            {
                damageDifference = "<color=red>" + itemComparison[MainStat.AttackMin] + " - </color>";
            }
            if (itemComparison[MainStat.AttackMax] >= 0f)
            {
                damageDifference = damageDifference + "<color=green>+" + itemComparison[MainStat.AttackMax] + "</color>";
            }
            else if (itemComparison[MainStat.AttackMax] < 0f)
            {
                damageDifference = damageDifference + "<color=red>" + itemComparison[MainStat.AttackMax] + "</color>";
            }
            // Uses the same times-100 scale; -10 shows as "-0.10".
            float attackSpeedChange = itemComparison[MainStat.AttackSpeed] / 100f;
            if (attackSpeedChange > 0f)
            {
                attackSpeedDifference = "<color=green>+" + attackSpeedChange.ToString("0.00") + "</color>";
            }
            else if (attackSpeedChange < 0f)
            {
                attackSpeedDifference = "<color=red>" + attackSpeedChange.ToString("0.00") + "</color>";
            }
        }
        string damageLine = _localizedStrings["damage"] + ":<indent=140>" + attackMin + " - " + attackMax + "<indent=220>" + damageDifference + "</indent></indent>";
        string attackSpeedLine = _localizedStrings["attack speed"] + ":<indent=140>" + attackSpeed.ToString("0.00") + "<indent=220>" + attackSpeedDifference + "</indent></indent>";
        // This starts as the level plus any requirement line. The chosen layout below wraps it.
        content = _localizedStrings["level"] + ": " + dwarf.level;
        if (requirementsText != "")
        {
            content += requirementsText;
        }
        profession = dwarf.GetProfession();
        if (holdKeyDetails)
        {
            string weaponType = DwarfHelpers.Instance.GetWeaponTypeForBasicAttacks(dwarf);
            // Index 1 of the weapon type's BasicAttackInfo entry feeds the auto-attack detail
            // text.
            string basicAttackInfo = DwarfDatabase.BasicAttackInfo[weaponType][1];
            content += DwarfHelpers.Instance.CreateAutoAttackDetails(basicAttackInfo);
        }
        string professionName = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", profession.ToString());
        Dictionary<string, int> passives = DwarfHelpers.Instance.GetPassives(dwarf);
        string passiveText = "";
        string passiveDetails = "";
        int passiveCount = 0;
        // Passive names are joined with ", ". The text closes the surrounding line-height before
        // the names and reopens it at 135% after any details, so details use default spacing.
        if (passives.Count > 0)
        {
            passiveText = "</line-height>";
            foreach (KeyValuePair<string, int> passive in passives)
            {
                if (passiveCount != 0)
                {
                    passiveText += ", ";
                }
                passiveText += LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", passive.Key);
                if (holdKeyDetails)
                {
                    passiveDetails += DwarfHelpers.Instance.CreatePassiveDetails(passive);
                }
                passiveCount++;
            }
            passiveText = "<color=#00ffffff>" + _localizedStrings["passive"] + ": " + passiveText + "</color>";
            if (holdKeyDetails)
            {
                passiveText += passiveDetails;
            }
            passiveText += "<line-height=135%>";
        }
        // One of four layouts is chosen by whether the ultimate is not "None" and whether there
        // are passives. Each puts the profession and attribute header first, then content and the
        // optional ultimate and passive lines, then damage, attack speed and the stat list.
        if (dwarf.getUltimate() != "None" && passiveText != "")
        {
            // The number in parentheses is the dwarf's max mana.
            string ultimateText = "<color=#ff00ffff>" + _localizedStrings["ultimate"] + ": " + ultimate + " (" + dwarf.getMaxMana() + ")</color>";
            if (holdKeyDetails)
            {
                // Ultimate details sit outside the 135% line-height, which is reopened afterwards.
                ultimateText = ultimateText + "</line-height>" + DwarfHelpers.Instance.CreateUltimateDetails(dwarf.getUltimate()) + "<line-height=135%>";
            }

            content = ($"<color=#add8e6ff>{professionName} - {GetMainAttributeAndDamageTypeDisplay(dwarf)}</color>\n" +
                		$"{content}" +
                		$"<line-height=135%>\n{ultimateText}\n{passiveText}\n</line-height>" +
                		$"<line-height=85%>" +
                		$"<align=left>{damageLine}\n</line-height>" +
                		$"<line-height=120%>{attackSpeedLine}\n</line-height>{statsText}");
        }
        else if (dwarf.getUltimate() != "None")
        {
            string ultimateText = "<color=#ff00ffff>" + _localizedStrings["ultimate"] + ": " + ultimate + " (" + dwarf.getMaxMana() + ")</color>";
            if (holdKeyDetails)
            {
                ultimateText = ultimateText + "</line-height>" + DwarfHelpers.Instance.CreateUltimateDetails(dwarf.getUltimate()) + "<line-height=135%>";
            }
            content = ($"<color=#add8e6ff>{professionName} - {GetMainAttributeAndDamageTypeDisplay(
                dwarf )}</color>\n{content}<line-height=135%>\n{ultimateText}\n</line-height>" +
                $"<line-height=85%><align=left>{damageLine}\n</line-height><line-height=120%>{attackSpeedLine}\n</line-height>{statsText}");
        }
        else if (passiveText != "")
        {
            content = ($"<color=#add8e6ff>{professionName} - {GetMainAttributeAndDamageTypeDisplay(dwarf)}</color>\n{content}" +
                $"<line-height=135%>\n{passiveText}\n</line-height><line-height=85%><align=left>" +
                $"{damageLine}\n</line-height><line-height=120%>{attackSpeedLine}\n</line-height>{statsText}");
        }
        else
        {
            content = ($"<color=#add8e6ff>{professionName} - {GetMainAttributeAndDamageTypeDisplay(dwarf)}</color>\n" +
                $"{content}" +
                $"<line-height=135%>\n</line-height>" +
                $"<line-height=85%><align=left>{damageLine}\n</line-height><line-height=120%>{attackSpeedLine}\n</line-height>{statsText}");
        }

        _tooltipTitle.text = $"<color=#add8e6ff><b>{dwarf.name}</b></color>";
        // The hint is appended only for standalone tooltips while details are hidden. The key's
        // name fills slot {0} of the localized hint.
        if (MainManager.ShowStandaloneTooltip && !holdKeyDetails)
        {
            content += "\n<size=80%><align=left><color=#fadd8cff>" + string.Format(_localizedStrings["HOLD_KEY_FOR_DETAILS_INFO"], "<color=#faa68cff>" + SaveDataManager.Instance.playerSettings.keybindings["HoldForDetailsKey"].ToString() + "</color>");
            content += "</color></size>";
        }
        _tooltipText.text = content;
        // Passing false updates the text without showing the tooltip.
        if (activateTooltip)
        {
            base.gameObject.SetActive(true);
        }
    }

    public void GenerateTooltipTavern(Dwarf dwarf, bool activateTooltip = true)
    {
        string content = "";
        _lastDwarf = dwarf;
        // GenerateTooltipTavern gets the same details condition, but only passive details use it;
        // the ultimate is never expanded here.
        bool holdKeyDetails = SaveDataManager.Instance.playerSettings.showItemDetails == "on" || Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["HoldForDetailsKey"]);
        string levelText = _localizedStrings["level"] + ": " + dwarf.level;
        string professionName = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", dwarf.GetProfession().ToString());
        string ultimate = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", dwarf.getUltimate());
        Dictionary<string, int> passives = DwarfHelpers.Instance.GetPassives(dwarf);
        string passiveText = "";
        string passiveDetails = "";
        int passiveCount = 0;
        if (passives.Count > 0)
        {
            passiveText = "</line-height>";
            foreach (KeyValuePair<string, int> passive in passives)
            {
                if (passiveCount != 0)
                {
                    passiveText += ", ";
                }
                passiveText += LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", passive.Key);
                if (holdKeyDetails)
                {
                    passiveDetails += DwarfHelpers.Instance.CreatePassiveDetails(passive);
                }
                passiveCount++;
            }
            passiveText = "<color=#00ffffff>" + _localizedStrings["passive"] + ": " + passiveText + "</color>";
            if (holdKeyDetails)
            {
                passiveText += passiveDetails;
            }
            passiveText += "<line-height=135%>";
        }
        // The growth and stat breakdown replace the damage, attack speed and total-stat lines used
        // by GenerateTooltip.
        string growthText = GenerateGrowthText(dwarf);
        string statDetailsText = GenerateStatDetailsText(dwarf);
        if (dwarf.getUltimate() != "None" && passiveText != "")
        {
            string ultimateText = "<color=#ff00ffff>" + _localizedStrings["ultimate"] + ": " + ultimate + " (" + dwarf.getMaxMana() + ")</color>";
            // Format slots: 0 profession, 1 attributes and damage type, 2 level, then the ultimate
            // and passive lines present in this case, then growth and stat details.
            content = string.Format("<color=#add8e6ff>{0} - {1}</color>\n{2}<line-height=135%>\n{3}\n{4}\n</line-height><align=left>\n{5}\n{6}", professionName, GetMainAttributeAndDamageTypeDisplay(dwarf), levelText, ultimateText, passiveText, growthText, statDetailsText);
        }
        else if (dwarf.getUltimate() != "None")
        {
            string ultimateText = "<color=#ff00ffff>" + _localizedStrings["ultimate"] + ": " + ultimate + " (" + dwarf.getMaxMana() + ")</color>";
            content = string.Format("<color=#add8e6ff>{0} - {1}</color>\n{2}<line-height=135%>\n{3}\n</line-height><align=left>\n{4}\n{5}", professionName, GetMainAttributeAndDamageTypeDisplay(dwarf), levelText, ultimateText, growthText, statDetailsText);
        }
        else if (passiveText != "")
        {
            content = string.Format("<color=#add8e6ff>{0} - {1}</color>\n{2}<line-height=135%>\n{3}\n</line-height><align=left>\n{4}\n{5}", professionName, GetMainAttributeAndDamageTypeDisplay(dwarf), levelText, passiveText, growthText, statDetailsText);
        }
        else
        {
            content = string.Format("<color=#add8e6ff>{0} - {1}</color>\n{2}<line-height=135%>\n</line-height><align=left>\n{3}\n{4}", professionName, GetMainAttributeAndDamageTypeDisplay(dwarf), levelText, growthText, statDetailsText);
        }
        _tooltipTitle.text = string.Format("<color=#add8e6ff><b>{0}</b></color>", dwarf.name);
        _tooltipText.text = content;
        if (activateTooltip)
        {
            base.gameObject.SetActive(true);
        }
    }

    private string GenerateGrowthText(Dwarf dwarf)
    {
        // Shows the stat gains of one level-up. If either artifact slot holds "Dice of Fate",
        // "???" is shown instead. The items dictionary must have Artifact1 and Artifact2 keys.
        string text = _localizedStrings["GROWTH_PER_LEVEL_UP"] + ":\n";
        text = text + UIHelpers.growthColorString + "<indent=20>";
        Dictionary<string, double> levelUpCounts = new Dictionary<string, double>();
        // A count of 1.0 asks GetStatIncreaseFromLastBattle for a single level-up.
        levelUpCounts.Add("levelUps", 1.0);
        if ((dwarf.items["Artifact1"] != null && dwarf.items["Artifact1"].title == "Dice of Fate") || (dwarf.items["Artifact2"] != null && dwarf.items["Artifact2"].title == "Dice of Fate"))
        {
            text += "???";
        }
        else
        {
            Dictionary<MainStat, int> statIncreaseFromLastBattle = DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(dwarf, levelUpCounts, true);
            if (statIncreaseFromLastBattle.Count > 0)
            {
                int shownCount = 0;
                foreach (KeyValuePair<MainStat, int> increase in statIncreaseFromLastBattle)
                {
                    // Zero gains are skipped, and the rest are joined with commas; gains of 2 and
                    // 1 read "<name>: +2, <name>: +1".
                    if (increase.Value != 0)
                    {
                        if (shownCount > 0)
                        {
                            text += ", ";
                        }
                        text += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", increase.Key.ToString());
                        text = text + ": +" + increase.Value;
                        shownCount++;
                    }
                }
            }
        }
        text += "</color></indent>\n";
        return text;
    }

    private string GenerateStatDetailsText(Dwarf dwarf)
    {
        // Same breakdown as the base-stats tooltip: base value, then growth, item and special
        // parts, with zero parts left out.
        string text = "";
        Dictionary<MainStat, int> mainStatIncreaseFromItems = DwarfHelpers.Instance.GetMainStatIncreaseFromItems(dwarf);
        Dictionary<MainStat, int> mainStatChangeForSpecialStats = DwarfHelpers.Instance.GetMainStatChangeForSpecialStats(dwarf);
        Dictionary<MainStat, int> mainStats = RuneCircleManager.Instance.GetMainStats();
        if (dwarf.stats.Count > 0)
        {
            foreach (KeyValuePair<MainStat, int> stat in dwarf.stats)
            {
                int specialChange = mainStatChangeForSpecialStats[stat.Key] + mainStats[stat.Key];
                int baseValue = stat.Value - dwarf.statsGrowth[stat.Key];
                text = text + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString()) + ":<indent=100>" + baseValue;
                if (dwarf.statsGrowth[stat.Key] > 0)
                {
                    text = text + " (" + UIHelpers.growthColorString + "+" + dwarf.statsGrowth[stat.Key] + "</color>)";
                }
                if (mainStatIncreaseFromItems[stat.Key] > 0)
                {
                    text = text + " (<color=green>+" + mainStatIncreaseFromItems[stat.Key] + "</color>)";
                }
                if (specialChange > 0)
                {
                    text = text + " (<color=#ffe15dff>+" + specialChange + "</color>)";
                }
                if (specialChange < 0)
                {
                    text = text + " (<color=#ffe15dff>" + specialChange + "</color>)";
                }
                text += "</indent>\n";
            }
        }
        return text;
    }

    private string GetMainAttributeAndDamageTypeDisplay(Dwarf dwarf)
    {
        // Lists the main attributes by short localized names, joined by commas, then the damage
        // type on a new line.
        string text = "";
        string shortName = "";
        int count = 0;
        foreach (MainStat mainAttribute in dwarf.GetMainAttributes())
        {
            if (count > 0)
            {
                text += ", ";
            }
            shortName = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", DwarfDatabase.AttributesToShort[mainAttribute]);
            text += shortName;
            count++;
        }
        text = text + "\n" + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Damage Type") + ": ";
        text += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", DwarfHelpers.Instance.GetDamageType(dwarf).ToString());
        return text;
    }

    private void Update()
    {
        // Does nothing until a generator has run at least once.
        if (_lastDwarf == null)
            return;
        // Rebuilds once when the key goes down and once when it comes up. Frames in between do not
        // rebuild, and each rebuild shows the tooltip again.
        if (Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["HoldForDetailsKey"]))
        {
            if (!_detailsKeyPressed)
            {
                // The presence of TavernManager picks the tavern layout, whichever generator built
                // the last tooltip.
                if (TavernManager.Instance != null)
                {
                    GenerateTooltipTavern(_lastDwarf);
                }
                else
                {
                    GenerateTooltip(_lastDwarf, _lastIsRecruit);
                }
            }
            _detailsKeyPressed = true;
        }
        else
        {
            if (_detailsKeyPressed)
            {
                if (TavernManager.Instance != null)
                {
                    GenerateTooltipTavern(_lastDwarf);
                }
                else
                {
                    GenerateTooltip(_lastDwarf, _lastIsRecruit);
                }
            }
            _detailsKeyPressed = false;
        }
    }
}
