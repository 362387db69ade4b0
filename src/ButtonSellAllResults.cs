using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// Results button that sells all loot.
/// </summary>
public class ButtonSellAllResults : IconButton {

	public LootLayoutCreator lootLayoutCreator;
    
    // Start is called before the first frame update
    void Start()
    {
		if(!Application.isPlaying) {
            return;
        }

        base.Start();
		// Hidden when there is no loot or the battle was not an orc battle.
		if(lootLayoutCreator.isLootEmpty || MainManager.Instance.battleType != MainManager.BattleType.Orc) {
			this.gameObject.SetActive(false);
		}
    }

	protected override void CreateTooltipText()
	{
        string localeID = "Battle Results";
        // Gamepad uses the "Switch" table so the description can name controller buttons.
        if(MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad) {
            localeID = "Switch";
        }
		_tooltipText = LocalizationManager.Instance.GetLocalizedString(localeID, "SELL_ALL_DESCRIPTION");
	}

    public override void SymbolClicked()
    {
        lootLayoutCreator.SellAllButton();
    }
}
