// Test helper: each test starts the game the way the host does, on a fresh world and data folder,
// and drives it as a player would (clicks through the EventSystem, keys, the player loop).
using System;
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

    /// <summary>Starts the game from its bootstrap scene and runs until the title scene is active.</summary>
    protected void Boot()
    {
        // A fresh process: no input device detected yet and no quit confirmed (the game keeps both in
        // statics); tests share one process.
        const System.Reflection.BindingFlags statics = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic;
        typeof(MainManager).GetField("_controlScheme", statics).SetValue(null, Common.EControlScheme.Undefined);
        typeof(SceneControlManager).GetField("_isQuitting", statics).SetValue(null, false);
        Startup.Boot(DataFolder);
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
        Click(Array.Find(UnityEngine.Object.FindObjectsOfType<BannerSlot>(), b => b.slotID == slot).GetComponentInChildren<ButtonSelectClan>());
        (difficulty ?? (d => d.NormalButton()))(Find<DifficultyPopout>());
        if (tutorial) Find<TutorialPopout>().ConfirmTutorial();
        else Find<TutorialPopout>().DeclineTutorial();
        beforeHub?.Invoke();
        Until(() => SceneLoaded("EventScene"));
    }

    /// <summary>A fresh game with a new clan in its EventScene (see StartClan).</summary>
    protected void NewClan(Action<DifficultyPopout> difficulty = null, int slot = 1, bool tutorial = false, Action beforeHub = null)
    {
        Boot();
        StartClan(difficulty, slot, tutorial, beforeHub);
    }

    protected static bool Bootstrapped => !Common.Bootstrapper.Loading && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TitleScene";

    protected static void Frames(int n = 1) { for (int i = 0; i < n; i++) Engine.Frame(); }

    protected static void Until(Func<bool> condition, float seconds = 20f, string what = null)
        => Assert.True(Engine.RunUntil(condition, seconds), what ?? "condition not reached");

    protected static bool SceneLoaded(string name) => UnityEngine.SceneManagement.SceneManager.GetSceneByName(name).isLoaded;

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>(true);

    protected static void Click(Component target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
    {
        var data = new PointerEventData(EventSystem.current) { button = button };
        ExecuteEvents.Execute(target.gameObject, data, ExecuteEvents.pointerClickHandler);
    }

    protected static void NoExceptions() => Assert.True(Engine.Exceptions.Count == 0, string.Join("\n\n", Engine.Exceptions.Select(e => e.ToString())));

    public void Dispose()
    {
        try { if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true); } catch (IOException) { }
    }
}
