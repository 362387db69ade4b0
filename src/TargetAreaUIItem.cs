/*
 * Makes one inventory slot a controller-navigable target for UI items, and handles the lock and
 * sell buttons while the slot is selected. On non-touch schemes, selecting an empty slot while the
 * selected item holds nothing hands focus to a neighbour instead. Every direction first tries
 * TryNavigateCustom. That only applies when the selected item holds nothing, and it moves among
 * occupied inventory slots and dwarf selectables. Otherwise base navigation is used.
 * AdditionalButtonsToCheck toggles the item lock when the lock action is released. A short sell
 * press sells or dismantles, depending on the mode held by ControllerItemSellDismantleManager.
 */
using Common;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TargetAreaUIItem : TargetAreaBase<UIItem>
{
    private const int LockItemActionId = RewiredConsts.Action.ToggleLockItem;
    private const int SellActionId = RewiredConsts.Action.UiSell;

    private UIInventory _uiInventory;
    private bool _lockDown;
    private bool _sellDown;
    private float _sellPressedTime;




    /// <summary>
    /// Backing value for InventorySwapPosition; it is written only through the set-only ID
    /// property.
    /// </summary>
    private int id;
    public int ID { set { id = value; } }
    public override int InventorySwapPosition => id;

    public UIInventory UiInventory { get => _uiInventory; set => _uiInventory = value; }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Stops every coroutine started on this component, so none keeps running while the slot is
        // disabled.
        this.StopAllCoroutines();
    }

    public override void OnSelect(BaseEventData eventData)
    {
        if (MainManager.CurrentControlScheme == EControlScheme.Touch)
        {
            base.OnSelect(eventData);
            return;
        }

        // The slot is empty and nothing is selected, so focus moves right first, then left. If
        // neither neighbour exists, normal selection goes ahead on this slot.
        if (_targetObject.item == null && _targetObject.SelectedItem.item == null)
        {
            var selectable = FindSelectableOnRight();
            if (selectable != null)
            {
                SelectableHelper.DelayedSelect(selectable);
                return;
            }

            selectable = FindSelectableOnLeft();
            if (selectable != null)
            {
                SelectableHelper.DelayedSelect(selectable);
                return;
            }
        }
        base.OnSelect(eventData);
    }
    protected override void AdditionalButtonsToCheck(Rewired.Player player)
    {
        // Button input is handled only while this slot is the selected one.
        if (currentSelectionState != SelectionState.Selected)
            return;

        // Acts on release of the lock action; _lockDown carries the pressed state between frames.
        if (RewiredHelper.CheckActionUp(player, LockItemActionId, ref _lockDown))
        {
            _targetObject.TryLockItem();
        }

        // The press is matched as PressBehaviour.Short, with 0.2f and 0.8f passed as timing values
        // and _sellPressedTime tracking when the press began.
        if (RewiredHelper.CheckActionUp(player, SellActionId, ref _sellDown, Common.UI.PressBehaviour.Short, ref _sellPressedTime, 0.2f, 0.8f))
        {
            // During the tutorial, before step 16, a sell release is ignored.
            if (MainManager.Instance.IsTutorial() && MainManager.Instance.tutorialNumber < 16)
                return;

            switch (ControllerItemSellDismantleManager.CurrentDestroyMode)
            {
                case ControllerItemSellDismantleManager.DestroyMode.Sell:
                    _targetObject.SellItem();
                    break;
                case ControllerItemSellDismantleManager.DestroyMode.Dismantle:
                    _targetObject.TryDisassembleItem();
                    break;
                // Any other destroy mode does nothing.
                default:
                    break;
            }
        }
    }

    public override Selectable FindSelectableOnUp()
    {
        if (TryNavigateCustom(Vector3.up, out var customSelectable))
            return customSelectable;

        // Base navigation wins when it finds a target. Only if it finds nothing does the selected
        // item's type pick the list: Artifact items go to UIArtifact instances, other items to
        // UIDwarf instances. Up is rotated by the slot's transform.
        var selectable = base.FindSelectableOnUp();

        if (selectable != null)
            return selectable;

        var item = _targetObject.SelectedItem;

        if (item != null && item.item != null)
        {
            if (item.item.type == "Artifact")
                return SelectableHelper.FindSelectableOfList(this, transform.rotation * Vector3.up, UIArtifact.InstancesWithDwarf);
            return SelectableHelper.FindSelectableOfList(this, transform.rotation * Vector3.up, UIDwarf.InstancesWithDwarf);
        }
        return FindSelectable(transform.rotation * Vector3.up);
    }
    public override Selectable FindSelectableOnDown()
    {
        if (TryNavigateCustom(Vector3.down, out var customSelectable))
            return customSelectable;

        // Custom navigation has already declined or found nothing here. With nothing selected,
        // down navigation is blocked by returning null.
        if (_targetObject.SelectedItem.item != null)
            return base.FindSelectableOnDown();
        return null;

    }

    public override Selectable FindSelectableOnRight()
    {
        if (TryNavigateCustom(Vector3.right, out var customSelectable))
            return customSelectable;

        return base.FindSelectableOnRight();
    }

    public override Selectable FindSelectableOnLeft()
    {
        if (TryNavigateCustom(Vector3.left, out var customSelectable))
            return customSelectable;
        return base.FindSelectableOnLeft();
    }
    private bool TryNavigateCustom(Vector3 direction, out Selectable selectable)
    {
        selectable = null;
        var item = _targetObject.SelectedItem;

        // Custom navigation is skipped while an item is selected, so the item-specific fallbacks
        // in the Find methods apply.
        if (item != null && item.item != null)
            return false;


        if (InventoryManager.Instance)
        {
            // Only occupied slots take part, so navigation skips empty slots.
            var slots = InventoryManager.Instance.UIInventory.Slots.Where(slot => slot.Item != null).ToList();

            if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
            {
                // Horizontal moves always report success, even if NavigateSlotLeftRight returns
                // null, so base left/right navigation is not tried.
                selectable = NavigateSlotLeftRight(slots, direction);
                return true;
            }

            // Vertical candidates are the Selectables above the occupied slots plus every dwarf
            // instance. Success is reported only when one is found; otherwise the caller falls
            // back.
            var list = slots.Select(s => s.GetComponentInParent<Selectable>()).ToList();
            list.AddRange(UIDwarf.InstancesWithDwarf);
            selectable = SelectableHelper.FindSelectableOfList(this, direction, list);
            return selectable != null;
        }
        // Without an InventoryManager instance, callers use their own fallback navigation.
        return false;
    }
}
