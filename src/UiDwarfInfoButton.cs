/*
 * Info button on a dwarf slot that opens the dwarf tooltip on hover or selection and closes it on
 * exit or deselection, each after the base handler runs. It overrides navigation: up moves to the
 * selectables supplied by the tavern when a TavernManager exists, and left or right jump to the
 * info button of the nearest slot holding a dwarf in the same inventory.
 */
using Platforms.Ui;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utility;


public class UiDwarfInfoButton : RewiredButton
{
    [SerializeField]
    private UIDwarf _uiDwarf;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        _uiDwarf.ShowTooltipInfo();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        _uiDwarf.CloseTooltipInfo();
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        _uiDwarf.ShowTooltipInfo();
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        _uiDwarf.CloseTooltipInfo();
    }
    
    public override Selectable FindSelectableOnUp()
    {
        if (TavernManager.Instance != null)
        {
            // Searches upward only among the selectables the tavern supplies for this button's
            // owning inventory; without a tavern the default search is used.
            var otherActiveDwarfSelectableList = TavernManager.Instance.GetOtherActiveDwarfSelectableList(_uiDwarf.InventoryOwner);
            return SelectableHelper.FindSelectableOfList(this, transform.rotation * Vector3.up, otherActiveDwarfSelectableList, null);
        }
        
        return base.FindSelectableOnUp();
    }

    public override Selectable FindSelectableOnLeft()
    {
        // The search starts from the dwarf slot rather than the button and casts the result to
        // UIDwarf, so the list must hold UIDwarf slots.
        var selectable = (UIDwarf)SelectableHelper.FindSelectableOfList(_uiDwarf, transform.rotation * Vector3.left, _uiDwarf.InventoryOwnerInstancesWithDwarf);
        // With no neighbouring slot in that direction, navigation stops here.
        if(selectable == null)
        {
            return null;
        }

        return selectable.UiDwarfInfoButton;
    }

    public override Selectable FindSelectableOnRight()
    {
        var selectable = (UIDwarf)SelectableHelper.FindSelectableOfList(_uiDwarf, transform.rotation * Vector3.right, _uiDwarf.InventoryOwnerInstancesWithDwarf);
        if (selectable == null)
        {
            return null;
        }

        return selectable.UiDwarfInfoButton;
    }
}
