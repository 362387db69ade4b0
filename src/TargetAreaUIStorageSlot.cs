/*
 * Gives a storage grid slot its gamepad behaviour on top of the shared target-area base. Per-frame
 * button checks lock, sell or dismantle, or quick-swap the slot's item, and directional lookups
 * move focus between occupied slots. Input is read only while the slot is selected, and each
 * action fires on release through RewiredHelper, which keeps each action's press state in this
 * object's fields between frames. Unless an item is held, navigation first searches occupied
 * storage slots, and for vertical moves occupied inventory slots too, before it falls back to the
 * base lookups. A static page-change event is subscribed while enabled so that the focused slot's
 * tooltip follows its new content.
 */
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utility;

public class TargetAreaUIStorageSlot : Common.TargetAreaBase<UIStorageSlot>
{
    #region SellDismantle

    /// <summary>
    /// Press flags and press start times are passed by ref to RewiredHelper.CheckActionUp, so each
    /// action's press state carries over from frame to frame; the lock action keeps only a flag,
    /// while sell and quick swap also keep a time for the short-press check.
    /// </summary>
    private bool   _lockDown         = false;
    private bool   _sellDown         = false;
    private float  _sellPressedTime  = 0.0f;
    private bool   _quickSwapDown    = false;
    private float  _quickSwapPressedTime  = 0.0f;
    #endregion
    
    /// <summary>
    /// Slot index that can only be written from outside and is reported as InventorySwapPosition.
    /// </summary>
    private int id;
    public int ID { set => id = value; }

    public override int InventorySwapPosition => id;
    
    protected override void OnEnable()
    {
        base.OnEnable();

        // Subscribed here and removed in OnDisable, so a disabled slot gets no page-change
        // callbacks from the static event.
        UIStorage.OnStoragePageChanged += OnPageChanged;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        UIStorage.OnStoragePageChanged -= OnPageChanged;
        
        StopAllCoroutines();
    }

    public override void OnSelect(BaseEventData eventData)
    {
        // An empty slot is skipped when nothing is held: focus passes to whatever
        // FindSelectableOnRight returns, which the custom search picks from occupied slots. The
        // slot takes focus itself only when that returns nothing.
        if (_targetObject.item == null && _targetObject.SelectedItem.item == null)
        {
            var selectableOnRight = FindSelectableOnRight();

            if (selectableOnRight != null)
            {
                SelectableHelper.DelayedSelect(selectableOnRight);
                return;
            }
        }
        
        base.OnSelect(eventData);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);

        // Clearing the pressed and quick-swap flags stops a press that began on this slot from
        // firing after focus has moved elsewhere.
        _pressedButton = false;
        
        _quickSwapDown   = false;
    }

    private void OnPageChanged()
    {
        // Only under the gamepad scheme, and only for the focused slot, is the tooltip refreshed,
        // because the slot's content changes with the page while focus stays put.
        if (MainManager.CurrentControlScheme != Common.EControlScheme.Gamepad)
        {
            return;
        }
        
        if(currentSelectionState == Selectable.SelectionState.Selected)
        {
            _targetObject.UpdateTooltip();
        }
    }
    
    protected override void AdditionalButtonsToCheck(Player player)
    {
        // press second button and sell/dismantle items
        if (currentSelectionState != Selectable.SelectionState.Selected)
        {
            return;
        }
        
        // The lock toggle fires on release of ToggleLockItem, with no check on how long it was
        // held.
        if(RewiredHelper.CheckActionUp(player, RewiredConsts.Action.ToggleLockItem, ref _lockDown))
        {
            _targetObject.TryLockItem();
        }
            
        // A short press of UiSell destroys the item in the mode currently set in
        // ControllerItemSellDismantleManager; the switch has no default, so any mode other than
        // Sell or Dismantle does nothing.
        if(RewiredHelper.CheckActionUp(player, RewiredConsts.Action.UiSell, ref _sellDown, Common.UI.PressBehaviour.Short, ref _sellPressedTime, 0.2f, 0.8f))
        {
            switch (ControllerItemSellDismantleManager.CurrentDestroyMode)
            {
                case ControllerItemSellDismantleManager.DestroyMode.Sell:
                    _targetObject.SellThisItem();
                    break;
                case ControllerItemSellDismantleManager.DestroyMode.Dismantle:
                    _targetObject.TryDisassembleItem();
                    break;
            }
        }

        // The secondary action, also read as a short press, moves the slot's item over to the
        // inventory.
        if (RewiredHelper.CheckActionUp(player, RewiredConsts.Action.UiSecondaryAction, ref _quickSwapDown, Common.UI.PressBehaviour.Short, ref _quickSwapPressedTime, 0.2f, 0.8f))
        {
            TryQuickSwap();
        }
    }

    protected virtual void TryQuickSwap()
    {
        // The tooltip is refreshed after the move so that it shows the slot's new content, not the
        // item that just left.
        _targetObject.TryMoveItemToInventory();
        _targetObject.UpdateTooltip();
    }

    public override Selectable FindSelectableOnUp()
    {
        // Each direction asks the custom search first and uses the base lookup only when the
        // search declines.
        if (TryNavigateCustom(Vector3.up, out Selectable selectable))
        {
            return selectable;
        }

        return base.FindSelectableOnUp();
    }

    public override Selectable FindSelectableOnDown()
    {
        if (TryNavigateCustom(Vector3.down, out Selectable selectable))
        {
            return selectable;
        }

        return base.FindSelectableOnDown();
    }

    public override Selectable FindSelectableOnRight()
    {
        if (TryNavigateCustom(Vector3.right, out Selectable selectable))
        {
            return selectable;
        }

        return base.FindSelectableOnRight();
    }

    public override Selectable FindSelectableOnLeft()
    {
        if (TryNavigateCustom(Vector3.left, out Selectable selectable))
        {
            return selectable;
        }

        return base.FindSelectableOnLeft();
    }

    private bool TryNavigateCustom(Vector3 direction, out Selectable selectable)
    {
        selectable = null;

        var item = _targetObject.SelectedItem;
        // While an item is held the custom search declines, so the base lookup decides where focus
        // goes.
        if (item != null && item.item != null)
        {
            return false;
        }
        
        if (StorageManager.Instance)
        {
            var allItemSlots = StorageManager.Instance.UIStorage.Slots.Where(slot => slot.Item != null).ToList();
            // Vertical moves also consider occupied inventory slots, so up or down can cross from
            // storage into inventory. For example, up (0,1,0) has a non-zero y and adds them,
            // while right (1,0,0) does not.
            if (Mathf.Abs(direction.y) > 0)
            {
                var otherInventorySlots = StorageManager.Instance.UIInventoryStorage.Slots.Where(slot => slot.Item != null).ToList();
                allItemSlots.AddRange(otherInventorySlots);
            }
            
            // The dominant axis picks the search: right gives 1 > 0 and goes to
            // NavigateSlotLeftRight, while up, down and diagonals with equal parts use the list
            // search over the slots' parent Selectables.
            if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
            {
                selectable = NavigateSlotLeftRight(allItemSlots, direction);
            }
            else
            {
                var selectableItems = allItemSlots.Select(s => s.GetComponentInParent<Selectable>()).ToList();
                selectable = SelectableHelper.FindSelectableOfList(this, direction, selectableItems);
            }

            // True is returned even when no target was found, so the caller returns null and the
            // base lookup is never consulted.
            return true;
        }

        return false;
    }
}
