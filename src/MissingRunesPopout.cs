/*
 * Popout whose text field receives the rune report built when a loadout is loaded.
 */
using TMPro;
using UnityEngine;

public class MissingRunesPopout : MonoBehaviour
{
    public TMP_Text infoText;

    public void SetInfoText(string text)
    {
        infoText.text = text;
    }
}
