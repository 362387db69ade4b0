/*
 * One inventory slot that shows an item's icon, rarity border and lock marker, and holds the click
 * rules for moving, selling, disassembling, locking and storing items. Each slot looks up a
 * scene-wide "SelectedItem" UIItem and, if present, a "SelectedDwarf" UIDwarf; a plain click swaps
 * this slot's item with the held one, so items move between the grid and that holder. UpdateItem
 * is the one place that assigns the item, writes its InventoryPosition (the slot id, or -1 in the
 * holder) and redraws, and every action ends by calling it. A right-click with the storage key
 * moves the item to storage, and a plain right-click sells it when autosell is on; a left-click
 * with the lock key, or with a sell or disassemble cursor, runs that action instead. Hovering
 * shows a tooltip and lightens the border.
 */
using Common;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UIItem : SlotBase, ITargetAreaPointerReceiver
{
    /// <summary>
    /// Stays -1 until an inventory assigns it, and is written into the InventoryPosition of any
    /// item placed here.
    /// </summary>
    public int id = -1;
    public Item item;
    private UnityEngine.UI.Image spriteImage;

    public UnityEngine.UI.Image borderImage;

    public GameObject lockImageObject;

    /// <summary>
    /// Keyed by rarity string plus "empty", and filled in Awake.
    /// </summary>
    Dictionary<string, Sprite> rarityBorderSprites = new Dictionary<string, Sprite>();

    private UIItem selectedItem;

    private UIDwarf selectedDwarf;

    private TooltipItem tooltip;

    /// <summary>
    /// Holds the border colour without hover, so OnPointerExit can undo the lightening.
    /// </summary>
    private Color _currentColor = Color.grey;

    public override Item Item => item;

    public UIItem SelectedItem => selectedItem;

    /// <summary>
    /// The item currently held by the shared selected-item holder.
    /// </summary>
    public Item SelectionItem => selectedItem.item;
    public Item TargetItem()
    {
        return Item;
    }

    public bool SelectionActive => SelectionItem != null;

    void Awake()
    {
        // The sprite sheet needs at least seven sprites, taken in the order of the keys below.
        Sprite[] itemSlots = Resources.LoadAll<Sprite>("misc/item_slots");
        rarityBorderSprites.Add("empty", itemSlots[0]);
        rarityBorderSprites.Add("normal", itemSlots[1]); //normal
        rarityBorderSprites.Add("good", itemSlots[2]); //good
        rarityBorderSprites.Add("rare", itemSlots[3]); //rare
        rarityBorderSprites.Add("epic", itemSlots[4]); //epic
        rarityBorderSprites.Add("legendary", itemSlots[5]); //legendary
        rarityBorderSprites.Add("mythic", itemSlots[6]); //mythic      
        
        spriteImage = GetComponent<UnityEngine.UI.Image>();

        // The holder must exist under this name; the holder runs this Awake too and gets itself,
        // which is how UpdateItem tells that it is the holder.
        selectedItem = GameObject.Find("SelectedItem").GetComponent<UIItem>();

        tooltip = OPS.AntiCheat.PersistentSingleton<FindableManager>.Singleton.GetFindable<TooltipItem>();
        
        // The selected dwarf is optional, and selectedDwarf stays null in scenes without one.
        var selectedDwarfGameObject = GameObject.Find("SelectedDwarf");
        if (selectedDwarfGameObject != null)
        {
            selectedDwarf = selectedDwarfGameObject.GetComponentInChildren<UIDwarf>();
        }

        // Every slot starts empty, with a clear icon and a grey empty border.
        UpdateItem(null);
    }

    public override void ClearSelectedItem()
    {
        selectedItem.UpdateItem(null);
    }

    public override bool HasSelectedItem()
    {
        // True only when the holder has an item and the selected dwarf slot has a dwarf.
        return selectedItem.Item != null && selectedDwarf.dwarf != null;
    }

    public void UpdateItem(Item item)
    {
        this.item = item;
        if (this.item != null)
        {
            // An item in the holder gets position -1, so a later LoadItemsFromInventory places it
            // in the first free slot; its outline takes the rarity colour.
            if (this == selectedItem)
            {
                this.item.InventoryPosition = -1;

                //Sets the outline color of the selected item in the inventory
                gameObject.GetComponent<Image>().material.SetColor("_OutlineColor", ItemHelpers.Instance.GetRarityColor(item.rarity));
            }
            else
            {
                this.item.InventoryPosition = id;
            }

            Vector3 theScale = spriteImage.rectTransform.localScale;
            // Off-hand items are mirrored by flipping the x scale to -1; every other item resets
            // it to 1.
            if (item.type.Contains("(off-hand)"))
            {
                theScale.x = -1;
            }
            else
            {
                theScale.x = 1;
            }
            spriteImage.rectTransform.localScale = theScale;

            spriteImage.color = Color.white;
            spriteImage.sprite = this.item.icon;

            float extraS = spriteImage.sprite.bounds.size.x;
            float extraT = spriteImage.sprite.bounds.size.y;

            // The image is sized to the sprite bounds times 100, so a sprite of 0.32 by 0.64 units
            // becomes 32 by 64.
            spriteImage.rectTransform.sizeDelta = new Vector2(extraS * 100, extraT * 100);

            if (borderImage != null)
            {
                // With visual cues off the border sprite is the empty one, but its colour is still
                // tinted by rarity below.
                if (SaveDataManager.Instance.playerSettings.visualCues == "on")
                    borderImage.sprite = rarityBorderSprites[this.item.rarity];
                else
                    borderImage.sprite = rarityBorderSprites["empty"];
            
                _currentColor = ItemHelpers.Instance.GetRarityColor(this.item.rarity);
                borderImage.color = _currentColor;

                if (this.item.locked)
                    lockImageObject.SetActive(true);
                else
                    lockImageObject.SetActive(false);
            }

            // Runs last because it replaces the sprite assigned above with a recentred copy.
            AdjustItemSprite();
            return;
        }


        // An empty slot keeps its old sprite but makes it fully transparent.
        spriteImage.color = Color.clear;
        if (borderImage != null)
        {
            lockImageObject.SetActive(false);
            borderImage.sprite = rarityBorderSprites["empty"];
            _currentColor = Color.grey;
            borderImage.color = _currentColor;
        }

    }

    /// <summary>
    /// Finds the bounding box of pixels with alpha above 0.01 and moves the pivot of both the
    /// sprite and this RectTransform to its centre; a sprite 32 wide with visible columns 4 to 20
    /// gets centre 12 and pivot x 0.375. An unreadable texture logs an error and leaves the sprite
    /// as it is.
    /// </summary>
    private void AdjustItemSprite()
    {
        Sprite originalSprite = spriteImage.sprite;
        Texture2D texture = originalSprite.texture;

        if (!texture.isReadable)
        {
            Debug.LogError("Texture is not readable. Please enable 'Read/Write Enabled' in the texture import settings.");
            return;
        }

        Rect spriteRect = originalSprite.rect;

        Color[] pixels = texture.GetPixels((int)spriteRect.x, (int)spriteRect.y, (int)spriteRect.width, (int)spriteRect.height);
        // The minimum starts at the full size and the maximum at 0, so a fully transparent sprite
        // yields a centre of half the size and a pivot of 0.5, 0.5.
        Vector2Int minPixel = new Vector2Int((int)spriteRect.width, (int)spriteRect.height);
        Vector2Int maxPixel = new Vector2Int(0, 0);

        for (int y = 0; y < spriteRect.height; y++)
        {
            for (int x = 0; x < spriteRect.width; x++)
            {
                // GetPixels returns rows from the bottom of the rect upward, so index x + y times
                // width addresses column x of row y.
                if (pixels[x + y * (int)spriteRect.width].a > 0.01f)
                {
                    if (x < minPixel.x) minPixel.x = x;
                    if (x > maxPixel.x) maxPixel.x = x;
                    if (y < minPixel.y) minPixel.y = y;
                    if (y > maxPixel. y) maxPixel.y = y;
                }
            }
        }

        Vector2 center = new Vector2((minPixel.x + maxPixel.x) / 2f, (minPixel.y + maxPixel.y) / 2f);
        Vector2 pivot = new Vector2(center.x / spriteRect.width, center.y / spriteRect.height);

        // A new sprite on the same texture region is created every time an item is shown.
        Sprite newSprite = Sprite.Create(texture, spriteRect, pivot, originalSprite.pixelsPerUnit);

        spriteImage.sprite = newSprite;

        transform.GetComponent<RectTransform>().pivot = pivot;
    }

    public void SellItem()
    {
        // The slot is cleared only when an InventoryManager exists and reports that the sale
        // succeeded.
        if (InventoryManager.Instance != null && InventoryManager.Instance.SellItem(item))
        {
            if (MainManager.Instance.IsTutorial())
            {
                TutorialManagerInventory.Instance.ButtonClicked("sold");
            }
            UIEffectManager.Instance.ShowSellEffect(transform.position);
            UpdateItem(null);
        }
    }

    public void TryDisassembleItem()
    {
        if (item != null && !item.locked)
        {
            var materials = ItemHelpers.Instance.DisassembleItem(item);
            if (materials == null)
            {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_DO_THAT", gameObject);
                return;
            }
            
            SoundManager.Instance.PlaySound("anvil", false, 0.8f, 1.2f);
            if (MainManager.Instance.playerItems.Contains(item))
            {
                MainManager.Instance.playerItems.Remove(item);
            }

            UIEffectManager.Instance.ShowDisassembleEffect(transform.position, materials);
            UpdateItem(null);
        }
    }

    public void TryLockItem()
    {
        if (item == null)
        {
            return;
        }
        
        // Champion items cannot have their lock toggled in either direction.
        if (ItemHelpers.Instance.IsChampionItem(item))
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CHAMPION_ITEM_CANNOT_UNLOCK", gameObject);
            return;
        }

        item.locked = !item.locked;
        // Redrawing shows or hides the lock marker to match the new state.
        UpdateItem(item);
    }

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (eventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Right)
        {
            // With the storage key held, a right-click never sells; the item moves only if storage
            // has room and the "storage" hall is unlocked, otherwise nothing happens.
            if (Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["PlaceStorageKey"]))
            {
                if (item != null)
                {
                    if(MainManager.Instance.storageItems.Count >= MainManager.maxStorageSpace || !SaveDataManager.Instance.globalData.unlockedHalls.Contains("storage")) return;

                    MainManager.Instance.playerItems.Remove(item);
                    item.InventoryPosition = -1;
                    MainManager.Instance.storageItems.Add(item);
                    UpdateItem(null);
                }
                return;
            }

            // A plain right-click sells only when the autosell setting is not "off".
            if (SaveDataManager.Instance.playerSettings.autosell == "off")
            {
                return;
            }

            SellItem();
            return;
        }
        else if (eventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Left)
        {
            if (Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["LockKey"]))
            {
                TryLockItem();
                return;
            }
            
            // On a left-click the lock key wins over the sell cursor, and the sell cursor over the
            // disassemble cursor.
            if (InventoryManager.Instance.IsSellingCursor())
            {
                SellItem();
                return;
            }

            if (InventoryManager.Instance.IsDisassemblingCursor())
            {
                TryDisassembleItem();
                return;
            }

        }

        // Touch input has no modifier keys, so the lock cursor stands in for the lock key; other
        // clicks reach this point once the branches above fall through.
        if (MainManager.CurrentControlScheme == EControlScheme.Touch)
        {
            if (CursorManager.Instance.CurrentCursorType == CursorManager.CursorType.Lock)
            {
                TryLockItem();
                return;
            }
        }
        
        // While the dwarf slot holds a dwarf, items cannot be moved.
        if (selectedDwarf?.dwarf != null)
        {
            return;
        }

        if (this.item != null)
        {
            if (MainManager.Instance.IsTutorial())
            {
                TutorialManagerInventory.Instance.ButtonClicked("item");
            }

            SoundManager.Instance.PlaySound("equip", true, 0.8f, 1.2f);
            if (selectedItem.item != null)
            {
                // Resolves the held item through the player list, so the slot ends empty if that
                // item is not in the list. Swapping slot item A with held B gives the holder A at
                // position -1 and this slot B with its id.
                Item swappedItem = MainManager.Instance.playerItems.Find(item => item == selectedItem.item);
                selectedItem.UpdateItem(this.item);
                UpdateItem(swappedItem);
            }
            else
            {
                selectedItem.UpdateItem(this.item);
                UpdateItem(null);
            }
        }
        else
        {
            if (selectedItem.item != null)
            {
                if (MainManager.Instance.IsTutorial())
                {
                    TutorialManagerInventory.Instance.ButtonClicked("placed");
                }

                SoundManager.Instance.PlaySound("equip", true, 0.8f, 1.2f);

                UpdateItem(selectedItem.item);
                selectedItem.UpdateItem(null);
            }
        }
    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (item != null)
        {
            tooltip?.GenerateTooltip(item);
        }

        if (borderImage != null)
        {
            float h, s, v;
            Color.RGBToHSV(borderImage.color, out h, out s, out v);
            // Raises value and lowers saturation by 0.25 each, clamped to 0 to 1: v 0.6 and s 0.9
            // become 0.85 and 0.65; alpha is kept.
            v = Mathf.Clamp01(v + 0.25f);
            s = Mathf.Clamp01(s - 0.25f);
            Color newColor = Color.HSVToRGB(h, s, v);
            newColor.a = borderImage.color.a;
            borderImage.color = newColor;
        }
    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
    {
        tooltip?.gameObject.SetActive(false);

        if (borderImage != null)
        {
            borderImage.color = _currentColor;
        }
    }
}
