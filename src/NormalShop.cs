/*
 * Shop panel for raising the shop tier and refilling retreat charges. All state lives in
 * MainManager, and every purchase is gated by its ReduceGold. Start fills in the tier info and the
 * retreat bar. ShopUpgrade and BuyRetreat spend gold, change MainManager state, redraw their own
 * part of the panel and then ask the UI manager to refresh. UpdateInfo takes a tier that may
 * differ from the stored one, which lets the preview methods show the next tier's odds and then
 * switch back.
 */
using OPS.AntiCheat.Field;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NormalShop : MonoBehaviour
{
    public TMP_Text titleText;
    public TMP_Text percentagesText1;
    public TMP_Text percentagesText2;
    public TMP_Text upgradeCostText;

    public TMP_Text retreatCostText;
    public TMP_Text shopButtonText;
    public UIManagerEventScene uIManager;

    public GameObject retreatBar;
    private float _maxValue;

    private void Start()
    {
        UpdateInfo((int)MainManager.Instance.shopTier);
        UpdateRetreatItem();
    }

    public void ShopUpgrade()
    {
        // Nothing changes unless ReduceGold succeeds. The tier is raised before UpdateInfo so the
        // title, odds and next cost shown belong to the new tier.
        if (MainManager.Instance.ReduceGold(GetNextShopTierCost()))
        {
            SoundManager.Instance.PlaySound("buy", false, 0.8f, 1.2f);
            MainManager.Instance.shopTier += 1;
            MainManager.PlatformHandler.UpdateOnlineStats("maxShopTier", (int)MainManager.Instance.shopTier);
            UpdateInfo((int)MainManager.Instance.shopTier);
            uIManager.UpdateUI();
        }
    }

    public void BuyRetreat()
    {
        int currentCharges = MainManager.Instance.GetRetreatCharges();
        // Five is the full charge count, the same scale the bar in UpdateRetreatItem is drawn to.
        if (currentCharges >= 5)
        {
            Debug.Log("Charges already full!");
            return;
        }

        Debug.Log("Charges: " + currentCharges);
        // Price grows with the missing charges: with 2 charges and a reroll cost of 100 the refill
        // costs (5 - 2) * 100 = 300, the same figure UpdateRetreatItem shows.
        int priceTag = (5 - currentCharges) * MainManager.Instance.GetCurrentRerollCosts();

        if (MainManager.Instance.ReduceGold(priceTag))
        {
            SoundManager.Instance.PlaySound("buy", false, 0.8f, 1.2f);
            MainManager.Instance.IncreaseRetreatCharges(5);
            UpdateRetreatItem();
            uIManager.UpdateUI();
            shopButtonText.color = Color.white;
        }
    }

    private void UpdateRetreatItem()
    {
        Vector3 scale = retreatBar.transform.localScale;
        int currentCharges = MainManager.Instance.GetRetreatCharges();
        // Each charge fills a fifth of the bar, so 5 charges give an x scale of 1.0 and 0 charges
        // collapse it to nothing.
        float barScale = 0.2f * (float)currentCharges;

        scale.x = barScale;
        retreatBar.transform.localScale = scale;
        retreatCostText.text = "<color=yellow>" + (MainManager.Instance.GetCurrentRerollCosts() * (5 - currentCharges)).ToString() + "</color>";
    }

    public void UpdateInfo(int shopTier)
    {
        titleText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "shop tier") + ": <color=#40c4ffff>" + shopTier + "</color>";

        // The chances are used as cumulative percentages, each key being that rarity or better, so
        // each row is the difference to the next rarer key: good 30 and rare 10 give 70.00% normal
        // and 20.00% good. Mythic, the rarest, is shown as is, and a missing key throws.
        Dictionary<string, float> rarityChances = ItemHelpers.Instance.GetRarityChanceForShopTier(shopTier);
        percentagesText1.text = LocalizationManager.Instance.GetLocalizedString("Items", "normal") + ":<indent=120>";
        percentagesText1.text += (100f - rarityChances["good"]).ToString("0.00") + "%</indent>\n";
        percentagesText1.text += "<color=" + ItemHelpers.Instance.GetRarityColorHex("good") + ">";
        percentagesText1.text += LocalizationManager.Instance.GetLocalizedString("Items", "good") + ":<indent=120>";
        percentagesText1.text += (rarityChances["good"] - rarityChances["rare"]).ToString("0.00") + "%</color></indent>\n";
        percentagesText1.text += "<color=" + ItemHelpers.Instance.GetRarityColorHex("rare") + ">";
        percentagesText1.text += LocalizationManager.Instance.GetLocalizedString("Items", "rare") + ":<indent=120>";
        percentagesText1.text += (rarityChances["rare"] - rarityChances["epic"]).ToString("0.00") + "%</color></indent>\n";

        percentagesText2.text = "<color=" + ItemHelpers.Instance.GetRarityColorHex("epic") + ">";
        percentagesText2.text += LocalizationManager.Instance.GetLocalizedString("Items", "epic") + ":<indent=120>";
        percentagesText2.text += (rarityChances["epic"] - rarityChances["legendary"]).ToString("0.00") + "%</color></indent>\n";
        percentagesText2.text += "<color=" + ItemHelpers.Instance.GetRarityColorHex("legendary") + ">";
        percentagesText2.text += LocalizationManager.Instance.GetLocalizedString("Items", "legendary") + ":<indent=120>";
        percentagesText2.text += (rarityChances["legendary"] - rarityChances["mythic"]).ToString("0.00") + "%</color></indent>\n";
        percentagesText2.text += "<color=" + ItemHelpers.Instance.GetRarityColorHex("mythic") + ">";
        percentagesText2.text += LocalizationManager.Instance.GetLocalizedString("Items", "mythic") + ":<indent=120>";
        percentagesText2.text += rarityChances["mythic"].ToString("0.00") + "%</color></indent>\n";

        // Reads the stored tier rather than the parameter, so during a preview this still shows
        // the price of the upgrade from the current tier.
        upgradeCostText.text = "<color=yellow>" + GetNextShopTierCost() + "</color>";
    }

    public int GetNextShopTierCost()
    {
        int tier = (int)MainManager.Instance.shopTier;
        if (tier == 1)
            return 800;
        if (tier == 2)
            return 1200;
        if (tier == 3)
            return 2000;
        if (tier == 4)
            return 3500;

        // Past tier 4 the formula is truncated to an int before the factor 1000: tier 5 gives
        // 7^1.8 ≈ 33.2 - 30 + 3 ≈ 6.2, so 6000. Tier 6 gives about 42.2 - 35 + 3 ≈ 10.2, so 10000.
        return (int)(Mathf.Pow(tier + 2, 1.8f) - 5 * (tier + 1) + 3) * 1000;
    }

    public void ShowUpgradePreview()
    {
        // Shows the next tier's odds without changing any state; CloseUpgradePreview redraws them
        // with the stored tier.
        UpdateInfo((int)MainManager.Instance.shopTier + 1);
    }

    public void CloseUpgradePreview()
    {
        UpdateInfo((int)MainManager.Instance.shopTier);
    }
}
