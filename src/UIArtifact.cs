/*
 * Shows one artifact slot of a dwarf and moves artifacts between that slot, the item held in the
 * shared SelectedItem display, and MainManager's playerItems list. Clicks, drags, drops, the
 * gamepad secondary action and SymbolClicked all end in OnPointerClick. It checks that no dwarf is
 * held, the slot has a dwarf, and any held item is an allowed artifact. It then swaps, picks up or
 * places the artifact and refreshes dwarfSlot. A static list of enabled slots backs left and right
 * gamepad navigation.
 */
using System.Collections.Generic;
using System.Linq;
using Platforms.Ui.Radial;
using Platforms.Ui.TouchNavigation;
using Rewired;
using Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIArtifact : Common.UI.RewiredSelectable, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IDropHandler
{
    /// <summary>
    /// The dwarf display this slot belongs to; without a dwarf there, clicks and equips are
    /// refused.
    /// </summary>
    public UIDwarf dwarfSlot;
    /// <summary>
    /// Joined to 'Artifact' to form the key into the dwarf's items; for example, slotID 2 reads and
    /// writes 'Artifact2'.
    /// </summary>
    public int slotID;

    /// <summary>
    /// What the slot shows; set through UpdateItem.
    /// </summary>
    public Item item;

    public Image borderImage;

    private Image spriteImage;
    /// <summary>
    /// Shared displays found by name in Awake, holding the item or dwarf the player currently
    /// carries.
    /// </summary>
    private UIItem selectedItem;
    private UIDwarf selectedDwarf;
    private TooltipItem tooltip;
    /// <summary>
    /// Shared by every slot: OnEnable adds a slot and OnDisable removes it, so the list holds only
    /// enabled slots.
    /// </summary>
    private static List<UIArtifact> _activeInstances = new List<UIArtifact>();

    /// <summary>
    /// The rarity border colour, kept so OnPointerExit can undo the hover brightening.
    /// </summary>
    private Color _currentColor = Color.white;

    public static List<UIArtifact> ActiveInstances => _activeInstances;

    /// <summary>
    /// Each access builds a new filtered list from the enabled slots.
    /// </summary>
    public static List<UIArtifact> InstancesWithDwarf => _activeInstances.Where(ui => ui.dwarfSlot.dwarf != null).ToList();
    public static List<UIArtifact> InstancesWithDwarfAndArtifact => _activeInstances.Where(ui => ui.dwarfSlot.dwarf != null && ui.item != null).ToList();
    public int InventorySwapPosition => slotID;

    public Item HeldItemToSwap()
    {
        return item;
    }

    /// <summary>
    /// Selectable code can run in the editor, so the scene lookups happen only in play mode.
    /// GameObjects named SelectedItem and SelectedDwarf must exist. UpdateItem(null) starts the
    /// slot empty.
    /// </summary>
    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        spriteImage = GetComponent<Image>();
        selectedItem = GameObject.Find("SelectedItem").GetComponent<UIItem>();
        selectedDwarf = GameObject.Find("SelectedDwarf").GetComponentInChildren<UIDwarf>();
        tooltip = FindableManager.Singleton.GetFindable<TooltipItem>();
        UpdateItem(null);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (_activeInstances.Contains(this))
        {
            return;
        }
        _activeInstances.Add(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Clears the secondary-action flag so no half-tracked press carries over when the slot is
        // enabled again.
        _secondaryPressed = false;
        if (!_activeInstances.Contains(this))
        {
            return;
        }
        _activeInstances.Remove(this);
    }

    public void UpdateItem(Item item)
    {
        this.item = item;

        // A slot with neither a dwarf nor an item cannot be selected.
        this.interactable = this.item != null || this.dwarfSlot.dwarf != null;

        if (dwarfSlot.dwarf != null)
        {
            if (this.item != null)
            {
                spriteImage.color = Color.white;
                spriteImage.sprite = this.item.icon;
                float width = spriteImage.sprite.bounds.size.x;
                float height = spriteImage.sprite.bounds.size.y;
                // Sprite bounds are in world units, so multiplying by 100 gives pixels for a
                // sprite at 100 pixels per unit. For example, a 64 pixel icon has bounds of 0.64
                // and gets a size of 64 by 64.
                spriteImage.rectTransform.sizeDelta = new Vector2(width * 100, height * 100);
                _currentColor = ItemHelpers.Instance.GetRarityColor(this.item.rarity);
                borderImage.color = _currentColor;
            }
            else
            {
                spriteImage.color = Color.clear;
                _currentColor = Color.white;
                borderImage.color = _currentColor;
            }
        }
        else
        {
            // Without a dwarf only the icon is hidden; the border keeps its last colour.
            spriteImage.color = Color.clear;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks are ignored while a touch long press is active.
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Touch && TouchController.Instance != null && TouchController.Instance.LongPressActive)
        {
            return;
        }

        // If you have a dwarf selected, you cannot interact with the slot
        if (selectedDwarf.dwarf != null)
        {
            return;
        }

        // Don't react if there is no dwarf in the slot
        if (dwarfSlot.dwarf == null)
        {
            return;
        }

        // On right-click, return item to inventory
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            dwarfSlot.ReturnItemToInventory("Artifact" + slotID);
            return;
        }

        // A selected item must be an artifact
        if (selectedItem.item != null)
        {
            if (selectedItem.item.type != "Artifact")
            {
                return;
            }

            // Unique items cannot equip twice
            if (selectedItem.item.description.Contains("UNIQUE"))
            {
                // For slotID 1 this reads Artifact2, and for any other slotID Artifact1. With
                // slots 1 and 2, the unique check therefore looks at the dwarf's other artifact
                // slot and refuses a second artifact with the same title there.
                var currentArtifactName = "Artifact1";
                if (slotID == 1)
                {
                    currentArtifactName = "Artifact2";
                }

                if (dwarfSlot.dwarf.items[currentArtifactName] != null)
                {
                    if (dwarfSlot.dwarf.items[currentArtifactName].title == selectedItem.item.title)
                    {
                       InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_ARTIFACT_UNIQUE", gameObject);
                        return;
                    }
                }
            }
        }

        // Reset the cursor
        if(CursorManager.Instance != null)
        {
            CursorManager.Instance.SetNormalCursor();
        }

        // Plays whenever the guards pass, also when the slot and the hand are both empty and
        // nothing changes.
        SoundManager.Instance.PlaySound("equip", true, 0.8f, 1.2f);

        if (this.item != null)
        {
            if (selectedItem.item != null)
            {
                // Exchange what you are holding with the artifact
                var itemInstance = MainManager.Instance.playerItems.Find(item => item == selectedItem.item);
                MainManager.Instance.playerItems.Remove(selectedItem.item);
                selectedItem.UpdateItem(this.item);
                MainManager.Instance.playerItems.Add(this.item);
                dwarfSlot.dwarf.items["Artifact" + slotID] = itemInstance;
            }
            else
            {
                // Remove the artifact and put it in your hand
                selectedItem.UpdateItem(this.item);
                // A picked-up artifact joins playerItems while it is held.
                MainManager.Instance.playerItems.Add(this.item);
                dwarfSlot.dwarf.items["Artifact" + slotID] = null;
            }
        }
        else
        {
            if (selectedItem.item != null)
            {
                // Put the artifact in the dwarf's slot
                dwarfSlot.dwarf.items["Artifact" + slotID] = selectedItem.item;
                MainManager.Instance.playerItems.Remove(selectedItem.item);
                selectedItem.UpdateItem(null);
            }
        }

        // Changes to the components have to be made to the UI as well as to the data representation
        dwarfSlot.UpdateDwarf(dwarfSlot.dwarf);
    }

    /// <summary>
    /// Equips itemToEquip directly, without touching the held item, once the click guards pass. Any
    /// artifact already in the slot goes back to playerItems, and the new one leaves that list.
    /// Returns false with no change for null or a failed guard.
    /// </summary>
    public bool TryEquipArtefact(Item itemToEquip)
    {
        if (!IsEquipLegal())
        {
            return false;
        }

        if (itemToEquip != null)
        {
            // An artifact already in the slot goes back to the player's items
            if (dwarfSlot.dwarf.items["Artifact" + slotID] != null)
            {
                MainManager.Instance.playerItems.Add(dwarfSlot.dwarf.items["Artifact" + slotID]);
            }
            dwarfSlot.dwarf.items["Artifact" + slotID] = itemToEquip;
            MainManager.Instance.playerItems.Remove(itemToEquip);
            dwarfSlot.UpdateDwarf(dwarfSlot.dwarf);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Repeats the click guards without the touch long-press check. A failed uniqueness check also
    /// shows the info message.
    /// </summary>
    private bool IsEquipLegal()
    {
        // If you have a dwarf selected, you cannot interact with the slot
        if (selectedDwarf.dwarf != null)
        {
            return false;
        }

        // Don't react if there is no dwarf in the slot
        if (dwarfSlot.dwarf == null)
        {
            return false;
        }

        // A selected item must be an artifact
        if (selectedItem.item != null)
        {
            if (selectedItem.item.type != "Artifact")
            {
                return false;
            }

            // Unique items cannot equip twice
            if (selectedItem.item.description.Contains("UNIQUE"))
            {
                var currentArtifactName = "Artifact1";
                if (slotID == 1)
                {
                    currentArtifactName = "Artifact2";
                }

                if (dwarfSlot.dwarf.items[currentArtifactName] != null)
                {
                    if (dwarfSlot.dwarf.items[currentArtifactName].title == selectedItem.item.title)
                    {
                        InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_ARTIFACT_UNIQUE", gameObject);
                        return false;
                    }
                }
            }
        }

        return true;
    }

    // On hover over we show a tooltip
    public override void OnPointerEnter(PointerEventData eventData)
    {
        // On touch without a long press, touching only selects the slot and shows no tooltip.
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Touch && TouchController.Instance != null && !TouchController.Instance.LongPressActive)
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
            return;
        }
        if (item != null)
        {
            tooltip.GenerateTooltip(item);
            // Brightens the border in HSV: V rises and S falls by 0.25, each clamped to 0..1, and
            // alpha is kept. For example, V 0.9 and S 0.6 become 1.0 and 0.35.
            Color.RGBToHSV(borderImage.color, out var H, out var S, out var V);
            V = Mathf.Clamp01(V + 0.25f);
            S = Mathf.Clamp01(S - 0.25f);
            var borderColor = Color.HSVToRGB(H, S, V);
            borderColor.a = borderImage.color.a;
            borderImage.color = borderColor;
        }
    }

    // Disable the tooltip when not hovering them
    public override void OnPointerExit(PointerEventData eventData)
    {
        tooltip.gameObject.SetActive(false);
        // Only a filled slot was brightened on enter, so only a filled slot is restored.
        if (item != null)
        {
            borderImage.color = _currentColor;
        }
    }

    public override void SymbolClicked()
    {
        // A new PointerEventData has the Left button, so this acts as a left click.
        OnPointerClick(new PointerEventData(EventSystem.current));
    }

    private bool _secondaryPressed;

    protected override void AdditionalButtonsToCheck(Player player)
    {
        // Only the selected slot responds to the secondary action.
        if (currentSelectionState != SelectionState.Selected)
        {
            return;
        }
        // The flag is passed by reference so the helper can track the press. On release the slot
        // gets a right click, which returns its artifact to the inventory.
        if (RewiredHelper.CheckActionUp(player, RewiredConsts.Action.UiSecondaryAction, ref _secondaryPressed))
        {
            OnPointerClick(new PointerEventData(EventSystem.current){button = PointerEventData.InputButton.Right});
        }
    }


    public override Selectable FindSelectableOnUp()
    {
        if (!Application.isPlaying)
        {
            return base.FindSelectableOnUp();
        }

        // While an item is held, navigation upward is blocked.
        if (selectedItem.item != null)
        {
            return null;
        }
        else
        {
            return base.FindSelectableOnUp();
        }
    }

    public override Selectable FindSelectableOnLeft()
    {
        // When an item is held, left and right reach any slot with a dwarf; otherwise they reach
        // only slots that hold both a dwarf and an artifact.
        return SelectableHelper.FindSelectableOfList(this, transform.rotation * Vector3.left, selectedItem.item != null ? InstancesWithDwarf : InstancesWithDwarfAndArtifact);
    }

    public override Selectable FindSelectableOnRight()
    {
        return SelectableHelper.FindSelectableOfList(this, transform.rotation * Vector3.right, selectedItem.item != null ? InstancesWithDwarf : InstancesWithDwarfAndArtifact);
    }

    public override Selectable FindSelectableOnDown()
    {
        if (!Application.isPlaying)
        {
            return base.FindSelectableOnDown();
        }

        // When an item is held, down searches all selectables plus the dwarf's item slot displays.
        // With nothing held, down goes to inventory items that hold an item unless
        // CheckEquipmentSlots(slotID <= 1) is true, in which case it returns null.
        if (selectedItem.item != null)
        {
            return SelectableHelper.FindSelectableOfList(this, transform.rotation * Vector3.down, s_Selectables, UIDwarf.ItemSlotDisplaySelectables);
        }
        else if (!dwarfSlot.CheckEquipmentSlots(slotID <= 1))
        {
            if (InventoryManager.Instance != null)
            {
                return SelectableHelper.FindSelectableOfList<TargetAreaUIItem>(this, transform.rotation * Vector3.down, InventoryManager.Instance.UIInventory.InstantiatedSelectablesWithItem);
            }
            else
            {
                return base.FindSelectableOnDown();
            }
        }

        return null;
    }

    /// <summary>
    /// Empty, but Unity sends begin and end drag events only to objects that have an IDragHandler.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Starting a drag acts as a click, so dragging from a filled slot with an empty hand picks the
    /// artifact up.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (CursorManager.Instance != null)
        {
            CursorManager.Instance.CurrentCursorType = CursorManager.CursorType.Normal;
        }
        if (TouchController.Instance != null && MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
        {
            if (TouchController.Instance.LongPressActive)
            {
                return;
            }
            TouchController.Instance.SetTouchType(TouchType.Drag);
        }
        // The drop flag is reset whenever a touch controller exists.
        if (TouchController.Instance != null)
        {
            TouchController.Instance.Dropped = false;
        }
        OnPointerClick(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (TouchController.Instance != null && MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
        {
            if (!TouchController.Instance.DragActive)
            {
                return;
            }
        }
        // Example: an artifact is dragged off and released with no drop. Begin-drag picked it up,
        // so the hand is full and the inner click is skipped, and the final click puts the
        // artifact back. After a drop on a filled slot, only the final click runs and places the
        // swapped-out artifact here.
        if (TouchController.Instance == null || !TouchController.Instance.Dropped)
        {
            if (selectedItem.item == null && selectedDwarf.dwarf == null)
            {
                OnPointerClick(eventData);
            }
        }
        OnPointerClick(eventData);
    }

    /// <summary>
    /// Unity calls OnDrop on the target before OnEndDrag on the source, so setting Dropped here
    /// stops the source's extra click. The click here places or swaps the held artifact.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        if (TouchController.Instance != null && MainManager.CurrentControlScheme == Common.EControlScheme.Touch)
        {
            if (!TouchController.Instance.DragActive)
            {
                return;
            }

            TouchController.Instance.Dropped = true;
        }
        OnPointerClick(eventData);
    }
}
