/*
 * Popout listing which items and artifacts can be obtained, on three pages cycled through
 * _currentPage: 0 for rare orc loot (chieftain), 1 for items found everywhere, 2 for the chosen
 * biome. Each page rebuild destroys the previous slot objects and instantiates one UILootItem per
 * entry under itemPanel. Entries available now get a light border, and from the biome and
 * chieftain builders a drop chance. Later unlocks are added as black silhouettes with a darker
 * border and an unlock value in shopTier. UpdateObtainableItems is the entry point and stores the
 * biome and tier that later page switches reuse. After each rebuild, gamepad focus moves to the
 * first slot.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utility;

public class ObtainableItemsPopout : MonoBehaviour
{
    public TMP_Text titleText;
    public GameObject itemPrefab;
    public GameObject showBaseItemsButton;
    public Transform itemPanel;
    public TooltipItem tooltip;
    public Image backgroundImage;
    public Sprite forestBG;
    public Sprite mountainBG;
    public Sprite caveBG;
    public Sprite ruinsBG;
    public Sprite glacierBG;

    /// <summary>
    /// Slots currently shown. Every rebuild destroys their game objects and clears the list, so it
    /// only ever holds the active page.
    /// </summary>
    private List<UILootItem> _itemSlots = new List<UILootItem>();
    private MainManager.Biome _currentBiome;
    private int _currentShopTier;
    private int _currentPage; //0 chieftain, 1 everywhere, 2 current biome

    private void OnDisable()
    {
        // Hides the shared tooltip so it does not stay open when the popout closes while a slot is
        // hovered.
        tooltip.gameObject.SetActive(false);
    }

    public void UpdateObtainableItems(MainManager.Biome biome, int shopTier)
    {
        _currentBiome = biome;
        _currentShopTier = shopTier;
        // Page 2 is the biome page; the branches below may step back from it to page 1.
        _currentPage = 2;
        // Shown first: the item icons are looked up in the panel after they are placed in it, which finds them only while it is active.
        GetComponent<ObjectFadeInOutAnimations>().PanelFadeIn();
        // Basic has no biome page of its own. The background follows the run's current biome, and
        // SwitchItemSet steps page 2 down to 1, showing the items found everywhere.
        // showBaseItemsButton is not touched on this path.
        if (biome == MainManager.Biome.Basic)
        {
            // Stored so that cycling back to page 2 later shows the run's own biome.
            _currentBiome = MainManager.Instance.GetBiome();
            switch (_currentBiome)
            {
                case MainManager.Biome.Forest:
                    backgroundImage.sprite = forestBG;
                    break;
                case MainManager.Biome.MountainPass:
                    backgroundImage.sprite = mountainBG;
                    break;
                case MainManager.Biome.Cave:
                    backgroundImage.sprite = caveBG;
                    break;
                case MainManager.Biome.Ruins:
                    backgroundImage.sprite = ruinsBG;
                    break;
                case MainManager.Biome.Glacier:
                    backgroundImage.sprite = glacierBG;
                    break;
            }
            SwitchItemSet();
            return;
        }
        showBaseItemsButton.SetActive(true);

        string hexColorString = ColorUtility.ToHtmlStringRGBA(DwarfDatabase.BiomeColors[biome]);
        string colorString = "<color=#" + hexColorString + ">";

        titleText.text = colorString + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "OBTAINABLE_ITEMS")
            + " - " + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", biome.ToString()) + "</color>";

        switch (biome)
        {
            case MainManager.Biome.Forest:
                backgroundImage.sprite = forestBG;
                break;
            case MainManager.Biome.MountainPass:
                backgroundImage.sprite = mountainBG;
                break;
            case MainManager.Biome.Cave:
                backgroundImage.sprite = caveBG;
                break;
            case MainManager.Biome.Ruins:
                backgroundImage.sprite = ruinsBG;
                break;
            case MainManager.Biome.Glacier:
                backgroundImage.sprite = glacierBG;
                break;
        }

        CreateItemIcons(biome, shopTier);
        // A biome with no entries at all falls back to the everywhere page.
        if (_itemSlots.Count == 0)
        {
            SwitchItemSet();
        }
        SelectFirstEntry();
    }

    private void CreateItemIcons(MainManager.Biome biome, int shopTier)
    {
        foreach (var itemSlot in _itemSlots)
            Destroy(itemSlot.gameObject);
        _itemSlots.Clear();

        List<string> itemList = ItemHelpers.Instance.GetAvailableItemListForBiome(shopTier, biome);
        List<string> artifactList = ArtifactDatabase.Instance.GetAvailableArtifactListForBiome((int)MainManager.Instance.level, biome);
        List<string> bothList = new List<string>(itemList);
        bothList.AddRange(artifactList);
        foreach (string itemName in bothList)
        {
            Item item = ItemDatabase.Instance.GetItemBase(itemName);
            // Names missing from the item database are looked up as artifacts and keep a drop rate
            // of 0; only items get a drop chance.
            float dropRate = 0;
            if (item == null)
            {
                item = ArtifactDatabase.Instance.GetArtifact(itemName);
            }
            else
            {
                dropRate = ItemHelpers.Instance.GetDropChanceForItemByTitle(item.title);
            }

            item.rarity = "random";
            var itemObj = Instantiate(itemPrefab);
            itemObj.transform.SetParent(itemPanel);
            itemObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            UILootItem itemSlot = itemObj.GetComponentInChildren<UILootItem>();
            itemSlot.SetTooltip(tooltip);
            itemSlot.canCollect = false;
            itemSlot.dropChance = dropRate;
            itemSlot.UpdateItem(item);
            itemSlot.SetBorderColor(new Color(0.75f, 0.75f, 0.75f, 1.0f));
            _itemSlots.Add(itemSlot);
        }

        // At tier 17 and a level above 131 there is nothing left to preview. At tier 17 with a
        // lower level, the item loop below runs zero times while the artifact loop still runs.
        if(shopTier >= 17 && MainManager.Instance.level > 131)
            return;

        // Previews each higher tier up to 17. Except against the growing itemList keeps each item
        // only at the first tier that adds it, and the slot stores that tier.
        for (int i = shopTier + 1; i <= 17; i++)
        {
            List<string> itemListExtra = ItemHelpers.Instance.GetAvailableItemListForBiome(i, biome).Except(itemList).ToList();
            foreach (string itemName in itemListExtra)
            {
                Item item = ItemDatabase.Instance.GetItemBase(itemName);
                item.rarity = "random";
                var itemObj = Instantiate(itemPrefab);
                itemObj.transform.SetParent(itemPanel);
                itemObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                UILootItem itemSlot = itemObj.GetComponentInChildren<UILootItem>();
                itemSlot.SetTooltip(tooltip);
                itemSlot.canCollect = false;
                itemSlot.shopTier = i;
                itemSlot.UpdateItem(item);
                itemSlot.SetSpriteColor(Color.black);
                itemSlot.SetBorderColor(new Color(0.5f, 0.5f, 0.5f, 1.0f));
                _itemSlots.Add(itemSlot);
            }
            itemList.AddRange(itemListExtra);
        }
        // Artifact previews start at the first level of the current ten-level band and step by 10
        // up to 150: level 47 gives i = 41, 51, ..., 141.
        for (int i = Mathf.FloorToInt((int)MainManager.Instance.level / 10.0f) * 10 + 1; i <= 150; i += 10)
        {
            List<string> artifactListExtra = ArtifactDatabase.Instance.GetAvailableArtifactListForBiome(i, biome).Except(artifactList).ToList();
            foreach (string itemName in artifactListExtra)
            {
                Item item = ArtifactDatabase.Instance.GetArtifact(itemName);
                item.rarity = "random";
                var itemObj = Instantiate(itemPrefab);
                itemObj.transform.SetParent(itemPanel);
                itemObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                UILootItem itemSlot = itemObj.GetComponentInChildren<UILootItem>();
                itemSlot.SetTooltip(tooltip);
                itemSlot.canCollect = false;
                // Stored negated as -(i - 1), so i = 51 gives -50, unlike the positive tier
                // numbers of the item previews.
                itemSlot.shopTier = -i + 1;
                itemSlot.UpdateItem(item);
                itemSlot.SetSpriteColor(Color.black);
                itemSlot.SetBorderColor(new Color(0.5f, 0.5f, 0.5f, 1.0f));
                _itemSlots.Add(itemSlot);
            }
            artifactList.AddRange(artifactListExtra);
        }

    }

    private void CreateItemIconsEverywhere()
    {
        foreach (var itemSlot in _itemSlots)
            Destroy(itemSlot.gameObject);
        _itemSlots.Clear();

        // The static base lists are copied, so adding the extra artifact and merging the two lists
        // leaves the shared lists unchanged.
        List<string> itemList = new List<string>(ItemHelpers.basicItems);
        List<string> artifactList = new List<string>(ArtifactDatabase.basicArtifacts);
        // Death mode adds one more artifact to the list.
        if (SaveDataManager.Instance.GetModeForClan() == "Death")
        {
            artifactList.Add("Phoenix Feather");
        }
        itemList.AddRange(artifactList);
        foreach (string itemName in itemList)
        {
            Item item = ItemDatabase.Instance.GetItemBase(itemName);
            if (item == null)
            {
                item = ArtifactDatabase.Instance.GetArtifact(itemName);
            }
            item.rarity = "random";
            var itemObj = Instantiate(itemPrefab);
            itemObj.transform.SetParent(itemPanel);
            itemObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            UILootItem itemSlot = itemObj.GetComponentInChildren<UILootItem>();
            itemSlot.SetTooltip(tooltip);
            itemSlot.canCollect = false;
            itemSlot.UpdateItem(item);
            itemSlot.SetBorderColor(new Color(0.75f, 0.75f, 0.75f, 1.0f));
            _itemSlots.Add(itemSlot);
        }

    }
    private void CreateItemIconsChieftain()
    {
        foreach (var itemSlot in _itemSlots)
            Destroy(itemSlot.gameObject);
        _itemSlots.Clear();

        List<string> itemList = GetAvailableItemsFromRareOrcs((int)MainManager.Instance.level);
        foreach (string itemName in itemList)
        {
            Item item = ItemDatabase.Instance.GetItemBase(itemName);
            // Rare orc loot is listed at full chance, halved for Twinblade types.
            float dropRate = 1.0f;
            if (item.type.Contains("Twinblade"))
                dropRate = 0.5f;
            item.rarity = "random";
            var itemObj = Instantiate(itemPrefab);
            itemObj.transform.SetParent(itemPanel);
            itemObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            UILootItem itemSlot = itemObj.GetComponentInChildren<UILootItem>();
            itemSlot.SetTooltip(tooltip);
            itemSlot.canCollect = false;
            itemSlot.dropChance = dropRate;
            itemSlot.UpdateItem(item);
            itemSlot.SetBorderColor(new Color(0.75f, 0.75f, 0.75f, 1.0f));
            _itemSlots.Add(itemSlot);
        }
        // Previews start at the ten-level band of the next level and step by 10 up to 120. Level
        // 34 gives 35 / 10 = 3.5, floored to 30, then 40, ..., 120; level 39 starts at 40. Each
        // slot's shopTier holds -i.
        for (int i = Mathf.FloorToInt((int)(MainManager.Instance.level + 1) / 10.0f) * 10; i <= 120; i += 10)
        {
            // Except against the growing itemList shows each item only at the first level that
            // adds it.
            List<string> itemListExtra = GetAvailableItemsFromRareOrcs(i).Except(itemList).ToList();
            foreach (string itemName in itemListExtra)
            {
                Item item = ItemDatabase.Instance.GetItemBase(itemName);
                item.rarity = "random";
                var itemObj = Instantiate(itemPrefab);
                itemObj.transform.SetParent(itemPanel);
                itemObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                UILootItem itemSlot = itemObj.GetComponentInChildren<UILootItem>();
                itemSlot.SetTooltip(tooltip);
                itemSlot.canCollect = false;
                itemSlot.shopTier = -i;
                itemSlot.UpdateItem(item);
                itemSlot.SetSpriteColor(Color.black);
                itemSlot.SetBorderColor(new Color(0.5f, 0.5f, 0.5f, 1.0f));
                _itemSlots.Add(itemSlot);
            }
            itemList.AddRange(itemListExtra);
        }
    }

    private List<string> GetAvailableItemsFromRareOrcs(int lvl)
    {
        // Collects the loot titles of every rare orc possible at lvl, without duplicates.
        List<string> itemList = new List<string>();

        foreach (var possibleOrc in EnemyDatabase.Instance.GetAllPossibleRareOrcsForLevel(lvl))
        {
            // The chakram thrower adds two fixed titles instead of a loot item and is never passed
            // to GetRareOrcForLevel.
            if (possibleOrc == EnemyDatabase.RareOrc.ChakramThrow)
            {
                if (!itemList.Contains("Solstice"))
                {
                    itemList.Add("Solstice");
                }

                if (!itemList.Contains("Equinox"))
                {
                    itemList.Add("Equinox");
                }
                continue;
            }

            Dwarf dwarf = EnemyDatabase.Instance.GetRareOrcForLevel(lvl, possibleOrc);
            if (!itemList.Contains(dwarf.lootItem.title))
                itemList.Add(dwarf.lootItem.title);
        }
        return itemList;
    }

    public void SwitchItemSet()
    {
        // Steps one page back; UpdateObtainableItems uses it to leave the biome page for the
        // everywhere page.
        GoToNextItemSet(-1);
    }

    public void IncreaseItemSet()
    {
        GoToNextItemSet(1);
    }

    public void GoToNextItemSet(int direction)
    {
        _currentPage += direction;
        int startIndex = 0;
        // Eternal mode hides the chieftain page by raising the lowest page to 1.
        if (MainManager.Instance.battleMode == MainManager.BattleMode.Eternal)
        {
            startIndex = 1;
        }

        // Pages wrap both ways: below the lowest page goes to 2, above 2 goes to the lowest. In
        // Eternal mode, stepping back from 1 lands on 2.
        if (_currentPage < startIndex)
        {
            _currentPage = 2;
        }
        if (_currentPage > 2)
        {
            _currentPage = startIndex;
        }

        UpdateCurrentPage();
    }

    private void UpdateCurrentPage()
    {
        // chieftain
        if (_currentPage == 0)
        {
            titleText.text = UIHelpers.goldColorString + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "OBTAINABLE_ITEMS")
                + " - " + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "CHIEFTAIN") + "</color>";
            CreateItemIconsChieftain();
        }
        // everywhere
        else if (_currentPage == 1)
        {
            titleText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "OBTAINABLE_ITEMS")
                + " - " + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "Everywhere");
            CreateItemIconsEverywhere();
        }
        // biome
        else if (_currentPage == 2)
        {
            string hexColorString = ColorUtility.ToHtmlStringRGBA(DwarfDatabase.BiomeColors[_currentBiome]);
            string colorString = "<color=#" + hexColorString + ">";

            titleText.text = colorString + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "OBTAINABLE_ITEMS")
                + " - " + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", _currentBiome.ToString()) + "</color>";
            CreateItemIcons(_currentBiome, _currentShopTier);
        }

        SelectFirstEntry();
    }

    private void SelectFirstEntry()
    {
        // Focus is only moved for gamepad players, and only when there is a slot to focus.
        if (MainManager.CurrentControlScheme != Common.EControlScheme.Gamepad)
            return;
        if (_itemSlots.Count <= 0)
            return;
        // Navigation is rebuilt first because the slots have just been recreated; 8 is the number
        // of columns in the grid.
        SetNavigation();
        _itemSlots[0].Select();
    }

    private void SetNavigation()
    {
        NavigationHelper.SetGridNavigation(_itemSlots, 8);
    }

    public void OnLayerSelected()
    {
        // Restores gamepad focus to the first slot whenever this layer is selected again.
        SelectFirstEntry();
    }
}
