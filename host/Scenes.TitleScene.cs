// TitleScene: the title screen's manager, its marching teaser dwarves and the title buttons with
// their popouts (credits, patch notes), and a store banner.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void BuildTitleScene()
    {
        var canvas = View();
        Make<TitleScreenManager>("TitleScreenManager", null, ("mainCamera", (object)canvas.worldCamera));
        Make<TeaserDwarfCreator>("TeaserDwarfCreator", null, ("dwarfPrefab", (object)Prefabs.TitleDwarf()));
        Make<ButtonStartTitle>("ButtonStart", canvas);
        Make<ButtonSettingsTitle>("ButtonSettings", canvas);
        Make<ButtonExitTitle>("ButtonExit", canvas);
        Make<ButtonCommunityTitle>("ButtonCommunity", canvas);
        Make<ProductBanner>("ProductBanner", canvas);

        // The credits hide the title's buttons while they roll and give them back when closed.
        var buttons = new List<GameObject>();
        foreach (Transform child in canvas.transform) buttons.Add(child.gameObject);
        var credits = Group("CreditsPopout", canvas, false);
        var close = Make<ButtonCloseCredits>("ButtonCloseCredits", credits, ("creditsPopout", (object)credits.gameObject), ("objectsToEnable", (object)buttons));
        Engine.AddTo<RollingCredits>(credits.gameObject, ("buttonCloseCredits", (object)close), ("canvasTransform", (object)canvas.transform));
        Make<ButtonCreditsTitle>("ButtonCredits", canvas, ("creditsPopout", (object)credits.gameObject), ("objectsToDisable", (object)buttons));

        var notes = Group("PatchNotesPopout", canvas, false);
        Engine.AddTo<PatchNotes>(notes.gameObject);
        Make<ButtonPatchNotesTitle>("ButtonPatchNotes", canvas, ("patchnotesPopout", (object)notes.gameObject));
    }
}
