/*
 * Fills a shop panel with one buyable slot for each item, artifact and potion it gathers. Start
 * picks the mode. The free market is used when isFreeMarket was set beforehand or the black market
 * mode is not Arkenstone; it zeroes the season, uses the free title and prices everything at 0.
 * Otherwise items cost 100 times their base cost. CreateItemIcons destroys earlier slots, builds
 * the name list, resolves each name to an item, artifact or consumable with a rarity, and
 * instantiates a UILootItem for each. With a gamepad, the slots form an 8-column grid and the
 * first one is selected.
 */
using OPS.AntiCheat;
using OPS.AntiCheat.Field;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CheatConsole : MonoBehaviour
{
    public GameObject itemPrefab;
    public Transform itemPanel;
    public TMP_Text consoleTitleText;
    public TooltipItem tooltip;
    [HideInInspector]
    public bool isFreeMarket;

    private void Start()
    {
        if (isFreeMarket || MainManager.Instance.blackMarketMode != MainManager.BlackMarketMode.Arkenstone)
        {
            MainManager.Instance.season = 0;
            consoleTitleText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BLACK_MARKET_FREE");
            isFreeMarket = true;
        }
        else
        {
            consoleTitleText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BLACK_MARKET");
        }
        CreateItemIcons();
    }

    private void OnEnable()
    {
        // Runs on every enable. On the first enable this happens before Start has built any slots,
        // so SelectFirstEntry finds none and returns.
        GetComponent<ObjectFadeInOutAnimations>().PanelFadeIn();

        SelectFirstEntry();
    }

    private void CreateItemIcons()
    {
        // Removes slots from an earlier build so a second call does not duplicate them.
        foreach (UILootItem uILootItem in _itemSlots)
        {
            Destroy(uILootItem.gameObject);
        }
        _itemSlots.Clear();

        // lists of basic items
        List<string> completeItemList = new List<string>(ItemHelpers.basicItems);
        List<string> potionsList = new List<string>();
        List<string> completeArtifactList = new List<string>(ArtifactDatabase.basicArtifacts);

        // artifact / consumables / item lists
        completeArtifactList.AddRange(ArtifactDatabase.Instance.GetAvailableArtifactListForBiome(1000, MainManager.Biome.Forest, true));

        // Phoenix Feather is offered only when the clan's mode string is Death.
        if (SaveDataManager.Instance.GetModeForClan() == "Death")
        {
            completeArtifactList.Add("Phoenix Feather");
        }

        // Free market mode adds the extra artifacts and the Potion of Experience. Both branches
        // add the two Mythril lodes, so those appear in every mode.
        if (isFreeMarket)
        {
            completeArtifactList.Add("Trolltooth Necklace (STR)");
            completeArtifactList.Add("Trolltooth Necklace (DEX)");
            completeArtifactList.Add("Trolltooth Necklace (INT)");
            completeArtifactList.Add("Trolltooth Necklace (WIS)");
            completeArtifactList.Add("Blood Necklace");
            completeArtifactList.Add("Spider Idol (Lower Half)");
            completeArtifactList.Add("Spider Idol (Upper Half)");
            completeArtifactList.Add("Black Lotus Ring");
            completeArtifactList.Add("Ashbringer Ring");
            completeArtifactList.Add("Frostbringer Ring");
            completeArtifactList.Add("Stormbringer Ring");
            completeArtifactList.Add("Arkenstone");
            potionsList.Add("Potion of Experience");
            completeArtifactList.Add("Mythril Lode");
            completeArtifactList.Add("Mythril Motherlode");
        }
        else
        {
            completeArtifactList.Add("Mythril Lode");
            completeArtifactList.Add("Mythril Motherlode");
        }

        // special items
        potionsList.Add("Potion of Traits");
        potionsList.Add("Potion of Rebirth");
        potionsList.Add("Potion of Growth");

        // get item names for biomes
        completeItemList.AddRange(GetItemNamesForBiomes());

        // add remaining elemental weaponry
        string[] elementalWeapons = { "Sentry of Heaven", "Justice", "Oathkeeper", "Crimson Scythe", "Nightstaff", "Bronze Boomstick", "Bearclaw", "Eagle Talon", "Dragon Staff", "Dragon Gaze", "Dragon Wings", "Sky Visor", "Sky Wings", "Skybreaker", "Umbra Sentinel", "Umbra Flail", "Umbra Wings", "Umbra Visor" };
        completeItemList.AddRange(elementalWeapons);

        // Only the recipe keys, the names of forged items, are added; the ingredient lists are
        // ignored.
        foreach (KeyValuePair<string, List<string>> kvp in DwarfDatabase.ForgeRecipeItems)
        {
            completeItemList.Add(kvp.Key);
        }

        // Final order, and so slot order: basic items, biome items, elemental weapons, forge
        // results, artifacts, then potions.
        completeItemList.AddRange(completeArtifactList);

        if (potionsList.Count > 0)
        {
            completeItemList.AddRange(potionsList);
        }

        foreach (string itemName in completeItemList)
        {
            // Lookup order is regular item, then artifact, then consumable; each later stage runs
            // only if the previous one returned null.
            Item item = ItemDatabase.Instance.GetItemBase(itemName);
            // Default rarity; the lodes and potions below override it.
            string rarity = "normal";

            if (item == null)
            {
                // single artifact instance
                item = ArtifactDatabase.Instance.GetArtifact(itemName, rarity, false);

                // The lode rarity is set after GetArtifact was called with normal, so it reaches
                // the slot only through scriptedItem.rarity; for example, Mythril Motherlode ends
                // up legendary.
                if (itemName == "Mythril Lode")
                {
                    rarity = "rare";
                }
                else if (itemName == "Mythril Motherlode")
                {
                    rarity = "legendary";
                }
            }

            // try to find potion
            if (item == null)
            {
                // Potion rarities are picked before GetConsumable, so the lookup receives them;
                // for example, Potion of Growth is requested as mythic.
                if (itemName == "Potion of Experience")
                {
                    rarity = "rare";
                }
                else if (itemName == "Potion of Traits")
                {
                    rarity = "epic";
                }
                else if (itemName == "Potion of Rebirth")
                {
                    rarity = "legendary";
                }
                else if (itemName == "Potion of Growth")
                {
                    rarity = "mythic";
                }

                item = ArtifactDatabase.Instance.GetConsumable(itemName, rarity);
            }

            // create scripted item from scriptable object data
            Item scriptedItem = new Item(item);

            // set rarity
            scriptedItem.rarity = rarity;

            GameObject itemGo = Instantiate(itemPrefab);
            itemGo.transform.SetParent(itemPanel);
            itemGo.transform.localScale = new Vector3(1, 1, 1);
            UILootItem uILootItem = itemGo.GetComponentInChildren<UILootItem>();
            uILootItem.SetTooltip(tooltip);
            // Every slot is marked both collectable and buyable.
            uILootItem.canCollect = true;
            uILootItem.canBuy = true;
            if (isFreeMarket == true)
            {
                uILootItem.price = 0;
            }
            else
            {
                // The price is the item's cost times 100, so an item with cost 3 sells for 300.
                uILootItem.price = scriptedItem.cost * 100;
            }
            uILootItem.UpdateItem(scriptedItem);
            _itemSlots.Add(uILootItem);
        }

        // Selects again after a rebuild, because the slots that existed before were destroyed.
        SelectFirstEntry();
    }

    /// <summary>
    /// Concatenates, for each biome in the order forest, mountain pass, cave, ruins and glacier,
    /// every non-empty item list followed by that biome's special items. Duplicate names are kept
    /// and become separate slots.
    /// </summary>
    private List<string> GetItemNamesForBiomes()
    {
        List<string> itemNames = new List<string>();

        // forest
        foreach (List<string> itemsList in ItemHelpers.itemsForest)
        {
            if (itemsList.Count > 0)
            {
                itemNames.AddRange(itemsList);
            }
        }
        itemNames.AddRange(ItemHelpers.specialItemsForest);

        // mountain
        foreach (List<string> itemsList in ItemHelpers.itemsMountainPass)
        {
            if (itemsList.Count > 0)
            {
                itemNames.AddRange(itemsList);
            }
        }
        itemNames.AddRange(ItemHelpers.specialItemsMountainPass);

        // cave
        foreach (List<string> itemsList in ItemHelpers.itemsCave)
        {
            if (itemsList.Count > 0)
            {
                itemNames.AddRange(itemsList);
            }
        }
        itemNames.AddRange(ItemHelpers.specialItemsCave);

        // ruins
        foreach (List<string> itemsList in ItemHelpers.itemsRuins)
        {
            if (itemsList.Count > 0)
            {
                itemNames.AddRange(itemsList);
            }
        }
        itemNames.AddRange(ItemHelpers.specialItemsRuins);

        // glacier
        foreach (List<string> itemsList in ItemHelpers.itemsGlacier)
        {
            if (itemsList.Count > 0)
            {
                itemNames.AddRange(itemsList);
            }
        }
        itemNames.AddRange(ItemHelpers.specialItemsGlacier);

        return itemNames;
    }

    private void SelectFirstEntry()
    {
        if (MainManager.CurrentControlScheme != Common.EControlScheme.Gamepad)
        {
            return;
        }

        // With no slots yet, as on the first OnEnable before Start, there is nothing to select.
        if (_itemSlots.Count <= 0)
        {
            return;
        }

        SetNavigation();
        _itemSlots[0].Select();
    }

    private void SetNavigation()
    {
        // Wires the slots for gamepad navigation as a grid 8 columns wide.
        Utility.NavigationHelper.SetGridNavigation(_itemSlots, 8, true);
    }

    /// <summary>
    /// Initialized at construction, so it exists before OnEnable and Start use it.
    /// </summary>
    private List<UILootItem> _itemSlots = new List<UILootItem>();
}
