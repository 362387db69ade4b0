/*
 * Forge sell button. Clicking it calls ForgeManager.SellButton. While enabled, it follows cursor
 * changes so its symbol outline shows whether the sell cursor is active. Its tooltip text comes
 * from the Switch localization table under the gamepad scheme and from Battle Preparation
 * otherwise.
 */
using UnityEngine;

public class SellButtonForge : IconButton
{
    private UISymbol _uiSymbol;

    protected override void Awake()
    {
        base.Awake();

        if(!Application.isPlaying)
        {
            return;
        }

        _uiSymbol = GetComponent<UISymbol>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if(!Application.isPlaying)
        {
            return;
        }

        CursorManager.OnCursorChanged += OnCursorChanged;
        // Applies the current cursor state at once on enable, because the event handler otherwise
        // only runs on later cursor changes.
        OnCursorChanged(CursorManager.Instance.CurrentCursorType);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if(!Application.isPlaying)
        {
            return;
        }

        CursorManager.OnCursorChanged -= OnCursorChanged;
    }

    private void OnCursorChanged(CursorManager.CursorType type)
    {
        // Compares CursorManager's current cursor type with the Sell type to set the outline on
        // this button's symbol.
        SellButton.SetOutlineDependingOnCursorState(_uiSymbol, CursorManager.Instance.CurrentCursorType, CursorManager.CursorType.Sell);
    }

    public override void SymbolClicked()
    {
        ForgeManager.Instance.SellButton();
    }

    protected override void CreateTooltipText()
    {
        string tooltipContext = "Battle Preparation";
        if(MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            tooltipContext = "Switch";
        }

        _tooltipText = LocalizationManager.Instance.GetLocalizedString(tooltipContext, "sell description");
    }
}
