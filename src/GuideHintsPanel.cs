/*
 * Rebuilds a scrolling list of localized beginner and intermediate hints each time the panel is
 * enabled, switching between two text colors from one hint to the next. A coroutine scrolls the
 * list back to the top.
 */
using System.Collections;
using TMPro;
using Common;
using UnityEngine;

public class GuideHintsPanel : MonoBehaviour
{
    public TMP_Text statsText;
    public ScrollToTop scrollToTop;
    
    private void OnEnable () {
        statsText.text = "";
        // index runs across both loops, so the color pattern carries on from the 20 beginner hints
        // into the intermediate ones. Intermediate hint 0 gets index 20, which is even, and is
        // white.
        var index = 0;
        for (var i = 0; i < 20; i++) {
            statsText.text += index % 2 == 0 ? "<color=white>" : "<color=#aaaaaaff>";
            // With a gamepad, a hint's entry in the Switch table replaces the Battle Results one
            // when that entry exists.
            if (MainManager.CurrentControlScheme == EControlScheme.Gamepad && LocalizationManager.Instance.LocalizationEntryExists("Switch", "beginner hint " + i)) {
                statsText.text += LocalizationManager.Instance.GetLocalizedString("Switch", "beginner hint " + i) + "</color>\n\n";
            }
            else {
                statsText.text += LocalizationManager.Instance.GetLocalizedString("Battle Results", "beginner hint " + i) + "</color>\n\n";
            }
            
            index++;
        }
        
        for (var i = 0; i < 15; i++) {
            statsText.text += index % 2 == 0 ? "<color=white>" : "<color=#aaaaaaff>";
            statsText.text += LocalizationManager.Instance.GetLocalizedString("Battle Results", "intermediate hint " + i) + "</color>\n\n";
            index++;
        }
    }

    /// <summary>
    /// Waits two frames before scrolling, so the scroll acts on the rebuilt text after layout.
    /// Being an iterator, it only runs when started with StartCoroutine.
    /// </summary>
    public IEnumerator ScrollToTopAfterLayoutRebuild () {
        yield return null;
        yield return null;
        scrollToTop.ScrollToTopOfContent();
    }
}
