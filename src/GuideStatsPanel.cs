/*
 * Writes the stats guide each time the panel is enabled, all from localization tables. It has a
 * centered heading, one indented line per main attribute, a second heading and then one entry per
 * secondary stat. The scroll coroutine waits two frames like the hints panel's and must also be
 * started with StartCoroutine.
 */
using System.Collections;
using Common;
using TMPro;
using UnityEngine;

public class GuideStatsPanel : MonoBehaviour
{
    public TMP_Text statsText;
    public ScrollToTop scrollToTop;

    
    private void OnEnable () {
        // Assigning clears earlier text, so repeated enables do not stack content.
        statsText.text = "<align=center><size=120%>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation","Main Stats") + "</size></align>\n\n";

        // For each pair, the value is localized as a label. The key then gives the highlighted
        // name, and with " description" appended, its explanation. The indent tag keeps the
        // explanation aligned after the label.
        foreach (var stat in DwarfDatabase.AttributesToShort) {
            statsText.text += LocalizationManager.Instance.GetLocalizedString("Classes and Stats",stat.Value) + ":<indent=60>";
            statsText.text += "<color=orange>" + LocalizationManager.Instance.GetLocalizedString("Classes and Stats",stat.Key + "") + ".</color> ";
            statsText.text += LocalizationManager.Instance.GetLocalizedString("Classes and Stats",stat.Key + " description") + "</indent>\n";
        }

        statsText.text += "\n";
        statsText.text += "<align=center><size=120%>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation","Secondary Stats") + "</size></align>\n\n";
        foreach (var stat in DwarfHelpers.SECONDARY_STATS_WITH_DESCRIPTION) {
            statsText.text += "<color=orange>" + LocalizationManager.Instance.GetLocalizedString("Classes and Stats",stat + "") + ":</color>\n";
            statsText.text += LocalizationManager.Instance.GetLocalizedString("Classes and Stats",stat + " description") + "\n";
            // Inserts a half-height empty line as spacing between secondary stat entries.
            statsText.text += "<line-height=50%>\n</line-height>";
        }
    }
    
    public IEnumerator ScrollToTopAfterLayoutRebuild () {
        yield return null;
        yield return null;
        scrollToTop.ScrollToTopOfContent();
    }
}
