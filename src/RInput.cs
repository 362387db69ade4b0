/// <summary>
/// Rewired action ids of the storage and item-slot controls; each value is the id of the
/// matching action in RewiredConsts.Action.
/// </summary>
public enum RInput
{
    CANCEL = RewiredConsts.Action.UiCancel,
    SELL_DISMANTLE = RewiredConsts.Action.UiSell,
    // Moving an item to storage is the secondary action (the slots pass 14 for the same quick swap).
    MOVE_ITEM = RewiredConsts.Action.UiSecondaryAction,
    LOCK_ITEM = RewiredConsts.Action.ToggleLockItem,
    // Applying a sort to all pages uses the button that places items in storage, as the keyboard
    // does with PlaceStorageKey.
    APPLY_TO_ALL = RewiredConsts.Action.UiSecondaryAction
}
