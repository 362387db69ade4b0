/*
 * Hides the retire button when the title scene is loaded, so it shows only when the menu is opened
 * outside the title screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RetireButton : MonoBehaviour {
    
    private void Start()
    {
        if ( SceneManager.GetSceneByBuildIndex(SceneControlManager.TITLESCENE_ID).isLoaded ) {
            gameObject.SetActive(false);
        }
    }
    private void Update () {}
}
