/*
 * Popup that names and saves the current rune circle loadout. The input field's text is checked on
 * each change and kept only if it is a usable file name. OK or Return therefore saves only a
 * non-blank name with no invalid file-name characters, and the loadout list is reloaded
 * afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

public class SaveNamePopout : MonoBehaviour
{
    public TMP_InputField inputFieldRef;
    public LoadRuneCirclePanel loadRuneCirclePanelRef;
    private string _saveNameNew = "";

    
    public void NewNameOK()
    {
        if (_saveNameNew != "")
        {
            // Rune circle state is saved first and then stored as a named loadout; the popup
            // closes before the list reloads.
            RuneCircle.Instance.SaveRunes(-1);
            SaveDataManager.Instance.SaveRuneCircleLoadout(_saveNameNew);
            gameObject.SetActive(false);
            loadRuneCirclePanelRef.LoadAllEntries();
        }
        else
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_FILENAME_INVALID", gameObject);
        }
          
    }
    public void NewNameCancel()
    {
       gameObject.SetActive(false);
    }
    private void Update()
    {
        
        if (Input.GetKeyDown(KeyCode.Return))
        {           
            NewNameOK();
        }
    }

    private void OnEnable()
    {
        // Marks the user as typing while the popup is open; OnDisable clears the flag.
        MainManager.Instance.userIsTyping = true;
        StartCoroutine(DelayedFocus());
    }

    private void OnDisable()
    {
        MainManager.Instance.userIsTyping = false;
    }

    System.Collections.IEnumerator DelayedFocus()
    {
        // Waits one frame before focusing and activating the field.
        yield return null;
        inputFieldRef.Select();
        inputFieldRef.ActivateInputField();
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(inputFieldRef.gameObject);
    }

    public void HandleStringInput(string newName)
    {
        if(IsValidFileName(newName))
        {
            _saveNameNew = newName;
        }
        else
        {
            _saveNameNew = "";
        }
        
    }

    private bool IsValidFileName(string fileName)
    {
        if (string.IsNullOrWhiteSpace(fileName))
            return false;

        return !fileName.Any(c => Path.GetInvalidFileNameChars().Contains(c));
    }
}
