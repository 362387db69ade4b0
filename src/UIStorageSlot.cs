/*
 * Shows one stored item in the storage grid and turns clicks on it into actions: swapping with the
 * item held by the shared SelectedItem object, selling, locking, disassembling or moving it to the
 * player inventory. UpdateItem is where a slot takes an item; it writes the slot's id into the
 * item's InventoryPosition and redraws the icon, rarity border and lock icon. This keeps positions
 * in MainManager's lists in step with what the slots show. A slot can be switched into an
 * inheritance slot, which swaps its border sprites and stores a tier. Such a slot reports each
 * item placed in it to RuneCircleManager and refuses items above its tier.
 */
using System.Collections.Generic;
using Common;
using OPS.AntiCheat;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIStorageSlot : SlotBase, ITargetAreaPointerReceiver
{
    public Item item;
    /// <summary>
    /// Absolute storage position shown by this slot; -1 until UIStorage assigns one.
    /// </summary>
    public int id = -1;
    public UnityEngine.UI.Image borderImage;
    private UnityEngine.UI.Image spriteImage;
    public GameObject lockImageObject;

    /// <summary>
    /// -1 for a normal slot. A value of 0 or more marks an inheritance slot and is compared against
    /// ItemHelpers.rarityValues.
    /// </summary>
    [HideInInspector] public int inheritanceTier = -1;

    /// <summary>
    /// Border sprite per rarity key plus "empty". The whole map is replaced when the slot switches
    /// between the normal and inheritance look.
    /// </summary>
    private Dictionary<string, Sprite> rarityBorderSprites = new Dictionary<string, Sprite>();

    private UIItemStorage selectedItem;

    private TooltipItem tooltip;

    /// <summary>
    /// Border colour without the hover highlight; OnPointerExit restores it.
    /// </summary>
    private Color _currentColor = Color.grey;

    public UIInventoryStorage uIInventoryStorage;

    public override Item Item => item;
    public UIItemStorage SelectedItem => selectedItem;
    public bool SelectionActive => SelectedItem.item != null;

    public Item TargetItem()
    {
        return this.Item;
    }

    private void Awake()
    {
        // Sprites are taken by index from the loaded sheet: 0 for empty and 1 to 6 for normal up
        // to mythic. The sheet must therefore hold at least seven sprites in that order.
        Sprite[] borderSprites = Resources.LoadAll<Sprite>("misc/item_slots");
        rarityBorderSprites.Add("empty", borderSprites[0]);
        rarityBorderSprites.Add("normal", borderSprites[1]);
        rarityBorderSprites.Add("good", borderSprites[2]);
        rarityBorderSprites.Add("rare", borderSprites[3]);
        rarityBorderSprites.Add("epic", borderSprites[4]);
        rarityBorderSprites.Add("legendary", borderSprites[5]);
        rarityBorderSprites.Add("mythic", borderSprites[6]);
        spriteImage = GetComponent<Image>();
        selectedItem = GameObject.Find("SelectedItem").GetComponent<UIItemStorage>();
        tooltip = PersistentSingleton<FindableManager>.Singleton.GetFindable<TooltipItem>();
        // Starts empty, so the icon is hidden and the border is plain before any item is placed.
        UpdateItem(null);
    }

    public override void ClearSelectedItem()
    {
        selectedItem.UpdateItem(null);
    }

    public override bool HasSelectedItem()
    {
        return selectedItem.Item != null;
    }

    /// <summary>
    /// Sets or clears the item and redraws the slot. UIStorage clears slots with null before
    /// filling them on each page load.
    /// </summary>
    public void UpdateItem(Item item)
    {
        this.item = item;
        if (this.item != null)
        {
            // When this component is the shared SelectedItem, the item is held rather than placed,
            // so its position becomes -1.
            if (this == selectedItem)
            {
                this.item.InventoryPosition = -1;
            }
            else
            {
                this.item.InventoryPosition = id;
            }
            Vector3 tempScale = spriteImage.rectTransform.localScale;
            // Off-hand items are mirrored horizontally.
            if (item.type.Contains("(off-hand)"))
            {
                tempScale.x = -1f;
            }
            else
            {
                tempScale.x = 1f;
            }
            spriteImage.rectTransform.localScale = tempScale;
            spriteImage.color = Color.white;
            spriteImage.sprite = this.item.icon;
            float width = spriteImage.sprite.bounds.size.x;
            float height = spriteImage.sprite.bounds.size.y;
            // The icon size follows the sprite bounds scaled by 100; bounds of 0.32 by 0.32 give a
            // 32 by 32 rect.
            spriteImage.rectTransform.sizeDelta = new Vector2(width * 100, height * 100);
            if (borderImage != null)
            {
                // With visual cues off, every item gets the plain border and only the rarity
                // colour is shown.
                if (SaveDataManager.Instance.playerSettings.visualCues == "on")
                {
                    borderImage.sprite = rarityBorderSprites[this.item.rarity];
                }
                else
                {
                    borderImage.sprite = rarityBorderSprites["empty"];
                }
                _currentColor = ItemHelpers.Instance.GetRarityColor(this.item.rarity);
                borderImage.color = _currentColor;
                if (this.item.locked)
                {
                    lockImageObject.SetActive(true);
                }
                else
                {
                    lockImageObject.SetActive(false);
                }
            }
            // Every item placed into an inheritance slot is passed to RuneCircleManager, including
            // on each page reload.
            if(inheritanceTier >= 0)
            {
                RuneCircleManager.Instance.SaveInheritanceItem(this.item);
            }
            AdjustItemSprite();
        }
        else
        {
            // A clear colour hides the previous sprite without removing it.
            spriteImage.color = Color.clear;
            if (borderImage != null)
            {
                lockImageObject.SetActive(false);
                if (inheritanceTier >= 0)
                {
                    // An empty inheritance slot shows the border of the rarity whose value equals
                    // its tier, or the plain border if none matches.
                    borderImage.sprite = rarityBorderSprites[GetRarityFromTier(inheritanceTier)];
                }
                else
                {
                    borderImage.sprite = rarityBorderSprites["empty"];
                }
                _currentColor = Color.grey;
                borderImage.color = _currentColor;
            }
        }
    }

    /// <summary>
    /// Moves the sprite's pivot to the centre of its visible pixels, so icons with uneven
    /// transparent margins appear centred.
    /// </summary>
    private void AdjustItemSprite()
    {
        // Get the sprite
        Sprite originalSprite = spriteImage.sprite;
        // Get texture from sprite
        Texture2D texture = originalSprite.texture;
        // GetPixels needs a readable texture; otherwise the sprite is left unchanged.
        if (!texture.isReadable)
        {
            Debug.LogError("Texture is not readable. Please enable 'Read/Write Enabled' in the texture import settings.");
            return;
        }
        // Store the current sprites selected area on the atlas so we dont access any other sprites
        Rect SpriteRect = originalSprite.rect;
        // Reads only the sprite's own rectangle, which matters when the texture is an atlas.
        Color[] pixels = texture.GetPixels((int)SpriteRect.x, (int)SpriteRect.y, (int)SpriteRect.width, (int)SpriteRect.height);

        Vector2Int minPixel = new Vector2Int((int)SpriteRect.width, (int)SpriteRect.height);
        Vector2Int maxPixel = new Vector2Int(0, 0);

        for (int y = 0; y < SpriteRect.height; y++)
        {
            for (int x = 0; x < SpriteRect.width; x++)
            {
                // Pixels with alpha above 0.01 count as visible and grow the bounding box.
                if (pixels[x + y * (int)SpriteRect.width].a > 0.01f)
                {
                    if (x < minPixel.x) minPixel.x = x;
                    if (x > maxPixel.x) maxPixel.x = x;
                    if (y < minPixel.y) minPixel.y = y;
                    if (y > maxPixel.y) maxPixel.y = y;
                }
            }
        }

        // Example: in a 32 by 32 rect with visible pixels from x 4 to 19 and y 0 to 31, the centre
        // is (11.5, 15.5) and the pivot is (0.36, 0.48). A fully transparent sprite leaves min at
        // (32, 32) and max at (0, 0), which gives the pivot (0.5, 0.5).
        Vector2 contentCenter = new Vector2((minPixel.x + maxPixel.x) / 2f, (minPixel.y + maxPixel.y) / 2f);
        // Normalize center to the sprite's rect size
        Vector2 normalizedPivot = new Vector2(contentCenter.x / SpriteRect.width, contentCenter.y / SpriteRect.height);
        // Create a new sprite with the adjusted pivot

        Sprite adjustedSprite = Sprite.Create(texture, SpriteRect, normalizedPivot, originalSprite.pixelsPerUnit);

        // Assign the new sprite to the image component
        spriteImage.sprite = adjustedSprite;
        // The RectTransform pivot is set to match, so the image is positioned around the same
        // point.
        spriteImage.GetComponent<RectTransform>().pivot = normalizedPivot;
    }

    /// <summary>
    /// Locked items cannot be sold; the sell value is added before the item leaves the storage
    /// list.
    /// </summary>
    public void SellThisItem()
    {
        if (item != null && !item.locked)
        {
            SoundManager.Instance.PlaySound("sell");
            MainManager.Instance.AddGold(ItemHelpers.Instance.GetItemSellValue(item));
            MainManager.Instance.storageItems.Remove(item);
            UIEffectManager.Instance.ShowSellEffect(transform.position);
            UpdateItem(null);
        }
    }

    public void TryLockItem()
    {
        if (item == null)
        {
            return;
        }

        // Champion items cannot have their lock toggled; a message is shown instead.
        if (ItemHelpers.Instance.IsChampionItem(item))
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CHAMPION_ITEM_CANNOT_UNLOCK", gameObject);
            return;
        }
        
        item.locked = !item.locked;
        // Redrawing shows or hides the lock icon.
        UpdateItem(item);
    }

    public void TryMoveItemToInventory()
    {
        if (item != null)
        {
            // A full inventory leaves the item in storage.
            if (MainManager.Instance.playerItems.Count >= MainManager.maxInventorySpace)
            {
                return;
            }
            MainManager.Instance.storageItems.Remove(item);
            // -1 marks the item as unplaced on the inventory side, which places it through
            // AddNewItem when uIInventoryStorage is set.
            item.InventoryPosition = -1;
            MainManager.Instance.playerItems.Add(item);
            uIInventoryStorage?.AddNewItem(item);
            UpdateItem(null);
        }
    }

    public void TryDisassembleItem()
    {
        if (item != null && !item.locked)
        {
            SoundManager.Instance.PlaySound("hover");
            // The item is removed from the storage list only when it is in it.
            if (MainManager.Instance.storageItems.Contains(item))
            {
                MainManager.Instance.storageItems.Remove(item);
            }
            List<string> stoneUpgrade = ItemHelpers.Instance.DisassembleItem(item);
            UIEffectManager.Instance.ShowDisassembleEffect(transform.position, stoneUpgrade);
            UpdateItem(null);
        }
    }

    /// <summary>
    /// Right click moves the item to the inventory with PlaceStorageKey held; otherwise it sells
    /// the item unless autosell is off. Left click toggles the lock with LockKey held, or sells or
    /// disassembles in those cursor modes. Anything else falls through to pick up, drop or swap
    /// with the held item.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            if (Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["PlaceStorageKey"]))
            {
                TryMoveItemToInventory();
            }
            else
            {
                if (SaveDataManager.Instance.playerSettings.autosell == "off")
                {
                    return;
                }
                SellThisItem();
            }
            return;
        } 
        else if (eventData.button == PointerEventData.InputButton.Left)
        {
            if (Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["LockKey"]))
            {
                TryLockItem();
                return;
            }
            if(StorageManager.Instance != null)
            {
                if (StorageManager.Instance.IsSellingCursor())
                {
                    SellThisItem();
                    return;
                }
                if (StorageManager.Instance.IsDisassemblingCursor())
                {
                    TryDisassembleItem();
                    return;
                }
            }
        }
        // On touch, the lock cursor takes the place of the LockKey modifier.
        if(MainManager.CurrentControlScheme == EControlScheme.Touch && CursorManager.Instance.CurrentCursorType == CursorManager.CursorType.Lock)
        {
            TryLockItem();
            return;
        }
        
        // Dropping onto an inheritance slot is refused for artifacts, for items above the slot's
        // tier, and in Free black-market mode.
        if(selectedItem.item != null && inheritanceTier >= 0)
        {
            if(ItemHelpers.rarityValues[selectedItem.item.rarity] > inheritanceTier || selectedItem.item.type == "Artifact" || MainManager.Instance.blackMarketMode.Equals(MainManager.BlackMarketMode.Free))
            {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_INHERIT_ITEM", gameObject);
                return;
            }
        }

        if (item != null)
        {
            SoundManager.Instance.PlaySound("equip", true);
            if (selectedItem.item != null)
            {
                // The held item may come from the inventory. It is moved into storageItems first
                // so the Find below returns it instead of null.
                AdjustItemLocation(selectedItem.item);
                Item tempItem = MainManager.Instance.storageItems.Find(item => item == selectedItem.item);
                // Swap: the held item takes this slot's item, and this slot takes the one that was
                // held.
                selectedItem.UpdateItem(this.item);
                UpdateItem(tempItem);
            }
            else
            {
                // Picking up moves the item to SelectedItem, which sets its position to -1, and
                // clears this slot.
                selectedItem.UpdateItem(this.item);
                UpdateItem(null);
            }
        }
        else if (selectedItem.item != null)
        {
            SoundManager.Instance.PlaySound("equip", true);
            AdjustItemLocation(selectedItem.item);
            // Dropping onto an empty slot gives the item this slot's id as its position.
            UpdateItem(selectedItem.item);
            selectedItem.UpdateItem(null);
        }
    }

    /// <summary>
    /// Refreshes the tooltip for the current item, or hides it when the slot is empty.
    /// </summary>
    public void UpdateTooltip()
    {
        if (item != null)
        {
            tooltip.GenerateTooltip(item, false, true, 0, false);
        }
        else
        {
            tooltip.gameObject.SetActive(false);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if(item != null)
        {
            tooltip.GenerateTooltip(item, false, true, 0, false);
        }
        if (borderImage != null)
        {
            // Hover highlight raises brightness by 0.25 and lowers saturation by 0.25, both
            // clamped, and keeps alpha. The grey (0.5, 0.5, 0.5) border becomes (0.75, 0.75,
            // 0.75).
            Color.RGBToHSV(borderImage.color, out float h, out float s, out float v);
            v = Mathf.Clamp01(v + 0.25f);
            s = Mathf.Clamp01(s - 0.25f);
            Color lightColor = Color.HSVToRGB(h, s, v);
            lightColor.a = borderImage.color.a;
            borderImage.color = lightColor;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        tooltip.gameObject.SetActive(false);
        if (borderImage != null)
        {
            borderImage.color = _currentColor;
        }
    }

    //moves the item from the player inventory to the storage if it is in the player inventory
    private void AdjustItemLocation(Item item)
    {
        // Items that are not in the inventory list are left where they are.
        if (MainManager.Instance.playerItems.Contains(item))
        {
            MainManager.Instance.storageItems.Add(item);
            MainManager.Instance.playerItems.Remove(item);
        }
    }

    /// <summary>
    /// Turns this slot into an inheritance slot with the alternate border set. The tier is the stat
    /// minus 3, rounded, so 5 gives 2 and 3 gives 0.
    /// </summary>
    public void SetInheritanceSlot(float inheritanceTierValue)
    {
        rarityBorderSprites.Clear();
        Sprite[] borderSprites = Resources.LoadAll<Sprite>("misc/item_slots_inheritance");
        rarityBorderSprites.Add("empty", borderSprites[0]);
        rarityBorderSprites.Add("normal", borderSprites[1]);
        rarityBorderSprites.Add("good", borderSprites[2]);
        rarityBorderSprites.Add("rare", borderSprites[3]);
        rarityBorderSprites.Add("epic", borderSprites[4]);
        rarityBorderSprites.Add("legendary", borderSprites[5]);
        rarityBorderSprites.Add("mythic", borderSprites[6]);
        inheritanceTier = Mathf.RoundToInt(inheritanceTierValue - 3f);
    }

    public void DisableInheritanceSlot()
    {
        // A slot that is already normal skips reloading the sprites on every page load.
        if (inheritanceTier == -1)
        {
            return;
        }
        rarityBorderSprites.Clear();
        Sprite[] borderSprites = Resources.LoadAll<Sprite>("misc/item_slots");
        rarityBorderSprites.Add("empty", borderSprites[0]);
        rarityBorderSprites.Add("normal", borderSprites[1]);
        rarityBorderSprites.Add("good", borderSprites[2]);
        rarityBorderSprites.Add("rare", borderSprites[3]);
        rarityBorderSprites.Add("epic", borderSprites[4]);
        rarityBorderSprites.Add("legendary", borderSprites[5]);
        rarityBorderSprites.Add("mythic", borderSprites[6]);
        inheritanceTier = -1;
    }

    /// <summary>
    /// Reverse lookup in rarityValues; the first rarity with that value wins.
    /// </summary>
    private string GetRarityFromTier(int inheritanceTier)
    {
        foreach(var rarity in ItemHelpers.rarityValues)
        {
            if (inheritanceTier == rarity.Value)
            {
                return rarity.Key;
            }
        }
        return "empty";
    }
}
