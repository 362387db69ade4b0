// Item rules the shop, the forge and the inventory rest on (ItemHelpers).
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// These tests only boot the game and check ItemHelpers rules directly, with no overlay navigation.
/// </summary>
public class ItemRulesTests : GameTest
{
    /// <summary>
    /// The rarities are in ascending order, and the tests rely on this order by index.
    /// </summary>
    static readonly string[] Rarities = { "normal", "good", "rare", "epic", "legendary", "mythic" };

    [Fact]
    public void ARarerCopyCostsMoreSellsBelowItsCostAndTheRaritiesStopAtMythic()
    {
        Boot();
        var h = ItemHelpers.Instance;
        var costs = Rarities.Select(r => h.GetItemTotalCost(h.GetItem("Knight Helmet", r))).ToArray();
        // Equality with the sorted, distinct list means that cost rises strictly from normal to
        // mythic.
        Assert.Equal(costs.OrderBy(c => c).Distinct(), costs);
        var rare = h.GetItem("Knight Helmet", "rare");
        // The sell value is at least 1 and lies below the total cost.
        Assert.InRange(h.GetItemSellValue(rare), 1, h.GetItemTotalCost(rare) - 1);
        // Each rarity maps to the following one, and mythic maps to itself.
        Assert.Equal(Rarities.Skip(1).Append("mythic"), Rarities.Select(h.GetNextRarity));
        NoExceptions();
    }

    [Fact]
    public void TheShopOddsAreCumulativeAndNoTierIsWorseThanTheOneBelow()
    {
        Boot();
        float[] previous = null;
        // The chances for each tier are cumulative. Normal is 100, the values fall with rarity,
        // and no value drops from one tier to the next.
        for (int tier = 1; tier <= 40; tier++)
        {
            var chances = ItemHelpers.Instance.GetRarityChanceForShopTier(tier);
            var odds = Rarities.Select(r => chances[r]).ToArray();
            Assert.Equal(100f, odds[0]);
            Assert.All(odds, o => Assert.InRange(o, 0f, 100f));
            Assert.Equal(odds.OrderByDescending(o => o), odds);
            if (previous != null) Assert.All(Enumerable.Range(0, 6), i => Assert.True(odds[i] >= previous[i]));
            previous = odds;
        }
        // By tier 40, mythic has a nonzero chance.
        Assert.True(previous[5] > 0f);
        NoExceptions();
    }

    [Fact]
    public void AnAdvancedClassItemRefusesADwarfWithoutTheGrowthItRequires()
    {
        Boot();
        var crown = ItemHelpers.Instance.GetItem("Holy Crown", "rare");
        var dwarf = MainManager.Instance.playerDwarfs[0];
        var requirements = ItemHelpers.Instance.GetProfessionRequirements(crown);
        // The requirement keys come in the order Stamina, Wisdom.
        Assert.Equal(new[] { MainStat.Stamina, MainStat.Wisdom }, requirements.Keys);
        Assert.False(ItemHelpers.Instance.GetProfessionRequirementsDisplay(crown, dwarf).canUse);
        // The overload without a dwarf gives the same answer as the one for the first dwarf, both
        // before and after its growth.
        Assert.False(ItemHelpers.Instance.GetProfessionRequirementsDisplay(crown).canUse);

        dwarf.GrantStatGrowth(requirements);
        Assert.True(ItemHelpers.Instance.GetProfessionRequirementsDisplay(crown, dwarf).canUse);
        Assert.True(ItemHelpers.Instance.GetProfessionRequirementsDisplay(crown).canUse);
        // The second dwarf got no growth, so it is still refused.
        Assert.False(ItemHelpers.Instance.GetProfessionRequirementsDisplay(crown, MainManager.Instance.playerDwarfs[1]).canUse);
        NoExceptions();
    }
}
