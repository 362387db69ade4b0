// The start: does the engine's part for the game's scripts — names the build's scenes in build
// order, builds each scene's objects when it loads (Scenes.cs), and runs the player loop at a fixed
// step until Application.Quit or the given time.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = 30f;
        string data = Path.Combine(Path.GetTempPath(), "game-data");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--seconds") seconds = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
            else if (args[i] == "--data") data = Path.GetFullPath(args[i + 1]);
            else { Console.Error.WriteLine("usage: Host [--seconds N] [--data FOLDER]"); return 2; }
        }
        Startup.Boot(data);
        Engine.Run(seconds);
        Debug.Log($"[Host] stopped after {Time.unscaledTime:F1} s: {(Engine.QuitRequested ? "the game quit" : "time is up")}; {Engine.Exceptions.Count} exceptions");
        return Engine.Exceptions.Count == 0 ? 0 : 1;
    }
}

public static class Startup
{
    /// <summary>The build's scenes in build order: the bootstrap first, then the ids SceneControlManager defaults to.</summary>
    public static readonly string[] BuildScenes =
    {
        "Bootstrap", "TitleScene", "Battlefield", "Inventory", "EventScene", "ResultScene", "PauseMenu", "RaidScene",
        "StorageScene", "ClanScene", "ForgeScene", "FormationScene", "TavernScene", "RuneCircleScene", "MainMenu", "SkillsScene",
    };

    /// <summary>A fresh world on the given data folder, started from the bootstrap scene (on the given device, or the stand-in's own).</summary>
    public static void Boot(string dataFolder, RuntimePlatform? platform = null)
    {
        Engine.Reset(dataFolder, BuildScenes);
        if (platform != null) Application.platform = platform.Value;
        Engine.SceneHook = Scenes.Build;
        Engine.PrefabHook = Prefabs.Shape;
        Engine.LoadFirstScene();
    }
}
