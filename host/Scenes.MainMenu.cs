// MainMenu: the older title menu (no code loads it any more): its script with the patch notes popout
// it opens; the other popouts are blank.
using UnityEngine;

public static partial class Scenes
{
    static void BuildMainMenu()
    {
        var canvas = View();
        var notes = Group("PatchNotesPopout", canvas, false);
        Engine.AddTo<PatchNotes>(notes.gameObject);
        Make<MainMenu>("MainMenu", canvas, ("patchnotesPopout", (object)notes.gameObject));
    }
}
