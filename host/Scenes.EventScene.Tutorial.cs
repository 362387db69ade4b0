// EventScene: the tutorial's prompt panel, beside the tutorial manager that leads the steps of the
// hub (it switches itself off outside the tutorial).
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    static void BuildEventScene_Tutorial()
    {
        var manager = Built<TutorialManagerEventScene>("TutorialManager");
        manager.tutorialPanel = TutorialPanel(manager);
    }

    /// <summary>The prompt panel of a scene's tutorial, under its manager.</summary>
    static TutorialPanel TutorialPanel(Component manager)
    {
        var panel = Make<TutorialPanel>("TutorialPanel", manager);
        panel.tutorialText = Make<TMPro.TextMeshPro>("TutorialText", panel);
        return panel;
    }

    /// <summary>A component the scene's builder made, by its object's name, in the scene being built.</summary>
    static T Built<T>(string name) where T : Component
        => Object.FindObjectsOfType<T>(true).First(c => c.name == name && c.gameObject.scene == SceneCanvas.gameObject.scene);
}
