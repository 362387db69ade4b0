/*
 * Fills the patch notes text from the Patch Notes table each time the object is enabled, with a
 * leading blank line and a colored trailing line.
 */
using TMPro;
using UnityEngine;

public class PatchNotes : MonoBehaviour
{
    public TMP_Text patchNoteText;

    private void OnEnable ()
    {
       patchNoteText.text = "\n" + LocalizationManager.Instance.GetLocalizedString("Patch Notes","Patch v2.1.0") + "\n<color=#FFFFFF00>...</color>";
    }
}
