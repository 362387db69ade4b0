/*
 * Runs the rename popup for a dwarf. It caps the name length, copies the current name into the
 * input field whenever the popup opens, and moves focus into the field one frame later. On gamepad
 * it opens the platform text input instead, and on keyboard Enter hands acceptance to
 * DetailsScript.NewNameOK.
 */
using System.Collections;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RenamePopout : MonoBehaviour
{
    private const int MAX_CHARS_LIMITED_NAMING = 9;
    private const int MAX_CHARS_NORMAL_NAMING = 18;

    public TMP_InputField inputFieldRef;
    public DetailsScript detailsScript;
    public Selectable SelectionAfterAccept;

    private void Start()
    {
        // Limited naming allows 9 characters; otherwise the limit is 18.
        inputFieldRef.characterLimit = LocalizationManager.Instance.IsNamingLimited() ? MAX_CHARS_LIMITED_NAMING : MAX_CHARS_NORMAL_NAMING;
    }

    private void Update()
    {
        // Checked every frame while the popup is active, so Enter accepts the name.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            detailsScript.NewNameOK();
        }
    }

    private void OnEnable()
    {
        inputFieldRef.text = detailsScript.dwarfNameTMP.text;

        StartCoroutine(DelayedFocus());
    }

    private IEnumerator DelayedFocus()
    {
        // Wait one frame, before focusing text field
        yield return null;
        
        // Runs after the one-frame wait; without an EventSystem nothing is focused.
        if (EventSystem.current != null)
        {
            // Open input panel for gamepad
            if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
            {
                // Clears the selection and shows the platform text input. It then fires onEndEdit
                // with the field's text so end-of-edit listeners run, and moves the selection to
                // SelectionAfterAccept.
                EventSystem.current.SetSelectedGameObject(null);
                var message = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "Inventory/Canvas/Panels/Overlay/DetailsPopout/RenamePopout/Text (TMP)");
                MainManager.PlatformHandler.ShowGamepadTextInput(inputFieldRef, message, true);
                inputFieldRef.onEndEdit.Invoke(inputFieldRef.text);

                SelectionAfterAccept.Select();
            }
            // Focus TextField for Mouse/Keyboard/Touch
            else
            {
                inputFieldRef.Select();
                inputFieldRef.ActivateInputField();
                EventSystem.current.SetSelectedGameObject(inputFieldRef.gameObject);
            }
        }
    }
}
