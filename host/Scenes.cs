// The scene files are assets that are not here: this builds, for each scene as it loads, the
// objects that hold the game's managers for that scene. Their serialized references are blank
// placeholders (the engine stand-in fills them); references between the managers are wired here.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    /// <summary>The main canvas of the scene being built, for the parts that add to it.</summary>
    internal static Canvas SceneCanvas;

    /// <summary>
    /// Builds a scene through the method Build&lt;scene name&gt; of this class (a view only, when there
    /// is none), then the parts Build&lt;scene name&gt;_&lt;part&gt; in name order (one file per scene area).
    /// </summary>
    public static void Build(Scene scene)
    {
        const BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
        SceneCanvas = null;
        var build = typeof(Scenes).GetMethod("Build" + scene.name, flags);
        if (build != null) build.Invoke(null, null);
        else if (scene.buildIndex > 0) View();
        foreach (var part in typeof(Scenes).GetMethods(flags).Where(m => m.Name.StartsWith("Build" + scene.name + "_")).OrderBy(m => m.Name, StringComparer.Ordinal))
            part.Invoke(null, null);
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
        return SceneCanvas = canvas;
    }

    /// <summary>A popout of the scene: hidden until opened, sliding in and out.</summary>
    static T Popout<T>(string name, Component parent, params object[] refs) where T : Component
    {
        var popout = Make<T>(name, parent, refs);
        popout.gameObject.AddComponent<ObjectFadeInOutAnimations>();
        popout.gameObject.SetActive(false);
        return popout;
    }

    /// <summary>A prefab carrying component T (and the given other components) on its root.</summary>
    static GameObject UiPrefab<T>(string name, params Type[] with) where T : Component
    {
        var prefab = Engine.CreatePrefab(name);
        foreach (var type in with) prefab.AddComponent(type);
        Engine.AddTo<T>(prefab);
        return prefab;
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
                     typeof(CursorManager), typeof(TouchController), typeof(FindableManager),
                     typeof(Common.GlyphManager), typeof(Platforms.Ui.SelectableChangeManager), typeof(UnityEngine.EventSystems.EventSystem),
                 })
            Engine.AddTo(managers, type);
        Engine.AddTo<InfoMessageManager>(managers, ("_hotkeySelectWindowPrefab", (object)HotkeyWindowPrefab()));
    }

    /// <summary>The hotkey window InfoMessageManager opens on a right click on a symbol: its text and its reset icon.</summary>
    static HotkeySelectWindow HotkeyWindowPrefab()
    {
        var prefab = Engine.CreatePrefab("HotkeySelectWindow");
        Prefabs.Part<TMPro.TextMeshPro>(prefab, "Text");
        Engine.AddTo<HotkeyIconReset>(Engine.AddChild(prefab, "HotkeyIconReset"));
        return Engine.AddTo<HotkeySelectWindow>(prefab);
    }
}
