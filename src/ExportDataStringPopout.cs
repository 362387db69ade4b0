/*
 * On each enable, saves the runes and shows a transfer string for the current rune data. Copying
 * sends that stored string to the clipboard.
 */
using TMPro;
using UnityEngine;

public class ExportDataStringPopout : MonoBehaviour
{
    public TMP_InputField inputField;

    private string currentSaveString;

    public void OnEnable()
    {
        RuneCircle.Instance.SaveRunes(-1);
        currentSaveString = SaveDataManager.Instance.GenerateFileTransferStringForCurrentRuneData();
        inputField.text = currentSaveString;
    }
    
    public void CopyToClipboard()
    {
        // Copies the stored string, so any edits made in the field are ignored.
        GUIUtility.systemCopyBuffer = currentSaveString;
        InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_COPIED_TO_CLIPBOARD", gameObject);
    }

    public void SelectInputField()
    {
        inputField.Select();
    }
}
