/*
 * Handles clicks on a sell area. If a dwarf is selected, it retires that dwarf, returns its gear
 * to the inventory and shares its experience among the remaining dwarfs; otherwise it sells the
 * selected item for gold. Awake finds the selected slots and panels by fixed scene object names,
 * so those objects must exist.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SellArea : MonoBehaviour, IPointerClickHandler
{
    UIItem           selectedItem;
    UIDwarf          selectedDwarf;
    UIInventory      uIInventory;
    UIInventoryDwarf uIInventoryDwarf;

    private void Awake()
    {
        selectedItem = GameObject.Find("SelectedItem").GetComponent<UIItem>();
        selectedDwarf = GameObject.Find("SelectedDwarf").GetComponentInChildren<UIDwarf>();
        uIInventory = GameObject.Find("InventoryPanel").GetComponent<UIInventory>();
        uIInventoryDwarf = GameObject.Find("CharacterPanel").GetComponent<UIInventoryDwarf>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // RETIREMENT
        if (selectedDwarf.dwarf != null)
        {
            if (MainManager.Instance.IsTutorial())
            {
                Debug.Log("Cannot retire during tutorial.");
                return;
            }

            // Retiring needs at least one other dwarf to receive the exp, which also keeps the
            // split below from dividing by zero.
            if (MainManager.Instance.playerDwarfs.Count == 1)
            {
                Debug.Log("Cannot retire last dwarf!");
                return;
            }

            Dwarf dwarf = selectedDwarf.dwarf;

            int numItemWithoutWeaponOffhand = DwarfHelpers.Instance.GetNumItemsEquipped(dwarf);

            // Adds the current item count to the number of equipped items and compares the total
            // with the inventory cap, so every returned item must fit.
            int freeSpaceInInventory = MainManager.Instance.playerItems.Count + numItemWithoutWeaponOffhand;
            if (freeSpaceInInventory > MainManager.maxInventorySpace)
            {
                Debug.Log("Not enough inventory space!");
                return;
            }

            // calculate exp
            // level up = Medium differential (4 + floor(level^1,5))
            int level = dwarf.level - 1;
            // Rebuilds total exp as current exp plus floor(l^1.5) + 4 for each level l from level
            // - 1 down to 1. A level 4 dwarf with 10 exp gives 10 + 9 + 6 + 5 = 30.
            int exp = (int)dwarf.exp;
            for (; level > 0; level--)
            {
                exp += Mathf.FloorToInt(Mathf.Pow(level, 1.5f)) + 4;
            }

            SoundManager.Instance.PlaySound("sell", false, 0.8f, 1.2f);

            // AddItemToInventory skips empty slots.
            AddItemToInventory(dwarf.items["WeaponMainhand"]);
            AddItemToInventory(dwarf.items["WeaponOffhand"]);
            AddItemToInventory(dwarf.items["Helmet"]);
            AddItemToInventory(dwarf.items["Shoulders"]);
            AddItemToInventory(dwarf.items["Shield"]);
            AddItemToInventory(dwarf.items["Artifact1"]);
            AddItemToInventory(dwarf.items["Artifact2"]);

            // The dwarf is removed before the split, so its exp goes only to the dwarfs that
            // remain.
            MainManager.Instance.playerDwarfs.Remove(selectedDwarf.dwarf);
            selectedDwarf.UpdateDwarf(null);

            // give new exp and stats
            int exp_split = exp / MainManager.Instance.playerDwarfs.Count;
            // Integer division drops the remainder: 30 exp among 3 dwarfs gives 10 each, and among
            // 4 gives 7 each.
            foreach (Dwarf d in MainManager.Instance.playerDwarfs)
            {
                var bonuses = new System.Collections.Generic.Dictionary<string, double>();
                // The level-ups from the exp gain are passed as the "levelUps" bonus used to
                // compute stat growth.
                bonuses.Add("levelUps", d.GainExpRetirement(exp_split));
                d.GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(d, bonuses, false));
            }

            uIInventoryDwarf.UpdateAll();

            return;
        }

        // SELLING
        if (selectedItem.item != null)
        {
            // A locked item cannot be sold.
            if (selectedItem.item.locked == true)
            {
                return;
            }

            SoundManager.Instance.PlaySound("sell", false, 0.8f, 1.2f);

            MainManager.Instance.AddGold(ItemHelpers.Instance.GetItemSellValue(selectedItem.item));

            MainManager.Instance.playerItems.Remove(selectedItem.item);
            selectedItem.UpdateItem(null);

            MainManager.Instance.TryCompleteTutorialStep(5);
            return;
        }
    }

    private void AddItemToInventory(Item item)
    {
        // add item to inventory
        if (item != null)
        {
            MainManager.Instance.playerItems.Add(item);
            uIInventory.AddNewItem(item, false);
        }
    }
}
