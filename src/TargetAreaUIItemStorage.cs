/*
 * Gamepad target area wrapping one UIItemStorage slot on the storage or forge screen. While
 * selected, releases of LOCK_ITEM, SELL_DISMANTLE and MOVE_ITEM lock, sell or disassemble, and
 * quick-swap the wrapped slot. The navigation overrides first try TryNavigateCustom. When no item
 * is held, it moves only between slots that contain items, taken from the storage screen's
 * inventory and storage panels or from the forge's storage slots. InventorySwapPosition reports
 * the ID set from outside.
 */
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TargetAreaUIItemStorage : Common.TargetAreaBase<UIItemStorage>
{
    private UIInventoryStorage _uiInventory;

    /// <summary>
    /// Written only through ID and read back only through InventorySwapPosition.
    /// </summary>
    private int id;
    public int ID
    {
        set
        {
            id = value;
        }
    }

    public override int InventorySwapPosition
    {
        get
        {
            return id;
        }
    }

    public UIInventoryStorage UiInventoryStorage
    {
        get
        {
            return _uiInventory;
        }
        set
        {
            _uiInventory = value;
        }
    }

    #region Controller Input

    private bool _lockDown, _sellDown, _quickSwapDown;
    private float _sellPressedTime, _quickSwapPressedTime;

    protected override void OnDisable()
    {
        base.OnDisable();
        this.StopAllCoroutines();
    }

    public override void OnSelect(BaseEventData eventData)
    {
        // An empty slot with nothing held hands selection, on a delay, to the selectable on its
        // right. This slot keeps the selection only when there is none.
        if (this._targetObject.item == null && this._targetObject.SelectedItem.item == null)
        {
            Selectable right = FindSelectableOnRight();
            if (right != null)
            {
                Utility.SelectableHelper.DelayedSelect(right);
                return;
            }
        }
        base.OnSelect(eventData);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        // Clearing the press flags keeps a half-finished press from carrying over when the slot is
        // selected again.
        _quickSwapDown = false;
        _sellDown = false;
        _lockDown = false;
    }


    protected override void AdditionalButtonsToCheck(Player player)
    {
        if (currentSelectionState != SelectionState.Selected)
        {
            return;
        }
        if (Utility.RewiredHelper.CheckActionUp(player, (int)RInput.LOCK_ITEM, ref _lockDown))
        {
            _targetObject.TryLockItem();
        }
        // Fires only on a short press. The global destroy mode picks sell or dismantle, and any
        // other mode does nothing.
        if (Utility.RewiredHelper.CheckActionUp(player, (int)RInput.SELL_DISMANTLE, ref _sellDown, Common.UI.PressBehaviour.Short, ref _sellPressedTime, 0.2f, 0.8f))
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
        // Any means the move fires on a release of any length. The storage screen narrows it to a
        // short press below.
        var inputRequired = Common.UI.PressBehaviour.Any;
        // Prevent double action: StorageItem target of forge also moves items to storage
        if (StorageManager.Instance != null)
        {
            inputRequired = Common.UI.PressBehaviour.Short;
        }
        if (Utility.RewiredHelper.CheckActionUp(player, (int)RInput.MOVE_ITEM, ref _quickSwapDown, inputRequired, ref _quickSwapPressedTime, 0.2f, 0.8f))
        {
            TryQuickSwap();
        }
    }

    /// <summary>
    /// In the forge, the forge picks the best swap target and it is selected if one comes back.
    /// Elsewhere the item moves to storage and the tooltip is refreshed.
    /// </summary>
    protected virtual void TryQuickSwap()
    {
        if (ForgeManager.Instance != null)
        {
            var other = ForgeManager.Instance.DoBestQuickSwapTarget(_targetObject);
            if (other != null)
            {
                other.Select();
            }
        }
        else
        {
            this._targetObject.TryMoveItemToStorage();
            this._targetObject.UpdateTooltip();
        }
    }

    public override Selectable FindSelectableOnUp()
    {
        // Order of tries: custom slot navigation, Unity's normal up navigation, then, while an
        // item is held, the nearest forge item or storage selectable upward, and finally a plain
        // direction search.
        if (TryNavigateCustom(Vector3.up, out var result))
        {
            return result;
        }
        var nav = base.FindSelectableOnUp();
        if (nav != null)
            return nav;

        var selectedItem = _targetObject.SelectedItem;
        if (selectedItem != null && selectedItem.item != null)
        {
            if (ForgeManager.Instance != null)
            {
                return Utility.SelectableHelper.FindSelectableOfList(this, this.transform.rotation * Vector3.up, ForgeManager.ActiveForgeItemInstances);
            }
            else if (StorageManager.Instance != null)
            {
                return Utility.SelectableHelper.FindSelectableOfList(this, this.transform.rotation * Vector3.up, StorageManager.Instance.UIStorage.InstantiatedSelectables);
            }
        }
        return FindSelectable(this.transform.rotation * Vector3.up);
    }

    public override Selectable FindSelectableOnDown()
    {
        if (TryNavigateCustom(Vector3.down, out var result))
        {
            return result;
        }
        // Down is only reached when TryNavigateCustom declined: an item is held, neither manager
        // exists, or the forge found no vertical target. Without a held item there is no target
        // below.
        if (this._targetObject.SelectedItem.item != null)
        {
            return base.FindSelectableOnDown();
        }
        return null;
    }


    public override Selectable FindSelectableOnRight()
    {
        if (TryNavigateCustom(Vector3.right, out var result))
        {
            return result;
        }
        return base.FindSelectableOnRight();
    }

    public override Selectable FindSelectableOnLeft()
    {
        if (TryNavigateCustom(Vector3.left, out var result))
        {
            return result;
        }
        return base.FindSelectableOnLeft();
    }

    /// <summary>
    /// Returns true when it settled the result, even with a null selectable on the storage screen,
    /// which stops callers from falling back. Returns false when an item is held or when the forge
    /// finds no vertical target, so default navigation runs.
    /// </summary>
    private bool TryNavigateCustom(Vector3 direction, out Selectable selectable)
    {
        selectable = null;
        var selectedItem = _targetObject.SelectedItem;
        if (selectedItem != null && selectedItem.item != null)
        {
            return false;
        }
        if (StorageManager.Instance)
        {
            // Only filled inventory slots are candidates, so empty slots are skipped while moving.
            var allSlots = StorageManager.Instance.UIInventoryStorage.Slots.Where(slot => slot.Item != null).ToList();
            if (Mathf.Abs(direction.y) > 0f)
            {
                // allow moving up/down into storage slots if any item is available
                var allBagSlots = StorageManager.Instance.UIStorage.Slots.Where(slot => slot.Item != null);
                allSlots.AddRange(allBagSlots);
            }

            // Mostly horizontal directions step through the slot list. Vertical ones pick the
            // nearest parent Selectable of a filled slot along the rotated direction.
            if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
            {
                selectable = NavigateSlotLeftRight(allSlots, direction);
            }
            else
            {
                var allItemInstances = allSlots.Select(slot => slot.GetComponentInParent<Selectable>()).ToList();
                selectable = Utility.SelectableHelper.FindSelectableOfList(this, (this.transform.rotation * direction), allItemInstances);
            }
            return true;
        }
        else if (ForgeManager.Instance)
        {
            // The forge uses only its storage slots and adds no extra set for vertical moves.
            var allSlots = ForgeManager.Instance.StorageSlots.Where(slot => slot.Item != null).ToList();
            if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
            {
                selectable = NavigateSlotLeftRight(allSlots, direction);
                return true;
            }
            else
            {
                var allItemInstances = allSlots.Select(slot => slot.GetComponentInParent<Selectable>()).ToList();
                selectable = Utility.SelectableHelper.FindSelectableOfList(this, (this.transform.rotation * direction), allItemInstances);
                // An empty vertical result in the forge returns false, so the caller's default
                // navigation runs.
                return selectable != null;
            }
        }
        return false;
    }
    #endregion
}
