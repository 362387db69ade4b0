/*
 * Builds and shows one tooltip for the event scene: reroll cost, ambush info, shop-tier upgrades
 * and advanced-shop info. Awake finds the child text component and caches the localized strings,
 * Start hides the object, and each public Show method rewrites the whole rich-text string before
 * calling UpdateLayoutAndActivate to reveal it. The upgrade tooltip also lists items first
 * unlocked at the next shop tier. Through GetRarityChances it adds a per-rarity table of current
 * chances and their change at the next tier. The shop tier is read from MainManager on every call,
 * not cached.
 */
using System.Collections.Generic;
using System.Linq;
using OPS.AntiCheat.Field;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TooltipInfoEventScene : BaseTooltip
{
    /// <summary>
    /// Set in Awake to the first TMP_Text on this object or its children; every Show method
    /// replaces its text.
    /// </summary>
    private TMP_Text tooltipText;
    // to prevent opening scenes errors, read the strings in awake
    private Dictionary<string, string>  _localizedStrings = new Dictionary<string, string>();
    

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so each key must be added only once here.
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
        _localizedStrings.Add("gold cost", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "gold cost"));
        // The reroll and upgrade titles are looked up under their scene button paths, so they read
        // the same as those button labels.
        _localizedStrings.Add("reroll", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "EventScene/Canvas/Buttons/RerollButton/ButtonText (TMP)"));
        _localizedStrings.Add("upgrade", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "EventScene/Canvas/PopoutContainer/ShopInfoPopout/UpgradeButton/ButtonText (TMP)"));

        _localizedStrings.Add("AMBUSH_INFO", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "AMBUSH_INFO"));
        
        // The control scheme is checked only once, here, so the reroll description keeps whichever
        // section was chosen when Awake ran.
        string sectionName = "Battle Preparation";
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            sectionName = "Switch";
        }
        _localizedStrings.Add("reroll description", LocalizationManager.Instance.GetLocalizedString(sectionName, "reroll description"));
        
    }

    private void Start()
    {
        // Hidden only after Awake has cached everything; each Show method reactivates it through
        // UpdateLayoutAndActivate.
        gameObject.SetActive(false);
    }

    public void ShowRerollInfo(int rerollCost)
    {
        tooltipText.text = "<align=center><size=125%>" + _localizedStrings["reroll"] + "\n\n";
        // The localized gold cost text is used as a string.Format pattern with the cost as
        // argument {0}.
        tooltipText.text += string.Format(_localizedStrings["gold cost"], rerollCost) + "\n\n";
        tooltipText.text += "</size></align><align=left>" + _localizedStrings["reroll description"];

        UpdateLayoutAndActivate();

    }

    public void ShowAmbushInfo()
    {
        tooltipText.text = _localizedStrings["AMBUSH_INFO"];

        UpdateLayoutAndActivate();

    }

    public void ShowUpgradeItemInfo(int upgradeCost)
    {
        // The centered, enlarged header opened here is closed partway through the next two
        // appends.
        tooltipText.text = "<align=center><size=125%>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "shop tier") + ": <color=#40c4ffff>" + MainManager.Instance.shopTier + "</color>\n";
        
        tooltipText.text += _localizedStrings["upgrade"] + "</size>\n\n";
        tooltipText.text += string.Format(_localizedStrings["gold cost"], upgradeCost) + "</align><align=left>" + "\n";

        List<string> currentTierAvailableItems = ItemHelpers.Instance.GetAvailableItemList(MainManager.Instance.shopTier);
        // Except keeps only next-tier items missing from the current tier and drops duplicates:
        // current A,B and next A,B,C give just C.
        List<string> nextTierAvailableItems =
            ItemHelpers.Instance.GetAvailableItemList(MainManager.Instance.shopTier + 1).Except(currentTierAvailableItems).ToList();

        // When the next tier adds nothing, the unlocks heading and green list are left out
        // entirely.
        if (nextTierAvailableItems.Count > 0)
        {
            tooltipText.text += "\n";
            tooltipText.text += _localizedStrings["unlocks"] + ":\n";
            
            tooltipText.text += "<color=green><indent=20>";
            
            foreach (string itemName in nextTierAvailableItems)
            {
                tooltipText.text += LocalizationManager.Instance.GetLocalizedString("Items", itemName);
                tooltipText.text += "\n";
            }
            
            tooltipText.text += "</color>";
        }
        
        tooltipText.text += "</indent>\n";

        tooltipText.text += GetRarityChances();

        UpdateLayoutAndActivate();
    }

    public void ShowAdvancedShopInfo()
    {
        tooltipText.text = _localizedStrings["advanced shop info"];
        UpdateLayoutAndActivate();
    }
    
    /// <summary>
    /// The chances from ItemHelpers are cumulative percentages, each being the chance of that
    /// rarity or better, so each band is a rarity minus the next one up. Normal is the remainder of
    /// 100.
    /// </summary>
    private string GetRarityChances()
    {
        string text = "";

        var curRarityChances = ItemHelpers.Instance.GetRarityChanceForShopTier(MainManager.Instance.shopTier);
        var nextRarityChances = ItemHelpers.Instance.GetRarityChanceForShopTier(MainManager.Instance.shopTier + 1);

        Dictionary<string, string> diffText = new Dictionary<string, string>();

        // With good 40, rare 15, epic 5, legendary 1 and mythic 0.2, the bands are 25, 10, 4, 0.8
        // and 0.2, and normal is 60.
        var curRarityChanceTier = new Dictionary<string, float>
        {
            { "good", curRarityChances["good"] - curRarityChances["rare"] },
            { "rare", curRarityChances["rare"] - curRarityChances["epic"] },
            { "epic", curRarityChances["epic"] - curRarityChances["legendary"] },
            { "legendary", curRarityChances["legendary"] - curRarityChances["mythic"] },
            { "mythic", curRarityChances["mythic"] }
        };

        var nextRarityChanceTier = new Dictionary<string, float>
        {
            { "good", nextRarityChances["good"] - nextRarityChances["rare"] },
            { "rare", nextRarityChances["rare"] - nextRarityChances["epic"] },
            { "epic", nextRarityChances["epic"] - nextRarityChances["legendary"] },
            { "legendary", nextRarityChances["legendary"] - nextRarityChances["mythic"] },
            { "mythic", nextRarityChances["mythic"] }
        };
        
        // Each band's change is next tier minus current tier, keyed by rarity for the rows built
        // below.
        foreach (var curDiff in curRarityChanceTier)
        {
            float diff = nextRarityChanceTier[curDiff.Key] - curDiff.Value;
            string diffString;
            // Zero and positive changes get an explicit plus sign; negative ones already carry a
            // minus from ToString.
            if (diff >= 0f)
            {
                diffString = "(+" + diff.ToString("0.00") + "%)";
            } else
            {
                diffString = "(" + diff.ToString("0.00") + "%)";
            }
            diffText.Add(curDiff.Key, diffString);
        }

        text = LocalizationManager.Instance.GetLocalizedString("Items", "normal") + ":<indent=120>";
        // Normal's change is the cumulative good increase shown after a minus: good going from 40
        // to 45 prints 60.00% (-5.00%).
        text += (100f - curRarityChances["good"]).ToString("0.00") + "% (-" + (nextRarityChances["good"] - curRarityChances["good"]).ToString("0.00") + "%)</indent>\n";
        text += "<color=" + ItemHelpers.Instance.GetRarityColorHex("good") + ">";
        text += LocalizationManager.Instance.GetLocalizedString("Items", "good") + ":<indent=120>";
        text += curRarityChanceTier["good"].ToString("0.00") + "% " + diffText["good"] + "</color></indent>\n";
        text += "<color=" + ItemHelpers.Instance.GetRarityColorHex("rare") + ">";
        text += LocalizationManager.Instance.GetLocalizedString("Items", "rare") + ":<indent=120>";
        text += curRarityChanceTier["rare"].ToString("0.00") + "% " + diffText["rare"] + "</color></indent>\n";
        text += "<color=" + ItemHelpers.Instance.GetRarityColorHex("epic") + ">";
        text += LocalizationManager.Instance.GetLocalizedString("Items", "epic") + ":<indent=120>";
        text += curRarityChanceTier["epic"].ToString("0.00") + "% " + diffText["epic"] + "</color></indent>\n";
        text += "<color=" + ItemHelpers.Instance.GetRarityColorHex("legendary") + ">";
        text += LocalizationManager.Instance.GetLocalizedString("Items", "legendary") + ":<indent=120>";
        text += curRarityChanceTier["legendary"].ToString("0.00") + "% " + diffText["legendary"] + "</color></indent>\n";
        text += "<color=" + ItemHelpers.Instance.GetRarityColorHex("mythic") + ">";
        text += LocalizationManager.Instance.GetLocalizedString("Items", "mythic") + ":<indent=120>";
        text += curRarityChanceTier["mythic"].ToString("0.00") + "% " + diffText["mythic"] + "</color></indent>\n";
        
        return text;
    }

    /// <summary>
    /// The object is activated before the forced rebuild so the layout resizes to the new text at
    /// once, on an active hierarchy.
    /// </summary>
    private void UpdateLayoutAndActivate()
    {
        gameObject.SetActive(true);
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }
}
