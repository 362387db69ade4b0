/*
 * Storage-screen button that shows the upgrade-all tooltip and, on click, asks the storage panel
 * to upgrade all items.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IconCombineStorage : IconButton
{
    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "UPGRADE_ALL_SYMBOL_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
        StorageManager.Instance.uIStorage.UpgradeAllItems();
    }
}
