// FormationScene: the four active formations to choose from, the bonus formations, the class
// indicators of the clan, the close icon, the navigation panel (empty here: the hall is left
// through the close icon) and the halls map.
using UnityEngine;

public static partial class Scenes
{
    static void BuildFormationScene()
    {
        var canvas = View();
        Make<TooltipInfoFormation>("TooltipInfoFormation", canvas);
        Make<FormationSceneManager>("FormationSceneManager", canvas);
        var group = Make<ActiveFormationGroup>("ActiveFormationGroup", canvas);
        foreach (MainManager.ActiveFormation formation in System.Enum.GetValues(typeof(MainManager.ActiveFormation)))
            Make<ActiveFormationButton>(formation.ToString(), group, ("activeFormation", (object)formation));

        Make<BonusFormationGroup>("BonusFormationGroup", canvas, ("bonusFormationPrefab", (object)UiPrefab<BonusFormationScript>("BonusFormation")));
        Make<ClassIndicatorGroup>("ClassIndicatorGroup", canvas, ("classIndicatorPrefab", (object)UiPrefab<ClassIndicatorScript>("ClassIndicator")));
        Make<ButtonsFormation>("ButtonsFormation", canvas);
        Make<IconGemClose>("IconGemClose", canvas);
        Navigation(canvas);
        Map(canvas);
    }
}
