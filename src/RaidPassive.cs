using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Common.UI;

/// <summary>
/// Hover target that shows a raid passive's tooltip from its text and scaling numbers and hides it
/// on exit or when disabled; the symbol press does nothing.
/// </summary>
public class RaidPassive : RewiredSelectable {
    public string passiveString;
    public List<int> scalingNumbers;
    public TooltipRaidInfo tooltip;
    
    public override void OnPointerEnter(PointerEventData eventData){
        tooltip.GenerateTooltip(passiveString, scalingNumbers);
    }
    public override void OnPointerExit(PointerEventData eventData){
        tooltip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the tooltip if this object is disabled while hovered.
    /// </summary>
    protected override void OnDisable() {
        base.OnDisable();
        tooltip.gameObject.SetActive(false);
    }

    public override void SymbolClicked()
    {
        return;
    }
}
