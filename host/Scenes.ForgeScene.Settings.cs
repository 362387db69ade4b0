// ForgeScene, settings part: the forge animation switch.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The forge animation switch.</summary>
    static void BuildForgeScene_Settings() => Make<IconForgeAnimations>("IconForgeAnimations", SceneCanvas).transform.localPosition = SwitchCorner;
}
