/*
 * Restores in two steps. RestoreGameData keeps the chosen data and shows this popout, and
 * ConfirmRestoreGameData replaces and saves the global data, signals a confirmed quit and exits,
 * so it must follow a RestoreGameData call.
 */
using UnityEngine;

public class RestoreGameDataPopout : MonoBehaviour {
    private SaveDataManager.GlobalData _globalData;
    
    public void RestoreGameData (SaveDataManager.GlobalData globalData) {
        _globalData = globalData;
        
        gameObject.SetActive(true);
    }

    public void ConfirmRestoreGameData () {
        SaveDataManager.Instance.globalData = _globalData;
        SaveDataManager.Instance.SaveGlobalData(false);
        gameObject.SetActive(false);
        SceneControlManager.Instance.UserConfirmedQuit();
        Application.Quit();
    }
}
