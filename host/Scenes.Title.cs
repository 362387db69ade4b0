// TitleScene: the title screen's manager, its marching teaser dwarves and the title buttons.
using UnityEngine;

public static partial class Scenes
{
    static void BuildTitleScene()
    {
        var canvas = View();
        Make<TitleScreenManager>("TitleScreenManager", null, ("mainCamera", (object)canvas.worldCamera));
        Make<TeaserDwarfCreator>("TeaserDwarfCreator", null, ("dwarfPrefab", (object)Prefabs.Character<DwarfOutfitter>("Dwarf")));
        Make<TitleLocalizationScript>("TitleLocalization", canvas);
        Make<ButtonStartTitle>("ButtonStart", canvas);
        Make<ButtonSettingsTitle>("ButtonSettings", canvas);
        Make<ButtonExitTitle>("ButtonExit", canvas);
        Make<ButtonCreditsTitle>("ButtonCredits", canvas);
        Make<ButtonPatchNotesTitle>("ButtonPatchNotes", canvas);
        Make<ButtonCommunityTitle>("ButtonCommunity", canvas);
    }
}
