using UnityEngine;

public class ButtonsStorage : MonoBehaviour
{
    public GameObject sortMenu;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Toggles the sort menu between shown and hidden.
    /// </summary>
    public void SortButton(){
        if (sortMenu.activeSelf == true){
            sortMenu.SetActive(false);
        } else {
            sortMenu.SetActive(true);
        }
    }

    /// <summary>
    /// Closes the storage screen by unloading the current scene.
    /// </summary>
    public void BackButton(){
        SceneControlManager.Instance.UnloadCurrentScene();
    }
}
