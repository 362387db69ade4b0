/*
 * Tooltip for formations and professions. Awake caches the localized name and description of every
 * Formation value, the four active formations and two hint strings, then hides the object. Each
 * Generate method rewrites the text with rich-text tags and shows the tooltip. Bonus formation
 * descriptions are format strings: their placeholders get either a formula label or, when a dwarf
 * count is known, a computed value followed by that label. PackOfThieves fills two placeholders,
 * and DarkPact shows a whole number instead of a percentage.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Order -1 runs this Awake ahead of default-order scripts, so the strings are cached and the
/// object hidden before they use it.
/// </summary>
[DefaultExecutionOrder(-1)]
public class TooltipInfoFormation : FindableBaseTooltip
{
    /// <summary>
    /// Keys are enum names and the same names plus " description". Add throws on a repeated key, so
    /// active formation names must differ from Formation names.
    /// </summary>
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
    private TMP_Text tooltipText;

    protected override void Awake()
    {
        base.Awake();

        tooltipText = GetComponentInChildren<TMP_Text>();

        foreach (ClanHelpers.Formation formation in System.Enum.GetValues(typeof(ClanHelpers.Formation)))
        {
            _localizedStrings.Add(formation.ToString(), LocalizationManager.Instance.GetLocalizedString("Battle Preparation", formation.ToString()));

            _localizedStrings.Add(formation.ToString() + " description", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", formation.ToString() + " description"));
        }

        _localizedStrings.Add("FreeForAll", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FreeForAll"));
        _localizedStrings.Add("FreeForAll description", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FreeForAll description"));

        _localizedStrings.Add("StrengthInNumbers", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "StrengthInNumbers"));
        _localizedStrings.Add("StrengthInNumbers description", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "StrengthInNumbers description"));

        _localizedStrings.Add("Phalanx", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "Phalanx"));
        _localizedStrings.Add("Phalanx description", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "Phalanx description"));

        _localizedStrings.Add("HoldTheLine", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "HoldTheLine"));
        _localizedStrings.Add("HoldTheLine description", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "HoldTheLine description"));

        // The hint is chosen once, from the control scheme at Awake; a later scheme change does
        // not update it.
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            _localizedStrings.Add("click to activate", LocalizationManager.Instance.GetLocalizedString("Switch", "click to activate"));
        }
        else
        {
            _localizedStrings.Add("click to activate", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "click to activate"));
        }

        _localizedStrings.Add("BATTLERUNE_INFO", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BATTLERUNE_INFO"));

        // Stays hidden until one of the Generate methods activates it.
        gameObject.SetActive(false);
    }

    public void GenerateBonusFormationTooltip(ClanHelpers.Formation formation)
    {
        tooltipText.text = "<align=center><color=lightblue><size=125%>" + _localizedStrings[formation.ToString()] + "</size></align></color>\n";

        // add string for scaling if there is any
        string scalingString = GetScalingString(formation);
        // An empty scaling string means the formation has no scaling, and the description is used
        // as plain text without string.Format.
        if (scalingString != "")
        {
            if (formation == ClanHelpers.Formation.PackOfThieves)
            {
                // PackOfThieves descriptions take a second placeholder, filled with its second
                // formula label.
                string scalingString2 = UIHelpers.formulaColorString + "[" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", formation.ToString() + " scaling2") + "]</color>";
                tooltipText.text += string.Format(_localizedStrings[formation.ToString() + " description"], scalingString, scalingString2);
            }
            else
            {
                tooltipText.text += string.Format(_localizedStrings[formation.ToString() + " description"], scalingString);
            }
        }
        else
        {
            tooltipText.text += _localizedStrings[formation.ToString() + " description"];
        }

        // Any formation whose enum name contains Battlerune gets the grey battlerune note.
        if (formation.ToString().Contains("Battlerune"))
        {
            tooltipText.text += "\n<color=grey><size=90%>" + _localizedStrings["BATTLERUNE_INFO"] + "</size></color>";
        }

        gameObject.SetActive(true);
    }

    public void GenerateBonusFormationTooltipWithNumbers(ClanHelpers.Formation formation, int dwarfAmount)
    {
        tooltipText.text = "<align=center><color=lightblue><size=125%>" + _localizedStrings[formation.ToString()] + "</size></align></color>\n";

        // add string for scaling if there is any
        float scalingNumber = ClanHelpers.GetScalingNumberForFormation(formation, dwarfAmount);
        // Zero means no scaling, so the raw description is shown.
        if (scalingNumber != 0)
        {
            string scalingString = "";
            if (formation == ClanHelpers.Formation.DarkPact)
            {
                // DarkPact shows the floored value, so 7.8 gives 7; the other formations show a
                // percent with one decimal, so 0.125 gives 12.5%.
                scalingString = Mathf.FloorToInt(scalingNumber).ToString("0");
            }
            else
            {
                scalingString = (scalingNumber * 100).ToString("0.0") + "%";
            }

            if (formation == ClanHelpers.Formation.PackOfThieves)
            {
                string scalingString2 = UIHelpers.blueColorString + scalingString + "</color> " + GetScalingString(formation);
                // The second value is ten times the scaling number, rounded; for example, 0.125
                // gives 1.25, which shows as 1.
                string scalingString3 = UIHelpers.blueColorString + Mathf.RoundToInt((float)scalingNumber * 10f).ToString("0") + "</color> " + UIHelpers.formulaColorString + "[" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", formation.ToString() + " scaling2") + "]</color>";
                tooltipText.text += string.Format(_localizedStrings[formation.ToString() + " description"], scalingString2, scalingString3);
            }
            else
            {
                string scalingString2 = UIHelpers.blueColorString + scalingString + "</color> " + GetScalingString(formation);
                tooltipText.text += string.Format(_localizedStrings[formation.ToString() + " description"], scalingString2);
            }
        }
        else
        {
            tooltipText.text += _localizedStrings[formation.ToString() + " description"];
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// The name and description are looked up by the enum value's name, such as Phalanx, among the
    /// keys cached in Awake; a missing key throws.
    /// </summary>
    public void GenerateActiveFormationTooltip(MainManager.ActiveFormation formation)
    {
        tooltipText.text = "<align=center><color=lightblue><size=125%>" + _localizedStrings[formation.ToString()] + "</size></color>\n";
        tooltipText.text += "<color=grey><size=75%>" + _localizedStrings["click to activate"] + "</size></color></align>\n";
        tooltipText.text += _localizedStrings[formation.ToString() + " description"];

        gameObject.SetActive(true);
    }

    public void GenerateProfessionTooltip(Profession profession)
    {
        // Unlike the formation texts, the profession text is fetched from localization on every
        // call.
        tooltipText.text = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", profession.ToString());

        gameObject.SetActive(true);
    }

    private string GetScalingString(ClanHelpers.Formation formation)
    {
        string scalingString = "";
        // A formation counts as scaling when its scaling number for one dwarf is nonzero.
        if (ClanHelpers.GetScalingNumberForFormation(formation, 1) != 0)
        {
            scalingString = UIHelpers.formulaColorString + "[" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", formation.ToString() + " scaling") + "]</color>";
        }

        return scalingString;
    }
}
