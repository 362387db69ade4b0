/*
 * Sell icon with two roles. A click first tries to sell the selected rune through RuneCircle. Only
 * when that returns false does it toggle a sell-cursor mode, which a right click also cancels.
 */
using UnityEngine;

public class ButtonSellRunes : IconButton
{
    public Texture2D sellCursorTexture;
    [HideInInspector] public bool isSellingCursor;

    private void Update()
    {
        if (!Application.isPlaying) return;

        base.Update();
        // Mouse button 1 is the right button, and it resets the cursor only while sell mode is on.
        if (Input.GetMouseButtonDown(1) && isSellingCursor)
        {
            isSellingCursor = false;
            CursorManager.Instance.SetNormalCursor();
        }
    }

    public override void SymbolClicked()
    {
        if (RuneCircle.Instance.SellSelectedRune()) return;
        isSellingCursor = !isSellingCursor;
        if (isSellingCursor)
        {
            CursorManager.Instance.SetSellCursor();
            return;
        }
        CursorManager.Instance.SetNormalCursor();
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Runes", "SELL_RUNES_SYMBOL_DESCRIPTION");
    }
}
