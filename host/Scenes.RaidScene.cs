// RaidScene: the boss card with one boss (its BossInfo) per raid in raid order, the
// button that takes the raid level back one step, and the navigation panel.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void BuildRaidScene()
    {
        var canvas = View();
        Make<TooltipEnemy>("TooltipEnemy", canvas);
        var biomes = new[] { MainManager.Biome.Cave, MainManager.Biome.MountainPass, MainManager.Biome.Forest, MainManager.Biome.Ruins, MainManager.Biome.Ruins,
            MainManager.Biome.Ruins, MainManager.Biome.Cave, MainManager.Biome.Glacier, MainManager.Biome.MountainPass, MainManager.Biome.Cave };
        var panelObject = Group("BossPanel", canvas);
        panelObject.gameObject.AddComponent<UnityEngine.UI.Image>();
        var bosses = new List<GameObject>();
        for (int i = 0; i < biomes.Length; i++)
            bosses.Add(Make<BossInfo>("Boss" + (i + 1), panelObject, ("raidTitle", (object)(RaidTitle)(i + 1)), ("bossBiome", (object)biomes[i])).gameObject);
        var panel = Engine.AddTo<BossPanel>(panelObject.gameObject, ("bosses", (object)bosses));
        Make<IconResetRaid>("IconResetRaid", canvas, ("bossPanel", (object)panel), ("buttonObject", (object)panel.buttonObject), ("victoryObject", (object)panel.victoryObject));
        Navigation(canvas);
    }
}
