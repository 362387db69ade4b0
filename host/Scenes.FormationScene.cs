// FormationScene: the four active formations to choose from, the bonus formations and the class
// indicators of the clan.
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

        var bonus = Engine.CreatePrefab("BonusFormation");
        Engine.AddTo<BonusFormationScript>(bonus);
        Make<BonusFormationGroup>("BonusFormationGroup", canvas, ("bonusFormationPrefab", (object)bonus));
        var indicator = Engine.CreatePrefab("ClassIndicator");
        Engine.AddTo<ClassIndicatorScript>(indicator);
        Make<ClassIndicatorGroup>("ClassIndicatorGroup", canvas, ("classIndicatorPrefab", (object)indicator));
        Make<ButtonsFormation>("ButtonsFormation", canvas);
        Make<IconGemClose>("IconGemClose", canvas);
    }
}
