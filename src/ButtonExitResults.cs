/*
 * Exit button of the battle results screen. It restarts the menu music, then loads the event scene
 * after a cleared battle, finishing the tutorial first if one is running; any other outcome loads
 * the title scene. The right arrow key does the same.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonExitResults :IconButton {
    
    
	protected override void CreateTooltipText()
	{
		_tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Results", "EXIT_RESULTS_DESCRIPTION");
	}

    public override void SymbolClicked()
    {
        SoundManager.Instance.PlayMenuTheme();
        if(MainManager.Instance.BattleClear()) {
			if(MainManager.Instance.IsTutorial()) {
				TutorialManagerResults.FinishTutorial();
			}

			SceneManager.LoadScene(SceneControlManager.EVENT_ID);
        }
        else {
            SceneManager.LoadScene(SceneControlManager.TITLESCENE_ID);
        }
    }
    public void Update() {

        if(!Application.isPlaying) {
            return;
        }
        base.Update();
        if(Input.GetKeyDown(KeyCode.RightArrow)) {
            SymbolClicked();
        }
    }
}
