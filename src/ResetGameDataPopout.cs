/*
 * On confirmation, wipes all saved game data, hides the popout, tells SceneControlManager the quit
 * is confirmed, then quits the application.
 */
using UnityEngine;

public class ResetGameDataPopout : MonoBehaviour {
    public void ResetAllGameData () {
        SaveDataManager.Instance.ResetAllGameData();
        gameObject.SetActive(false);
        SceneControlManager.Instance.UserConfirmedQuit();
        Application.Quit();
    }
}
