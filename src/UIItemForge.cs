/*
 * Forge slot that holds one Item, either the anvil item or an ingredient depending on
 * isIngredient. It trades items with the shared SelectedItem storage. A click places the held item
 * through IsItemPlaceable and PlaceItem, and a right click sends the slot's item back to the
 * inventory. Each non-preview UpdateItem stores the item and calls ForgeManager.ItemsChanged,
 * while a preview only changes visuals. UpgradeItem raises the anvil item's rarity and reports
 * quest and achievement progress.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIItemForge : SlotBase, Common.ITargetAreaPointerReceiver
{
    public Item item;
    public Image borderImage = null;
    private Image spriteImage;
    /// <summary>
    /// The shared held-item slot found by name in Awake; placing and picking up items swap with it.
    /// </summary>
    private UIItemStorage selectedItem;
    private TooltipItem _tooltip;
    private TooltipInfoForge _tooltipInfoForge;
    /// <summary>
    /// True while a preview is shown; clicks are ignored and item stays unchanged during a preview.
    /// </summary>
    private bool _isPreview;
    public bool isIngredient;

    public override Item Item
    {
        get { return item; }
    }

    public UIItemStorage SelectedItem
    {
        get { return selectedItem; }
    }

    public Item TargetItem()
    {
        return item;
    }

    public bool SelectionActive
    {
        get { return SelectedItem.item != null; }
    }

    private void Awake()
    {
        spriteImage = GetComponent<Image>();
        selectedItem = GameObject.Find("SelectedItem").GetComponent<UIItemStorage>();
        _tooltip = OPS.AntiCheat.PersistentSingleton<FindableManager>.Singleton.GetFindable<TooltipItem>();
        _tooltipInfoForge = OPS.AntiCheat.PersistentSingleton<FindableManager>.Singleton.GetFindable<TooltipInfoForge>();
    }

    void Start()
    {
        UpdateItem(null);
    }

    public void UpdateItem(Item item = null)
    {
        UpdateItem(item, false);
    }

    /// <summary>
    /// A non-null item's sprite is mirrored for off-hand types and sized at 100 UI units per sprite
    /// unit, so a 0.64-unit-wide sprite becomes 64 wide. The border takes the rarity color and the
    /// sprite is recentered on its visible pixels. A preview then drops to half alpha with a light
    /// grey border.
    /// </summary>
    public void UpdateItem(Item item, bool isPreview)
    {
        _isPreview = isPreview;

        if(item != null)
        {
            Vector3 localScale = spriteImage.rectTransform.localScale;
            if(item.type.Contains("(off-hand)"))
            {
                localScale.x = -1;
            }
            else
            {
                localScale.x = 1;
            }
            spriteImage.rectTransform.localScale = localScale;
            spriteImage.color = Color.white;
            spriteImage.sprite = item.icon;

            float width = spriteImage.sprite.bounds.size.x;
            float height = spriteImage.sprite.bounds.size.y;
            spriteImage.rectTransform.sizeDelta = new Vector2(width * 100, height * 100);

            if(borderImage != null)
            {
                borderImage.color = ItemHelpers.Instance.GetRarityColor(item.rarity);
            }

            AdjustItemSprite();

            if(_isPreview)
            {
                spriteImage.color = new Color(1f, 1f, 1f, 0.5f);

                if(borderImage != null)
                {
                    borderImage.color = new Color(0.75f, 0.75f, 0.75f, 1f);
                }
            }
        }
        else
        {
            spriteImage.color = Color.clear;

            if(borderImage != null)
            {
                borderImage.color = Color.grey;
            }
        }

        // Only a real update stores the item and notifies ForgeManager; a null preview just ends
        // preview mode without touching item.
        if(!_isPreview)
        {
            this.item = item;
            ForgeManager.Instance.ItemsChanged();
        }
        else if(item == null)
        {
            _isPreview = false;
        }
    }

    /// <summary>
    /// Moves the sprite pivot to the center of its visible pixels, treating alpha above 0.01 as
    /// visible. It needs a readable texture; otherwise it logs an error and keeps the sprite
    /// unchanged.
    /// </summary>
    private void AdjustItemSprite()
    {
        var sprite = spriteImage.sprite;
        var texture = sprite.texture;

        if(!texture.isReadable)
        {
            Debug.LogError("Texture is not readable. Please enable 'Read/Write Enabled' in the texture import settings.");
            return;
        }

        var rect = sprite.rect;
        var pixels = texture.GetPixels(
            (int)rect.x,
            (int)rect.y,
            (int)rect.width,
            (int)rect.height
        );

        // Initialize bounds
        Vector2Int minBounds = new Vector2Int((int)rect.width, (int)rect.height);
        // Min starts at the full size and max at zero, so the first opaque pixel sets both. A
        // fully transparent 64x64 sprite keeps min (64,64) and max (0,0), giving center (32,32)
        // and pivot (0.5,0.5).
        Vector2Int maxBounds = new Vector2Int(0, 0);

        // Iterate through pixels to find non-transparent pixels
        for(int y = 0; y < rect.height; y++)
        {
            for(int x = 0; x < rect.width; x++)
            {
                // GetPixels returns the block row by row from the bottom in one flat array, so the
                // index is x plus y times width.
                Color pixel = pixels[x + y * (int)rect.width];
                if(pixel.a > 0.01f) // Check if pixel is non-transparent
                {
                    if(x < minBounds.x) minBounds.x = x;
                    if(x > maxBounds.x) maxBounds.x = x;
                    if(y < minBounds.y) minBounds.y = y;
                    if(y > maxBounds.y) maxBounds.y = y;
                }
            }
        }

        // Calculate the center of the non-transparent pixels
        Vector2 center = new Vector2(
            (minBounds.x + maxBounds.x) / 2.0f,
            (minBounds.y + maxBounds.y) / 2.0f
        );

        // Convert the center from pixel coordinates to UV space (0-1)
        Vector2 pivot = new Vector2(
            center.x / rect.width,
            center.y / rect.height
        );

        // Create a new sprite with the adjusted pivot
        var adjustedSprite = Sprite.Create(
            texture,
            rect,
            pivot,
            sprite.pixelsPerUnit
        );

        // Builds the new sprite from the same texture and rect with the computed pivot, then
        // matches the RectTransform pivot. For example, opaque columns 10 to 50 in a 64-pixel-wide
        // rect give center x 30 and pivot x 0.46875.
        spriteImage.sprite = adjustedSprite;
        spriteImage.GetComponent<RectTransform>().pivot = pivot;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(_isPreview)
        {
            return;
        }

        // A null eventData counts as a primary click and places the held item. A right click on an
        // occupied slot returns the slot's item instead.
        if(eventData != null && eventData.button == PointerEventData.InputButton.Right && item != null)
        {
            PutItemBackToInventory();
        }
        else
        {
            PlaceItem(selectedItem.item);
        }
    }

    private void PutItemBackToInventory()
    {
        SoundManager.Instance.PlaySound("equip", true, 0.8f, 1.2f);
        item.InventoryPosition = -1;
        ForgeManager.Instance.AddItemToInventory(item);
        UpdateItem(null);
    }

    /// <summary>
    /// Checks run in order and the first failing one returns false, some with an info message.
    /// Refused are: disassemble or sell cursors, consumables, mythril lodes on the anvil,
    /// ingredients while the anvil is filled, mixing artifacts with non-artifacts, the anvil while
    /// ingredients exist, and mythic artifacts. A null item skips the item checks but still meets
    /// the two rules at the end.
    /// </summary>
    public bool IsItemPlaceable(Item itemToPlace)
    {
        if(ForgeManager.Instance.IsDisassemblingCursor() || ForgeManager.Instance.IsSellingCursor())
        {
            return false;
        }

        if(itemToPlace != null)
        {
            if(itemToPlace.type == "Consumable")
            {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_DO_THAT", gameObject);
                return false;
            }

            if(!isIngredient)
            {
                if(itemToPlace.title == "Mythril Motherlode" || itemToPlace.title == "Mythril Lode")
                {
                    InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_DO_THAT", gameObject);
                    return false;
                }
            }

            // Ingredients must match the kind already placed: either all artifacts or none.
            if(isIngredient)
            {
                if(ForgeManager.Instance.anvilItem.item != null)
                {
                    return false;
                }

                if(!ForgeManager.Instance.AreIngredientsEmpty())
                {
                    if(ForgeManager.Instance.AreIngredientsArtifacts())
                    {
                        if(itemToPlace.type != "Artifact")
                        {
                            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_ITEMS_DO_NOT_MATCH", gameObject);
                            return false;
                        }
                    }
                    else
                    {
                        if(itemToPlace.type == "Artifact")
                        {
                            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_ITEMS_DO_NOT_MATCH", gameObject);
                            return false;
                        }
                    }
                }
            }
            else
            {
                if(!ForgeManager.Instance.AreIngredientsEmpty())
                {
                    InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_INGREDIENTS_NOT_EMPTY", gameObject);
                    return false;
                }

                if(itemToPlace.rarity == "mythic" && itemToPlace.type == "Artifact")
                {
                    InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_UPGRADE_FURTHER", gameObject);
                    return false;
                }
            }
        }

        // only the anvil item can be upgraded
        if(!isIngredient && !ForgeManager.Instance.AreIngredientsEmpty())
        {
            // Also reached for a null item, which skipped the message-showing check above.
            return false;
        }

        // ingredients cannot be placed, if anvil item is mythic
        if(isIngredient)
        {
            Item anvilItem = ForgeManager.Instance.anvilItem.item;
            if(anvilItem != null && anvilItem.rarity == "mythic")
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// An occupied slot swaps its item with SelectedItem, or simply hands it over if nothing is
    /// held; itemToPlace matters there only to IsItemPlaceable. An empty slot takes itemToPlace and
    /// clears SelectedItem. Returns true even when nothing moved, such as an empty slot with a null
    /// item.
    /// </summary>
    public bool PlaceItem(Item itemToPlace)
    {
        if(!IsItemPlaceable(itemToPlace))
        {
            return false;
        }

        if(this.item != null)
        {
            SoundManager.Instance.PlaySound("equip", true, 0.8f, 1.2f);

            if(selectedItem.item != null)
            {
                // Looks the held item up by reference in player items, then storage; UpdateItem
                // receives the found item, or null if neither list has it.
                Item removedItem = MainManager.Instance.playerItems.Find(item => item == selectedItem.item);
                if(removedItem == null)
                {
                    removedItem = MainManager.Instance.storageItems.Find(item => item == selectedItem.item);
                }

                selectedItem.UpdateItem(this.item);
                UpdateItem(removedItem);
            }
            else
            {
                selectedItem.UpdateItem(this.item);
                UpdateItem(null);
            }
        }
        else
        {
            if(itemToPlace != null)
            {
                // Only anvil placements need a passing checksum; ingredients skip it.
                if(!isIngredient && !itemToPlace.CompareChecksum())
                {
                    InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_ITEM_CORRUPTED", gameObject);
                    return false;
                }
                else
                {
                    SoundManager.Instance.PlaySound("equip", true, 0.8f, 1.2f);
                    UpdateItem(itemToPlace);
                    selectedItem.UpdateItem(null);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Ingredients and artifacts pass false as the second tooltip flag; other anvil items pass
    /// true.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if(item != null)
        {
            if(isIngredient || item.type == "Artifact")
            {
                _tooltip?.GenerateTooltip(item, false, false);
            }
            else
            {
                _tooltip?.GenerateTooltip(item, true, false);
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _tooltip?.gameObject.SetActive(false);
        _tooltipInfoForge?.gameObject.SetActive(false);
    }

    /// <summary>
    /// Removes the item from storage items if present, else from player items, then clears the slot
    /// and returns the item; returns null for an empty slot.
    /// </summary>
    public Item RemoveItem()
    {
        if(item != null)
        {
            Item returnItem = item;
            if(MainManager.Instance.storageItems.Contains(item))
            {
                MainManager.Instance.storageItems.Remove(item);
            }
            else if(MainManager.Instance.playerItems.Contains(item))
            {
                MainManager.Instance.playerItems.Remove(item);
            }
            UpdateItem(null);

            return returnItem;
        }

        return null;
    }

    /// <summary>
    /// Needs a non-null item on a non-ingredient slot. Artifacts are replaced by a new object,
    /// while other items are upgraded by ItemHelpers. UpdateItem then refreshes visuals, stores the
    /// item and notifies ForgeManager, so quest and achievement tracking read the new rarity.
    /// </summary>
    public void UpgradeItem()
    {
        if(isIngredient)
        {
            Debug.Log("Cannot upgrade ingredient item");
            return;
        }

        // check again for artifacts
        if(item.type == "Artifact")
        {
            UpgradeArtifact();
        }
        else
        {
            ItemHelpers.Instance.UpgradeItem(item);
        }

        UpdateItem(item);
        QuestManager.Instance.TrackQuest(Quest.QuestType.Forging, item.rarity, 1);
        ForgeManager.Instance.CheckAchievement(item.rarity);
    }

    /// <summary>
    /// Creates the next-rarity artifact and carries over the old item's stats and modifiers when
    /// they are non-empty. It then sets the checksum, removes the old item from player or storage
    /// items and adds the new one to player items.
    /// </summary>
    private void UpgradeArtifact()
    {
        string newRarity = ItemHelpers.Instance.GetNextRarity(item.rarity);

        Item newItem = ArtifactDatabase.Instance.CreateNewArtifact(item, newRarity);
        if(item.stats.Count > 0)
        {
            newItem.stats = item.stats;
        }
        if(item.statModifiers.Count > 0)
        {
            newItem.statModifiers = item.statModifiers;
        }
        newItem.InitChecksum();
        // item itself will be deleted
        if(!MainManager.Instance.playerItems.Remove(item))
        {
            MainManager.Instance.storageItems.Remove(item);
        }

        MainManager.Instance.playerItems.Add(newItem);
        item = newItem;

        // Only when black market mode is None and this artifact title reaches mythic does the mode
        // switch, an achievement unlock and progress save; later upgrades see a non-None mode and
        // skip this.
        if(MainManager.Instance.blackMarketMode == MainManager.BlackMarketMode.None && newItem.title == "Arkenstone" && newRarity == "mythic")
        {
            MainManager.Instance.blackMarketMode = MainManager.BlackMarketMode.Arkenstone;
            MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_ARKENSTONE);
            SaveDataManager.Instance.SaveProgress(true);
        }
    }

    public override void ClearSelectedItem()
    {
        selectedItem.UpdateItem(null);
    }

    public override bool HasSelectedItem()
    {
        return selectedItem.Item != null;
    }
}
