/*
 * Renders a paged summary of the stat bonuses from placed runes, one page per Profession value,
 * spread across three text columns. OnEnable saves the runes and draws the current page, while
 * InfoPrev and InfoNext step the page index with wraparound and redraw. UpdateInfo rebuilds the
 * page from RuneCircleManager and LocalizationManager data and sends each line through
 * AddTextToSummary. AddTextToSummary drops repeated blank lines and uses the shared line counter
 * to pick the left, middle or right column.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;


public class SummaryPopout : MonoBehaviour
{
    public TMP_Text titleText;
    public TMP_Text infoLeftText;
    public TMP_Text infoRightText;
    public TMP_Text infoMiddleText;


    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
    private List<Profession> _professions = new List<Profession>();
    private TooltipInfoRunes _tooltip;


    /// <summary>
    /// Index into _professions; _infoSiteMax holds the list's count.
    /// </summary>
    private int _infoSite;
    private int _infoSiteMax;
    /// <summary>
    /// Counts AddTextToSummary calls written on the current page and decides which column gets the
    /// next text.
    /// </summary>
    private int _textLineCounter;
    /// <summary>
    /// Filled once by the static constructor; out-of-combat stats in this list get a % suffix.
    /// </summary>
    private static List<OutOfCombatStat> OUT_OF_COMBAT_STATS_IN_PERCENTAGE;
    /// <summary>
    /// Last text written, used to drop a second consecutive blank line.
    /// </summary>
    private string _lastTextLine = "";


    private void Awake()
    {
        // Pages follow Enum.GetValues order for Profession, which sorts by underlying value; Awake
        // runs before OnEnable, so the list is ready when the first page is drawn.
        foreach (Profession p in Enum.GetValues(typeof(Profession)))
        {
            _professions.Add(p);
        }

        _infoSiteMax = _professions.Count;
        _infoSite = 0;

        _tooltip = RuneCircle.Instance.tooltip;

        infoLeftText.text = "";
        infoRightText.text = "";
    }

    
    public void InfoPrev()
    {
        _infoSite--;
        // Wraps around: with five professions, stepping back from 0 lands on 4.
        if (_infoSite < 0) _infoSite = _infoSiteMax - 1;

        UpdateInfo();
    }


    public void InfoNext()
    {
        _infoSite++;
        // Stepping forward past the last index, for example from 4 with five professions, returns
        // to 0.
        if (_infoSite > _infoSiteMax - 1) _infoSite = 0;

        UpdateInfo();
    }


    private void OnEnable()
    {
        RuneCircle.Instance.SaveRunes();
        // The page index is only set to 0 in Awake, so reopening the popout shows the last viewed
        // profession.
        UpdateInfo();
    }


    private void UpdateInfo()
    {
        infoLeftText.text = "";
        infoMiddleText.text = "";
        infoRightText.text = "";
        // Columns and the line counter are reset for each page so that distribution starts again
        // in the left column.
        _textLineCounter = 0;

        // Builds a TextMeshPro rich-text color tag from the profession's color; pure red gives
        // "<color=#FF0000>" around the localized profession name.
        var colorTag = "<color=#" + ColorUtility.ToHtmlStringRGB(DwarfDatabase.ProfessionColors[_professions[_infoSite]]) + ">";
        titleText.text = colorTag 
                         + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", _professions[_infoSite].ToString()) 
                         + "</color>";


        var secondaryStatDictRunes = new Dictionary<SecondaryStat, float>();
        var onUltimateStatDict = new Dictionary<OnUltimateStat, float>();


        // main stats
        if (_professions[_infoSite] == Profession.All)
        {
            foreach (var mainStatEntry in RuneCircleManager.Instance.GetMainStats())
            {
                if (mainStatEntry.Value != 0)
                {
                    AddTextToSummary(LocalizationManager.Instance.GetLocalizedString("Classes and Stats", mainStatEntry.Key.ToString()) + ": +" +
                                     mainStatEntry.Value + "\n");
                }
            }

            AddTextToSummary("\n");

            foreach (var outOfCombatStatEntry in RuneCircleManager.Instance.GetOutOfCombatStats())
            {
                // extraStartArtifact and inheritanceTier are never listed, even when nonzero.
                if (outOfCombatStatEntry.Value != 0 &&
                    outOfCombatStatEntry.Key != OutOfCombatStat.extraStartArtifact &&
                    outOfCombatStatEntry.Key != OutOfCombatStat.inheritanceTier)
                {
                    var value = outOfCombatStatEntry.Value;
                    var outOfCombatStat = LocalizationManager.Instance.GetLocalizedString("Classes and Stats",
                        outOfCombatStatEntry.Key.ToString());
                    outOfCombatStat = outOfCombatStat + ": +" + value;
                    // For example, battleGoldGained at 10 prints "<localized name>: +10%"; stats
                    // outside the list print without the %.
                    if (OUT_OF_COMBAT_STATS_IN_PERCENTAGE.Contains(outOfCombatStatEntry.Key))
                    {
                        outOfCombatStat += "%";
                    }

                    AddTextToSummary(outOfCombatStat + "\n");
                }
            }

            AddTextToSummary("\n");
        }


        // secondary stats
        foreach (DamageType damageType in Enum.GetValues(typeof(DamageType)))
        {
            // only runes
            var secondaryStatDict = DwarfHelpers.Instance.GetSecondaryStatDict();
            // A fresh dictionary is filled for each damage type with only the runes' changes for
            // this profession and damage type.
            RuneCircleManager.Instance.AddSecondaryStatChange(secondaryStatDict, _professions[_infoSite], damageType, false);


            // Lines for specific damage types are prefixed with the localized type name and a
            // dash; DamageType.All lines have no prefix.
            string damageTypePrefix = "";
            if (damageType != DamageType.All)
            {
                damageTypePrefix = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", damageType.ToString()) + " - ";
            }


            foreach (var entry in secondaryStatDict)
            {
                // Only nonzero stats from SECONDARY_STATS_TO_DISPLAY_RUNES are shown, and
                // blockChance is hidden on the Beastmaster page.
                if (entry.Value != 0 && DwarfHelpers.SECONDARY_STATS_TO_DISPLAY_RUNES.Contains(entry.Key))
                {
                    if (entry.Key != SecondaryStat.blockChance || _professions[_infoSite] != Profession.Beastmaster)
                    {
                        // if damage type is none, save stat for damage type calculation
                        if (damageType == DamageType.All)
                        {
                            // Values under DamageType.All are stored so later damage types can
                            // skip duplicates; this works only if All comes first in
                            // Enum.GetValues order. Example: a stat at 5 under All and 5 under
                            // another type prints once, while 8 under that type prints "<type> -
                            // <stat>: +8".
                            secondaryStatDictRunes.Add(entry.Key, entry.Value);
                        }

                        // if value for is same as saved -> skip
                        else
                        {
                            if (secondaryStatDictRunes.ContainsKey(entry.Key))
                            {
                                if (secondaryStatDictRunes[entry.Key] == entry.Value)
                                {
                                    continue;
                                }
                            }
                        }
                        

                        string statLine = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", entry.Key.ToString());
                        // Positive values get an explicit plus; negative ones already carry a
                        // minus, so -3 prints as ": -3". Zero values never reach this point.
                        if (entry.Value > 0f)
                        {
                            statLine = damageTypePrefix + statLine + ": " + "+" + entry.Value;
                        }
                        else
                        {
                            statLine = damageTypePrefix + statLine + ": " + entry.Value;
                        }


                        if (DwarfHelpers.SECONDARY_STATS_IN_PERCENTAGE.Contains(entry.Key))
                        {
                            statLine += "%";
                        }

                        AddTextToSummary(statLine + "\n");
                    }
                }
            }
        }


        // on ultimate stats
        var locOnUltimate = LocalizationManager.Instance.GetLocalizedString("Runes", "buffsOnUltimate");

        // The blank line before the header is dropped if the previous line was already blank or if
        // it would start a column.
        var ultimateText = "";
        AddTextToSummary("\n");
        ultimateText += locOnUltimate + "\n";
        AddTextToSummary(ultimateText);
        
        var atLeastOneValue = false;
        foreach (DamageType damageType in Enum.GetValues(typeof(DamageType)))
        {
            // Ultimate lines are indented by two spaces, and specific damage types add their name
            // after the indent.
            string damageTypePrefix = "  ";
            if (damageType != DamageType.All)
            {
                damageTypePrefix = damageTypePrefix + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", damageType.ToString()) + " - ";
            }

            foreach (var entry in RuneCircleManager.Instance.GetOnUltimateStats(_professions[_infoSite], damageType))
            {
                if (entry.Value != 0)
                {
                    // if damage type is none, save stat for damage type calculation
                    if (damageType == DamageType.All)
                    {
                        // Same de-duplication as for secondary stats: values under All are stored,
                        // and identical values for other damage types are skipped.
                        onUltimateStatDict.Add(entry.Key, entry.Value);
                    }

                    // if value for is same as saved -> skip
                    else
                    {
                        if (onUltimateStatDict.ContainsKey(entry.Key))
                        {
                            if (onUltimateStatDict[entry.Key] == entry.Value)
                            {
                                continue;
                            }
                        }
                    }


                    var statName = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", entry.Key.ToString());
                    // Ultimate bonuses always print with a plus and a % suffix.
                    AddTextToSummary( damageTypePrefix +
                                     statName + ": " + "+" + entry.Value + "%\n");

                    atLeastOneValue = true;
                }
            }
        }

        // When no nonzero ultimate stat was printed for any damage type, a single indented
        // no-effects line is added without a trailing line break.
        if (!atLeastOneValue)
        {
            var noEffects = LocalizationManager.Instance.GetLocalizedString("Runes", "no effects");
            AddTextToSummary("  " + noEffects);
        }
    }


    private void AddTextToSummary(string text)
    {
        // only add one linebreak after another
        if (_lastTextLine == "\n" && text == "\n")
        {
            return;
        }


        // avoid linebreaks at the ends of a column
        var maxLinesPerColumn = 15;
        // The counter is a multiple of 15 at 0, 15 and 30, so a blank line is never the first line
        // of a column, including the top of the left one.
        if (_textLineCounter % maxLinesPerColumn == 0 && text == "\n")
        {
            return;
        }


        // distribute over columns
        if (_textLineCounter < maxLinesPerColumn)
        {
            infoLeftText.text += text;
        }
        else if (_textLineCounter < maxLinesPerColumn * 2)
        {
            infoMiddleText.text += text;
        }
        else
        {
            infoRightText.text += text;
        }

        // Each call counts as one line whatever its text holds: calls 0 to 14 go left, 15 to 29 go
        // to the middle, and every later call goes right, with no limit on the right column.
        _textLineCounter++;
        _lastTextLine = text;
    }


    static SummaryPopout()
    {
        // Lists the out-of-combat stats shown as percentages; it runs once before the class is
        // first used, so the list is ready before any UpdateInfo.
        var outOfCombatStatsInPercent = new List<OutOfCombatStat>();
        outOfCombatStatsInPercent.Add(OutOfCombatStat.battleGoldGained);
        outOfCombatStatsInPercent.Add(OutOfCombatStat.battleExpGained);
        outOfCombatStatsInPercent.Add(OutOfCombatStat.extraLootGained);
        outOfCombatStatsInPercent.Add(OutOfCombatStat.veteranChanceIncrease);
        outOfCombatStatsInPercent.Add(OutOfCombatStat.battleMythrilGained);
        outOfCombatStatsInPercent.Add(OutOfCombatStat.forgeMythrilGained);
        outOfCombatStatsInPercent.Add(OutOfCombatStat.tavernBeerGained);
        outOfCombatStatsInPercent.Add(OutOfCombatStat.trasureChanceIncrease);
        outOfCombatStatsInPercent.Add(OutOfCombatStat.chieftainChanceIncrease);
        outOfCombatStatsInPercent.Add(OutOfCombatStat.potionChanceIncrease);

        OUT_OF_COMBAT_STATS_IN_PERCENTAGE = outOfCombatStatsInPercent;
    }
}
