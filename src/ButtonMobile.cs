/*
 * An icon button that opens a fixed web page when clicked, shows its text label only while
 * hovered, and hides itself while the language setting is zh-Hans. Update compares the cached
 * language with LocalizationManager each frame and reruns AdjustVisibility when they differ.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonMobile : IconButton
{ 
    public GameObject buttonTextObject;
    
    private string _currentLanguage = "";

    public override void OnPointerEnter(PointerEventData eventData)
    {
        buttonTextObject.SetActive(true);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        buttonTextObject.SetActive(false);
    }

    protected override void CreateTooltipText()
    {
        // No tooltip text is used; the child label object takes its place and starts hidden.
        _tooltipText = "";
        AdjustVisibility();
        buttonTextObject.SetActive(false);
    }
    
    public override void SymbolClicked()
    {
        OpenMobileURL();
    }
    
    private void Update()
    {
        base.Update();
        
        if (!Application.isPlaying) 
            return;

        //switch language handling
        if (_currentLanguage != LocalizationManager.Instance.currentLanguageSetting)
        {
            AdjustVisibility();
        }
    }
    
    private void AdjustVisibility()
    {
        // Caching the setting before acting keeps Update from calling this again until the
        // language changes.
        _currentLanguage = LocalizationManager.Instance.currentLanguageSetting;
        
        if (_currentLanguage == "zh-Hans")
        {
            gameObject.SetActive(false);
            return;
        }
        
        gameObject.SetActive(true);
    }

    private void OpenMobileURL()
    {
        Application.OpenURL("https://mobile.example");
    }
}
