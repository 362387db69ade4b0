// PauseMenu: loaded over the title or a run. The pause menu's script (resume, return to the title,
// retire, quit, store link) and the retire popout its retire button opens; the settings windows
// are the settings part (BuildPauseMenu_Settings).
using UnityEngine;

public static partial class Scenes
{
    static void BuildPauseMenu()
    {
        var canvas = View();
        // Drawn over the scene it pauses, so the quit popout goes on this canvas.
        canvas.sortingOrder = 10;
        Make<PauseMenu>("PauseMenu", canvas);
        Make<RetirePopoutPauseMenu>("RetirePopoutPauseMenu", canvas).gameObject.SetActive(false);
    }
}
