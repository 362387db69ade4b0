/*
 * Lets the player rebind one named action. ChangeKey switches the label to a prompt, and Update,
 * while the label shows that prompt, stores a held keyboard key in the player's keybindings.
 * MainManager.Instance.userIsTyping is shared by all such buttons: it blocks a second ChangeKey
 * while one is waiting and is cleared once a key is taken.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A click puts the button into waiting mode; the next key press on the keyboard is stored as the
/// binding. Mouse buttons and joystick codes are skipped, as in HotkeySelectWindow.
/// </summary>
public class KeybindSettings : MonoBehaviour, IPointerClickHandler {
    public TMP_Text buttonLabel;
    public string keyToSet;

    private string _pressKeyString;
    
    void Start () {
        _pressKeyString = "<color=green>" + LocalizationManager.Instance.GetLocalizedString("Main Menu", "press key");
        buttonLabel.text = SaveDataManager.Instance.playerSettings.keybindings[keyToSet] + "";
    }

    private void Update () {
        // The waiting state is recognized by comparing the label with the prompt text, so writing
        // the key name into the label ends it.
        if (buttonLabel.text == _pressKeyString) {
            // The loop does not stop at the first match, so if several keys are held in one frame,
            // the last accepted one in enum order is stored.
            foreach (KeyCode keyCode in Enum.GetValues(typeof(KeyCode))) {
                if (Input.GetKey(keyCode)) {
                    // These ranges are the mouse buttons and the joystick buttons among Unity's
                    // KeyCode values. The name check below drops any other joystick code.
                    if ((int) keyCode >= 323 && (int) keyCode <= 329) continue;
                    if ((int) keyCode >= 330 && (int) keyCode <= 509) continue;

                    if (keyCode.ToString().StartsWith("Joystick")) {
                        continue;
                    }
                    
                    buttonLabel.text = keyCode + "";
                    SaveDataManager.Instance.playerSettings.keybindings[keyToSet] = keyCode;

                    MainManager.Instance.userIsTyping = false;
                }
            }
        }
    }

    public void ChangeKey () {
        if (MainManager.Instance.userIsTyping) {
            return;
        }
        
        MainManager.Instance.userIsTyping = true;
        buttonLabel.text = _pressKeyString;
    }
    public void OnPointerClick(PointerEventData eventData) {
        ChangeKey();
    }
}
