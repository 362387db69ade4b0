/*
 * A single bonus formation icon. It shows a tooltip on pointer enter and hides it on pointer exit,
 * deselect or disable. When the formation is in effect, the tooltip includes numbers computed from
 * dwarfAmount; otherwise it shows the generic formula text. A null tooltip, as on locked icons,
 * turns all tooltip handling off.
 */
using Common.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BonusFormationScript : RewiredSelectable
{
    public Image background;
    public Image symbol;
    public bool isInEffect;
    [HideInInspector]
    public int dwarfAmount;
    public ClanHelpers.Formation formation;
    public TooltipInfoFormation tooltip;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (tooltip == null)
        {
            return;
        }

        if (isInEffect == true)
        {
            tooltip.GenerateBonusFormationTooltipWithNumbers(formation, dwarfAmount);
        }
        else
        {
            tooltip.GenerateBonusFormationTooltip(formation);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (tooltip == null)
        {
            return;
        }

        tooltip.gameObject.SetActive(false);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        // Base handling runs before the null check, so selection state updates even without a
        // tooltip.
        base.OnDeselect(eventData);
        if (tooltip == null)
        {
            return;
        }

        tooltip.gameObject.SetActive(false);
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
    }

	protected override void OnDisable()
	{
		// Hides the tooltip so it does not stay open when the icon is disabled while showing it.
		base.OnDisable();
        if (tooltip == null)
        {
            return;
        }

        tooltip.gameObject.SetActive(false);
	}
}
