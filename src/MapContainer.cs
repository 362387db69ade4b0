/*
 * Opens and closes the halls map with the halls key binding. The key is ignored while the user is
 * typing, while the title scene is loaded, or in the event scene while other scenes are also
 * loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapContainer : MonoBehaviour
{
    public GameObject mapObject;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (MainManager.Instance.userIsTyping) return;
        if (SceneManager.GetSceneByBuildIndex(SceneControlManager.TITLESCENE_ID).isLoaded)
        {
            return;
        }
        if (Input.GetKeyDown(SaveDataManager.Instance.playerSettings.keybindings["HallsKey"]))
        {
            if (SceneManager.sceneCount > 1 && gameObject.scene == SceneManager.GetSceneByBuildIndex(SceneControlManager.EVENT_ID))
            {
                return;
            }
            if (mapObject.activeSelf)
            {
                // Closing fades the map out, while opening only activates the object.
                mapObject.GetComponent<ObjectFadeInOutAnimations>().PanelFadeOut();
            }
            else
            {
                mapObject.SetActive(true);
            }
        }
    }
}
