/*
 * Forge info tooltip. It caches its localized format strings once in Awake, then fills one TMP
 * text with a disassemble, reforge, mythril or mythril upgrade message. Each Generate method sets
 * the text and activates the object. Awake deactivates it, so it stays hidden until the first
 * Generate call. The mythril upgrade text is chosen by control scheme at Awake, while the combine
 * hint appended to it is chosen by scheme at each call.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TooltipInfoForge : FindableBaseTooltip
{
    /// <summary>
    /// Keys are the names the Generate methods look up. The Controller and Mobile versions of
    /// MULTI_COMBINE_INFO get suffixed keys so they sit beside the Battle Preparation one.
    /// </summary>
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
    private TMP_Text tooltipText;

    protected override void Awake()
    {
        base.Awake();

        tooltipText = GetComponentInChildren<TMP_Text>();

        _localizedStrings.Add("reforge info", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "reforge info"));
        _localizedStrings.Add("disassemble info", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "disassemble info"));
        _localizedStrings.Add("mythril info", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "mythril info"));
        _localizedStrings.Add("MULTI_COMBINE_INFO", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "MULTI_COMBINE_INFO"));
        _localizedStrings.Add("MULTI_COMBINE_INFO_CONTROLLER", LocalizationManager.Instance.GetLocalizedString("Controller", "MULTI_COMBINE_INFO"));
        _localizedStrings.Add("MULTI_COMBINE_INFO_MOBILE", LocalizationManager.Instance.GetLocalizedString("Mobile", "MULTI_COMBINE_INFO"));
        if(MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            _localizedStrings.Add("mythril upgrade info", LocalizationManager.Instance.GetLocalizedString("Switch", "mythril upgrade info"));
        }
        else
        {
            _localizedStrings.Add("mythril upgrade info", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "mythril upgrade info"));
        }

        gameObject.SetActive(false);
    }

    public void GenerateDisassembleTooltip(int mythrilAmount)
    {
        tooltipText.text = string.Format(_localizedStrings["disassemble info"], mythrilAmount);
        gameObject.SetActive(true);
    }

    public void GenerateReforgeTooltip(string rarityHigh, float probability)
    {
        // Wraps the localized rarity name in a TMP color tag using that rarity's hex color; the
        // result fills the first format slot.
        string colorString = "<color=" + ItemHelpers.Instance.GetRarityColorHex(rarityHigh) + ">";
        colorString += LocalizationManager.Instance.GetLocalizedString("Items", rarityHigh) + "</color>";
        // Multiplies by 100 and rounds up, so 0.333 becomes 33.3 and then 34.
        int prob = Mathf.CeilToInt(probability * 100);
        tooltipText.text = string.Format(_localizedStrings["reforge info"], colorString, prob);
        gameObject.SetActive(true);
    }

    public void GenerateMythrilTooltip(string rarity)
    {
        string colorString = "<color=" + ItemHelpers.Instance.GetRarityColorHex(rarity) + ">";
        colorString += LocalizationManager.Instance.GetLocalizedString("Items", rarity) + "</color>";
        tooltipText.text = string.Format(_localizedStrings["mythril info"], colorString);
        gameObject.SetActive(true);
    }

    public void GenerateMythrilUpgradeTooltip(string rarity)
    {
        string colorString = "<color=" + ItemHelpers.Instance.GetRarityColorHex(rarity) + ">";
        colorString += LocalizationManager.Instance.GetLocalizedString("Items", rarity) + "</color>";
        // Mythic rarity gets the plain mythril info text and no combine hint.
        if(rarity == "mythic")
        {
            tooltipText.text = string.Format(_localizedStrings["mythril info"], colorString);
        }
        else
        {
            tooltipText.text = string.Format(_localizedStrings["mythril upgrade info"], colorString);

            string combineInfoString;
            // Picks the combine hint for the current scheme: the controller text for gamepad, the
            // mobile text for touch, and the default for any other scheme.
            switch(MainManager.CurrentControlScheme)
            {
                case Common.EControlScheme.Gamepad:
                    combineInfoString = "MULTI_COMBINE_INFO_CONTROLLER";
                    break;
                case Common.EControlScheme.Touch:
                    combineInfoString = "MULTI_COMBINE_INFO_MOBILE";
                    break;
                default:
                    combineInfoString = "MULTI_COMBINE_INFO";
                    break;
            }

            // Appends the hint after a blank line as smaller, left-aligned, colored text.
            tooltipText.text += "<size=80%><align=left><color=#fadd8cff>" + "\n\n" + _localizedStrings[combineInfoString];
        }
        gameObject.SetActive(true);
    }
}
