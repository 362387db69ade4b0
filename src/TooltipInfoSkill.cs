/*
 * Builds a rich-text tooltip for one skill: a tier-coloured title, then the localized description
 * filled with scaling numbers times the current and max level. When the skill's requirements are
 * unmet, it adds the point threshold and each dependency in green or red. Start subscribes to
 * OnSkillTreeUpdated, caches three localized labels and hides the object. Every successful upgrade
 * then regenerates and shows the tooltip for the upgraded skill.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TooltipInfoSkill : FindableBaseTooltip
{
    private TMP_Text tooltipText;

    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

    public void Start()
    {
        // Relies on SkillTree.Instance having been set in Awake.
        SkillTree.Instance.OnSkillTreeUpdated += (sender, args) => SkillTreeUpdated(sender, args);
        tooltipText = GetComponentInChildren<TMPro.TMP_Text>();

        // Cache strings
        _localizedStrings.Add("requirements", LocalizationManager.Instance.GetLocalizedString("Skill Tree", "requirements"));
        _localizedStrings.Add("total points spent", LocalizationManager.Instance.GetLocalizedString("Skill Tree", "total points spent"));
        _localizedStrings.Add("not in demo", LocalizationManager.Instance.GetLocalizedString("Skill Tree", "not in demo"));

        // Hidden until GenerateTooltip fills the text and reactivates the object.
        gameObject.SetActive(false);
    }

    public void SkillTreeUpdated(object sender, SkillTree.OnSkillTreeUpdatedEventArgs e)
    {
        GenerateTooltip(e.skillName);
    }

    public void GenerateTooltip(SkillTree.SkillName skillName)
    {
        string color = "";
        // A tier outside 0–3 leaves color empty.
        switch (SkillTree.Instance.skills[skillName].tier)
        {
            case 3:
                color = "#ffa500ff"; break; // orange
            case 2:
                color = "#bd94ffff"; break; // purple
            case 1:
                color = "#00bfffff"; break; // blue
            case 0:
                color = "#42dd42ff"; break; // green
        }
        string outString = "<color=" + color + "><size=125%>";

        // Title
        outString += LocalizationManager.Instance.GetLocalizedString("Skill Tree", SkillTree.Instance.skills[skillName].skillNameString) + "</size></color>\n\n<align=left>";

        // Description (current and max)
        var scalingNumbers = SkillDescriptions.SkillScalingNumbers[skillName]; 
        int curString = SkillTree.Instance.skills[skillName].curLevel;
        int maxString = SkillTree.Instance.skills[skillName].maxLevel;
        string description = LocalizationManager.Instance.GetLocalizedString("Skill Tree", SkillTree.Instance.skills[skillName].skillNameString + " description");

        // Each scaling number fills a current/max pair: {0} is n0×cur and {1} is n0×max, then
        // {2}/{3} come from n1, and so on. For example, a number of 2 at level 3 of 5 gives 6 and
        // 10. Any other count, including more than three, appends the description unformatted.
        switch (scalingNumbers.Count)
        {
            case 3:
                outString += string.Format(description, new object[] { scalingNumbers[0] * curString, scalingNumbers[0] * maxString, scalingNumbers[1] * curString, scalingNumbers[1] * maxString, scalingNumbers[2] * curString, scalingNumbers[2] * maxString }); 
                break;
            case 2:
                outString += string.Format(description, new object[] { scalingNumbers[0] * curString, scalingNumbers[0] * maxString, scalingNumbers[1] * curString, scalingNumbers[1] * maxString }); 
                break;
            case 1:
                outString += string.Format(description, new object[] { scalingNumbers[0] * curString, scalingNumbers[0] * maxString }); 
                break;
            default:
                outString += description; 
                break;
        }

        // Requirements
        if (!SkillTree.Instance.RequirementsMet(skillName))
        {
            int required = SkillTree.Instance.GetRequiredInvestedPoints(skillName);
            int invested = SkillTreeManager.Instance.investedSkillPoints;
            outString += "\n\n" + _localizedStrings["requirements"] + ":\n";
            if(invested >= required)
            {
                outString += string.Format("<color=green> - " + _localizedStrings["total points spent"] + ": {0}/{1}</color>\n", invested, required);
            } else
            {
                outString += string.Format("<color=red> - " + _localizedStrings["total points spent"] + ": {0}/{1}</color>\n", invested, required);
            }
            
            Dictionary<SkillTree.SkillName, SkillTree.SkillNodeEntry> skills = SkillTree.Instance.skills;
            if (skills[skillName].dependencies.Count > 0)
            {
                foreach (SkillTree.SkillName dep in skills[skillName].dependencies)
                {
                    string skill = LocalizationManager.Instance.GetLocalizedString("Skill Tree", skills[dep].skillNameString);
                    // Uses the same exact-max rule as RequirementsMet.
                    if (skills[dep].curLevel == skills[dep].maxLevel)
                    {
                        outString += string.Format("<color=green> - {0}</color>\n", skill);
                    }
                    else
                    {
                        outString += string.Format("<color=red> - {0}</color>\n", skill);
                    }
                }
            }
        }

        tooltipText.text = outString;
        gameObject.SetActive(true);
    }
}
