/*
 * Element icon whose tooltip is the localized "<element> description" text followed by the shared
 * ELEMENT_INFO note in smaller type. It starts as Physical.
 */
using UnityEngine;
using UnityEngine.UI;
using static DwarfHelpers;

public class SymbolAttackElement : IconButton
{
    private Image _elementImage;
    private string _elementDescriptionString;

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", _elementDescriptionString);
        _tooltipText += "\n\n<size=80%>" + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "ELEMENT_INFO");
    }

    protected override void Awake()
    {
        if (!Application.isPlaying) return;
        
        _elementImage = GetComponent<Image>();
        _elementDescriptionString = "Physical description";
    }

    public void UpdateSymbol(Sprite sprite, string elementString)
    {
        if (_elementImage == null)
        {
            _elementImage = GetComponent<Image>();
        }

        _elementImage.sprite = sprite;
        _elementDescriptionString = elementString + " description";

        // The tooltip text is rebuilt at once, so an element string "X" is read from the key "X
        // description".
        CreateTooltipText();
    }

    public override void SymbolClicked()
    {
      
    }    
}
