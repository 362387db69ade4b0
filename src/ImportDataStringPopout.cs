/*
 * Takes a transfer string from its field or the clipboard and hands it to LoadRuneCirclePanel for
 * loading, then hides itself whether or not the load succeeds.
 */
using TMPro;
using UnityEngine;

public class ImportDataStringPopout : MonoBehaviour
{
    public TMP_InputField transferField;
    public LoadRuneCirclePanel loadRuneCirclePanelRef;

    public void LoadFromString()
    {
        string base64 = transferField.text;
        loadRuneCirclePanelRef.LoadRuneCircleFromString(base64);
        gameObject.SetActive(false);
    }
    
    public void PasteFromClipboard()
    {
        string text = GUIUtility.systemCopyBuffer;
        transferField.text = text;
    }
}
