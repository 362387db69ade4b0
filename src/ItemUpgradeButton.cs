/*
 * Buys the next shop tier with gold and shows what that upgrade brings. UpdateCostText caches the
 * cost for the current tier in _upgradeCost and on the cost label, and also rebuilds the tooltip;
 * it runs at Start and after every upgrade. Click and hotkey both try to pay the cost. On success
 * UpgradeShop raises the tier, reports it to online stats and refreshes the cost, UI and card
 * offer; on failure an info message says gold is short. The tooltip lists items newly unlocked at
 * the next tier and the per-rarity odds with their change.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using OPS.AntiCheat.Field;

public class ItemUpgradeButton : IconButton
{
    public UIManagerEventScene uIManager;
    public RerollButton rerollButton;
    public TMP_Text upgradeCostText;

    /// <summary>
    /// Set only by UpdateCostText. CreateTooltipText reads it, so the cost shown in the tooltip is
    /// stale until that method runs.
    /// </summary>
    private int _upgradeCost;


    private void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        base.Start();
        UpdateCostText();
    }

    private void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (SceneControlManager.Instance.GetNumberOfCurrentScenes() > 1)
        {
            return;
        }

        base.Update();
    }

    public override void SymbolClicked()
    {
        // Only a successful payment leads to the upgrade; otherwise the not-enough-gold message is
        // shown on this object.
        if (MainManager.Instance.ReduceGold(GetNextShopTierCost()))
        {
            UpgradeShop();

            // Under gamepad control the tooltip is not reshown after buying, and the hotkey path
            // never shows it.
            if (MainManager.CurrentControlScheme != Common.EControlScheme.Gamepad)
            {
                ShowTooltip();
            }
        }
        else
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_GOLD", gameObject);
        }
    }

    /// <summary>
    /// Public wrapper around ShowTooltip.
    /// </summary>
    public void DisplayTooltip()
    {
        ShowTooltip();
    }

    protected override void HotkeyPressed()
    {
        if (MainManager.Instance.ReduceGold(GetNextShopTierCost()))
        {
            UpgradeShop();
        }
        else
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_GOLD", gameObject);
        }
    }

    private void UpgradeShop()
    {
        SoundManager.Instance.PlaySound("buy", false, .8f, 1.2f);
        // The tier is raised before UpdateCostText, so the new cost and tooltip describe the next
        // upgrade rather than the one just bought.
        MainManager.Instance.shopTier++;
        MainManager.PlatformHandler.UpdateOnlineStats("maxShopTier", (int)MainManager.Instance.shopTier);
        UpdateCostText();
        uIManager.UpdateUI(false);
        // The reroll is requested with an argument of 0, after the UI refresh.
        rerollButton.ReduceGoldAndReroll(0);
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = "<align=center><size=125%>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "shop tier") + ": <color=#40c4ffff>" + MainManager.Instance.shopTier.ToString() + "</color>\n";
        _tooltipText += LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "EventScene/Canvas/PopoutContainer/ShopInfoPopout/UpgradeButton/ButtonText (TMP)") + "</size>\n\n";
        string gold = _upgradeCost.ToString("0");
        _tooltipText += string.Format(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "gold cost"), gold) + "</align><align=left>\n";

        List<string> itemList = ItemHelpers.Instance.GetAvailableItemList(MainManager.Instance.shopTier, false, true);
        // Except yields the items present at the next tier but not at the current one, without
        // duplicates; each line shows the item and the biome CheckItemBiome assigns to it.
        List<string> unlocksList = ItemHelpers.Instance.GetAvailableItemList(MainManager.Instance.shopTier + 1, false, true).Except(itemList).ToList();
        MainManager.Biome biome = MainManager.Biome.Basic;

        if (unlocksList.Count > 0)
        {
            _tooltipText += "\n" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "unlocks") + ":\n<color=green><indent=20>";

            foreach (string item in unlocksList)
            {
                _tooltipText += LocalizationManager.Instance.GetLocalizedString("Items", item) + " (";
                biome = ItemHelpers.Instance.CheckItemBiome(item);
                _tooltipText += LocalizationManager.Instance.GetLocalizedString("Battle Preparation", biome.ToString()) + ")\n";
            }

            _tooltipText += "</color>";
        }

        // The rarity table always follows, whether or not anything unlocks.
        _tooltipText += "</indent>\n" + GetRarityChances();
    }

    private void UpdateCostText()
    {
        _upgradeCost = GetNextShopTierCost();

        string cost = UIHelpers.NumberToDisplayString(_upgradeCost);
        upgradeCostText.text = cost;

        CreateTooltipText();
    }

    public int GetNextShopTierCost()
    {
        int currentTier = MainManager.Instance.shopTier;

        // Tiers 1 to 4 use fixed costs.
        if (currentTier == 1)
        {
            return 800;
        }

        if (currentTier == 2)
        {
            return 1200;
        }

        if (currentTier == 3)
        {
            return 2000;
        }

        if (currentTier == 4)
        {
            return 3500;
        }

        // The curve is truncated to an integer before multiplying, so later costs are whole
        // thousands. Tier 5 gives 7^1.8 ≈ 33.2 - 30 + 3 ≈ 6.2, so 6000; tier 6 gives 8^1.8 ≈ 42.2
        // - 35 + 3 ≈ 10.2, so 10000.
        return (int)(Mathf.Pow(currentTier + 2, 1.8f) - 5 * (currentTier + 1) + 3) * 1000;
    }

    private string GetRarityChances()
    {
        string chances = "";
        // The rarity values are treated as cumulative, each being the chance of that rarity or
        // better. Each rarity's own share is therefore its value minus the next rarity's, and
        // mythic stands alone. For example, good 40 and rare 15 give a good share of 25.
        Dictionary<string, float> currentChances = ItemHelpers.Instance.GetRarityChanceForShopTier(MainManager.Instance.shopTier);
        Dictionary<string, float> upgradedChances = ItemHelpers.Instance.GetRarityChanceForShopTier(MainManager.Instance.shopTier + 1);
        Dictionary<string, string> rarityIncrease = new Dictionary<string, string>();

        Dictionary<string, float> currentPercentages = new Dictionary<string, float>()
        {
            { "good", currentChances["good"] - currentChances["rare"]},
            { "rare", currentChances["rare"] - currentChances["epic"]},
            { "epic", currentChances["epic"] - currentChances["legendary"]},
            { "legendary", currentChances["legendary"] - currentChances["mythic"]},
            { "mythic", currentChances["mythic"]}
        };

        Dictionary<string, float> upgradedPercentages = new Dictionary<string, float>()
        {
            { "good", upgradedChances["good"] - upgradedChances["rare"]},
            { "rare", upgradedChances["rare"] - upgradedChances["epic"]},
            { "epic", upgradedChances["epic"] - upgradedChances["legendary"]},
            { "legendary", upgradedChances["legendary"] - upgradedChances["mythic"]},
            { "mythic", upgradedChances["mythic"]}
        };

        foreach (var rarity in currentPercentages)
        {
            float dif = upgradedPercentages[rarity.Key] - rarity.Value;
            string res;

            // Non-negative differences get an explicit plus; negative ones already carry the minus
            // from formatting.
            if (dif >= 0f)
            {
                res = "(+" + dif.ToString("0.00") + "%)";
            }
            else
            {
                res = "(" + dif.ToString("0.00") + "%)";
            }

            rarityIncrease.Add(rarity.Key, res);
        }

        chances = LocalizationManager.Instance.GetLocalizedString("Items", "normal") + ":<indent=120>";
        // Normal items take what the good-or-better chance leaves, so good at 40 shows 60.00%. The
        // bracket prefixes a minus to the rise in that chance, so good going from 40 to 45 shows
        // "(-5.00%)".
        chances += (100f - currentChances["good"]).ToString("0.00") + "% (-" + (upgradedChances["good"] - currentChances["good"]).ToString("0.00") + "%)</indent>\n";

        // Every rarity line follows the same pattern: colour, localised name, indent, current
        // share, and its change at the next tier.
        chances += "<color=" + ItemHelpers.Instance.GetRarityColorHex("good") + ">";
        chances += LocalizationManager.Instance.GetLocalizedString("Items", "good") + ":<indent=120>";
        chances += currentPercentages["good"].ToString("0.00") + "% " + rarityIncrease["good"] + "</color></indent>\n";

        chances += "<color=" + ItemHelpers.Instance.GetRarityColorHex("rare") + ">";
        chances += LocalizationManager.Instance.GetLocalizedString("Items", "rare") + ":<indent=120>";
        chances += currentPercentages["rare"].ToString("0.00") + "% " + rarityIncrease["rare"] + "</color></indent>\n";

        chances += "<color=" + ItemHelpers.Instance.GetRarityColorHex("epic") + ">";
        chances += LocalizationManager.Instance.GetLocalizedString("Items", "epic") + ":<indent=120>";
        chances += currentPercentages["epic"].ToString("0.00") + "% " + rarityIncrease["epic"] + "</color></indent>\n";

        chances += "<color=" + ItemHelpers.Instance.GetRarityColorHex("legendary") + ">";
        chances += LocalizationManager.Instance.GetLocalizedString("Items", "legendary") + ":<indent=120>";
        chances += currentPercentages["legendary"].ToString("0.00") + "% " + rarityIncrease["legendary"] + "</color></indent>\n";

        chances += "<color=" + ItemHelpers.Instance.GetRarityColorHex("mythic") + ">";
        chances += LocalizationManager.Instance.GetLocalizedString("Items", "mythic") + ":<indent=120>";
        chances += currentPercentages["mythic"].ToString("0.00") + "% " + rarityIncrease["mythic"] + "</color></indent>\n";

        return chances;
    }
}
