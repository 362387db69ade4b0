/*
 * Lock icon on a modifier card: a click locks the parent card, and the tooltip explains locking.
 */
using UnityEngine;

public class IconLockForge : IconButton
{
    private ModifierCard _modifierCard;

    protected override void Awake() {
        if (!Application.isPlaying) return;
        _modifierCard = GetComponentInParent<ModifierCard>();
    }

    protected override void CreateTooltipText()
    {
        string tableName = "Battle Preparation";
        // The table is chosen each time the tooltip is built, so it follows the current control
        // scheme.
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad) tableName = "Switch";

        _tooltipText = LocalizationManager.Instance.GetLocalizedString(tableName, "LOCK_CARD_INFO");
    }

    public override void SymbolClicked()
    {
        _modifierCard.LockCard();
    }
}
