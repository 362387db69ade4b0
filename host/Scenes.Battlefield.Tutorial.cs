// Battlefield: the tutorial manager that stops the first battle until its pause button is clicked
// (it switches itself off outside the tutorial), with its info panel.
using UnityEngine;

public static partial class Scenes
{
    static void BuildBattlefield_Tutorial()
    {
        var manager = Make<TutorialManagerBattlefield>("TutorialManager", SceneCanvas, ("pauseButtonTransform", (object)Built<ButtonTime>("ButtonTime").transform));
        manager.infoPanelPause = Group("InfoPanelPause", manager, false).gameObject;
    }
}
