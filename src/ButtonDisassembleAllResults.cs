using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Results button that disassembles all loot.
/// </summary>
public class ButtonDisassembleAllResults :IconButton {

	public LootLayoutCreator lootLayoutCreator;
    
    // Start is called before the first frame update
    void Start()
    {
		if(!Application.isPlaying) {
            return;
        }

        base.Start();
		// Hidden when there is no loot, the forge hall is locked, or the battle was not an orc battle.
		if(lootLayoutCreator.isLootEmpty || !SaveDataManager.Instance.globalData.unlockedHalls.Contains("forge") || MainManager.Instance.battleType != MainManager.BattleType.Orc) {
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
		_tooltipText = LocalizationManager.Instance.GetLocalizedString(localeID, "DISASSEMBLE_ALL_DESCRIPTION");
	}

    public override void SymbolClicked()
    {
        lootLayoutCreator.DisassembleAllButton();
    }
}
