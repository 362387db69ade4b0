// Dwarf rules the inventory, the tavern and the results rest on (DwarfHelpers).
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// Each test boots a fresh game, works on the first player dwarf of the new save, and ends with
/// NoExceptions, so any exception the engine caught along the way fails it.
/// </summary>
public class DwarfRulesTests : GameTest
{
    static readonly MainStat[] Attributes = { MainStat.Stamina, MainStat.Wisdom, MainStat.Strength, MainStat.Intelligence, MainStat.Dexterity };
    static DwarfHelpers Helpers => DwarfHelpers.Instance;

    [Fact]
    public void AnEquippedItemAddsItsStatsToTheTotalsAndItsStaminaToTheMaxHp()
    {
        Boot();
        var dwarf = MainManager.Instance.playerDwarfs[0];
        // The starting helmet comes off first so that the baseline totals and max HP are read
        // without any helmet.
        Helpers.RemoveItemFromDwarf(dwarf, dwarf.items["Helmet"]);
        var without = Helpers.GetTotalStats(dwarf);
        float hp = Helpers.GetMaxHP(dwarf, null);
        var helmet = ItemHelpers.Instance.GetItem("Knight Helmet", "rare");
        dwarf.GiveItem(helmet);
        var with = Helpers.GetTotalStats(dwarf);
        Assert.All(Attributes, s => Assert.Equal(without[s] + helmet.stats[s], with[s]));
        // Each point of stamina on the item is expected to add 10 max HP. For example, a helmet
        // with 3 stamina raises max HP by 30.
        Assert.Equal(hp + 10 * helmet.stats[MainStat.Stamina], Helpers.GetMaxHP(dwarf, null));
        NoExceptions();
    }

    [Fact]
    public void APotionIsRefusedWhereItCannotWorkRebirthKeepsTheLevelAndExperienceSpeedsLearning()
    {
        Boot();
        var dwarf = MainManager.Instance.playerDwarfs[0];
        // A potion handed over as InventoryManager.AskConsumable does on confirmation.
        bool Give(string title)
        {
            var potion = ArtifactDatabase.Instance.GetConsumable(title);
            // A refused potion returns before AddPotionStat, so it is never counted in the dwarf's
            // potion stats.
            if (!Helpers.GiveConsumable(dwarf, potion)) return false;
            dwarf.AddPotionStat(title, 1);
            return true;
        }
        Assert.False(Helpers.GiveConsumable(dwarf, ItemHelpers.Instance.GetItem("Knight Helmet", "normal")));
        Assert.False(Give("Potion of Rebirth"));

        dwarf.GainExp(60);
        (int level, int exp) = (dwarf.level, dwarf.exp);
        Assert.True(Give("Potion of Rebirth"));
        Assert.Equal((level, exp), ((int)dwarf.level, (int)dwarf.exp));
        // Rebirth keeps level and exp but turns the levels gained into growth of the first main
        // attribute. At level 4, for example, that growth is expected to be 3.
        Assert.Equal(level - 1, dwarf.statsGrowth[dwarf.GetMainAttributes()[0]]);

        Assert.Equal(1f, Helpers.GetExpMultiplier(dwarf));
        Assert.True(Give("Potion of Experience"));
        // One Potion of Experience lifts the multiplier from 1 to 1.1, compared to three decimals
        // because it is a float.
        Assert.Equal(1.1f, Helpers.GetExpMultiplier(dwarf), 3);
        NoExceptions();
    }

    [Fact]
    public void TheGrowthShownAfterABattleIsTheGrowthGrantedEvenWithTheDiceOfFate()
    {
        Boot();
        var dwarf = MainManager.Instance.playerDwarfs[0];
        // A battle record with three level-ups. Without the Dice of Fate, all three are expected
        // on the first main attribute.
        var battle = new Dictionary<string, double> { { "levelUps", 3 } };
        var plain = Helpers.GetStatIncreaseFromLastBattle(dwarf, battle);
        Assert.Equal(3, plain[dwarf.GetMainAttributes()[0]]);

        dwarf.GiveItem(ArtifactDatabase.Instance.GetArtifact("Dice of Fate", "normal"));
        var before = new Dictionary<MainStat, int>(dwarf.statsGrowth);
        var granted = Helpers.GetStatIncreaseFromLastBattle(dwarf, battle);
        // With the Dice the split may differ, but GrantStatGrowth must return the same total as
        // the plain case and add exactly the reported amounts. Attributes missing from granted
        // count as zero.
        Assert.Equal(plain.Values.Sum(), dwarf.GrantStatGrowth(granted));
        Assert.All(Attributes, s => Assert.Equal(before[s] + granted.GetValueOrDefault(s), dwarf.statsGrowth[s]));
        Assert.Equal(granted, Helpers.GetStatIncreaseFromLastBattle(dwarf, battle)); // as the results tooltip reads it
        NoExceptions();
    }
}
