/*
 * Shows one forge recipe as four item slots: the result, then up to three ingredients. Awake
 * gathers the slots in that order, Start makes them non-collectable and hooks up the shared
 * tooltip, and UpdateRecipeEntry fills them by name, shading every filled slot while the recipe is
 * locked.
 */
using System.Collections.Generic;
using UnityEngine;

public class ForgeRecipeEntry : MonoBehaviour
{
    public UILootItem resultItem;

    public UILootItem ingredientItem1;

    public UILootItem ingredientItem2;

    public UILootItem ingredientItem3;

    [HideInInspector]
    public TooltipItem tooltip;

    /// <summary>
    /// Index 0 holds the result and 1 to 3 the ingredients; UpdateRecipeEntry depends on this
    /// order.
    /// </summary>
    private List<UILootItem> _itemSlots = new();

    private void Awake()
    {
        _itemSlots.Add(resultItem);
        _itemSlots.Add(ingredientItem1);
        _itemSlots.Add(ingredientItem2);
        _itemSlots.Add(ingredientItem3);
    }

    private void Start()
    {
        foreach (var slot in _itemSlots)
        {
            slot.canCollect = false;
            slot.SetTooltip(tooltip);
        }
    }

    public void UpdateRecipeEntry(string recipeItemName, bool isUnlocked)
    {
        var allItemNames = new List<string> { recipeItemName };
        // Each name's position in this list picks its slot, so more than three ingredients would
        // run past the four slots, and a name listed twice resolves to the slot of its first
        // occurrence.
        allItemNames.AddRange(DwarfDatabase.ForgeRecipeItems[recipeItemName]);

        foreach (var itemName in allItemNames)
        {
            var item = ItemDatabase.Instance.GetItemBase(itemName) ?? ArtifactDatabase.Instance.GetArtifact(itemName, "normal", false);
            if (item == null)
            {
                Debug.LogError($"Item {itemName} not found in ItemDatabase or ArtifactDatabase.");
                continue;
            }
            // Each fetched item is shown at normal rarity.
            item.rarity = "normal";
            _itemSlots[allItemNames.IndexOf(itemName)].UpdateItem(item);
            if (!isUnlocked)
            {
                _itemSlots[allItemNames.IndexOf(itemName)].SetToShadow();
            }
        }
    }
}
