/*
 * Hides its own GameObject at Start whenever the title scene, looked up by build index, is loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HallsButtonSkills : MonoBehaviour
{
    private void Start()
    {
        if (SceneManager.GetSceneByBuildIndex(SceneControlManager.TITLESCENE_ID).isLoaded)
        {
            gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
