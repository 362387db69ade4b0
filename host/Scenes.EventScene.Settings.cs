// EventScene, settings part: the card-flip animation switch.
using UnityEngine;

public static partial class Scenes
{
    // The animation switches (here and in the forge) sit in the top corner, over none of the scene's other content.
    static readonly Vector3 SwitchCorner = new Vector3(900f, 500f, 0f);

    /// <summary>The card-flip animation switch beside the card decks.</summary>
    static void BuildEventScene_Settings()
        => Make<IconAnimations>("IconAnimations", SceneCanvas, ("_rerollButton", (object)Object.FindObjectOfType<UIManagerEventScene>().rerollButton)).transform.localPosition = SwitchCorner;
}
