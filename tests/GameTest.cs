// Test helper: each test starts the game the way the host does, on a fresh world and data folder,
// and drives it as a player would (clicks through the EventSystem, keys, the player loop).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Engine.LogToConsole = false;
    }

    /// <summary>Starts the game from its bootstrap scene (on the given device) and runs until the title scene is active.</summary>
    protected void Boot(RuntimePlatform? platform = null)
    {
        // A fresh process: no input device detected yet and no quit confirmed (the game keeps both in
        // statics); tests share one process.
        const System.Reflection.BindingFlags statics = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
        typeof(MainManager).GetField("_controlScheme", statics).SetValue(null, Common.EControlScheme.Undefined);
        typeof(SceneControlManager).GetField("_isQuitting", statics).SetValue(null, false);
        Startup.Boot(DataFolder, platform);
        Assert.True(Engine.RunUntil(() => Bootstrapped, 20f), "the bootstrap did not reach the title");
    }

    /// <summary>Opens the clan selection from the title's start button.</summary>
    protected static void OpenClans()
    {
        Click(Find<ButtonStartTitle>());
        Until(() => SceneLoaded("ClanScene"));
        Frames(2);
    }

    /// <summary>
    /// From the title through the clan selection, as a player starts a new clan (Normal unless told, the
    /// tutorial declined unless asked); beforeHub sets what a player reaches only by playing long, before
    /// the EventScene is built.
    /// </summary>
    protected static void StartClan(Action<DifficultyPopout> difficulty = null, int slot = 1, bool tutorial = false, Action beforeHub = null)
    {
        OpenClans();
        Click(Banner(slot).GetComponentInChildren<ButtonSelectClan>());
        (difficulty ?? (d => d.NormalButton()))(Find<DifficultyPopout>());
        if (tutorial) Find<TutorialPopout>().ConfirmTutorial();
        else Find<TutorialPopout>().DeclineTutorial();
        beforeHub?.Invoke();
        Until(() => SceneLoaded("EventScene"));
    }

    /// <summary>The clan selection's banner of a save slot.</summary>
    protected static BannerSlot Banner(int slot) => Array.Find(UnityEngine.Object.FindObjectsOfType<BannerSlot>(true), b => b.slotID == slot);

    /// <summary>A fresh game with a new clan in its EventScene (see StartClan).</summary>
    protected void NewClan(Action<DifficultyPopout> difficulty = null, int slot = 1, bool tutorial = false, Action beforeHub = null)
    {
        Boot();
        StartClan(difficulty, slot, tutorial, beforeHub);
    }

    /// <summary>In a run: a hall opened as the hub's navigation opens it (SceneControlManager.NavigateScene).</summary>
    protected static void OpenHall(NavigationOption option, string scene)
    {
        SceneControlManager.Instance.NavigateScene(option);
        Until(() => SceneLoaded(scene));
        Frames(2);
    }

    /// <summary>In the hub: waits until the cards are dealt and can be picked.</summary>
    protected static void Dealt(UIManagerEventScene ui) => Until(() => ui.rerollButton.CanPickCard(), what: "the cards were not dealt");

    /// <summary>In the hub: once the first cards are dealt, the battle deck asked for from the navigation.</summary>
    protected static void OpenBattleDeck(UIManagerEventScene ui)
    {
        Dealt(ui);
        Click(ui.navigationPanel.GetNavigationSymbol(NavigationOption.BattleCards));
    }

    /// <summary>On the title: the pause menu opened from its settings button.</summary>
    protected static void PauseFromTitle()
    {
        Click(Find<ButtonSettingsTitle>());
        Until(() => SceneLoaded("PauseMenu"));
    }

    /// <summary>
    /// Ends an orc battle as BattleManager.BattleOver leaves MainManager: a win over that many orcs
    /// pays their bounty and exp and keeps the loot and two rare mythril dropped; a loss or retreat
    /// (no orcs) gives no exp and drops the loot. Each dwarf's stats, the first ones fallen with
    /// their death, the battle time; then SceneControlManager.EndBattle loads the results.
    /// </summary>
    protected static void EndBattle(int orcs, int fallen = 0, params Item[] loot)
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

    protected static bool Bootstrapped => !Common.Bootstrapper.Loading && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TitleScene";

    protected static void Frames(int n = 1) { for (int i = 0; i < n; i++) Engine.Frame(); }

    /// <summary>A key pressed for one frame and released, as a player taps it.</summary>
    protected static void Tap(KeyCode key)
    {
        Input.Press(key);
        Frames();
        Input.Release(key);
    }

    protected static void Until(Func<bool> condition, float seconds = 20f, string what = null)
        => Assert.True(Engine.RunUntil(condition, seconds), what ?? "condition not reached");

    protected static bool SceneLoaded(string name) => UnityEngine.SceneManagement.SceneManager.GetSceneByName(name).isLoaded;

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>(true);

    protected static void Click(Component target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
    {
        var data = new PointerEventData(EventSystem.current) { button = button };
        ExecuteEvents.Execute(target.gameObject, data, ExecuteEvents.pointerClickHandler);
    }

    /// <summary>A left click on the screen where the given world point shows (the camera maps screen points to the world linearly).</summary>
    protected static void ClickAt(Vector3 world)
    {
        Vector3 o = Camera.main.ScreenToWorldPoint(Vector3.zero), d = Camera.main.ScreenToWorldPoint(Vector3.one) - o;
        Input.SetMousePosition(new Vector3((world.x - o.x) / d.x, (world.y - o.y) / d.y, 0f));
        Input.Press(KeyCode.Mouse0);
        Frames();
        Input.Release(KeyCode.Mouse0);
        Frames();
    }

    protected static void NoExceptions() => Assert.True(Engine.Exceptions.Count == 0, string.Join("\n\n", Engine.Exceptions.Select(e => e.ToString())));

    public void Dispose()
    {
        try { if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true); } catch (IOException) { }
    }
}
