/*
 * Storage-screen sell button. A click forwards to StorageManager.SellButton, which either sells
 * the held item or toggles the sell cursor. While the button is enabled, its outline follows
 * CursorManager.OnCursorChanged to show whether the sell cursor is active.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SellButtonStorage : IconButton
{
    // --------------------------------------------------
    // Editor
    // --------------------------------------------------
    public Texture2D sellCursorTexture;
    [HideInInspector]
    public bool isSellingCursor = false;

    private UISymbol _uiSymbol;

    protected override void Awake()
    {
        base.Awake();
        if (!Application.isPlaying)
        {
            return;
        }
        _uiSymbol = GetComponent<UISymbol>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!Application.isPlaying)
        {
            return;
        }
        // Subscribing here and unsubscribing in OnDisable keeps a disabled button from reacting to
        // cursor changes. The direct call afterwards syncs the outline right away.
        CursorManager.OnCursorChanged += OnCursorChanged;
        OnCursorChanged(CursorManager.Instance.CurrentCursorType);
    }

    protected override void OnDisable() 
    {
        base.OnDisable();
        if (!Application.isPlaying)
        {
            return;
        }
        CursorManager.OnCursorChanged -= OnCursorChanged;
    }

    void OnCursorChanged(CursorManager.CursorType type)
    {
        SellButton.SetOutlineDependingOnCursorState(_uiSymbol, CursorManager.Instance.CurrentCursorType, CursorManager.CursorType.Sell);
    }

    public override void SymbolClicked()
    {
        StorageManager.Instance.SellButton();
    }

    protected override void CreateTooltipText()
    {
        // Keyboard, mouse and touch all use the Battle Preparation text. Only gamepad switches to
        // the Switch table.
        var player = "Battle Preparation";
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            player = "Switch";
        }
        _tooltipText = LocalizationManager.Instance.GetLocalizedString(player, "sell description");
    }
}
