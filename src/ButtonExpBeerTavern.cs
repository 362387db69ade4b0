/*
 * Beer button in the tavern that toggles TavernManager's beer cursor mode with its fixed amount,
 * beerExp. While enabled, it updates its outline on each cursor change.
 */
using UnityEngine;

public class ButtonExpBeerTavern : IconButton
{
    public int beerExp = 1;
    [HideInInspector]
    public bool isBeerCursor;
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

        // The button subscribes to the static event and applies the current cursor at once, so it
        // starts in the right state if beer mode is already on; OnDisable unsubscribes.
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
        if (SellButton.SetOutlineDependingOnCursorState(_uiSymbol, CursorManager.Instance.CurrentCursorType, CursorManager.CursorType.Beer))
        {
            // When the Beer-cursor outline applies, it is kept only if this button's beerExp is
            // the amount in use. Otherwise it is applied again as for the Normal cursor, so of two
            // beer buttons only the active one keeps it.
            if (TavernManager.Instance.LevelsFromBeer == beerExp) return;

            SellButton.SetOutlineDependingOnCursorState(_uiSymbol, CursorManager.CursorType.Normal, CursorManager.CursorType.Beer);
        }
    }

    protected override void CreateTooltipText()
    {
        string uiDialog = "Battle Preparation";
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            uiDialog = "Switch";
        }

        _tooltipText = LocalizationManager.Instance.GetLocalizedString(uiDialog, "EXP_BEER_INFO_" + beerExp);
    }

    public override void SymbolClicked()
    {
        _isHovering = false;
        tooltip.gameObject.SetActive(false);
        _hoverTime = 0;

        TavernManager.Instance.BeerButtonClicked(beerExp);
    }
}
