using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Handlers for the result scene's OK button and the pause key.
/// </summary>
public class ButtonsResultScene :MonoBehaviour
{
    public void OkButton(){
		// Does nothing during the tutorial.
		if(MainManager.Instance.IsTutorial()) {
			return;
		}

		SoundManager.Instance.PlayMenuTheme();
        if(MainManager.Instance.BattleClear()) {
			// UIManager.Start already put the loot and mythril away.
			SceneManager.LoadScene(SceneControlManager.EVENT_ID);
        }
        else {
            SceneManager.LoadScene(SceneControlManager.TITLESCENE_ID);
        }	
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
   void Update()
    {
        if(Input.GetKeyDown (KeyCode.Escape) || Input.GetKeyDown(SaveDataManager.Instance.playerSettings.keybindings["MenuKey"])){
			// Stops the pause scene being loaded twice.
			if(!SceneManager.GetSceneByBuildIndex(SceneControlManager.PAUSE_ID).isLoaded){
				SceneManager.LoadScene(SceneControlManager.PAUSE_ID, LoadSceneMode.Additive);
			}
        }
    }
}
