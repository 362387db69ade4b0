/*
 * Shows one item in a slot and handles clicks on it: picking up, swapping and dropping items,
 * selling, disassembling and locking them, and sending them to storage or the forge. Every slot
 * resolves one shared UIItemStorage found by name, the holder for the picked-up item, and items
 * move by being passed through UpdateItem on the holder and on the target slot. UpdateItem is the
 * one path that renders a slot, and unless keepID is set it writes the slot's id, or -1 on the
 * holder, into the item's InventoryPosition. Actions that destroy an item remove it from
 * MainManager's player or storage list and then clear the slot; the hover tooltip is a single
 * shared object.
 */
using System.Collections.Generic;
using Common;
using Common.UI;
using OPS.AntiCheat;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIItemStorage : SlotBase, ITargetAreaPointerReceiver {
    /// <summary>
    /// Slot index, -1 until the owning grid assigns one; UpdateItem writes it into items as their
    /// InventoryPosition.
    /// </summary>
    public int id = -1;
    public Item item;
    public Image borderImage;
    private Image spriteImage;
    public GameObject lockImageObject;
    /// <summary>
    /// Border sprites keyed by rarity name; item.rarity must be one of the keys added in Awake,
    /// because the dictionary indexer throws for a missing key.
    /// </summary>
    private Dictionary<string, Sprite> rarityBorderSprites = new Dictionary<string, Sprite>();
    /// <summary>
    /// The shared holder for the picked-up item; on the holder object itself, this refers to
    /// itself.
    /// </summary>
    private UIItemStorage selectedItem;
    private TooltipItem tooltip;
    /// <summary>
    /// When set, UpdateItem leaves InventoryPosition untouched, a right-click never moves the item
    /// to storage, and AdjustItemLocation does nothing.
    /// </summary>
    public bool keepID;
    public UIStorage uIStorage;

    /// <summary>
    /// Border colour without the hover highlight; OnPointerExit restores it.
    /// </summary>
    private Color _currentColor = Color.grey;

    public override Item Item => item;
    public UIItemStorage SelectedItem => selectedItem;

    public Item TargetItem()
    {
        return Item;
    }
    /// <summary>
    /// True while the holder carries an item.
    /// </summary>
    public bool SelectionActive => SelectedItem.item != null;

    private void Awake()
    {
        // Rarity keys are bound to the loaded sprites by their position in the returned array, so
        // at least seven sprites must load, and their order decides which border each rarity gets.
        var itemVariants = Resources.LoadAll<Sprite>("misc/item_slots");
        rarityBorderSprites.Add("empty", itemVariants[0]);
        rarityBorderSprites.Add("normal", itemVariants[1]);
        rarityBorderSprites.Add("good", itemVariants[2]);
        rarityBorderSprites.Add("rare", itemVariants[3]);
        rarityBorderSprites.Add("epic", itemVariants[4]);
        rarityBorderSprites.Add("legendary", itemVariants[5]);
        rarityBorderSprites.Add("mythic", itemVariants[6]);

        spriteImage = GetComponent<Image>();

        // GameObject.Find only looks at active objects, so the holder must be active when the
        // slots wake.
        selectedItem = GameObject.Find("SelectedItem").GetComponent<UIItemStorage>();
        tooltip = PersistentSingleton<FindableManager>.Singleton.GetFindable<TooltipItem>();

        // Starts every slot in its empty look.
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
    
    public void UpdateItem(Item item = null)
    {
        this.item = item;
        
        //For the slot i am currently hovering over
        if (this.item != null)
        {
            // The holder gets a rarity outline on its material and, unless keepID is set, position
            // -1, which marks the item as being in no slot; a normal slot records its own id
            // instead.
            if (this == selectedItem)
            {
                selectedItem.gameObject.GetComponent<Image>().material.SetColor("_OutlineColor", ItemHelpers.Instance.GetRarityColor(item.rarity));
                if (!keepID)
                {
                    this.item.InventoryPosition = -1;
                }
            }
            else
            {
                if (!keepID)
                {
                    this.item.InventoryPosition = id;
                }
            }
          
            //for items in offhand flip sprite around y axis
            Vector3 spriteScale = spriteImage.rectTransform.localScale;
            // The match is a substring of the type text, and the scale is set both ways so that a
            // reused slot does not keep an earlier flip.
            if (item.type.Contains("(off-hand)"))
            {
                spriteScale.x = -1;
            }
            else
            {
                spriteScale.x = 1;
            }
            spriteImage.rectTransform.localScale = spriteScale;

            //Set Sprite
            spriteImage.color = Color.white;
            spriteImage.sprite = this.item.icon;
            float width = spriteImage.sprite.bounds.size.x;
            float height = spriteImage.sprite.bounds.size.y;
            // The size follows the sprite's bounds in world units times 100, so a sprite 0.64 by
            // 0.32 units gets a 64 by 32 box.
            spriteImage.rectTransform.sizeDelta = new Vector2(width * 100, height * 100);

            //Set Border
            if (borderImage != null)
            {
                // When visual cues are not "on", the border uses the empty sprite, but it is still
                // tinted with the rarity colour below.
                if (SaveDataManager.Instance.playerSettings.visualCues == "on")
                {
                    borderImage.sprite = rarityBorderSprites[this.item.rarity];
                }
                else
                {
                    borderImage.sprite = rarityBorderSprites["empty"];
                }

                // The tint is saved so that the hover highlight can be undone.
                _currentColor = ItemHelpers.Instance.GetRarityColor(this.item.rarity);
                borderImage.color = _currentColor;

                //Lock
                if (this.item.locked)
                {
                    lockImageObject.SetActive(true);
                }
                else
                {
                    lockImageObject.SetActive(false);
                }
            }

            //Update sprite alignment
            AdjustItemSprite();
        }
        else
        {
            //Sprite
            spriteImage.color = Color.clear;
            //Border
            if (borderImage != null)
            {
                // The item that left keeps its InventoryPosition; only the visuals are reset, and
                // the lock icon and border are reset only when a border image is present.
                lockImageObject.SetActive(false);
                borderImage.sprite = rarityBorderSprites["empty"];
                _currentColor = Color.grey;
                borderImage.color = _currentColor;
            }
        }
    }
    //Adjust sprite position in item slot so it is in the center
    private void AdjustItemSprite()
    {
        //get original sprite
        var originalSprite = spriteImage.sprite;
        // GetPixels needs a readable texture; without one, an error is logged and the sprite keeps
        // its own pivot.
        var texture = originalSprite.texture;
        //check if texture is readable
        if (!texture.isReadable)
        {
            Debug.LogError("Texture is not readable. Please enable 'Read/Write Enabled' in the texture import settings.");
            return;
        }

        //get texture colors for original sprite
        var originalRect = originalSprite.rect;
        // Only the sprite's own rectangle is read, since the texture may hold other sprites.
        // GetPixels returns rows from the bottom up, so index j + i * width addresses column j of
        // row i.
        var pixels = texture.GetPixels((int)originalRect.x, (int)originalRect.y, (int)originalRect.width, (int)originalRect.height);

        //vectors
        var min = new Vector2Int((int)originalRect.width, (int)originalRect.height);
        var max = new Vector2Int(0, 0);
        var center = default(Vector2);

        //iterate pixel rows and cols and find outermost pixels
        for (var i = 0; i < originalRect.height; i++)
        {
            for (var j = 0; j < originalRect.width; j++)
            {
                // Pixels with alpha at or below 0.01 count as empty.
                if (pixels[j + i * (int)originalRect.width].a <= 0.01f)
                {
                    continue;
                }

                if (j < min.x)
                {
                    min.x = j;
                }
                if (j > max.x)
                {
                    max.x = j;
                }
                if (i < min.y)
                {
                    min.y = i;
                }
                if (i > max.y)
                {
                    max.y = i;
                }
            }
        }

        center = new Vector2((min.x + max.x) / 2f, (min.y + max.y) / 2f);
        // The pivot is the centre of the opaque box as a fraction of the rect: a 32 by 32 sprite
        // that is opaque over columns 4 to 19 and every row gives a centre of (11.5, 15.5) and a
        // pivot of about (0.36, 0.48).
        var finalPivot = new Vector2(center.x / originalRect.width, center.y / originalRect.height);
        // A new sprite is built on each call from the same texture and rect; because UpdateItem
        // always starts from item.icon, pivots do not build up over repeated updates.
        var newSprite = Sprite.Create(texture, originalRect, finalPivot, originalSprite.pixelsPerUnit);

        spriteImage.sprite = newSprite;
        // Giving the RectTransform the same pivot puts the point of the image at the opaque box's
        // centre on the slot's anchored position.
        spriteImage.GetComponent<RectTransform>().pivot = finalPivot;
    }
    
    /*
     * HANDLE ITEMS
     */
    public void SellThisItem()
    {
        // Empty or locked slots are not sold.
        if (item == null || item.locked)
        {
            return;
        }
        
        SoundManager.Instance.PlaySound("sell");
        //Money
        MainManager.Instance.AddGold(ItemHelpers.Instance.GetItemSellValue(item));
        //Item
        if (MainManager.Instance.playerItems.Contains(item))
        {
            MainManager.Instance.playerItems.Remove(item);
        }
        // Both lists are checked, so the item is removed whether it came from the inventory or
        // from storage.
        if (MainManager.Instance.storageItems.Contains(item))
        {
            MainManager.Instance.storageItems.Remove(item);
        }
        
        UIEffectManager.Instance.ShowSellEffect(transform.position);
        UpdateItem(null);
    }
    public void TryMoveItemToStorage()
    {
        if (item == null)
        {
            return;
        }
        
        // Nothing moves when storage is already at MainManager.maxStorageSpace or the item is not
        // one of the player's items.
        if (MainManager.Instance.storageItems.Count >= MainManager.maxStorageSpace)
        {
            return;
        }
        
        if (!MainManager.Instance.playerItems.Contains(item))
        {
            return;
        }
        
        MainManager.Instance.playerItems.Remove(item);
        // The position is reset before the item joins storage. uIStorage may be null, in which
        // case only the lists change and no storage slot shows the item.
        item.InventoryPosition = -1;
        MainManager.Instance.storageItems.Add(item);
        uIStorage?.AddNewItem(item);
        UpdateItem(null);
    }
    public void TryDisassembleItem()
    {
        if (item == null || item.locked)
        {
            return;
        }
        
        var disassembleMaterials = ItemHelpers.Instance.DisassembleItem(item);
        
        // A null result means the item cannot be disassembled; the player gets a message and the
        // item stays.
        if (disassembleMaterials == null)
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_DO_THAT", gameObject);
            return;
        }

        SoundManager.Instance.PlaySound("anvil");
        //Remove
        //Add material when dismantled
        if (MainManager.Instance.playerItems.Contains(item))
        {
            MainManager.Instance.playerItems.Remove(item);
        }
        else if (MainManager.Instance.storageItems.Contains(item))
        {
            // Unlike SellThisItem, only one list is changed: storage is checked only when the
            // player list does not hold the item.
            MainManager.Instance.storageItems.Remove(item);
        }
        
        UIEffectManager.Instance.ShowDisassembleEffect(transform.position, disassembleMaterials);

        UpdateItem(null);
    }

    public void TryLockItem()
    {
        if (item == null)
        {
            return;
        }
        
        // Champion items cannot change lock state in either direction, and the same message is
        // shown whether they are locked or not.
        if (ItemHelpers.Instance.IsChampionItem(item))
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CHAMPION_ITEM_CANNOT_UNLOCK", gameObject);
            return;
        }

        item.locked = !item.locked;
        // Re-rendering shows or hides the lock icon, and unless keepID is set it also writes this
        // slot's id into InventoryPosition again.
        UpdateItem(item);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // --- FUNCTIONS PC ---
        #region ChooseItem
        //for items in storage selected with right mouse button, try move to storage
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            //if inventory -> storage (PC with storage click)
            if (!keepID && Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["PlaceStorageKey"]))
            {
                // Moving to storage needs the storage key held and keepID off; otherwise a
                // right-click sells the item, unless the autosell setting is "off".
                TryMoveItemToStorage();
            }
            else
            { 
                if (SaveDataManager.Instance.playerSettings.autosell == "off")
                {
                    return;
                }
                
                SellThisItem();
            }

            // A right-click never reaches the pick-up and swap logic below.
            return;
        }

        //for items selected with left mouse button
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            //if hold lockkey over item
            if (Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["LockKey"]))
            {
                // Left-click checks run in a fixed order: lock key, storage cursors, forge key,
                // then forge cursors, and the first that applies ends the click.
                TryLockItem();
                return;
            }
            else
            {
                if (StorageManager.Instance != null)
                {
                    if (StorageManager.Instance.IsSellingCursor())
                    {
                        SellThisItem();
                        return;
                    }
                    else
                    {
                        if (StorageManager.Instance.IsDisassemblingCursor())
                        {
                            TryDisassembleItem();
                            return;
                        }
                    }
                }

                if (ForgeManager.Instance != null)
                {
                    // Holding the forge key always ends the click; the slot is emptied only when
                    // the forge accepted the item.
                    if (Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["PlaceForgeKey"]))
                    {
                        //if try overwriting -> then fail
                        if (ForgeManager.Instance.SetItemAsIngredient(item))
                        {
                            //if succeeded remove from slot
                            UpdateItem(null);
                        }
                        return;
                    }
                    else
                    {
                        if (ForgeManager.Instance.IsSellingCursor())
                        {
                            SellThisItem();
                            return;
                        }
                        else
                        {
                            if (ForgeManager.Instance.IsDisassemblingCursor())
                            {
                                //Logic for Disassembly
                                if (item == null || item.locked)
                                {
                                    return;
                                }

                                // Same flow as TryDisassembleItem, but through ForgeManager's own
                                // DisassembleItem.
                                var disassembleMaterials = ForgeManager.Instance.DisassembleItem(item);
        
                                if (disassembleMaterials == null)
                                {
                                    InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_DO_THAT", gameObject);
                                    return;
                                }

                                SoundManager.Instance.PlaySound("anvil");
                                //Remove
                                //Add material when dismantled
                                if (MainManager.Instance.playerItems.Contains(item))
                                {
                                    MainManager.Instance.playerItems.Remove(item);
                                }
                                else
                                {
                                    if (MainManager.Instance.storageItems.Contains(item))
                                    {
                                        MainManager.Instance.storageItems.Remove(item);
                                    }
                                }

                                UIEffectManager.Instance.ShowDisassembleEffect(transform.position, disassembleMaterials);

                                UpdateItem(null);
                                return;
                            }
                        }
                    }
                }
            }
        }
        
        // Left clicks that no check above handled, and other buttons such as the middle one,
        // continue from here.
        if(MainManager.CurrentControlScheme == EControlScheme.Touch)
        {
            if (CursorManager.Instance.CurrentCursorType == CursorManager.CursorType.Lock)
            {
                TryLockItem();
                return;
            }
        }
        
        // --- FUNCTIONS ALL ---
        //for items for players to use, try to equip them
        if (item != null)
        {
            SoundManager.Instance.PlaySound("equip", true);

            //check if there already is an item selected
            if (selectedItem.item != null)
            {
                //Change location of items
                AdjustItemLocation(selectedItem.item);
 
                // The held item is looked up in the player list, then in storage; because it is
                // the same instance, newItem is the held item, or null if neither list contains
                // it.
                Item newItem = MainManager.Instance.playerItems.Find(item => item == selectedItem.item);
                if (newItem == null)
                {
                    newItem = MainManager.Instance.storageItems.Find(item => item == selectedItem.item);
                }

                // Swap: the holder takes this slot's item and the slot takes the held one, so a
                // slot with A while B is held ends up with B, and A is held.
                selectedItem.UpdateItem(item);
                UpdateItem(newItem);
            }
            //for the first item pressed
            else
            {
                // With nothing held, the item goes to the holder, which sets its position to -1,
                // and the slot empties.
                selectedItem.UpdateItem(item);
                UpdateItem(null);
            }
        }
        else //put item in empty slot
        {
            //if there is an item selected
            if (selectedItem.item != null)
            {
                SoundManager.Instance.PlaySound("equip", true);

                // A held item that came from storage joins the player list before it is placed.
                AdjustItemLocation(selectedItem.item);

                // The slot takes the item before the holder is cleared; clearing first would make
                // selectedItem.item null here.
                UpdateItem(selectedItem.item);
                selectedItem.UpdateItem(null);
            }
        }
        #endregion        
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        //hovering item show tooltip
        if (item != null)
        {
            tooltip.GenerateTooltip(item, false, true);
        }
        
        //border fade
        if (borderImage != null)
        {
            // The highlight raises brightness and lowers saturation by 0.25 each in HSV, clamped
            // to 0..1, and keeps alpha: grey (0.5, 0.5, 0.5) becomes (0.75, 0.75, 0.75).
            Color.RGBToHSV(borderImage.color, out var h, out var s, out var v);
            v = Mathf.Clamp01(v + 0.25f);

            s = Mathf.Clamp01(s - 0.25f);

            var highlightColor = Color.HSVToRGB(h, s, v);
            highlightColor.a = borderImage.color.a;
            borderImage.color = highlightColor;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // The shared tooltip is hidden on every exit, even from an empty slot.
        tooltip.gameObject.SetActive(false);
        
        //border fade
        if (borderImage != null)
        {
            // Restoring the saved tint means repeated enters and exits do not keep raising the
            // brightness.
            borderImage.color = _currentColor;
        }
    }

    public void UpdateTooltip()
    {
        // Used when the content changes without the pointer moving, so the tooltip shows the
        // current item or is hidden.
        if (item != null)
        {
            tooltip.GenerateTooltip(item, false, true);
        }
        else
        {
            tooltip.gameObject.SetActive(false);
        }
    }

    #region HelperFunctions

    private void AdjustItemLocation(Item item)
    {
        // No Swapping in Forge
        if (keepID)
        {
            return;
        }
        
        // Only a storage item changes lists: it is added to the player list and then removed from
        // storage, and an item the player already has is left alone.
        if (MainManager.Instance.storageItems.Contains(item))
        {
            MainManager.Instance.playerItems.Add(item);
            MainManager.Instance.storageItems.Remove(item);
        }
    }

    #endregion
}
