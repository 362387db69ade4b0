/*
 * Gamepad navigation target for a UIItemForge slot. While the slot is selected, releasing the
 * secondary UI action asks ForgeManager for the best quick swap and moves selection to the storage
 * entry involved. Moving down goes to a mythril item when no item is held and that option is set.
 * Otherwise it goes to the last selected inventory slot. Left and right use the serialized
 * overrides only while an item is held in the selection.
 */
using Common;
using Rewired;
using RewiredConsts;
using UnityEngine;
using UnityEngine.UI;

public class TargetAreaUIItemForge : TargetAreaBase<UIItemForge>
{
    private UIInventoryStorage _uiInventory;
    private bool _quickSwapDown;

    [SerializeField]
    private bool _navigateToMythril = false;

    [SerializeField]
    private bool _customLeftNavigationTargetWhenSelecting = false;

    [SerializeField]
    private Selectable _leftOverride;

    [SerializeField]
    private bool _customRightNavigationTargetWhenSelecting = false;

    [SerializeField]
    private Selectable _rightOverride;

    public UIInventoryStorage UiInventoryStorage
    {
        get { return _uiInventory; }
        set { _uiInventory = value; }
    }

    /// <summary>
    /// Returns -1 for every forge slot.
    /// </summary>
    public override int InventorySwapPosition
    {
        get { return -1; }
    }

    protected override void AdditionalButtonsToCheck(Rewired.Player player)
    {
        // Only the currently selected target reacts to the quick-swap action, so the other forge
        // slots ignore it.
        if(currentSelectionState != Selectable.SelectionState.Selected)
        {
            return;
        }

        // _quickSwapDown lives in a field and is passed by ref, so its value carries over between
        // calls of this method.
        if(Utility.RewiredHelper.CheckActionUp(player, Action.UiSecondaryAction, ref _quickSwapDown, null))
        {
            bool success;
            UIItemStorage storageItem;
            // Selection moves only when a swap was attempted and reported successful; it then goes
            // to the Selectable above the storage item.
            if(ForgeManager.Instance.DoBestQuickSwapTarget(_targetObject, out success, out storageItem) && success)
            {
                Selectable selectable = storageItem.GetComponentInParent<Selectable>();
                if(selectable != null)
                {
                    selectable.Select();
                }
            }
        }
    }

    public override Selectable FindSelectableOnDown()
    {
        UIItemStorage storageItem = _targetObject.SelectedItem;
        if(storageItem == null || storageItem.item == null)
        {
            if(ForgeManager.Instance != null && _navigateToMythril)
            {
                // use mythril maybe
                Selectable mythrilItemSelectable = Utility.SelectableHelper.FindSelectableOfList<MythrilItem>(this, this.transform.rotation * Vector3.down, ForgeManager.Instance.mythrilPanel.MythrilItemList);
                if(mythrilItemSelectable != null)
                {
                    return mythrilItemSelectable;
                }
            }
        }

        // When the mythril route yields nothing, or an item is held, navigation goes to the
        // storage selectable at LastSelectedInventorySlotId; base navigation runs only if that
        // entry is null.
        TargetAreaUIItemStorage lastStorage = ForgeManager.Instance.uIInventoryStorage.InstantiatedSelectables[UIInventory.LastSelectedInventorySlotId];
        if(lastStorage != null)
        {
            return lastStorage;
        }

        return base.FindSelectableOnDown();
    }

    public override Selectable FindSelectableOnRight()
    {
        if(_customRightNavigationTargetWhenSelecting)
        {
            UIItemStorage storageItem = _targetObject.SelectedItem;
            if(storageItem != null && storageItem.item != null)
            {
                return _rightOverride;
            }
        }
        return base.FindSelectableOnRight();
    }

    public override Selectable FindSelectableOnLeft()
    {
        if(_customLeftNavigationTargetWhenSelecting)
        {
            UIItemStorage storageItem = _targetObject.SelectedItem;
            if(storageItem != null && storageItem.item != null)
            {
                return _leftOverride;
            }
        }
        return base.FindSelectableOnLeft();
    }

    public override void SymbolClicked()
    {
        OnPointerClick(null);
    }
}
