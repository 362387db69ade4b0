/*
 * A title-screen button that toggles a patch-notes popout and shows its text label only while
 * hovered. On Start, if save data reports the patch notes as unread, a coroutine waits for
 * LocalizationManager to exist and finish initializing before it opens the popout.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonPatchNotesTitle : IconButton
{
    public GameObject patchnotesPopout;
    public GameObject buttonTextObject;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        buttonTextObject.SetActive(true);
    }
    
    public override void OnPointerExit(PointerEventData eventData)
    {
        buttonTextObject.SetActive(false);
    }
    
    /// <summary>
    /// This empty override replaces the base Awake with no work.
    /// </summary>
    protected override void Awake() { }

    private void Start()
    {
        if (!Application.isPlaying) 
            return;
        
        //expand automatically when first starting
        if (!SaveDataManager.Instance.PatchNotesRead())
        {
            StartCoroutine(WaitForLocalizationAndActivate());
        }
        
        buttonTextObject.SetActive(false);
    }
    
    protected override void CreateTooltipText()
    {
        _tooltipText = "";
    }

    public override void SymbolClicked()
    {
        // activeInHierarchy is false whenever a parent is inactive, and in that case the click
        // activates the popout itself.
        if (patchnotesPopout.activeInHierarchy)
        {
            patchnotesPopout.SetActive(false);
            return;
        }
        
        patchnotesPopout.SetActive(true);
    }
    
    private IEnumerator WaitForLocalizationAndActivate()
    {
        //wait until localization is available and initialized
        while (LocalizationManager.Instance == null)
        {
            yield return null;
        }

        while (!LocalizationManager.Instance.IsInitialized())
        {
            yield return null;
        }
        
        patchnotesPopout.SetActive(true);
    }
}
