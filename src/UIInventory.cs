/*
 * Builds the player's item inventory grid and keeps its slots in step with MainManager's player
 * item list. Awake creates MainManager.maxInventorySpace slot prefabs and records each one's
 * SlotBase, UIItem and TargetAreaUIItem under a shared index that is also the slot id. Start then
 * fills the slots with LoadItemsFromInventory, which puts items at their saved InventoryPosition
 * or else in the first free slot. The add, update and remove helpers all locate slots by scanning
 * uIItems. For gamepad play the class listens to navigation-layer, control-scheme and selection
 * events, remembers the last selected slot index in a static field, and reselects that slot when
 * its layer becomes current.
 */
using Common;
using Platforms.Ui;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using Utility;

public class UIInventory : MonoBehaviour
{
    public GameObject slotPrefab;
    public List<UIItem> uIItems = new List<UIItem>();
    public Transform slotPanel;

    public List<TargetAreaUIItem> InstantiatedSelectables => _instantiatedSelectables;
    /// <summary>
    /// Rebuilt on every access by filtering the selectables whose UIItem currently holds an item.
    /// </summary>
    public List<TargetAreaUIItem> InstantiatedSelectablesWithItem => _instantiatedSelectables.Where(slot => slot.TargetObject.item != null).ToList();
    
    [SerializeField]
    private NavigationLayer _navigationLayer;
    
    private List<TargetAreaUIItem> _instantiatedSelectables = new List<TargetAreaUIItem>();
    
    /// <summary>
    /// Static, so the remembered slot outlives this component and is shared by every UIInventory
    /// instance.
    /// </summary>
    public static int LastSelectedInventorySlotId
    {
        get => _lastSelectedInventorySlotId;
        set => _lastSelectedInventorySlotId = value;
    }
    private static int _lastSelectedInventorySlotId = 0;
    
    public readonly List<SlotBase> Slots = new List<SlotBase>();
    
    private void Awake()
    {
        // One slot per unit of inventory space; the lists below grow together, so index i refers
        // to the same slot in each of them.
        var slotCount = MainManager.maxInventorySpace;
        for (int i = 0; i < slotCount; i++)
        {
            GameObject itemSlot = Instantiate(slotPrefab);
            Slots.Add(itemSlot.GetComponentInChildren<SlotBase>());
            // SetParent keeps the world transform by default, which can leave an odd scale, so the
            // local scale is reset to 1 right after.
            itemSlot.transform.SetParent(slotPanel);
            itemSlot.transform.localScale = new Vector3(1, 1, 1);
            uIItems.Add(itemSlot.GetComponentInChildren<UIItem>());
            TargetAreaUIItem targetAreaUIItem = itemSlot.GetComponent<TargetAreaUIItem>();
            _instantiatedSelectables.Add(targetAreaUIItem);
            targetAreaUIItem.UiInventory = this;
            targetAreaUIItem.ID = i;
            // The id equals the list index, which lets LoadItemsFromInventory map an
            // InventoryPosition straight to a slot.
            uIItems[uIItems.Count-1].id = i;
        }
    }

    private void Start()
    {
        LoadItemsFromInventory();
    }

    public void LoadItemsFromInventory(Item selectedItem = null)
    {
        // Every slot is cleared first so items no longer in the player list do not linger on
        // screen.
        foreach (var i in uIItems)
        {
            i.UpdateItem(null);
        }

        foreach (var item in MainManager.Instance.playerItems)
        {
            if (item == selectedItem) continue; //currently we don't want to show items in the inventory we'll compare it with

            if (item.InventoryPosition >= 0)
            {
                // Because ids equal indices, an InventoryPosition of 3 finds index 3; a position
                // with no matching id gives -1.
                int itemSlotIndex = uIItems.FindIndex(i => i.id == item.InventoryPosition);

                // An unknown position, or a slot already taken by an earlier item with the same
                // position, sends the item to the first free slot instead.
                if (itemSlotIndex >= 0 && uIItems[itemSlotIndex].item == null)
                {
                    UpdateSlot(itemSlotIndex, item);
                }
                else
                {
                    AddNewItem(item);
                }
                continue;
            }
            
            // Items with a negative position, such as the -1 given to an item while it sits in the
            // selected-item holder, go to the first free slot.
            AddNewItem(item);
        }
    }
    
    public void UpdateSlot(int slot, Item item)
    {
        // UIItem.UpdateItem also writes the slot id into the item's InventoryPosition, so placing
        // an item keeps its saved position current.
        uIItems[slot].UpdateItem(item);
    }

    /// <summary>
    /// An occupied slot is left untouched and false is returned.
    /// </summary>
    public bool TryUpdateSlot(int slot, Item item)
    {
        if (uIItems[slot].item != null)
        {
            return false;
        }
        else
        {
            UpdateSlot(slot, item);
            return true;
        }
    }

    public UIItem GetFirstFreeSlot()
    {
        UIItem freeSlot = uIItems.Find(i => i.item == null);
        // Find gives null when every slot is occupied, and the method then returns null.
        if (uIItems.IndexOf(freeSlot) != -1)
        {
            return freeSlot;
        }
        
        return null;
    }

    public bool AddNewItem(Item item, bool keepOneSpotFree = false)
    {
        // This limit counts the player item list, not the slots: with 30 spaces, 29 or more items
        // already refuse the add.
        if(keepOneSpotFree && MainManager.Instance.playerItems.Count >= MainManager.maxInventorySpace - 1) return false;
        
        int itemSlotIndex = uIItems.FindIndex(i => i.item == null);
        if (itemSlotIndex != -1)
        {
            UpdateSlot(itemSlotIndex, item);
            return true;
        }
        
        // Reached only when no slot is empty; the item is not shown anywhere.
        InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_INVENTORY_FULL", gameObject);
        return false;
    }
    
    public void RemoveItem(Item item)
    {
        // The item must currently sit in a slot, since FindIndex returns -1 otherwise and -1 is
        // not a valid index.
        UpdateSlot(uIItems.FindIndex(i => i.item == item), null);
    }

    public void DisassembleAll()
    {
        var successfullyDisassembled = false;

        foreach (var slot in uIItems)
        {
            var item = slot.item;
            // Empty slots and locked items are skipped, and items for which the helper returns no
            // materials stay in place.
            if (item == null || item.locked) continue;

            var materials = ItemHelpers.Instance.DisassembleItem(item);
            if (materials == null) continue;

            UIEffectManager.Instance.ShowDisassembleEffect(slot.transform.position, materials);
            MainManager.Instance.playerItems.Remove(item);
            slot.UpdateItem(null);
            successfullyDisassembled = true;
        }

        if (successfullyDisassembled)
        {
            // One sound for the whole batch, played only if at least one item was broken down.
            SoundManager.Instance.PlaySound("hover", false, 0.8f, 1.2f);
        }
    }
    
    /// <summary>
    /// These subscriptions are undone in OnDisable, so the static events stop calling this
    /// inventory while it is disabled.
    /// </summary>
    private void OnEnable()
    {
        _navigationLayer.OnLayerSelected += OnLayerSelected;
        MainManager.OnControlSchemeChanged += OnControlSchemeChanged;
        SelectableChangeManager.OnSelectionChanged += OnSelectableChanged;
    }

    private void OnDisable()
    {
        _navigationLayer.OnLayerSelected -= OnLayerSelected;
        MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;
        SelectableChangeManager.OnSelectionChanged -= OnSelectableChanged;
    }
    
    private void SelectFirstEntry()
    {
        // Auto-selection happens only with a gamepad, only while this inventory's navigation layer
        // is current, and only if slots exist.
        if (MainManager.CurrentControlScheme != EControlScheme.Gamepad)
        {
            return;
        }

        if (NavigationLayer.CurrentLayer != _navigationLayer)
        {
            return;
        }

        if (uIItems.Count <= 0)
        {
            return;
        }
        
        // Navigation links are rebuilt before each auto-selection.
        SetNavigation();
        
        // Reselects the index last recorded by OnSelectableChanged, which starts at 0.
        _instantiatedSelectables[_lastSelectedInventorySlotId].Select();
    }
    
    private void SetNavigation()
    {
        NavigationHelper.SetGridNavigation(_instantiatedSelectables, 11, true);
    }

    public void OnLayerSelected()
    {
        SelectFirstEntry();
    }
    
    private void OnControlSchemeChanged(EControlScheme obj)
    {
        SelectFirstEntry();
    }

    private void OnSelectableChanged(GameObject newSelectable)
    {
        if (MainManager.CurrentControlScheme != EControlScheme.Gamepad)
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

        // The loop does not break early; when no slot matches the new selection, the previously
        // remembered index is kept.
        for (var i = 0; i < _instantiatedSelectables.Count; i++)
        {
            if (_instantiatedSelectables[i].gameObject != newSelectable)
            {
                continue;
            }
            
            _lastSelectedInventorySlotId = i;
        }
    }
}
