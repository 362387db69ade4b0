/*
 * Builds rich-text content for a battle-results tooltip and shows it. One layout summarizes a
 * dwarf's whole battle; the other breaks a single stat bar down into its sources. Awake fills a
 * cache of localized labels and hides the object, so a Generate call must come after Awake, and
 * each Generate call replaces the text and reactivates the object. Both layouts read the dwarf
 * item's battleStats dictionary by fixed keys. They also scan it for keys with a ten-character
 * prefix and strip that prefix to get a name to localize. Rows built from these scans are sorted
 * by a numeric weight, largest first, before they are appended.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using OPS.AntiCheat.Field;

public class TooltipStats : FindableBaseTooltip {

    /// <summary>
    /// First TMP_Text found under this object, set in Awake; both Generate methods write their
    /// whole result into it, replacing any earlier text.
    /// </summary>
    private TMP_Text tooltipText;

    protected override void Awake() {
        base.Awake();
        
        tooltipText = GetComponentInChildren<TMP_Text>();

        // Labels are looked up once here and read later by the left-hand key. Several entries map
        // to a different lookup key, such as "BATTLERUNE" or "CAUSE_OF_DEATH", so code must use
        // the cache key, not the table key. Dictionary.Add throws on a repeated key, so each key
        // can be added only once.
        _localizedStrings.Add("fallen", LocalizationManager.Instance.GetLocalizedString("Battle Results", "fallen"));
        _localizedStrings.Add("revived", LocalizationManager.Instance.GetLocalizedString("Battle Results", "revived"));
        _localizedStrings.Add("level", LocalizationManager.Instance.GetLocalizedString("Battle Results", "level"));
        _localizedStrings.Add("dps", LocalizationManager.Instance.GetLocalizedString("Battle Results", "dps"));
        _localizedStrings.Add("damage dealt", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage dealt"));
        _localizedStrings.Add("damage received", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage received"));
        _localizedStrings.Add("healing done", LocalizationManager.Instance.GetLocalizedString("Battle Results", "healing done"));
        _localizedStrings.Add("kills", LocalizationManager.Instance.GetLocalizedString("Battle Results", "kills"));
        _localizedStrings.Add("damage", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage"));
        _localizedStrings.Add("total", LocalizationManager.Instance.GetLocalizedString("Battle Results", "total"));
        _localizedStrings.Add("basic attack", LocalizationManager.Instance.GetLocalizedString("Battle Results", "basic attack"));
        _localizedStrings.Add("ultimate", LocalizationManager.Instance.GetLocalizedString("Battle Results", "ultimate"));
        _localizedStrings.Add("battlerune", LocalizationManager.Instance.GetLocalizedString("Battle Results", "BATTLERUNE"));
        _localizedStrings.Add("artifact", LocalizationManager.Instance.GetLocalizedString("Battle Results", "ARTIFACT"));
        _localizedStrings.Add("rune", LocalizationManager.Instance.GetLocalizedString("Battle Results", "RUNE"));
        _localizedStrings.Add("other", LocalizationManager.Instance.GetLocalizedString("Battle Results", "OTHER"));
        _localizedStrings.Add("damage over time", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage over time"));
        _localizedStrings.Add("damage reflected", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage reflected"));
        _localizedStrings.Add("defense", LocalizationManager.Instance.GetLocalizedString("Battle Results", "defense"));
        _localizedStrings.Add("damage taken", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage taken"));
        _localizedStrings.Add("damage reduced", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage reduced"));
        _localizedStrings.Add("damage dodged", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage dodged"));
        _localizedStrings.Add("damage blocked", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage blocked"));
        _localizedStrings.Add("support", LocalizationManager.Instance.GetLocalizedString("Battle Results", "support"));
        _localizedStrings.Add("basic heal", LocalizationManager.Instance.GetLocalizedString("Battle Results", "basic heal"));
        _localizedStrings.Add("ultimate heal", LocalizationManager.Instance.GetLocalizedString("Battle Results", "ultimate heal"));
        _localizedStrings.Add("shield", LocalizationManager.Instance.GetLocalizedString("Battle Results", "shield"));
        _localizedStrings.Add("regenerated health", LocalizationManager.Instance.GetLocalizedString("Battle Results", "regenerated health"));
        _localizedStrings.Add("cause of death", LocalizationManager.Instance.GetLocalizedString("Battle Results", "CAUSE_OF_DEATH"));
        _localizedStrings.Add("DEBUFFS_APPLIED", LocalizationManager.Instance.GetLocalizedString("Battle Results", "DEBUFFS_APPLIED"));

        // Starts hidden; only GenerateDwarfTooltip and GenerateBarTooltip make it visible again.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds the per-dwarf summary: a coloured header with name, profession and main attributes,
    /// an optional fallen or revived line with its time, the level with level-ups, any stat gains,
    /// five battle totals and, if a death was recorded, its cause. battleStats must hold
    /// "levelUps", "damageDealt", "damageReceived", "healDone" and "kills", because the dictionary
    /// indexer throws on a missing key.
    /// </summary>
    public void GenerateDwarfTooltip(DwarfItem dwarfItem) {

        Dictionary<string, double> battleStats = dwarfItem.battleStats;

        // set player info
        string headerFormat = "<color=#add8e6ff><line-height=90%><size=125%><b>{0}</b></size>";
        // The profession value's ToString result is used as the key into the "Classes and Stats"
        // table.
        string profession = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", dwarfItem.dwarf.GetProfession().ToString());

        if (dwarfItem.battleDeath != null) {
            // A recorded death carries "timeOfDeath" as a string of whole seconds; a value that is
            // not an integer makes int.Parse throw.
            int timeOfDeath = int.Parse(dwarfItem.battleDeath["timeOfDeath"]);
            int deathMinutes = Mathf.FloorToInt(timeOfDeath / 60f);
            int deathSeconds = timeOfDeath % 60;
            // Worked example: 125 seconds gives FloorToInt(125 / 60f) = 2 and 125 % 60 = 5, shown
            // as "2:05" because of the "00" padding.
            string deathTime = $"{deathMinutes}:{deathSeconds.ToString("00")}";

            // A recorded death shows the red fallen line, or else the green revived line; if
            // neither flag is set, no status line appears, but the cause of death is still printed
            // below.
            if (dwarfItem.dwarf.hasFallen) {
                headerFormat += "\n<color=red>" + _localizedStrings["fallen"] + " (" + deathTime + ")</color>";
            } else if (dwarfItem.dwarf.wasRevived) {
                headerFormat += "\n<color=green>" + _localizedStrings["revived"] + " (" + deathTime + ")</color>";
            }
        }

        // The death line is spliced into the format string before the closing tags, so it sits
        // between the name and the profession line; {1} and {2} are then filled by string.Format.
        headerFormat += "\n</line-height><size=80%>{1} - {2}</size></color>\n";
        string mainText = string.Format(headerFormat,
            dwarfItem.dwarf.name,
            profession,
            GetMainAttributeDisplay(dwarfItem.dwarf));

        // Shows the current level plus the level-ups gained in this battle, for example "Level: 12
        // (+2)".
        mainText += _localizedStrings["level"] + ": " + dwarfItem.dwarf.level + " (+" + battleStats["levelUps"] + ")\n\n";
        mainText += "<align=left>";

        // add stat increases
        var statIncreases = DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(dwarfItem.dwarf, battleStats, false);
        // The green block opens whenever the dictionary has entries, but only non-zero gains get a
        // row; each row pairs the localized stat name with the value at indent 120.
        if (statIncreases.Count > 0) {
            mainText += "<color=green>";
            foreach (var statIncrease in statIncreases) {
                if (statIncrease.Value != 0) {
                    mainText += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", statIncrease.Key.ToString());
                    mainText += ":<indent=120>+" + statIncrease.Value + "</indent>\n";
                }
            }
            mainText += "</color>\n";
        }

        double damageLastBattle = battleStats["damageDealt"];
        // DPS is total damage divided by MainManager's last battle time, for example 6000 damage
        // over 120 gives 50.
        double displayDps = damageLastBattle / MainManager.Instance.lastBattleTime;
        string dpsText = NumberToDisplayString(displayDps);

        // Kills are highlighted in yellow bold; all five totals put their values at indent 150 and
        // pass through the shared number formatter.
        mainText += "<color=yellow><b>" + _localizedStrings["kills"] + ":<indent=150>" + NumberToDisplayString(battleStats["kills"]) + "</indent></b></color>\n";
        mainText += _localizedStrings["dps"] + ":<indent=150>" + dpsText + "</indent>\n";
        mainText += _localizedStrings["damage dealt"] + ":<indent=150>" + NumberToDisplayString(battleStats["damageDealt"]) + "</indent>\n";
        mainText += _localizedStrings["damage received"] + ":<indent=150>" + NumberToDisplayString(battleStats["damageReceived"]) + "</indent>\n";
        // The last total has no trailing newline, so the cause-of-death block starts its own blank
        // line.
        mainText += _localizedStrings["healing done"] + ":<indent=150>" + NumberToDisplayString(battleStats["healDone"]) + "</indent>";

        if (dwarfItem.battleDeath != null) {
            // The stored cause of death is appended as it is, without a lookup here.
            mainText += "\n\n<color=red>" + _localizedStrings["cause of death"] + ":</color>\n" + dwarfItem.battleDeath["causeOfDeath"];
        }

        tooltipText.text = mainText;

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Thin wrapper, so every number in both layouts goes through UIHelpers' formatting.
    /// </summary>
    string NumberToDisplayString(double number) {
        return UIHelpers.NumberToDisplayString(number);
    }

    /// <summary>
    /// Generate the tooltip for the stat bars on the result view
    /// </summary>
    public void GenerateBarTooltip(string statToDisplay, DwarfItem dwarfItem) {

        string mainText = "";

        // Each known case writes a coloured headline with its total, switches to left alignment
        // and then adds rows. An unknown key is only logged, and the tooltip is still shown with
        // empty text.
        switch (statToDisplay) {
            case "debuffsApplied":
                // The count is cast to long before formatting, so any fractional part is
                // truncated.
                long debuffsApplied = (long)dwarfItem.battleStats["debuffsApplied"];
                mainText += "<size=110%><color=red>" + _localizedStrings["DEBUFFS_APPLIED"] + ": " + NumberToDisplayString(debuffsApplied) + "</color></size>\n";
                mainText += "<align=left>";

                var debuffRows = new List<(int, string)>();
                foreach (var stat in dwarfItem.battleStats) {
                    // Keys starting with "debuf1337 " hold one count per debuff; Substring(10)
                    // removes that ten-character prefix, leaving the stat name to localize.
                    if (stat.Key.StartsWith("debuf1337 ")) {
                        string solvedStatName = stat.Key.Substring(10);
                        string statName = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", solvedStatName);

                        // The sort weight is the count truncated to int; OrderByDescending is
                        // stable, so equal weights keep the dictionary's enumeration order.
                        debuffRows.Add(((int)stat.Value, statName + ":<indent=150>" + NumberToDisplayString(stat.Value) + "</indent>\n"));
                    }
                }

                foreach (var row in debuffRows.OrderByDescending(x => x.Item1).ToList()) {
                    mainText += row.Item2;
                }
                break;
            case "damageDealt":
                double damageDealt = dwarfItem.battleStats["damageDealt"];
                mainText += "<size=110%><color=#ffff00ff>" + _localizedStrings["damage"] + ": " + NumberToDisplayString(damageDealt) + "</color></size>\n";
                mainText += "<align=left>";

                // A total below 1 shows only the headline, which also keeps the share divisions
                // below away from a zero divisor.
                if (damageDealt < 1) {
                    break;
                }

                // share, sharePercent and damageRows are declared in this case but reused by later
                // cases. This is legal because all switch sections share one scope, so removing or
                // moving these declarations breaks the later cases.
                double share;
                string sharePercent;

                var damageRows = new List<(double, string)>();

                if (dwarfItem.battleStats["damageAutoAttack"] > 0) {
                    share = dwarfItem.battleStats["damageAutoAttack"] / damageDealt;
                    // The share is truncated, not rounded: 299 of 1000 gives 0.299 and shows "
                    // (29%)", so the listed percentages can add up to less than 100.
                    sharePercent = $" ({(int)(share * 100)}%)";
                    damageRows.Add((share, _localizedStrings["basic attack"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["damageAutoAttack"]) + sharePercent + "</indent>\n"));
                }
                if (dwarfItem.battleStats["damageUltimate"] > 0) {
                    share = dwarfItem.battleStats["damageUltimate"] / damageDealt;
                    sharePercent = $" ({(int)(share * 100)}%)";
                    damageRows.Add((share, _localizedStrings["ultimate"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["damageUltimate"]) + sharePercent + "</indent>\n"));
                }
                if (dwarfItem.battleStats["damageBattlerune"] > 0) {
                    share = dwarfItem.battleStats["damageBattlerune"] / damageDealt;
                    sharePercent = $" ({(int)(share * 100)}%)";
                    damageRows.Add((share, _localizedStrings["battlerune"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["damageBattlerune"]) + sharePercent + "</indent>\n"));
                }
                // Keys starting with "addDS1337 " add one row per extra damage source, each with
                // its share of total damage dealt.
                foreach (var stat in dwarfItem.battleStats) {
                    if (stat.Key.StartsWith("addDS1337 ")) {
                        string solvedStatName = stat.Key.Substring(10);

                        // The name is searched across six localization tables; a result of exactly
                        // "other" is swapped for the cached localized label.
                        string statName = LocalizationManager.Instance.SearchLocalizedString(solvedStatName, new List<string>() { "Artifacts", "Classes and Stats", "Runes", "Battle Results", "Ultimates and Passives", "Items" });
                        if (statName == "other") {
                            statName = _localizedStrings["other"];
                        }
                        // Everything from the first '(' on is cut and the rest trimmed, so "Name
                        // (note)" becomes "Name"; a name that starts with '(' becomes empty.
                        int parenIndex = statName.IndexOf('(');
                        if (parenIndex >= 0) {
                            statName = statName.Substring(0, parenIndex).Trim();
                        }

                        share = stat.Value / damageDealt;
                        sharePercent = $" ({(int)(share * 100)}%)";
                        damageRows.Add((share, statName + ":<indent=150>" + NumberToDisplayString(stat.Value) + sharePercent + "</indent>\n"));
                    }
                }

                // Rows appear largest share first, whether they come from the fixed keys or from
                // the prefixed scan.
                foreach (var row in damageRows.OrderByDescending(x => x.Item1).ToList()) {
                    mainText += row.Item2;
                }
                break;
            case "damageReceived":
                // The headline uses the "defense" label but shows the damageReceived total.
                mainText += "<size=110%><color=#ff8000ff>" + _localizedStrings["defense"] + ": " + NumberToDisplayString(dwarfItem.battleStats["damageReceived"]) + "</color></size>\n";
                mainText += "<align=left>";

                if (dwarfItem.battleStats["damageReceived"] < 1) {
                    break;
                }

                double damageTaken;
                // Assigns the damageRows list declared in the damageDealt case instead of
                // declaring a new one, since that name is already in the switch's scope.
                damageRows = new List<(double, string)>();

                // The breakdown percentages are relative to defenseTaken, not damageReceived;
                // "defTE1337 " rows are gathered only when defenseTaken is positive, which also
                // keeps the divisor non-zero.
                damageTaken = dwarfItem.battleStats["defenseTaken"];

                if (damageTaken > 0) {
                    mainText += _localizedStrings["damage taken"] + ":<indent=150>" + NumberToDisplayString(damageTaken) + "</indent>\n";

                    foreach (var stat in dwarfItem.battleStats) {
                        if (stat.Key.StartsWith("defTE1337 ")) {
                            string solvedStatName = stat.Key.Substring(10);
                            string statName = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", solvedStatName);

                            share = stat.Value / damageTaken;
                            sharePercent = $" ({(int)(share * 100)}%)";
                            damageRows.Add((share, statName + ":<indent=150>" + NumberToDisplayString(stat.Value) + sharePercent + "</indent>\n"));
                        }
                    }
                }

                if (damageRows.Count > 0) {
                    foreach (var row in damageRows.OrderByDescending(x => x.Item1).ToList()) {
                        // Four leading spaces indent the breakdown rows under the damage taken
                        // line.
                        mainText += "    " + row.Item2;
                    }
                }
                // Reduced, dodged and blocked amounts follow as plain rows without percentages,
                // each only when positive.
                if (dwarfItem.battleStats["defenseReduction"] > 0) {
                    mainText += _localizedStrings["damage reduced"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["defenseReduction"]) + "</indent>\n";
                }
                if (dwarfItem.battleStats["defenseDodged"] > 0) {
                    mainText += _localizedStrings["damage dodged"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["defenseDodged"]) + "</indent>\n";
                }
                if (dwarfItem.battleStats["defenseBlocked"] > 0) {
                    mainText += _localizedStrings["damage blocked"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["defenseBlocked"]) + "</indent>\n";
                }
                break;
            case "healDone":
                // Follows the damage-dealt layout: heals and shields appear as shares of healDone,
                // followed by extra sources from "addSS1337 " keys.
                double healDone = dwarfItem.battleStats["healDone"];
                mainText += "<size=110%><color=#00bc00ff>" + _localizedStrings["support"] + ": " + NumberToDisplayString(healDone) + "</color></size>\n";
                mainText += "<align=left>";

                if (healDone < 1) {
                    break;
                }

                var supportRows = new List<(double, string)>();

                if (dwarfItem.battleStats["supportHealAutoAttack"] > 0) {
                    share = dwarfItem.battleStats["supportHealAutoAttack"] / healDone;
                    sharePercent = $" ({(int)(share * 100)}%)";
                    supportRows.Add((share, _localizedStrings["basic heal"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["supportHealAutoAttack"]) + sharePercent + "</indent>\n"));
                }
                if (dwarfItem.battleStats["supportHealUltimate"] > 0) {
                    share = dwarfItem.battleStats["supportHealUltimate"] / healDone;
                    sharePercent = $" ({(int)(share * 100)}%)";
                    supportRows.Add((share, _localizedStrings["ultimate heal"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["supportHealUltimate"]) + sharePercent + "</indent>\n"));
                }
                if (dwarfItem.battleStats["supportShield"] > 0) {
                    share = dwarfItem.battleStats["supportShield"] / healDone;
                    sharePercent = $" ({(int)(share * 100)}%)";
                    supportRows.Add((share, _localizedStrings["shield"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["supportShield"]) + sharePercent + "</indent>\n"));
                }
                foreach (var stat in dwarfItem.battleStats) {
                    if (stat.Key.StartsWith("addSS1337 ")) {
                        string solvedStatName = stat.Key.Substring(10);
                        string statName = LocalizationManager.Instance.SearchLocalizedString(solvedStatName, new List<string>() { "Artifacts", "Classes and Stats", "Runes", "Battle Results", "Ultimates and Passives", "Items" });
                        // Unlike the damage rows, names here keep any part in parentheses.
                        if (statName == "other") {
                            statName = _localizedStrings["other"];
                        }

                        share = stat.Value / healDone;
                        sharePercent = $" ({(int)(share * 100)}%)";
                        supportRows.Add((share, statName + ":<indent=150>" + NumberToDisplayString(stat.Value) + sharePercent + "</indent>\n"));
                    }
                }

                foreach (var row in supportRows.OrderByDescending(x => x.Item1).ToList()) {
                    mainText += row.Item2;
                }
                break;
            default:
                Debug.Log("unknown statToDisplay: " + statToDisplay);
                break;
        }
        // The text is replaced and the tooltip shown even when mainText is empty.
        tooltipText.text = mainText;

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Joins the localized short names of the dwarf's main attributes with ", ": two attributes
    /// give "A, B", and none gives an empty string. AttributesToShort must contain each returned
    /// stat, or its indexer throws.
    /// </summary>
    private string GetMainAttributeDisplay(Dwarf dwarf) {
        string display = "";
        string dispAttribute = "";
        int iter = 0;
        foreach (MainStat mainStat in dwarf.GetMainAttributes()) {
            if (iter > 0) {
                display += ", ";
            }
            dispAttribute = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", DwarfDatabase.AttributesToShort[mainStat]);
            display += dispAttribute;
            iter++;
        }
        return display;
    }

    /// <summary>
    /// Cache from internal key to localized label, filled only in Awake; the field initializer runs
    /// before Awake, so the Add calls there have a dictionary to fill.
    /// </summary>
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
}
