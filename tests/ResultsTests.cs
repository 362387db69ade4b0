// Results and loot (jobs 62–64): a battle ended as BattleManager.BattleOver leaves it (EndBattle), then the
// results settled, taken and left as a player does.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ResultsTests : GameTest
{
    /// <summary>
    /// Loot builds an item by title and rarity through ItemHelpers, defaulting to normal.
    /// </summary>
    static Item Loot(string title, string rarity = "normal") => ItemHelpers.Instance.GetItem(title, rarity);

    [Fact]
    public void AWonBattleIsSettledAndALootItemTaken()
    {
        NewClan();
        var mm = MainManager.Instance;
        EndBattle(6, 0, Loot("Recruit Helmet"), Loot("Recruit Spear", "rare"));

        // The win raises the level from 1 to 2, both in memory and in slot 1's game data.
        Assert.Equal(2, (int)mm.level);
        Assert.Equal(2, SaveDataManager.Instance.GetGameData(1).level);
        Assert.Equal(new[] { "Recruit Helmet", "Recruit Spear" }, mm.playerItems.Select(i => i.title));
        Assert.Equal(2, mm.mythrilAmount["rare"]);
        // Every dwarf is past level 1 and has one battle counted.
        Assert.All(mm.playerDwarfs, d => Assert.True(d.level > 1 && d.statsBattle["Battles"] == 1));
        // One DwarfItem is shown for each of the two loot items.
        Assert.Equal(2, Object.FindObjectsOfType<DwarfItem>().Length);

        var slot = Find<UILootItem>();
        var taken = slot.item;
        Click(slot);
        Frames(2);
        Assert.DoesNotContain(taken, mm.loot);
        // The loot is already in playerItems. Taking it removes it from loot without adding a
        // second copy.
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
        // After a wipe, the loot layout is not shown.
        Assert.False(Find<LootLayoutCreator>().gameObject.activeInHierarchy);
        NoExceptions();
    }

    [Fact]
    public void SellAllPaysTheLootAndDisassembleAllTurnsItIntoMythril()
    {
        NewClan();
        var mm = MainManager.Instance;
        EndBattle(6, 0, Loot("Recruit Helmet"), Loot("Recruit Spear", "rare"));
        // Until the forge hall is unlocked, the disassemble button stays hidden.
        Assert.False(Find<ButtonDisassembleAllResults>().gameObject.activeSelf);
        double gold = mm.GetCurrentGold();
        // GetLootValue is exactly what selling everything pays.
        int value = mm.GetLootValue();
        Assert.True(value > 0);
        Click(Find<ButtonSellAllResults>());
        Assert.Equal(gold + value, mm.GetCurrentGold());
        Assert.Empty(mm.playerItems);
        Assert.Empty(mm.loot);
        Click(Find<ButtonExitResults>());
        Until(() => SceneLoaded("EventScene"));

        // Adding "forge" to the unlocked halls shows the disassemble button for the next results.
        SaveDataManager.Instance.globalData.unlockedHalls.Add("forge");
        EndBattle(6, 0, Loot("Recruit Helmet"), Loot("Recruit Spear", "rare"));
        var before = new Dictionary<string, int>(mm.mythrilAmount);
        Click(Find<ButtonDisassembleAllResults>());
        Assert.Empty(mm.playerItems);
        // Disassembling the loot empties playerItems and raises the rare mythril.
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
        // Still one item and 2 rare mythril, so OK did not add them a second time.
        Assert.Single(mm.playerItems);
        Assert.Equal(2, mm.mythrilAmount["rare"]);

        EndBattle(6, 1);
        Click(Find<IconGemClose>());
        Until(() => SceneLoaded("EventScene"));
        Assert.Equal(2, mm.playerDwarfs.Count);
        // Outside death mode, the fallen dwarf comes back: two dwarves, none marked fallen.
        Assert.DoesNotContain(mm.playerDwarfs, d => d.hasFallen);

        EndBattle(0, 2);
        Click(Find<ButtonExitResults>());
        // After a wipe, the exit leads to the title instead of the event scene.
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
        // In death mode, the fallen dwarf is gone and one remains.
        Assert.Single(MainManager.Instance.playerDwarfs);
        NoExceptions();

        NewClan(d => d.EasyButton(), 2);
        MainManager.Instance.level = 25;
        EndBattle(0, 2);
        Click(Find<ButtonExitResults>());
        Until(() => SceneLoaded("EventScene"));
        // In loot mode, a wipe at level 25 sends the clan back 10 levels to 15.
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
        // During the tutorial, OK leaves the results open.
        Assert.True(SceneLoaded("ResultScene"));
        Click(Find<UILootItem>());
        // Taking the loot ends the tutorial and stores showTutorial as "off".
        Assert.False(MainManager.Instance.IsTutorial());
        Assert.Equal("off", SaveDataManager.Instance.playerSettings.showTutorial);
        NoExceptions();
    }
}
