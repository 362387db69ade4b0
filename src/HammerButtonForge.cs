/*
 * Forge hammer button that shows the current hammer price, tints its outline by whether the
 * present forge setup is valid, and explains why in its tooltip. Update keeps the displayed price
 * in step with the forge manager. ForgeConfigurationChanged takes a reason key and sets both the
 * outline and the tooltip text. A click runs the hammer action and shows any non-success result as
 * an info message.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Common;

public class HammerButtonForge : IconButton
{
    private TMP_Text _costText;
    private int _hammerCost;
    private UISymbol _uISymbol;

    protected override void Awake()
    {
        if (!Application.isPlaying) return;
        _uISymbol = GetComponent<UISymbol>();
        _costText = GetComponentInChildren<TMP_Text>();
        // _hammerCost is still zero here, so the label shows zero until the first Update reads the
        // manager's price.
        _costText.text = "<color=yellow>" + UIHelpers.NumberToDisplayString(_hammerCost);
    }

    private void Update()
    {
        if (!Application.isPlaying)
            return;

        base.Update();

        // The label is rebuilt only when the price has changed, not on every frame.
        if (_hammerCost != ForgeManager.Instance.hammerCost)
        {
            _hammerCost = ForgeManager.Instance.hammerCost;
            _costText.text = "<color=yellow>" + UIHelpers.NumberToDisplayString(_hammerCost);
        }
    }

    protected override void CreateTooltipText()
    {
        // The default tooltip is the no-item state with a red outline.
        ForgeConfigurationChanged(false, "FORGE_NO_ITEM_PLACED");
    }

    public override void SymbolClicked()
    {
        var result = ForgeManager.Instance.HammerButton(true);
        // Any result containing SUCCESS counts as success; anything else is passed to the player
        // unchanged.
        if (!result.Contains("SUCCESS"))
        {
            InfoMessageManager.Instance.ShowInfoMessage(result, gameObject);
        }
        // The tooltip is hidden after every click, whether or not the action succeeded.
        tooltip.gameObject.SetActive(false);
    }

    public void ForgeConfigurationChanged(bool canForge, string reasonString)
    {
        if (canForge)
        {
            _uISymbol.SetOutlineColor(Color.green);
        }
        else
        {
            _uISymbol.SetOutlineColor(Color.red);
        }
        string tableName = "Battle Preparation";
        // The gamepad table only affects the disassemble and upgrade texts; all other keys are
        // always read from Battle Preparation.
        if (MainManager.CurrentControlScheme == EControlScheme.Gamepad) tableName = "Switch";
        switch (reasonString)
        {
            case "FORGE_DISASSEMBLE_SUCCESS":
                _tooltipText = string.Format(
                    LocalizationManager.Instance.GetLocalizedString(tableName, "FORGE_DISASSEMBLE_SUCCESS"), 
                    ForgeManager.Instance.GetMythrilAmountFromDisassembly());
                break;
            case "FORGE_NOT_ENOUGH_INGREDIENTS":
                _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FORGE_NOT_ENOUGH_INGREDIENTS");
                break;
            case "FORGE_NOT_ENOUGH_GOLD":
                _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FORGE_NOT_ENOUGH_GOLD");
                break;
            case "FORGE_REFORGE_SUCCESS":
                // The reforge text shows the rarity the item can rise to and its chance in whole
                // percent, rounded up: odds of 0.333 give 33.3 and then 34.
                var (newRarity, incrementRarity, ingredientOdds) = ForgeManager.Instance.GetReforgeRarities();

                var incrementRarityString = "<color=" + ItemHelpers.Instance.GetRarityColorHex(incrementRarity) + 
                        ">" + string.Format(LocalizationManager.Instance.GetLocalizedString("Items", incrementRarity)) + "</color>";

                _tooltipText = string.Format(
                    LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "reforge info"),
                    incrementRarityString,
                    Mathf.CeilToInt(ingredientOdds * 100));
                break;
            case "FORGE_UPGRADE_SUCCESS":
                _tooltipText = LocalizationManager.Instance.GetLocalizedString(tableName, "FORGE_UPGRADE_SUCCESS");
                break;
            case "FORGE_WRONG_CONFIGURATION":
                _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FORGE_WRONG_CONFIGURATION");
                break;
            case "FORGE_NO_ITEM_PLACED":
                _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FORGE_NO_ITEM_PLACED");
                break;
            default:
                // Unknown reason keys fall back to a generic cannot-do message.
                _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "INFO_MESSAGE_CANNOT_DO_THAT");
                break;
        }
    }

    public override Selectable FindSelectableOnDown()
    {
        // Moving down jumps to the last selected slot of the forge storage, and falls back to
        // normal navigation when that entry is null.
        var itemToSelect = ForgeManager.Instance.uIInventoryStorage.InstantiatedSelectables[UIInventory.LastSelectedInventorySlotId];
        if (itemToSelect != null) return itemToSelect;

        return base.FindSelectableOnDown();
    }
}
