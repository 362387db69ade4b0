/*
 * Button that lowers MainManager's raidLevel by one and rebuilds the boss panel. It stays active
 * only in playtest builds or in Free black market mode, and joystick buttons 3, 4 and 5 trigger it
 * as well.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using OPS.AntiCheat.Field;

public class IconResetRaid : IconButton
{
    public BossPanel bossPanel;
    public GameObject buttonObject;
    public GameObject victoryObject;

    protected override void Awake() {
        if(!Application.isPlaying) {
            return;
        }

        if(!MainManager.IS_PLAYTEST && MainManager.Instance.blackMarketMode != MainManager.BlackMarketMode.Free) {
            this.gameObject.SetActive(false);
        }
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = "";
    }

    public override void SymbolClicked()
    {
        // raidLevel is never lowered below zero here.
        if(MainManager.Instance.raidLevel > 0) {
            MainManager.Instance.raidLevel -= 1;
            // BossPanel deactivates itself when no raid is available, so it is reactivated with
            // its button, and the victory object hidden, before the list is rebuilt.
            if(!bossPanel.gameObject.activeInHierarchy) {
                bossPanel.gameObject.SetActive(true);
                buttonObject.SetActive(true);
                victoryObject.SetActive(false);
            }
            bossPanel.InitAvailableRaids();
        }
    }

    protected override void Update()
    {
        if(Input.GetKeyDown(KeyCode.JoystickButton3) || Input.GetKeyDown(KeyCode.JoystickButton4) || Input.GetKeyDown(KeyCode.JoystickButton5)) {
            SymbolClicked();
        }
    }
}
