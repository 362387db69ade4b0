/*
 * Builds a fixed number of dwarf slots and fills them from a dwarf list, in the same way the item
 * inventory fills its slots. Awake creates numberOfSlots prefabs, gives each UIDwarf this
 * inventory as owner and its index as id, and lets subclasses add setup through
 * AdditionalInfosToSet. Start then places each dwarf with a non-negative Position in the slot with
 * that id, and afterwards puts the rest into the first free slots. Subclasses can change the
 * source list by overriding DwarvesToInit. The two details events are raised through the
 * ISignalInventory signal methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIInventoryDwarf : MonoBehaviour, ISignalInventory
{
    public event EventHandler OnDetailsClicked;
    public event EventHandler OnDetailsClosed;
    
    public GameObject slotPrefab;
    public List<UIDwarf> uIDwarfs = new List<UIDwarf>();
    public Transform slotPanel;
    public int numberOfSlots = 10;

    /// <summary>
    /// Defaults to the player's dwarves; subclasses override it to show another list.
    /// </summary>
    protected virtual List<Dwarf> DwarvesToInit => MainManager.Instance.playerDwarfs;

    public List<UIDwarf> UiDwarfSlotsWithDwarves => uIDwarfs.Where(dwarf => dwarf.dwarf != null).ToList();

    private void Awake()
    {
        for (int i = 0; i < numberOfSlots; i++)
        {
            GameObject itemSlot = Instantiate(slotPrefab);
            itemSlot.transform.SetParent(slotPanel);
            itemSlot.transform.localScale = new Vector3(1, 1, 1);
            
            UIDwarf uiDwarf = itemSlot.GetComponentInChildren<UIDwarf>();
            uiDwarf.InventoryOwner = this;
            uiDwarf.id = i;
            AdditionalInfosToSet(uiDwarf);
            uIDwarfs.Add(uiDwarf);
        }
    }

    protected virtual void AdditionalInfosToSet(UIDwarf slot)
    {
    }

    private void Start()
    {
        // Dwarves without a position wait until all positioned ones are placed, so they cannot
        // take a slot that a positioned dwarf is due to fill.
        var noPositionDwarves = new List<Dwarf>();
        var dwarfInfoToLoad = DwarvesToInit;
        foreach (var dwarf in dwarfInfoToLoad)
        {
            if (dwarf.Position >= 0)
            {
                // Position must match a slot id from 0 to numberOfSlots-1, since FindIndex gives
                // -1 otherwise; the slot is overwritten without checking whether it is occupied.
                UpdateSlot(uIDwarfs.FindIndex(i => i.id == dwarf.Position), dwarf);
            }
            else
            {
                noPositionDwarves.Add(dwarf);
            }
        }

        foreach (var dwarf in noPositionDwarves)
        {
            AddNewDwarf(dwarf);
        }
    }

    public void UpdateSlot(int slot, Dwarf dwarf)
    {
        uIDwarfs[slot].UpdateDwarf(dwarf);
    }

    public bool TryUpdateSlot(int slot, Dwarf dwarf)
    {
        if (uIDwarfs[slot].dwarf != null)
        {
            return false;
        }
        else
        {
            UpdateSlot(slot, dwarf);
            return true;
        }
    }

    public bool AddNewDwarf(Dwarf dwarf)
    {
        int dwarfSlotIndex = uIDwarfs.FindIndex(i => i.dwarf == null);
        if (dwarfSlotIndex != -1)
        {
            UpdateSlot(dwarfSlotIndex, dwarf);
            return true;
        }
        
        // When full, the dwarf is only logged and not shown in any slot.
        Debug.Log("Inventory full!");
        return false;
    }
    
    public void RemoveDwarf(Dwarf dwarf)
    {
        UpdateSlot(uIDwarfs.FindIndex(i => i.dwarf == dwarf), null);
    }

    public void UpdateAll()
    {
        foreach (var dwarf in uIDwarfs)
        {
            // Reapplies each slot's current dwarf to refresh its display after the dwarf data has
            // changed.
            dwarf.UpdateDwarf(dwarf.dwarf);
        }
    }

    public void SignalDetailsClicked()
    {
        OnDetailsClicked?.Invoke(this, EventArgs.Empty);
    }

    public void SignalDetailsClosed()
    {
        OnDetailsClosed?.Invoke(this, EventArgs.Empty);
    }
}
