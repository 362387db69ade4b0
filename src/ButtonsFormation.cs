/*
 * A back button handler that unloads the current scene through SceneControlManager.
 */
using OPS.AntiCheat;
using UnityEngine;
using UnityEngine.UI;

public class ButtonsFormation : MonoBehaviour
{
    public void BackButton()
    {
        SceneControlManager.Instance.UnloadCurrentScene();
    }
}
