using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Manages Visit Inventory and Pause Buttons on main Menu Screen
/// </summary>
public class CheckButton : MonoBehaviour
{
    public void CheckDwarves()
    {
        // Loaded additively so the main scene remains underneath the inventory.
        SceneManager.LoadScene(SceneControlManager.INVENTORY_ID, LoadSceneMode.Additive);
    }

    void Update()
    {
        if (Input.GetKeyDown(SaveDataManager.Instance.playerSettings.keybindings["PauseKey"]))
        {
            // Checked first so that repeated key presses do not stack several pause scenes.
            if (!SceneManager.GetSceneByBuildIndex(SceneControlManager.PAUSE_ID).isLoaded)
                SceneManager.LoadScene(SceneControlManager.PAUSE_ID, LoadSceneMode.Additive);
        }
    }
}
