/*
 * Retire button in the tavern. It outlines itself according to whether CursorManager shows the
 * Sell cursor, and listens to the static cursor event only while enabled. On click it hides its
 * tooltip and calls TavernManager.SellButtonClicked.
 */
using UnityEngine;

public class ButtonRetireTavern : IconButton
{
    private UISymbol _uiSymbol;

    protected override void Awake()
    {
        base.Awake();

        if (!Application.isPlaying)
        { return; }

        _uiSymbol = GetComponent<UISymbol>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (!Application.isPlaying)
        { return; }

        CursorManager.OnCursorChanged += OnCursorChanged;
        OnCursorChanged(CursorManager.Instance.CurrentCursorType);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (!Application.isPlaying)
        { return; }

        CursorManager.OnCursorChanged -= OnCursorChanged;
    }

    private void OnCursorChanged(CursorManager.CursorType type)
    {
        SellButton.SetOutlineDependingOnCursorState(_uiSymbol, CursorManager.Instance.CurrentCursorType, CursorManager.CursorType.Sell);
    }

    protected override void CreateTooltipText()
    {
        // The tooltip comes from the Switch table on gamepad and from the Battle Preparation table
        // otherwise.
        string uiDialog = "Battle Preparation";
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            uiDialog = "Switch";
        }

        _tooltipText = LocalizationManager.Instance.GetLocalizedString(uiDialog, "retire description");
    }

    public override void SymbolClicked()
    {
        // Hover state and tooltip are reset before the click is handled.
        _isHovering = false;
        tooltip.gameObject.SetActive(false);
        _hoverTime = 0;

        TavernManager.Instance.SellButtonClicked();
    }
}
