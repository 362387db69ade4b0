// StorageScene (overlay on EventScene): the inventory grid and the paged storage grid, the held
// item, the item tooltip, the sell, disassemble, sort and combine buttons, the navigation panel and
// the halls map.
using UnityEngine;

public static partial class Scenes
{
    static void BuildStorageScene()
    {
        var canvas = View();
        Make<TooltipItem>("TooltipItem", canvas);
        var held = Make<UIItemStorage>("SelectedItem", canvas);
        var inventory = Make<UIInventoryStorage>("InventoryPanel", canvas, ("slotPrefab", (object)ItemSlotPrefab<TargetAreaUIItemStorage, UIItemStorage>("ItemSlot")),
            ("slotPanel", (object)Group("Slots", canvas)));
        var storage = Make<UIStorage>("StoragePanel", canvas, ("slotPrefab", (object)ItemSlotPrefab<TargetAreaUIStorageSlot, UIStorageSlot>("StorageSlot")),
            ("slotPanel", (object)Group("StorageSlots", canvas)), ("uIInventoryStorage", (object)inventory));
        inventory.uIStorage = held.uIStorage = storage;
        var sell = Make<SellButtonStorage>("SellButtonStorage", canvas);
        Make<DisassembleButtonStorage>("DisassembleButtonStorage", canvas);
        Make<SortButtonNameStorage>("SortButtonNameStorage", canvas);
        Make<SortButtonRarityStorage>("SortButtonRarityStorage", canvas);
        Make<SortButtonTypeStorage>("SortButtonTypeStorage", canvas);
        Make<IconCombineStorage>("IconCombineStorage", canvas);
        Make<StorageManager>("StorageManager", null, ("sellButton", (object)sell));
        Make<UIEffectManager>("UIEffectManager", canvas, ("effectCanvas", (object)canvas));
        Navigation(canvas);
        Map(canvas);
    }
}
