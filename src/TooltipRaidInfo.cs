using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Tooltip of a raid boss passive: the passive's name as title and its description, both from the
/// raid table, with the scaling numbers filled into the description's placeholders in order.
/// </summary>
public class TooltipRaidInfo : BaseTooltip
{
    private TMP_Text _tooltipTitle;
    private TMP_Text _tooltipText;

    private void Awake()
    {
        // Starts hidden; GenerateTooltip shows it. When the tooltip was inactive since its scene
        // loaded, GenerateTooltip wakes it up itself, and it stays shown.
        if (_tooltipText == null)
        {
            FindTexts();
            gameObject.SetActive(false);
        }
    }

    private void FindTexts()
    {
        _tooltipTitle = transform.Find("TooltipTitle").GetComponent<TMP_Text>();
        _tooltipText = transform.Find("TooltipText").GetComponent<TMP_Text>();
    }

    public void GenerateTooltip(string passiveString, List<int> scalingNumbers)
    {
        if (_tooltipText == null)
        {
            FindTexts();
        }

        _tooltipTitle.text = "<b>" + LocalizationManager.Instance.GetLocalizedString("Raid", passiveString) + "</b>";

        string description = LocalizationManager.Instance.GetLocalizedString("Raid", passiveString + " description");
        if (scalingNumbers != null && scalingNumbers.Count > 0)
        {
            // Values in the colour the ability panels give their numbers.
            object[] values = new object[scalingNumbers.Count];
            for (int i = 0; i < scalingNumbers.Count; i++)
            {
                values[i] = "<color=#40c4ffff>" + scalingNumbers[i] + "</color>";
            }
            description = string.Format(description, values);
        }
        _tooltipText.text = description;

        gameObject.SetActive(true);
    }
}
