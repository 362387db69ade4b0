/*
 * Shows the storage as pages of 20 slots that are built once in Awake and reused for every page.
 * LoadStorageSlots renumbers the slot ids to the current page, clears the slots, then fills them
 * from MainManager.Instance.storageItems by each item's InventoryPosition. Items with a negative
 * position fall into the first free slot. The sort methods only rewrite InventoryPosition values
 * and then reload the page. The first storage position becomes an inheritance slot when the rune
 * circle's inheritanceTier stat is above zero, and both placement and sorting keep it apart.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Platforms.Ui;
using System.Linq;

public class UIStorage : MonoBehaviour
{
    /// <summary>
    /// One UIStorageSlot per instantiated prefab, in creation order. Index i here always equals id
    /// % 20 of that slot, which UpgradeAllItems relies on when it turns an id back into an index.
    /// </summary>
    public List<UIStorageSlot> uIStorageSlots = new List<UIStorageSlot>();

    public TMP_Text headlineText;
    /// <summary>
    /// Zero-based index of the last page, set in Awake.
    /// </summary>
    private int _maxPages = 0;

    public GameObject slotPrefab;

    public Transform slotPanel;

    /// <summary>
    /// Target-area components of the same slots. Their ID stays at the slot's page-relative index,
    /// 0 to 19.
    /// </summary>
    private List<TargetAreaUIStorageSlot> _instantiatedSelectables = new List<TargetAreaUIStorageSlot>();

    public List<TargetAreaUIStorageSlot> InstantiatedSelectables => _instantiatedSelectables;

    /// <summary>
    /// Raised at the end of every LoadStorageSlots, so it fires on page changes, sorts and
    /// UpdateStoragePage.
    /// </summary>
    public static event Action OnStoragePageChanged;

    public UIInventoryStorage uIInventoryStorage;
    private int _currentStoragePage = 0;

    private UIItemStorage _selectedItem;

    /// <summary>
    /// Localized headline fetched once in Awake; UpdateHeadlineText appends the page counter to it.
    /// </summary>
    private string storageText;

    private bool _hasInheritanceSlot = false;
    [SerializeField] private NavigationLayer _navigationLayer;

    /// <summary>
    /// SlotBase components of the instantiated slots, filled in Awake in the same order as
    /// uIStorageSlots.
    /// </summary>
    public readonly List<SlotBase> Slots = new List<SlotBase>();

    private void Awake()
    {
        // Slots per page. The literal 20 used elsewhere in this class (page offsets, id % 20) must
        // stay equal to it.
        int itemCount = 20;

        // Example: if MainManager.maxStorageSpace were 100, this gives 100 / 20 - 1 = 4, so pages
        // run from 0 to 4. Integer division drops any storage space that does not fill a whole
        // page.
        _maxPages = (MainManager.maxStorageSpace / itemCount) - 1;

        for (int i = 0; i < itemCount; i++)
        {
            var slotInstance = Instantiate(slotPrefab);

            Slots.Add(slotInstance.GetComponentInChildren<SlotBase>());
            slotInstance.transform.SetParent(slotPanel);
            slotInstance.transform.localScale = new Vector3(1f, 1f, 1f);

            uIStorageSlots.Add(slotInstance.GetComponentInChildren<UIStorageSlot>());

            // The target area keeps the page-relative index, while the UIStorageSlot id below is
            // later shifted to the page's absolute position.
            TargetAreaUIStorageSlot targetAreaUISlot = slotInstance.gameObject.GetComponent<TargetAreaUIStorageSlot>();
            _instantiatedSelectables.Add(targetAreaUISlot);
            targetAreaUISlot.ID = i;

            uIStorageSlots[uIStorageSlots.Count - 1].id = i;
            uIStorageSlots[uIStorageSlots.Count - 1].uIInventoryStorage = uIInventoryStorage;
        }
        // Looked up by name, so a GameObject called SelectedItem with a UIItemStorage must exist
        // when this Awake runs.
        _selectedItem = GameObject.Find("SelectedItem").GetComponent<UIItemStorage>();
        storageText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "StorageScene/Canvas/UI/TopBackgroundPanel/Headline (TMP)");
    }

    // Start is called before the first frame update
    void Start()
    {
        // Start runs after every Awake, so the slots exist before the first page is loaded.
        _currentStoragePage = MainManager.Instance.lastStoragePage;
        LoadStorageSlots(_currentStoragePage);
    }

    /// <summary>
    /// Saving on disable lets the next Start reopen the same page.
    /// </summary>
    private void OnDisable()
    {
        MainManager.Instance.lastStoragePage = _currentStoragePage;
    }

    private void UpdateHeadlineText()
    {
        headlineText.text = storageText;
        // Page numbers are shown one-based in a half-size line; page index 0 with a max of 4 reads
        // (1/5).
        headlineText.text += "\n<size=50%>(" + (_currentStoragePage+1) + '/' + (_maxPages+1) + ")</size>";
    }

    public void NextStoragePage()
    {
        _currentStoragePage++;
        // Moving past the last page wraps to the first; PrevStoragePage wraps the other way.
        if (_currentStoragePage > _maxPages)
        {
            _currentStoragePage = 0;
        }
        LoadStorageSlots(_currentStoragePage);
    }

    public void PrevStoragePage()
    {
        _currentStoragePage--;
        if (_currentStoragePage < 0)
        {
            _currentStoragePage = _maxPages;
        }
        LoadStorageSlots(_currentStoragePage);
    }

    public void UpdateStoragePage()
    {
        LoadStorageSlots(_currentStoragePage);
    }

    /// <summary>
    /// Rebuilds the visible page from the shared item list. The three passes must run in this
    /// order: slots are emptied first, then items at their saved positions claim slots, then
    /// unplaced items fill the gaps.
    /// </summary>
    public void LoadStorageSlots(int storagePage)
    {
        // -1 means reload the current page.
        if (storagePage == -1)
        {
            storagePage = _currentStoragePage;
        }

        int firstItemIndex = storagePage * 20;
        UpdateHeadlineText();
        //clear all storage slots
        foreach (UIStorageSlot storageSlot in uIStorageSlots)
        {
            // Shifts each slot to the page's absolute positions. On page 2, firstItemIndex is 40,
            // so the slot at index 3 gets id 43.
            storageSlot.id = (storageSlot.id % 20) + firstItemIndex;
            float inheritanceTier = RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.inheritanceTier];
            // Only absolute position 0, the first slot of page 0, can become the inheritance slot.
            // On other pages this slot is turned back into a plain one.
            if (storageSlot.id == 0 && inheritanceTier > 0)
            {
                storageSlot.SetInheritanceSlot(inheritanceTier);
                _hasInheritanceSlot = true;
            }
            else
            {
                storageSlot.DisableInheritanceSlot();
            }
            // Clearing runs after the inheritance setup, so the empty border drawn by UpdateItem
            // uses the matching sprite set.
            storageSlot.UpdateItem(null);
        }
        foreach (Item item in MainManager.Instance.storageItems)
        {
            if (item.InventoryPosition >= firstItemIndex && item.InventoryPosition <= (firstItemIndex + 20))
            {
                // Finds the slot whose absolute id equals the item's saved position.
                int idxStorageSlot = uIStorageSlots.FindIndex(i => { return i.id == item.InventoryPosition; });
                if (idxStorageSlot >= 0)
                {
                    if (uIStorageSlots[idxStorageSlot].item == null)
                    {
                        UpdateSlot(idxStorageSlot, item);
                    }
                    else
                    {
                        // When two items share a position, the later one goes to the first free
                        // slot, and UpdateItem then rewrites its InventoryPosition to that slot's
                        // id.
                        AddNewItem(item);
                    }
                }
            }
        }
        foreach (Item item in MainManager.Instance.storageItems)
        {
            // Skips the item held in SelectedItem, whose position is -1 while held, so it is not
            // also shown in a slot.
            if (_selectedItem.item == null || _selectedItem.item != item)
            {
                // Negative positions mark items without a place; each takes the next free slot on
                // this page if one is left.
                if (item.InventoryPosition < 0)
                {
                    AddNewItem(item);
                }
            }
        }
        OnStoragePageChanged?.Invoke();
    }

    public void UpdateSlot(int slot, Item item)
    {
        uIStorageSlots[slot].UpdateItem(item);
    }

    /// <summary>
    /// Places an item in the first free slot of the current page and reports whether one was found.
    /// The item's InventoryPosition becomes that slot's id through UpdateItem.
    /// </summary>
    public bool AddNewItem(Item item)
    {
        int nextEmpty = uIStorageSlots.FindIndex(i => { return i.item == null; });
        // If the first free slot is the inheritance slot and the item may not go there, the search
        // is repeated over free slots whose inheritanceTier is -1.
        if (!CanUseInheritanceSlot(item, nextEmpty))
        {
            nextEmpty = uIStorageSlots.FindIndex(i => { return i.item == null && i.inheritanceTier == -1; });
        }
        if (nextEmpty != -1)
        {
            UpdateSlot(nextEmpty, item);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Decides whether an item may sit in the given slot under the inheritance rules. Outside Free
    /// black-market mode, slots with a negative inheritanceTier accept any item.
    /// </summary>
    private bool CanUseInheritanceSlot(Item item, int slot){
        // In Free mode the answer is always no, so AddNewItem never fills the inheritance slot
        // there.
        if (MainManager.Instance.blackMarketMode.Equals(MainManager.BlackMarketMode.Free))
        {
            return false;
        }
        // A null item, or no free slot, leaves AddNewItem's first search result unchanged.
        if (item == null || slot == -1)
        {
            return true;
        }
        int inheritanceTier = uIStorageSlots[slot].inheritanceTier;
        if (inheritanceTier >= 0)
        {
            // An inheritance slot rejects artifacts and items whose rarity value is above the
            // slot's tier.
            if (ItemHelpers.rarityValues[item.rarity] > inheritanceTier || item.type == "Artifact")
            {
                return false;
            }
        }
        return true;
    }

    public void RemoveItem(Item item)
    {
        UpdateSlot(uIStorageSlots.FindIndex(i => { return i.item == item; }), null);
    }

    /// <summary>
    /// Holding the PlaceStorageKey binding switches sorting from the current page to the whole
    /// storage.
    /// </summary>
    private bool IsSortAllButtonPressed()
    {
        return Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["PlaceStorageKey"]);
    }

    /// <summary>
    /// Returns the items a sort should renumber and the first position to give them.
    /// </summary>
    private (List<Item>, int) GetItemsToSortAndPosition(bool forceAll = false)
    {
        int startingPosition = 0;
        List<Item> itemsToSort = new List<Item>();
        if (IsSortAllButtonPressed() || forceAll)
        {
            itemsToSort.AddRange(MainManager.Instance.storageItems);
        } 
        else
        {
            // Page-only sorting starts at the page's first absolute id, 40 on page 2, so the items
            // stay on their page.
            startingPosition = uIStorageSlots[0].id;
            foreach (UIStorageSlot slot in uIStorageSlots)
            {
                if (slot.item != null)
                {
                    itemsToSort.Add(slot.item);
                }
            }
        }

        // With an inheritance slot active and a sort starting at 0, the item at position 0 is left
        // out and numbering starts at 1, so the inheritance item keeps its slot.
        if (RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.inheritanceTier] > 0 && startingPosition == 0)
        {
            // On page 0 the first slot holds position 0. When sorting everything from another
            // page, the item is found by its saved position instead.
            Item inheritanceItem = uIStorageSlots[0].id == 0 ? uIStorageSlots[0].item : itemsToSort.Find(i => i.InventoryPosition == 0);
            if (inheritanceItem != null)
            {
                itemsToSort.Remove(inheritanceItem);
            }
            startingPosition = 1;
        }
        return (itemsToSort, startingPosition);
    }

    /// <summary>
    /// Renumbers items from mythic down to normal, keeping the previous order within each rarity;
    /// items of other rarities are not renumbered.
    /// </summary>
    public void SortByRarity(bool forceAll = false)
    {
        List<string> tierOrder = new List<string>();
        tierOrder.Add("mythic");
        tierOrder.Add("legendary");
        tierOrder.Add("epic");
        tierOrder.Add("rare");
        tierOrder.Add("good");
        tierOrder.Add("normal");

        var (itemsToSort, startingPosition) = GetItemsToSortAndPosition(forceAll);

        foreach (string rarity in tierOrder)
        {
            // Example: starting at 1 with two mythics at positions 7 and 3, the one at 3 becomes 1
            // and the one at 7 becomes 2.
            foreach (Item item in itemsToSort.FindAll(i => { return i.rarity == rarity; }).OrderBy(o => o.InventoryPosition).ToList())
            {
                item.InventoryPosition = startingPosition;
                startingPosition++;
            }
        }
        
        LoadStorageSlots(_currentStoragePage);
    }

    /// <summary>
    /// Renumbers items in the listed type order, keeping the previous order within each type, then
    /// reloads the page.
    /// </summary>
    public void SortByType(bool forceAll = false)
    {
        List<string> typeOrder = new List<string>();
        typeOrder.Add("Axe (2H)");
        typeOrder.Add("Sword (2H)");
        typeOrder.Add("Hammer (2H)");
        typeOrder.Add("Dagger (main-hand)");
        typeOrder.Add("Dagger (off-hand)");
        typeOrder.Add("Twinblade (main-hand)");
        typeOrder.Add("Twinblade (off-hand)");
        typeOrder.Add("Claw (main-hand)");
        typeOrder.Add("Claw (off-hand)");
        typeOrder.Add("Staff (2H)");
        typeOrder.Add("Bow (2H)");
        typeOrder.Add("Banner (2H)");
        typeOrder.Add("Shield");
        typeOrder.Add("Cannon (2H)");
        typeOrder.Add("Crossbow (2H)");
        typeOrder.Add("Scythe (2H)");
        typeOrder.Add("Spear (1H)");
        typeOrder.Add("Hammer (1H)");
        typeOrder.Add("Mace (1H)");
        typeOrder.Add("Flail (1H)");
        typeOrder.Add("Helmet");
        typeOrder.Add("Shoulders");
        typeOrder.Add("Artifact");
        typeOrder.Add("Consumable");
        
        var (itemsToSort, startingPosition) = GetItemsToSortAndPosition(forceAll);

        foreach (string itemType in typeOrder)
        {
            // Matching is by substring, so an item's type only has to contain one of the listed
            // names.
            foreach (Item item in itemsToSort.FindAll(i => { return i.type.Contains(itemType); }).OrderBy(o => o.InventoryPosition).ToList())
            {
                item.InventoryPosition = startingPosition;
                startingPosition++;
            }
        }

        LoadStorageSlots(_currentStoragePage);
    }

    /// <summary>
    /// Renumbers items alphabetically by title, then reloads the page.
    /// </summary>
    public void SortByName(bool forceAll = false)
    {
        var (itemsToSort, startingPosition) = GetItemsToSortAndPosition(forceAll);

        // sort items by their title, then by last known InventoryPosition
        List<Item> newSortedList = itemsToSort.OrderBy(o => o.InventoryPosition).ToList().OrderBy(n => n.title).ToList();

        // LINQ OrderBy is stable, which is why items with equal titles keep the order of their
        // earlier positions.
        foreach(Item item in newSortedList)
        {
            item.InventoryPosition = startingPosition;
            startingPosition++;
        }

        LoadStorageSlots(_currentStoragePage);
    }

    /// <summary>
    /// Merges every group of three identical items on the current page, with the same title and
    /// rarity, into one item of the next rarity.
    /// </summary>
    public void UpgradeAllItems()
    {
        Dictionary<string, List<int>> itemCheck = new Dictionary<string, List<int>>();
        foreach(UIStorageSlot slot in uIStorageSlots)
        {
            if (slot.item != null && !slot.item.locked && slot.item.rarity != "mythic" && slot.item.type != "Consumable" && slot.item.title != "Mythril Motherlode" && slot.item.title != "Mythril Lode") 
            // the above check is because Mythics have no upgrade and the two Mythril Lode items are stored with dungeon guaranteed drops which is a thing the player earned at that moment and it could lead to exploits if you can upgrade them
            {
                // The key joins title and rarity, so copies of one item at different rarities are
                // counted apart.
                string itemKey = slot.item.title + ' ' + slot.item.rarity;
                if (itemCheck.ContainsKey(itemKey))
                {
                    itemCheck[itemKey].Add(slot.id);
                }
                else
                {
                    itemCheck.Add(itemKey, new List<int>() { slot.id });
                }
            }
        }
        bool isItemUpgraded = false;
        foreach(var itemDictionary in itemCheck)
        {
            if (itemDictionary.Value.Count >= 3)
            {
                isItemUpgraded = true;
                // Slot ids are absolute positions; id % 20 turns them back into the index in
                // uIStorageSlots.
                int idx = itemDictionary.Value[0] % 20;
                string itemTitle = uIStorageSlots[idx].item.title;
                string nextRarity = ItemHelpers.Instance.GetNextRarity(uIStorageSlots[idx].item.rarity);
                int numberUpgradeToNextRarity = 3;
                // Example: 7 matching items give 7 / 3 = 2 new items; the first 6 listed slots are
                // emptied and one copy stays.
                int numberCombinedItems = itemDictionary.Value.Count / numberUpgradeToNextRarity;
                int numberRemoved = numberCombinedItems * numberUpgradeToNextRarity;

                // Each consumed item is removed from both the shared list and its slot.
                foreach (int uIStorageSlot in itemDictionary.Value.GetRange(0, numberRemoved))
                {
                    idx = uIStorageSlot % 20;
                    MainManager.Instance.storageItems.Remove(uIStorageSlots[idx].item);
                    RemoveItem(uIStorageSlots[idx].item);
                }
                for (int r = 0; r < numberCombinedItems; r++)
                {
                    Item item = ItemHelpers.Instance.GetItem(itemTitle, nextRarity, false);
                    // Titles that ItemHelpers does not return are looked up as artifacts.
                    if (item == null)
                    {
                        item = ArtifactDatabase.Instance.GetArtifact(itemTitle, nextRarity, false);
                    }
                    // New items take the first free slots on this page, which the removals above
                    // have just opened.
                    AddNewItem(item);
                    MainManager.Instance.storageItems.Add(item);
                }
                // Called once per merged group, with the rarity it reached.
                CheckAchievement(nextRarity);
            }
        }
        // Plays one sound for the whole run, and only if at least one group was merged.
        if (isItemUpgraded)
        {
            SoundManager.Instance.PlaySound("hover");
        }
    }

    /// <summary>
    /// Reports forge achievement progress as a number from 1 for good to 5 for mythic; any other
    /// rarity reports 1.
    /// </summary>
    private void CheckAchievement(string rarity)
    {
        int achievementNumber = 1;
        switch (rarity)
        {
            case "good":
                achievementNumber = 1;
                break;
            case "rare":
                achievementNumber = 2;
                break;
            case "epic":
                achievementNumber = 3;
                break;
            case "legendary":
                achievementNumber = 4;
                break;
            case "mythic":
                achievementNumber = 5;
                break;
        }
        
        MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_FORGE_GOOD, achievementNumber);
    }
}
