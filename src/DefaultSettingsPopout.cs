/*
 * Resets saved settings to defaults, hides this popout, confirms the quit with the scene manager,
 * then exits.
 */
using UnityEngine;

public class DefaultSettingsPopout : MonoBehaviour
{
    public void ConfirmDefaultSettings()
    {
        SaveDataManager.Instance.ResetToDefaultSettings();
        gameObject.SetActive(false);
        SceneControlManager.Instance.UserConfirmedQuit();
        Application.Quit();
    }
}
