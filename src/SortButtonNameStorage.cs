/*
 * Sort-by-name button for storage. A click sorts and passes true only under gamepad control, and a
 * long press passes true. When the button is selected on a gamepad, a short APPLY_TO_ALL press
 * sorts and passes false. The tooltip adds an apply-to-all hint for the current control scheme.
 * For keyboard, that hint has the PlaceStorageKey binding formatted in, wrapped in the key colour.
 */
using System;
using Rewired;
using Steamworks;

public class SortButtonNameStorage : IconButton
{
    private bool _shortPressPressed;
    private float _shortPressPressedTime;

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "STORAGE_SORT_NAME_DESCRIPTION");
        switch (MainManager.CurrentControlScheme)
        {
            case Common.EControlScheme.Gamepad:
                _tooltipText += "\n" + LocalizationManager.Instance.GetLocalizedString("Switch", "APPLY_TO_ALL_STORAGE_INFO");
                break;
            case Common.EControlScheme.Touch:
                _tooltipText += "\n" + LocalizationManager.Instance.GetLocalizedString("Mobile", "APPLY_TO_ALL_STORAGE_INFO");
                break;
            default:
                _tooltipText += "\n" + String.Format(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "APPLY_TO_ALL_STORAGE_INFO"), UIHelpers.keyColorString + SaveDataManager.Instance.playerSettings.keybindings["PlaceStorageKey"] + "</color>");
                break;
        }
    }

    protected override void AdditionalButtonsToCheck(Player player)
    {
        // Only the selected button reacts, so one APPLY_TO_ALL press does not run every sort
        // button sharing that action.
        if (currentSelectionState != SelectionState.Selected)
        {
            return;
        }
        // Short press behaviour is requested here. _shortPressPressed and _shortPressPressedTime
        // keep the press state between frames for the helper.
        if (Utility.RewiredHelper.CheckActionUp(player, (int)RInput.APPLY_TO_ALL, ref _shortPressPressed, Common.UI.PressBehaviour.Short, ref _shortPressPressedTime, 0.2f, 0.8f))
        {
            StorageManager.Instance.uIStorage.SortByName(false);
        }
    }

    public override void SymbolClicked()
    {
        // The argument is true only when the current scheme is Gamepad.
        StorageManager.Instance.uIStorage.SortByName(MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad);
    }

    public override void SymbolLongPressed()
    {
        StorageManager.Instance.uIStorage.SortByName(true);
    }
}
