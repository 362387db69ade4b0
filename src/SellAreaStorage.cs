/*
 * Click target that sells the item in the SelectedItem slot when that item exists and is not
 * locked. It plays the sell sound, pays the sell value as gold, removes the item from both the
 * player and storage item lists and empties the held slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SellAreaStorage : MonoBehaviour, IPointerClickHandler
{
    private UIItemStorage selectedItem;
    private UIInventory uIInventory;

    private void Awake()
    {
        // Both lookups use scene object names in Awake, so objects named SelectedItem and
        // InventoryPanel must exist by then.
        selectedItem = GameObject.Find("SelectedItem").GetComponent<UIItemStorage>();
        uIInventory = GameObject.Find("InventoryPanel").GetComponent<UIInventory>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Sell item
        if (selectedItem.item != null && !selectedItem.item.locked)
        {
            SoundManager.Instance.PlaySound("sell", false, 0.8f, 1.2f);
            MainManager.Instance.AddGold(ItemHelpers.Instance.GetItemSellValue(selectedItem.item));
            if (MainManager.Instance.playerItems.Contains(selectedItem.item))
            {
                MainManager.Instance.playerItems.Remove(selectedItem.item);
            }
            if (MainManager.Instance.storageItems.Contains(selectedItem.item))
            {
                MainManager.Instance.storageItems.Remove(selectedItem.item);
            }
            selectedItem.UpdateItem(null);
        }
    }

}
