// TitleScene: the developer's utility object (screenshot and cursor keys); it switches itself off
// when it wakes.
using UnityEngine;

public static partial class Scenes
{
    static void BuildTitleScene_Developer()
    {
        Make<UtilityManager>("UtilityManager");
    }
}
