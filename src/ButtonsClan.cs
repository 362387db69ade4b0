/*
 * Holds the clan scene's back action, which unloads the current scene through SceneControlManager.
 */
using UnityEngine;

public class ButtonsClan : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {

    }

    public void BackButton()
    {
        SceneControlManager.Instance.UnloadCurrentScene();
    }
}
