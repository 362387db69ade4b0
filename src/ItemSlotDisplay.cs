/*
 * A UI slot for one equipped item. It colours itself by the item's rarity, brightens on hover, and
 * shows a tooltip. It raises OnUnequipItem on a pointer click, on a symbol press, or on release of
 * the secondary action while selected. Callers must feed it through UpdateDisplay or SetEmpty,
 * because those methods set the stored item and dwarf that every handler reads. A static list of
 * enabled slots is kept in OnEnable and OnDisable, and left/right gamepad navigation searches only
 * that list.
 */
using System;
using System.Collections.Generic;
using Common.UI;
using OPS.AntiCheat;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemSlotDisplay : RewiredSelectable, IPointerClickHandler
{
    public Image borderImage;
    public Image itemImage;
    public Sprite itemSprite;
    
    public event EventHandler OnUnequipItem;

    private TooltipItem _tooltip;
    private Item _item;

    private Dwarf _dwarf;

    /// <summary>
    /// Colour to restore after the hover highlight. It is grey for an empty slot and the rarity
    /// colour otherwise.
    /// </summary>
    private Color _currentColor = Color.grey;
    
    /// <summary>
    /// Shared by every slot. It holds only enabled instances and is the candidate set for
    /// horizontal navigation between slots.
    /// </summary>
    private static List<ItemSlotDisplay> _activeInstances = new List<ItemSlotDisplay>();
    public static List<ItemSlotDisplay> ActiveInstances => _activeInstances;

    [SerializeField]
    private UIDwarf _uiDwarf;
    /// <summary>
    /// Press state passed by ref to CheckActionUp. It is reset on disable and on pointer exit, so
    /// no press state carries over into a later selection.
    /// </summary>
    private bool _secondaryPressed;

    public Item Item
    {
        get => _item;
    }
    
    protected override void Awake()
    {
        // Awake can run outside play mode, and the singleton lookup below is only done while the
        // game is running.
        if (!Application.isPlaying)
        {
            return;
        }

        _tooltip = PersistentSingleton<FindableManager>.Singleton.GetFindable<TooltipItem>();
        itemImage.sprite = itemSprite;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // OnEnable can run more than once, and the Contains check keeps the shared list free of
        // duplicates.
        if (_activeInstances.Contains(this))
        {
            return;
        }

        _activeInstances.Add(this);
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        _secondaryPressed = false;
        
        if (!_activeInstances.Contains(this))
        {
            return;
        }

        _activeInstances.Remove(this);
    }
    
    /// <summary>
    /// The slot is interactable only when both item and dwarf are non-null. An item with a null
    /// dwarf still shows its rarity colour but cannot be selected.
    /// </summary>
    public void UpdateDisplay(Item item, Dwarf dwarf)
    {
        _item = item;
        _dwarf = dwarf;

        if (item == null)
        {
            _currentColor = Color.grey;
        }
        else
        {
            _currentColor = ItemHelpers.Instance.GetRarityColor(item.rarity);
        }
        
        borderImage.color = _currentColor;
        itemImage.color = _currentColor;

        interactable = (item != null && dwarf != null);
    }
    
    /// <summary>
    /// Unlike UpdateDisplay(null, ...), which tints the item image grey, this hides the item image
    /// with a fully transparent colour and leaves only the grey border.
    /// </summary>
    public void SetEmpty()
    {
        _currentColor = Color.grey;
        
        borderImage.color = Color.grey;
        itemImage.color = Color.clear;
        
        _item = null;
        _dwarf = null;

        interactable = false;
    }
    
    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (_item == null)
        {
            return;
        }

        // Details are turned off whenever a TavernManager instance exists.
        bool showDetails = true;
        if (TavernManager.Instance != null)
        {
            showDetails = false;
        }

        // The highlight is made in HSV space. For example, V 0.8 becomes 1.0 (1.05 clamped) and S
        // 0.6 becomes 0.35, while the alpha is kept from the border.
        Color.RGBToHSV(borderImage.color, out var H, out var S, out var V);

        V = Mathf.Clamp01(V + 0.25f);
        S = Mathf.Clamp01(S - 0.25f);
        
        Color highlightColor = Color.HSVToRGB(H, S, V);
        highlightColor.a = borderImage.color.a;
        
        borderImage.color = highlightColor;
        itemImage.color = highlightColor;
        
        _tooltip.GenerateTooltip(_item, false, false, DwarfHelpers.Instance.GetItemSetCount(_dwarf, _item), showDetails);
    }
    
    public override void OnPointerExit(PointerEventData eventData)
    {
        // The tooltip is hidden even for an empty slot, before the null check.
        _tooltip.gameObject.SetActive(false);
        _secondaryPressed = false;

        if (_item == null)
        {
            return;
        }
        
        // The colour is restored from the cached _currentColor rather than by reversing the HSV
        // shift, so no rounding drift builds up over repeated hovers.
        borderImage.color = _currentColor;
        itemImage.color = _currentColor;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_item == null)
        {
            return;
        }
        
        // The cursor is reset before the event is raised. Any pointer button reaches this path,
        // because the button is not checked.
        if (CursorManager.Instance != null)
        {
            CursorManager.Instance.SetNormalCursor();
        }
        
        OnUnequipItem.Invoke(this, EventArgs.Empty);
    }

    public override Selectable FindSelectableOnUp()
    {
        // When the dwarf panel selects its artifacts itself, null is returned so the default
        // navigation does nothing further.
        if (_uiDwarf.TrySelectArtifacts())
        {
            return null;
        }
        return _uiDwarf;
    }

    public override Selectable FindSelectableOnDown()
    {
        if (InventoryManager.Instance != null)
        {
            // The search runs downward into inventory entries that hold items. It falls back to
            // base navigation when there is no InventoryManager.
            return Utility.SelectableHelper.FindSelectableOfList(this, transform.rotation * (Vector3.down), InventoryManager.Instance.UIInventory.InstantiatedSelectablesWithItem);
        }
        return base.FindSelectableOnDown();
    }

    public override Selectable FindSelectableOnLeft()
    {
        var activeInstances = _activeInstances;

        // The direction is rotated by the slot's own rotation before searching the enabled slots.
        return Utility.SelectableHelper.FindSelectableOfList(this, transform.rotation * (Vector3.left), activeInstances);
    }

    public override Selectable FindSelectableOnRight()
    {
        var activeInstances = _activeInstances;

        return Utility.SelectableHelper.FindSelectableOfList(this, transform.rotation * (Vector3.right), activeInstances);
    }

    public override void SymbolClicked()
    {
        OnUnequipItem?.Invoke(this, EventArgs.Empty);
    }

    protected override void AdditionalButtonsToCheck(Player player)
    {
        // The secondary action is only checked while this slot is the selected one.
        if (currentSelectionState != SelectionState.Selected)
        {
            return;
        }
        
        if (Utility.RewiredHelper.CheckActionUp(player, RewiredConsts.Action.UiSecondaryAction, ref _secondaryPressed))
        {
            OnUnequipItem?.Invoke(this, EventArgs.Empty);
        }
    }
}
