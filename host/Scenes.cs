// The scene files are assets that are not here: this builds, for each scene as it loads, the
// objects that hold the game's managers for that scene. Their serialized references are blank
// placeholders (the engine stand-in fills them); references between the managers are wired here.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    /// <summary>Builds a scene through the method Build&lt;scene name&gt; of this class (one file per scene area).</summary>
    public static void Build(Scene scene)
    {
        var build = typeof(Scenes).GetMethod("Build" + scene.name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        if (build != null) build.Invoke(null, null);
        else Debug.LogWarning($"[Host] no objects known for scene {scene.name}");
    }

    /// <summary>A scene object with component T under the given parent (null: a root), wired like a scene file would.</summary>
    internal static T Make<T>(string name, Component parent = null, params object[] refs) where T : Component
    {
        var c = Engine.Create<T>(name, refs);
        if (parent != null) c.transform.SetParent(parent.transform, false);
        return c;
    }

    /// <summary>A plain scene object (a group or a panel) under the given parent.</summary>
    internal static Transform Group(string name, Component parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go.transform;
    }

    /// <summary>What every scene with a view has: its camera (tagged MainCamera) and its main canvas (tagged MainCanvas).</summary>
    internal static Canvas View()
    {
        var camera = Make<Camera>("Main Camera");
        camera.tag = "MainCamera";
        var canvas = Make<Canvas>("Canvas");
        canvas.tag = "MainCanvas";
        canvas.worldCamera = camera;
        return canvas;
    }

    static void BuildBootstrap()
    {
        var sound = Engine.Create<SoundManager>("SoundManager");
        var splash = Engine.Create<Common.SplashScreen>("SplashScreen");
        Engine.Create<Common.Bootstrapper>("Bootstrapper", splash, sound);
        var managers = Engine.Create<MainManager>("Managers").gameObject;
        foreach (var type in new[]
                 {
                     typeof(SaveDataManager), typeof(LocalizationManager), typeof(ItemDatabase), typeof(ArtifactDatabase),
                     typeof(ItemPassiveDatabase), typeof(RuneDatabase), typeof(RuneCircleManager), typeof(EnemyDatabase),
                     typeof(ItemOrcDatabase), typeof(ItemHelpers), typeof(DwarfHelpers), typeof(QuestDatabase),
                     typeof(QuestManager), typeof(ClanManager), typeof(SkillTreeManager), typeof(SceneControlManager),
                     typeof(CursorManager), typeof(InfoMessageManager), typeof(TouchController), typeof(FindableManager),
                     typeof(Common.GlyphManager), typeof(Platforms.Ui.SelectableChangeManager), typeof(UnityEngine.EventSystems.EventSystem),
                 })
            Engine.AddTo(managers, type);
    }
}
