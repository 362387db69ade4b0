// PauseMenu: the in-game guide — the paged info window, and the guide's navigation panel with its
// three tabs (stats, hints, battle effects), one button each, the stats tab opening first.
using UnityEngine;

public static partial class Scenes
{
    static void BuildPauseMenu_Guide()
    {
        var guide = Group("Guide", SceneCanvas);
        Make<GuideWindow>("GuideWindow", guide);
        var navigation = Make<GuideNavigationPanel>("GuideNavigationPanel", guide);
        navigation.panels.Add(Make<GuideStatsPanel>("GuideStatsPanel", guide).gameObject);
        navigation.panels.Add(Make<GuideHintsPanel>("GuideHintsPanel", guide).gameObject);
        navigation.panels.Add(Make<GuideBattleEffectsPanel>("GuideBattleEffectsPanel", guide).gameObject);
        for (int i = 0; i < navigation.panels.Count; i++)
        {
            var button = Make<GenericNavigationButton>("GuideNavigationButton" + i, navigation, ("navigationButtonID", (object)i), ("isDefaultButton", (object)(i == 0)));
            Engine.AddTo<UnityEngine.UI.Image>(button.gameObject);
        }
    }
}
