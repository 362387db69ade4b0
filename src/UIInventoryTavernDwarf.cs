/*
 * Dwarf inventory panel for the tavern: it fills its slots from MainManager's tavernDwarfs and
 * flags each slot as a tavern slot.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIInventoryTavernDwarf : UIInventoryDwarf
{
    protected override List<Dwarf> DwarvesToInit
    {
        get
        {
            return MainManager.Instance.tavernDwarfs;
        }
    }
    protected override void AdditionalInfosToSet(UIDwarf slot)
    {
        slot.isTavernSlot = true;
    }
}
