using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
    /// <summary>A new clan in slot 1 from the title, as StartTests does, up to the EventScene.</summary>
    void NewClan()
    {
        Boot();
        Click(Find<ButtonStartTitle>());
        Until(() => SceneLoaded("ClanScene"));
        Frames(2);
        var banner = System.Array.Find(Object.FindObjectsOfType<BannerSlot>(), b => b.slotID == 1);
        Click(banner.GetComponentInChildren<ButtonSelectClan>());
        Find<DifficultyPopout>().NormalButton();
        Find<TutorialPopout>().DeclineTutorial();
        Until(() => SceneLoaded("EventScene"));
    }

    /// <summary>The chosen battle as ButtonCreator.ButtonClick sets it: n orcs of the given level, then the game's StartBattle.</summary>
    static void GoToWar(int orcs, int level)
    {
        var m = MainManager.Instance;
        m.ClearAllEnemies();
        for (int i = 0; i < orcs; i++)
        {
            var orc = EnemyDatabase.Instance.GetNormalOrcForLevel(level, EnemyDatabase.NormalOrc.SpearOrc);
            orc.Position = i; orc.id = i;
            m.enemyOrcs.Add(orc);
        }
        m.battleChosen = true;
        m.battleType = MainManager.BattleType.Orc;
        SceneControlManager.Instance.StartBattle();
    }

    static void Dump()
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine($"t={Time.time} scenes={string.Join(",", Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount).Select(i => UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name))}");
        foreach (var e in Engine.Exceptions.Take(5)) sb.AppendLine(e.ToString());
        foreach (var l in Engine.Log.Where(l => l.type != LogType.Log).Take(40)) sb.AppendLine(l.type + " " + l.text);
        System.IO.File.WriteAllText("/tmp/battle.log", sb.ToString());
    }

    /// <summary>Every clan dwarf's main stats raised (or lowered) by the given amount.</summary>
    static void Train(int by)
    {
        foreach (var d in MainManager.Instance.playerDwarfs)
            foreach (var k in d.stats.Keys.ToList()) d.stats[k] = System.Math.Max(1, d.stats[k] + by);
    }

    [Fact]
    public void AStrongClanBeatsWeakOrcsAndIsPaidTheBounty()
    {
        NewClan();
        Train(200);
        double gold = MainManager.Instance.GetCurrentGold();
        GoToWar(3, 1);
        Until(() => SceneLoaded("Battlefield"));
        Until(() => SceneLoaded("ResultScene"), 600f);
        Assert.True(MainManager.Instance.GetCurrentGold() > gold);
        Assert.True(MainManager.Instance.totalBattleStats["exp"] > 0);
        Assert.False(MainManager.Instance.isGameOver());
        Assert.Equal(3.0, MainManager.Instance.totalBattleStats["kills"]);
        NoExceptions();
    }

    [Fact]
    public void AWeakClanLosesToStrongOrcsAndGetsNothing()
    {
        NewClan();
        double gold = MainManager.Instance.GetCurrentGold();
        GoToWar(5, 60);
        Until(() => SceneLoaded("ResultScene"), 600f);
        Assert.Equal(gold, MainManager.Instance.GetCurrentGold());
        Assert.Equal(0, MainManager.Instance.totalBattleStats["exp"]);
        Assert.True(MainManager.Instance.isGameOver());
        Assert.Empty(MainManager.Instance.loot);
        NoExceptions();
    }
}
