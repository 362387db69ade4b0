using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>What the results and quest tests share: a new clan and the end of a battle.</summary>
public abstract class BattleEndTest : GameTest
{
    /// <summary>
    /// Ends an orc battle as BattleManager.BattleOver leaves MainManager: a win over that many orcs
    /// pays their bounty and exp and keeps the loot and two rare mythril dropped; a loss or retreat
    /// (no orcs) gives no exp and drops the loot. Each dwarf's stats, the first ones fallen with
    /// their death, the battle time; then SceneControlManager.EndBattle loads the results.
    /// </summary>
    internal static void EndBattle(int orcs, int fallen = 0, params Item[] loot)
    {
        var mm = MainManager.Instance;
        mm.battleType = MainManager.BattleType.Orc;
        mm.levelIncreaseFromEndless = -1;
        mm.ResetMythrilLoot();
        mm.IndicateBattleOver();
        if (orcs > 0) { mm.AddGold(10 * orcs); mm.lootMythril["rare"] = 2; }
        double health = 10.0 * orcs * EnemyDatabase.Instance.GetMinOrcBaseStaminaForLevel(mm.level);
        var stats = new Dictionary<int, Dictionary<string, double>>();
        var deaths = new Dictionary<int, Dictionary<string, string>>();
        foreach (var d in mm.playerDwarfs.OrderBy(d => d.Position))
        {
            stats[d.id] = new Dictionary<string, double> { { "kills", orcs / mm.playerDwarfs.Count }, { "damageDealt", health / mm.playerDwarfs.Count }, { "damageReceived", 50 }, { "healDone", 0 }, { "debuffsApplied", 0 } };
            if (deaths.Count >= fallen) continue;
            mm.SetPlayerDwarfHasFallen(d.id);
            deaths[d.id] = new Dictionary<string, string> { { "causeOfDeath", "Hammer Orc" }, { "causeOfDeathType", "Normal" }, { "timeOfDeath", "30" } };
        }
        mm.lastBattleTime = 60f;
        mm.SetLastBattleExp(orcs);
        mm.SetBattleStats(stats, deaths);
        mm.totalBattleStats["totalOrcHealth"] = health;
        mm.SetLoot(orcs > 0 ? loot.ToList() : new List<Item>());
        SceneControlManager.Instance.EndBattle();
        Until(() => SceneLoaded("ResultScene"));
        Frames(2);
    }

    protected static int Gems => SaveDataManager.Instance.globalData.gems;
}

public class ResultsTests : BattleEndTest
{
    static Item Loot(string title, string rarity = "normal") => ItemHelpers.Instance.GetItem(title, rarity);

    [Fact]
    public void AWonBattleIsSettledAndALootItemTaken()
    {
        NewClan();
        var mm = MainManager.Instance;
        EndBattle(6, 0, Loot("Recruit Helmet"), Loot("Recruit Spear", "rare"));

        Assert.Equal(2, (int)mm.level);
        Assert.Equal(2, SaveDataManager.Instance.GetGameData(1).level);
        Assert.Equal(new[] { "Recruit Helmet", "Recruit Spear" }, mm.playerItems.Select(i => i.title));
        Assert.Equal(2, mm.mythrilAmount["rare"]);
        Assert.All(mm.playerDwarfs, d => Assert.True(d.level > 1 && d.statsBattle["Battles"] == 1));
        Assert.Equal(2, Object.FindObjectsOfType<DwarfItem>().Length);

        var slot = Find<UILootItem>();
        var taken = slot.item;
        Click(slot);
        Frames(2);
        Assert.DoesNotContain(taken, mm.loot);
        Assert.Single(mm.playerItems, taken);
        NoExceptions();
    }

    [Fact]
    public void TheTenthWinUnlocksTheRunesHallARetreatAdvancesNothingAndAWipeRefundsHalfTheGems()
    {
        NewClan();
        var mm = MainManager.Instance;
        EndBattle(6);
        Click(Find<ButtonExitResults>());
        Until(() => SceneLoaded("EventScene"));

        // The tenth win: its gems (5, doubled on Normal) and 10 more for the runes hall.
        mm.level = 10;
        int gems = Gems;
        EndBattle(6);
        Assert.Equal(11, (int)mm.level);
        Assert.Equal(gems + 20, Gems);
        Assert.Contains("runes", SaveDataManager.Instance.globalData.unlockedHalls);
        Click(Find<ButtonExitResults>());
        Until(() => SceneLoaded("EventScene"));

        // A retreat: no level, no gems.
        gems = Gems;
        EndBattle(0);
        Assert.Equal(11, (int)mm.level);
        Assert.Equal(gems, Gems);
        Click(Find<ButtonExitResults>());
        Until(() => SceneLoaded("EventScene"));

        // A wipe: half of the 5 x 2 gems the run gathered.
        gems = Gems;
        EndBattle(0, 2);
        Assert.Equal(gems + 5, Gems);
        Assert.False(Find<LootLayoutCreator>().gameObject.activeInHierarchy);
        NoExceptions();
    }

    [Fact]
    public void SellAllPaysTheLootAndDisassembleAllTurnsItIntoMythril()
    {
        NewClan();
        var mm = MainManager.Instance;
        EndBattle(6, 0, Loot("Recruit Helmet"), Loot("Recruit Spear", "rare"));
        Assert.False(Find<ButtonDisassembleAllResults>().gameObject.activeSelf);
        double gold = mm.GetCurrentGold();
        int value = mm.GetLootValue();
        Assert.True(value > 0);
        Click(Find<ButtonSellAllResults>());
        Assert.Equal(gold + value, mm.GetCurrentGold());
        Assert.Empty(mm.playerItems);
        Assert.Empty(mm.loot);
        Click(Find<ButtonExitResults>());
        Until(() => SceneLoaded("EventScene"));

        SaveDataManager.Instance.globalData.unlockedHalls.Add("forge");
        EndBattle(6, 0, Loot("Recruit Helmet"), Loot("Recruit Spear", "rare"));
        var before = new Dictionary<string, int>(mm.mythrilAmount);
        Click(Find<ButtonDisassembleAllResults>());
        Assert.Empty(mm.playerItems);
        Assert.True(mm.mythrilAmount["rare"] > before["rare"]);
        NoExceptions();
    }

    [Fact]
    public void OkGemCloseAndExitLeadOnToTheEventSceneOrAfterAWipeToTheTitle()
    {
        NewClan();
        var mm = MainManager.Instance;
        // OK hands on loot and mythril that the results already put away: once only.
        EndBattle(6, 0, Loot("Recruit Helmet"));
        Find<ButtonsResultScene>().OkButton();
        Until(() => SceneLoaded("EventScene"));
        Assert.Single(mm.playerItems);
        Assert.Equal(2, mm.mythrilAmount["rare"]);

        EndBattle(6, 1);
        Click(Find<IconGemClose>());
        Until(() => SceneLoaded("EventScene"));
        Assert.Equal(2, mm.playerDwarfs.Count);
        Assert.DoesNotContain(mm.playerDwarfs, d => d.hasFallen);

        EndBattle(0, 2);
        Click(Find<ButtonExitResults>());
        Until(() => SceneLoaded("TitleScene"));
        NoExceptions();
    }

    [Fact]
    public void DeathModeBuriesTheFallenAndLootModeSurvivesAWipeTenLevelsDown()
    {
        NewClan(d => d.HardButton());
        EndBattle(6, 1);
        Click(Find<ButtonExitResults>());
        Until(() => SceneLoaded("EventScene"));
        Assert.Single(MainManager.Instance.playerDwarfs);
        NoExceptions();

        NewClan(d => d.EasyButton(), 2);
        MainManager.Instance.level = 25;
        EndBattle(0, 2);
        Click(Find<ButtonExitResults>());
        Until(() => SceneLoaded("EventScene"));
        Assert.Equal(15, (int)MainManager.Instance.level);
        NoExceptions();
    }

    [Fact]
    public void InTheTutorialOkWaitsAndTakingTheLootFinishesIt()
    {
        NewClan(tutorial: true);
        EndBattle(6, 0, Loot("Recruit Helmet"));
        Find<ButtonsResultScene>().OkButton();
        Frames(2);
        Assert.True(SceneLoaded("ResultScene"));
        Click(Find<UILootItem>());
        Assert.False(MainManager.Instance.IsTutorial());
        Assert.Equal("off", SaveDataManager.Instance.playerSettings.showTutorial);
        NoExceptions();
    }
}
