// The scene files are assets that are not here: this builds, for each scene as it loads, the
// objects that hold the game's managers for that scene. Their serialized references are blank
// placeholders (the engine stand-in fills them); references between the managers are wired here.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>
    {
        { "Bootstrap", Bootstrap },
    };

    public static void Build(Scene scene)
    {
        if (s_Builders.TryGetValue(scene.name, out var build)) build();
    }

    static void Bootstrap()
    {
        var sound = Engine.Create<SoundManager>("SoundManager");
        var splash = Engine.Create<Common.SplashScreen>("SplashScreen");
        Engine.Create<Common.Bootstrapper>("Bootstrapper", splash, sound);
        var managers = Engine.Create<MainManager>("Managers").gameObject;
        foreach (var type in new[]
                 {
                     typeof(SaveDataManager), typeof(LocalizationManager), typeof(ItemDatabase), typeof(ArtifactDatabase),
                     typeof(ItemPassiveDatabase), typeof(EnemyDatabase), typeof(ItemOrcDatabase), typeof(ItemHelpers),
                     typeof(DwarfHelpers), typeof(RuneDatabase), typeof(RuneCircleManager), typeof(QuestDatabase),
                     typeof(QuestManager), typeof(ClanManager), typeof(SkillTreeManager), typeof(SceneControlManager),
                     typeof(CursorManager), typeof(InfoMessageManager), typeof(TouchController),
                 })
            Engine.AddTo(managers, type);
    }
}
