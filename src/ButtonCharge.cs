/*
 * An icon button that sends a charge order to BattleManager when clicked. In play mode it hides
 * itself on Awake, so it appears only if other code activates it.
 */
using UnityEngine;

public class ButtonCharge : IconButton
{
    protected override void Awake()
    {
        if(!Application.isPlaying)
            return;

        // In play mode the button starts hidden.
        base.gameObject.SetActive(false);
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battlefield", "BUTTON_CHARGE_DESCRIPTION");
    }

    protected override void ShowTooltip()
    {
        ShowTooltipAtPosition(TooltipFollowMouse.TooltipPosition.TopLeft);
    }

    public override void SymbolClicked()
    {
        BattleManager.Instance.ChargeOrder();
    }
}
