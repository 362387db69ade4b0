/*
 * Drives the sell icon button. A click sells the selected item or retires the selected dwarf
 * through InventoryManager; when neither is selected, it calls InventoryManager.SellButton. On
 * touch controls it outlines itself while the cursor is in sell mode, following CursorManager's
 * change event from OnEnable until OnDisable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class SellButton : IconButton
{
    public TooltipInfo tooltipInfo;
    private UIItem     selectedItem;
    private UIDwarf    selectedDwarf;

    private UISymbol _uiSymbol;

    protected override void Awake()
    {
        // Skipped outside play mode, so the scene lookups happen only in a running game.
        if (!Application.isPlaying) return;
        
        selectedItem = GameObject.Find("SelectedItem").GetComponent<UIItem>();
        selectedDwarf = GameObject.Find("SelectedDwarf").GetComponentInChildren<UIDwarf>();

        _uiSymbol = GetComponent<UISymbol>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (!Application.isPlaying) return;

        CursorManager.OnCursorChanged += OnCursorChanged;
        // Called once on enable, so the outline matches the cursor even if the cursor changed
        // while the button was disabled.
        OnCursorChanged(CursorManager.Instance.CurrentCursorType);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (!Application.isPlaying) return;
        
        CursorManager.OnCursorChanged -= OnCursorChanged;
    }

    private void OnCursorChanged(CursorManager.CursorType type)
    {
        SetOutlineDependingOnCursorState(_uiSymbol, CursorManager.Instance.CurrentCursorType, CursorManager.CursorType.Sell);
    }

    protected override void CreateTooltipText()
    {
        string section = "Battle Preparation";
        // On gamepad, both tooltip lines come from the "Switch" section.
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            section = "Switch";
        }

        _tooltipText = LocalizationManager.Instance.GetLocalizedString(section, "sell description") + "\n";
        _tooltipText += LocalizationManager.Instance.GetLocalizedString(section, "retire description");
    }

    public override void SymbolClicked()
    {
        // During the tutorial, a click with an item selected does nothing; otherwise the tutorial
        // is told the button was clicked.
        if (MainManager.Instance.IsTutorial())
        {
            // block sell slot on item selection
            if (selectedItem.item != null)
            {
                return;
            }

            TutorialManagerInventory.Instance.ButtonClicked("sell");
        }

        // Hover state and tooltip are reset before any action.
        _isHovering = false;
        tooltipInfo.gameObject.SetActive(false);
        _hoverTime = 0;

        // manage selling of items
        if (selectedItem.item != null)
        {
            if (selectedItem.item.locked == true)
            {
                return;
            }
            InventoryManager.Instance.SellItem(selectedItem.item);
            // UI update
            selectedItem.UpdateItem(null);

            return;
        }
        // manage retirement of dwarfs
        else if (selectedDwarf.dwarf != null)
        {
            // The dwarf slot is cleared only when RetireDwarf returns true.
            if (InventoryManager.Instance.RetireDwarf(selectedDwarf.dwarf))
            {
                selectedDwarf.UpdateDwarf(null);
            }
            return;
        }

        // If nothing is dragged, sell all
        InventoryManager.Instance.SellButton();
    }

    /// <summary>
    /// Returns true only when the scheme is Touch, the symbol exists and the cursor types match,
    /// which gives a yellow active outline. A mismatch gives a white inactive outline, and other
    /// schemes leave the outline untouched.
    /// </summary>
    public static bool SetOutlineDependingOnCursorState(UISymbol uiSymbol, CursorManager.CursorType current, CursorManager.CursorType expected)
    {
        if (MainManager.CurrentControlScheme != Common.EControlScheme.Touch) return false;

        if (uiSymbol == null) return false;

        if (current == expected)
        {
            uiSymbol.SetOutlineColor(Color.yellow);
            uiSymbol.SetOutlineActive();
            return true;
        }
        else
        {
            uiSymbol.SetOutlineColor(Color.white);
            uiSymbol.SetOutlineInactive();
            return false;
        }
    }
}
