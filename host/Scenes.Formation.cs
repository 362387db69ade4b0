// FormationScene: the four active formations to choose from, the bonus formations and the class
// indicators of the clan.
using UnityEngine;
using UnityEngine.UI;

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
        Engine.AddTo<BonusFormationScript>(bonus, ("background", (object)bonus.AddComponent<Image>()), ("symbol", (object)Engine.AddChild(bonus, "Symbol").AddComponent<Image>()));
        Make<BonusFormationGroup>("BonusFormationGroup", canvas, ("bonusFormationPrefab", (object)bonus));
        var indicator = Engine.CreatePrefab("ClassIndicator");
        Engine.AddTo<ClassIndicatorScript>(indicator, ("symbol", (object)Engine.AddChild(indicator, "Symbol").AddComponent<Image>()),
            ("amountText", (object)Engine.AddChild(indicator, "Amount").AddComponent<TMPro.TextMeshPro>()));
        Make<ClassIndicatorGroup>("ClassIndicatorGroup", canvas, ("classIndicatorPrefab", (object)indicator));
        Make<ButtonsFormation>("ButtonsFormation", canvas);
        Make<IconGemClose>("IconGemClose", canvas);
    }
}
