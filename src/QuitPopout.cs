/*
 * Popup actions: close the window, or quit the game, which first saves progress if EventScene is
 * loaded and tells the scene manager that the quit was confirmed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuitPopout : MonoBehaviour
{
    public void DestroyWindow()
    {
        Destroy(gameObject);
    }

    public void QuitGame()
    {
        if(SceneControlManager.Instance.IsSceneLoaded("EventScene"))
        {
            SaveDataManager.Instance.SaveProgress(true);
        }
        SceneControlManager.Instance.UserConfirmedQuit();
        Application.Quit();
    }
}
