/*
 * An icon button that opens a fixed community web page when clicked, shows its label only while
 * hovered, and hides itself while the language setting is zh-Hans.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonReddit: IconButton
{
    public GameObject buttonTextObject;

    /// <summary>
    /// Holds the setting last applied by AdjustVisibility; Update reruns it whenever
    /// LocalizationManager reports a different one.
    /// </summary>
    private string _currentLanguage = "";

    protected override void CreateTooltipText()
    {
        // No tooltip text is used; visibility is applied once here and the label starts hidden.
        _tooltipText = "";
        AdjustVisibility();
        buttonTextObject.SetActive(false);
    }
    
    public override void SymbolClicked()
    {
        OpenRedditURL();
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
        _currentLanguage = LocalizationManager.Instance.currentLanguageSetting;
        
        if (_currentLanguage == "zh-Hans")
        {
            gameObject.SetActive(false);
            return;
        }
        
        gameObject.SetActive(true);
    }
    
    private void OpenRedditURL()
    {
        Application.OpenURL("https://www.reddit.com/r/DwarvesTheGame/");
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        buttonTextObject.SetActive(true);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        buttonTextObject.SetActive(false);
    }
}
