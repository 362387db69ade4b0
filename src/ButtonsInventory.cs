/*
 * Drives the inventory/preparation screen's buttons and header text, mostly by loading and
 * unloading scenes through build indices held on SceneControlManager. Start reads MainManager and
 * SaveDataManager state to decide what the headline shows, and ButtonToWar changes that same state
 * before replacing the current scenes with the battlefield. Awake must run before Start so the
 * headline reference exists when Start writes to it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class ButtonsInventory : MonoBehaviour
{
    public GameObject extraPanel;
    public TMP_Text clanNameText;
    private TMP_Text _headlineText;

    /// <summary>
    /// Closes the inventory only when the event scene is already loaded underneath. Otherwise it
    /// loads the event scene in single mode, which replaces every open scene, the inventory
    /// included.
    /// </summary>
    public void UnloadScene()
    {
        if (SceneManager.GetSceneByBuildIndex(SceneControlManager.EVENT_ID).isLoaded)
        {
            SceneManager.UnloadSceneAsync(SceneControlManager.INVENTORY_ID);
        } 
        else
        {
            Debug.Log($"Scene {SceneControlManager.EVENT_ID} was not loaded!");
            SceneManager.LoadScene(SceneControlManager.EVENT_ID);
        }
    }

    public void ButtonBack()
    {
        SceneControlManager.Instance.UnloadCurrentScene();
    }

    public void ButtonToWar()
    {
        // Does nothing unless a battle has been picked.
        if (MainManager.Instance.battleChosen)
        {
            // Endless battles keep battleChosen set and only clear the enemy list, while every
            // other type clears the flag.
            if(MainManager.Instance.battleType == MainManager.BattleType.Endless)
            {
                MainManager.Instance.ClearAllEnemies();
            } else
            {
                MainManager.Instance.battleChosen = false;
            }
            
            // Orc battles add no retreat charges.
            if(MainManager.Instance.battleType != MainManager.BattleType.Orc)
            {
                MainManager.Instance.IncreaseRetreatCharges(5);
            }
            
            SaveDataManager.Instance.DeserterCounter(1);
            // The battlefield is loaded non-additively, so it replaces the open scenes.
            StartCoroutine(LoadBattleAsync());
        }
    }

    /// <summary>
    /// Yields once per frame until the load finishes; the load starts as soon as LoadSceneAsync is
    /// called, so the loop only waits on it.
    /// </summary>
    private IEnumerator LoadBattleAsync()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(SceneControlManager.BATTLEFIELD_ID);

        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }

    public void LoadSkillScene()
    {
        extraPanel.SetActive(false);
    }

    public void LoadMenuScene()
    {
        extraPanel.SetActive(false);
        // Additive mode stacks the pause scene on top without unloading the inventory.
        SceneManager.LoadScene(SceneControlManager.PAUSE_ID, LoadSceneMode.Additive);
    }

    public void LoadForgeScene()
    {
        SceneControlManager.Instance.UnloadAndLoadScene(SceneControlManager.INVENTORY_ID, SceneControlManager.FORGE_ID);
    }

    public void LoadStorageScene()
    {
        SceneControlManager.Instance.UnloadAndLoadScene(SceneControlManager.INVENTORY_ID, SceneControlManager.STORAGE_ID);
    }

    void Awake()
    {
        // GameObject.Find only sees active objects in loaded scenes, so the headline must exist
        // and be active at Awake.
        _headlineText = GameObject.Find("Headline (TMP)").GetComponent<TMP_Text>();
    }

    void Start()
    {
        if (MainManager.Instance.battleChosen)
        {
            _headlineText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "prepare for battle");
        } else
        {
            // Save slot IDs are 1-based here, so slot 1 reads clanNames[0].
            _headlineText.text = SaveDataManager.Instance.playerSettings.clanNames[MainManager.Instance.saveSlotID-1];
            _headlineText.text += "\n<size=50%>(" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "MAIN_HALL") + ")</size>";
        }

        // Shown as battles won, for example level 3 displays 2.
        int level = MainManager.Instance.level - 1;
        clanNameText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation","battles won") + ": " + level.ToString();
    }
}
