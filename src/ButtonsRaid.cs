using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Button handlers for the raid scene.
/// </summary>
public class ButtonsRaid : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Closes the raid scene and returns to the scene underneath.
    /// </summary>
    public void BackButton() {
        SceneControlManager.Instance.UnloadCurrentScene();
    }
}
