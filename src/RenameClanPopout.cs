/*
 * Runs the clan rename popup: it prefills the field with the banner's current name, sets focus a
 * frame after opening, and passes OK and Cancel on to the BannerSlot. On a gamepad it opens the
 * platform's text entry instead, and HandleStringInput keeps the typed name in clanNameNew only if
 * its length fits the current language's limits.
 */
using System.Collections;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RenameClanPopout : MonoBehaviour
{
    public TMP_InputField inputFieldRef;

    public string clanNameNew = "";

    public BannerSlot bannerSlot;
    public Selectable SelectionAfterAccept;

    private void Start()
    {
        // Languages with limited naming allow 9 characters and others 18, matching the upper
        // bounds checked in HandleStringInput.
        inputFieldRef.characterLimit = LocalizationManager.Instance.IsNamingLimited() ? 9 : 18;
    }

    public void NewNameOK()
    {
        bannerSlot.NewNameOK();
    }

    public void NewNameCancel()
    {
        bannerSlot.NewNameCancel();
    }

    void Update()
    {
        // Return confirms the same way as the OK button.
        if (UnityEngine.Input.GetKeyDown(KeyCode.Return))
        {
            bannerSlot.NewNameOK();
        }
    }

    void OnEnable()
    {
        // Cleared on every open, so a name rejected by HandleStringInput leaves it empty rather
        // than holding an earlier name.
        clanNameNew = "";
        inputFieldRef.text = bannerSlot.GetClanName();
        StartCoroutine(DelayedFocus());
    }

    IEnumerator DelayedFocus()
    {
        yield return null; // Wait a frame
        if(EventSystem.current != null)
        {
            if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
            {
                EventSystem.current.SetSelectedGameObject(null);
                string textID = "ClanScene/Canvas/PopoutContainer/RenamePopout/Text (TMP)";
                
                // When the platform text entry returns true, the field's text is taken as the new
                // name; otherwise focus moves straight to SelectionAfterAccept.
                if (MainManager.PlatformHandler.ShowGamepadTextInput(inputFieldRef, LocalizationManager.Instance.GetLocalizedString("Main Menu", textID), true))
                {
                    HandleStringInput(inputFieldRef.text);
                }
                else
                {
                    SelectionAfterAccept.Select(); // Ensure no leftover selection
                }
            }
            else
            {
                inputFieldRef.Select();
                inputFieldRef.ActivateInputField();
                EventSystem.current.SetSelectedGameObject(inputFieldRef.gameObject);
            }
        }
    }

    public void HandleStringInput(string newName)
    {
        if (LocalizationManager.Instance.IsNamingLimited())
        {
            // Limited languages accept 1 to 9 characters and re-select before returning, like
            // the other path.
            if (newName.Length >= 1 && newName.Length <= 9) { clanNameNew = newName; }
            SelectionAfterAccept.Select(); // Ensure no leftover selection
            return;
        }

        // Other languages need 3 to 18 characters; a two-letter name such as "Al" fails, and
        // clanNameNew keeps its previous value.
        if(newName.Length >= 3 && newName.Length <= 18) { clanNameNew = newName; }
        
        SelectionAfterAccept.Select(); // Ensure no leftover selection
    }
}
