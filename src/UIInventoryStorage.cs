/*
 * Builds the inventory grid and keeps it in step with the player's item list. Awake creates one
 * slot per unit of MainManager.maxInventorySpace and gives each the same index on its
 * UIItemStorage and on its TargetAreaUIItemStorage, so a slot's id matches its position in the
 * lists. Loading clears every slot and refills it. The normal load places playerItems by their
 * saved position; the same-title view shows player and storage items without changing saved
 * positions. Items are placed through UpdateSlot, which renders through UIItemStorage.UpdateItem.
 * With a gamepad, whenever the grid's layer or the control scheme becomes active, the grid
 * rebuilds its navigation and restores focus to the slot recorded in
 * UIInventory.LastSelectedInventorySlotId.
 */
using System;
using System.Collections.Generic;
using Common.UI;
using Platforms.Ui;
using UnityEngine;
using Utility;

/// <summary>
/// The negative execution order runs this component's callbacks ahead of scripts with the default
/// order, so the slots made in Awake already exist when those scripts run.
/// </summary>
[DefaultExecutionOrder(-1)]
public class UIInventoryStorage : MonoBehaviour
{
    public GameObject     slotPrefab;
    public Transform      slotPanel;
    public List<UIItemStorage> uIItems = new List<UIItemStorage>();
    public UIStorage      uIStorage;
    
    public List<TargetAreaUIItemStorage> InstantiatedSelectables => _instantiatedSelectables;
    
    [SerializeField] private NavigationLayer _navigationLayer;
    
    private List<TargetAreaUIItemStorage> _instantiatedSelectables = new List<TargetAreaUIItemStorage>();
    
    /// <summary>
    /// Slots and uIItems hold the same UIItemStorage components in the same order; Slots exposes
    /// them as SlotBase.
    /// </summary>
    public readonly List<SlotBase> Slots = new List<SlotBase>();
    
    private void Awake()
    {
        // Slot i gets id i on both of its components, so if maxInventorySpace were 30, ids would
        // run from 0 to 29 and uIItems[i].id would equal i.
        for (var i = 0; i < MainManager.maxInventorySpace; i++)
        {
            var obj = Instantiate(slotPrefab);
            
            Slots.Add(obj.GetComponentInChildren<UIItemStorage>());
            // SetParent keeps the world transform by default, so the local scale is set back to
            // one afterwards to undo the panel's scaling.
            obj.transform.SetParent(slotPanel);
            obj.transform.localScale = new Vector3(1, 1, 1);
            uIItems.Add(obj.GetComponentInChildren<UIItemStorage>());
            var instantiatedSelectable = obj.GetComponent<TargetAreaUIItemStorage>();
            _instantiatedSelectables.Add(instantiatedSelectable);
            instantiatedSelectable.UiInventoryStorage = this;
            instantiatedSelectable.ID = i;
            uIItems[uIItems.Count - 1].id = i;
            uIItems[uIItems.Count - 1].uIStorage = uIStorage;
        }
    }

    private void Start()
    {
        LoadItemsFromInventory(null);
    }

    public void LoadItemsFromInventory(Item selectedItem = null)
    {
        foreach (var item in uIItems)
        {
            // With keepID off, each later placement stores the slot id in the item's
            // InventoryPosition; clearing a slot with null leaves item positions as they are.
            item.keepID = false;
            item.UpdateItem(null);
        }

        // Items with a saved position are placed first, so the unplaced items added in the second
        // pass cannot take their slots.
        foreach (var item in MainManager.Instance.playerItems)
        {
            if (item == selectedItem)
            {
                // The item passed in is skipped in both passes, so it gets no slot.
                continue;
            }
            
            if (item.InventoryPosition >= 0)
            {
                // A position with no matching slot, or whose slot is already filled, falls back to
                // the first free slot, where UpdateItem rewrites the item's position. For example,
                // with two items both saved at 3, the first goes to slot 3 and the second to slot
                // 0 if that slot is free.
                var slot = uIItems.FindIndex(i => i.id == item.InventoryPosition);
                if (slot >= 0 && uIItems[slot].item == null)
                {
                    UpdateSlot(slot, item);
                }
                else
                {
                    // fallback for broken inventory position
                    AddNewItem(item);
                }
            }
        }
        
        foreach (var item in MainManager.Instance.playerItems)
        {
            if (item == selectedItem)
            {
                continue;
            }
            
            if (item.InventoryPosition < 0)
            {
                AddNewItem(item);
            }
        }
    }

    public void LoadSameItems(Item item, Item item2 = null)
    {
        foreach (var itemSlot in uIItems)
        {
            // With keepID on, UpdateItem does not write slot ids into the items shown, so their
            // saved positions survive this view; the flag stays on until LoadItemsFromInventory
            // turns it off.
            itemSlot.keepID = true;
            itemSlot.UpdateItem(null);
        }

        foreach (var i in MainManager.Instance.playerItems)
        {
            // Items are matched by title, first in playerItems and then in storageItems, skipping
            // the one or two items passed in. Matches fill slots from the first free one, and any
            // beyond the slot count are only logged by AddNewItem.
            if (item != i && item2 != i && item.title == i.title)
            {
                AddNewItem(i);
            }
        }

        foreach (var i in MainManager.Instance.storageItems)
        {
            if (item != i && item2 != i && item.title == i.title)
            {
                AddNewItem(i);
            }
        }
    }
    public void UpdateSlot(int slot, Item item)
    {
        uIItems[slot].UpdateItem(item);
    }

    public bool TryUpdateSlot(int slot, Item item)
    {
        // Unlike UpdateSlot, an occupied slot is left unchanged and false is returned.
        if (uIItems[slot].item != null)
        {
            return false;
        }
        
        UpdateSlot(slot, item);

        return true;
    }

    public bool AddNewItem(Item item)
    {
        return AddNewItem(item, out _);
    }
    
    public bool AddNewItem(Item item, out UIItemStorage slot)
    {
        // When every slot is filled, Find yields null and IndexOf gives -1, so the item is not
        // placed and slot comes back null.
        slot = uIItems.Find(i => i.item == null);
        var ID = uIItems.IndexOf(slot);
        if (ID != -1)
        {
            UpdateSlot(ID, item);
            return true;
        }
        else
        {
            Debug.Log("Inventory full!");
            return false;
        }
    }

    public void RemoveItem(Item item)
    {
        var itemSlot = uIItems.FindIndex(i => i.item == item);
        // Clears whichever slot currently shows this exact item instance.
        UpdateSlot(itemSlot, null);
    }
    
    public void DisassembleAll()
    {
        var sparksAdded = false;

        foreach (var uiItemStorage in uIItems)
        {
            var item = uiItemStorage.item;
            
            if (item != null && !item.locked)
            {
                // A null result means the item could not be disassembled, and it then stays both
                // in its slot and in playerItems.
                var mythrilAdded = ItemHelpers.Instance.DisassembleItem(item);
                
                if (mythrilAdded == null)
                {
                    continue;
                }
                
                UIEffectManager.Instance.ShowDisassembleEffect(uiItemStorage.transform.position, mythrilAdded);
                // Only playerItems is updated here; the slot is then cleared directly.
                MainManager.Instance.playerItems.Remove(item);
                uiItemStorage.UpdateItem(null);
                
                sparksAdded = true;
            }
        }
        
        // The display update and the sound happen once, after the loop, and only if at least one
        // item was disassembled.
        if (sparksAdded)
        {
            if (ForgeManager.Instance != null)
            {
                ForgeManager.Instance.UpdateMythrilDisplay();
            }
            SoundManager.Instance.PlaySound("hover");
        }
    }
    
    public UIItemStorage GetFirstFreeSlot()
    {
        // Same search as AddNewItem, but nothing is placed; returns null when the grid is full.
        var slot = uIItems.Find(i => i.item == null);
        var ID = uIItems.IndexOf(slot);
        return ID == -1 ? null : slot;
    }

    #region Selectables

    private void OnEnable()
    {
        _navigationLayer.OnLayerSelected += OnLayerSelected;
        
        MainManager.OnControlSchemeChanged += OnControlSchemeChanged;
        SelectableChangeManager.OnSelectionChanged += OnSelectableChanged;

        // Focus is attempted on every enable, subject to the checks in SelectFirstEntry.
        SelectFirstEntry();
    }

    private void OnDisable()
    {
        _navigationLayer.OnLayerSelected -= OnLayerSelected;
        
        MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;
        SelectableChangeManager.OnSelectionChanged -= OnSelectableChanged;
    }

    private void SelectFirstEntry()
    {
        if (MainManager.CurrentControlScheme != Common.EControlScheme.Gamepad)
        {
            return;
        }

        if (NavigationLayer.CurrentLayer != _navigationLayer)
        {
            return;
        }

        // When the layer keeps a last selection, this method leaves focus alone.
        if (_navigationLayer.RememberLastSelection && _navigationLayer.LastSelectedGameObject != null)
        {
            return;
        }

        if (uIItems.Count <= 0)
        {
            return;
        }
        
        SetNavigation();

        // Navigation is rebuilt just before selecting. The stored id is used as an index into the
        // slot list, the same index that OnSelectableChanged records.
        _instantiatedSelectables[UIInventory.LastSelectedInventorySlotId].Select();
    }

    private void SetNavigation()
    {
        NavigationHelper.SetGridNavigation(_instantiatedSelectables, 11, true);
    }

    public void OnLayerSelected()
    {
        SelectFirstEntry();
    }

    private void OnControlSchemeChanged(Common.EControlScheme obj)
    {
        SelectFirstEntry();
    }

    private void OnSelectableChanged(GameObject newSelectable)
    {
        if (MainManager.CurrentControlScheme != Common.EControlScheme.Gamepad)
        {
            return;
        }

        if (NavigationLayer.CurrentLayer != _navigationLayer)
        {
            return;
        }

        if (_instantiatedSelectables.Count <= 0)
        {
            return;
        }

        // Records the index of the newly focused slot; a selection outside this grid leaves the
        // stored index unchanged.
        for (var i = 0; i < _instantiatedSelectables.Count; i++)
        {
            if (_instantiatedSelectables[i].gameObject == newSelectable)
            {
                UIInventory.LastSelectedInventorySlotId = i;
            }
        }
    }

    #endregion

}
