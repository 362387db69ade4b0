/*
 * Target-type icon whose tooltip is the localized "<target> description" text from Battle
 * Preparation, starting as Frontline. A long press shows the tooltip, and clicks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using static DwarfHelpers;

public class SymbolTarget : IconButton
{
    private Image _targetImage;
    private string _targetDescriptionString;

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", _targetDescriptionString);
    }

    protected override void Awake()
    {
        if (!Application.isPlaying) return;
        
        _targetImage = GetComponent<Image>();
        _targetDescriptionString = "Frontline description";
    }

    public void UpdateSymbol(Sprite sprite, string targetString)
    {
        if (_targetImage == null)
        {
            _targetImage = GetComponent<Image>();
        }

        _targetImage.sprite = sprite;
        // PanelUltimate passes the target type, so "Backline AoE" reads the key "Backline AoE
        // description"; the tooltip text is rebuilt at once.
        _targetDescriptionString = targetString + " description";

        CreateTooltipText();
    }

    public override void SymbolClicked()
    {
    }

    public override void SymbolLongPressed()
    {
        ShowTooltip();
    }
}
