/*
 * Shows a shop tooltip for upgrading, retreating or the advanced shop, using strings cached in
 * Awake and the first child TMP_Text. Start hides the object, and each Show method rewrites the
 * text and activates it, without forcing a layout rebuild. The upgrade text also lists items first
 * unlocked at the next shop tier.
 */
using System.Collections.Generic;
using System.Linq;
using OPS.AntiCheat.Field;
using TMPro;
using UnityEngine;

public class TooltipShopInfo : BaseTooltip
{
    private TMP_Text tooltipText;
    // to prevent opening scenes errors, read the strings in awake
    private Dictionary<string, string>  _localizedStrings = new Dictionary<string, string>();
    

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so each key is added once.
    /// </summary>
    private void Awake()
    {
        tooltipText = GetComponentInChildren<TMP_Text>();
    
        _localizedStrings.Add("upgrade info", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "upgrade info"));
        _localizedStrings.Add("retreat info", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "retreat info"));
        _localizedStrings.Add("advanced shop info", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "advanced shop info"));
        _localizedStrings.Add("upgrade item", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "upgrade item"));
        _localizedStrings.Add("retreat item", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "retreat item"));
        _localizedStrings.Add("unlocks", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "unlocks"));
    }

    public void Start()
    {
        // Hidden after Awake's caching; any Show method makes it visible again.
        gameObject.SetActive(false);
    }

    public void ShowUpgradeInfo()
    {
        tooltipText.text = "<align=center><size=125%>" + _localizedStrings["upgrade item"] + "</size>\n\n";
        tooltipText.text += "<align=left>" + _localizedStrings["upgrade info"];
        
        // The shop tier is read live, so the unlocks list always reflects the current tier.
        List<string> currentTierAvailableItems = ItemHelpers.Instance.GetAvailableItemList(MainManager.Instance.shopTier);
        List<string> nextTierAvailableItems =
            ItemHelpers.Instance.GetAvailableItemList(MainManager.Instance.shopTier + 1).Except(currentTierAvailableItems).ToList();

        // With nothing new to unlock, only the title and upgrade text are shown.
        if (nextTierAvailableItems.Count > 0)
        {
            tooltipText.text += "\n\n";
            tooltipText.text += _localizedStrings["unlocks"] + ":\n";
            
            tooltipText.text += "<color=green><indent=20>";
            
            foreach (string itemName in nextTierAvailableItems)
            {
                tooltipText.text += LocalizationManager.Instance.GetLocalizedString("Items", itemName);
                tooltipText.text += "\n";
            }
            
            tooltipText.text += "</color>";
        }
        
        gameObject.SetActive(true);
    }

    public void ShowRetreatInfo()
    {
        tooltipText.text = "<align=center><size=125%>" + _localizedStrings["retreat item"] + "</size>\n\n";
        tooltipText.text += "<align=left>" + _localizedStrings["retreat info"];

        gameObject.SetActive(true);
    }

    public void ShowAdvancedShopInfo()
    {
        tooltipText.text = _localizedStrings["advanced shop info"];

        gameObject.SetActive(true);
    }
}
