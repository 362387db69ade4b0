/*
 * Halls map panel that lets the player move between halls. Start builds the unlocked set from five
 * default entries plus the names saved in global data. It then highlights the button of the hall
 * whose scene holds this map and greys out locked halls. Each hall button ignores clicks for the
 * current hall or a locked one, and otherwise navigates and hides the map. OnEnable saves runes in
 * the rune circle scene and fades the panel in.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(ObjectFadeInOutAnimations))]
public class MapFunctions : MonoBehaviour
{
    public TMP_Text tavernButtonText;
    public TMP_Text inventoryButtonText;
    public TMP_Text skillsButtonText;
    public TMP_Text storageButtonText;
    public TMP_Text forgeButtonText;
    public TMP_Text formationButtonText;
    public TMP_Text menuButtonText;
    /// <summary>
    /// Keys are hall names and only skills starts unlocked. Inventory has no entry because its
    /// button never checks one.
    /// </summary>
    public Dictionary<string, bool> unlockedHalls = new();
    /// <summary>
    /// Stays -1 until Start reads the build index of the scene that holds this object.
    /// </summary>
    private int _currentBuildIndex = -1;

    // Start is called before the first frame update
    void Start()
    {
        _currentBuildIndex = gameObject.scene.buildIndex;
        unlockedHalls.Add("skills", true);
        unlockedHalls.Add("formation", false);
        unlockedHalls.Add("storage", false);
        unlockedHalls.Add("forge", false);
        unlockedHalls.Add("tavern", false);
        foreach (string hall in SaveDataManager.Instance.globalData.unlockedHalls)
        {
            // Each saved name sets its entry to true, and a name outside the five defaults is
            // added as a new key.
            unlockedHalls[hall] = true;
        }

        Color highlightColor = Color.green;
        // The build index of this object's scene selects which button is highlighted; an unlisted
        // index highlights none.
        switch (_currentBuildIndex)
        {
            case 3:
                inventoryButtonText.color = highlightColor;
                break;
            case 13:
                skillsButtonText.color = highlightColor;
                break;
            case 8:
                storageButtonText.color = highlightColor;
                break;
            case 10:
                forgeButtonText.color = highlightColor;
                break;
            case 11:
                formationButtonText.color = highlightColor;
                break;
            case 12:
                tavernButtonText.color = highlightColor;
                break;
        }
        // These checks run after the highlight, so a locked hall shows grey even when it is the
        // current one.
        if (!unlockedHalls["skills"])
        {
            skillsButtonText.color = Color.gray;
        }
        if (!unlockedHalls["formation"])
        {
            formationButtonText.color = Color.gray;
        }
        if (!unlockedHalls["storage"])
        {
            storageButtonText.color = Color.gray;
        }
        if (!unlockedHalls["forge"])
        {
            forgeButtonText.color = Color.gray;
        }
        if (!unlockedHalls["tavern"])
        {
            tavernButtonText.color = Color.gray;
        }
    }

    public void ButtonEntrance()
    {
        // Scene ids are reset before the scene holding this map is unloaded asynchronously.
        SceneControlManager.Instance.ResetIDs();
        SceneManager.UnloadSceneAsync(_currentBuildIndex);
    }

    public void ButtonTavern()
    {
        // Does nothing when already in the target hall or while it is locked; otherwise the hall is
        // opened as the navigation opens it, so its close and keys work. The same pattern is used by
        // the other hall buttons.
        if (_currentBuildIndex == SceneControlManager.TAVERN_ID || !unlockedHalls["tavern"]) return;
        SceneControlManager.Instance.NavigateScene(NavigationOption.Tavern);
        gameObject.SetActive(false);
    }

    public void ButtonMenu()
    {
        // The pause scene loads on top of the scenes already open, and the map hides itself.
        SceneManager.LoadScene(SceneControlManager.PAUSE_ID, LoadSceneMode.Additive);
        gameObject.SetActive(false);
    }

    public void ButtonSkills()
    {
        if (_currentBuildIndex == SceneControlManager.RUNECIRCLE_ID || !unlockedHalls["skills"]) return;
        SceneControlManager.Instance.NavigateScene(NavigationOption.Runes);
        gameObject.SetActive(false);
    }

    public void ButtonFormation()
    {
        if (_currentBuildIndex == SceneControlManager.FORMATION_ID || !unlockedHalls["formation"]) return;
        SceneControlManager.Instance.NavigateScene(NavigationOption.Formation);
        gameObject.SetActive(false);
    }

    public void ButtonInventory()
    {
        // Inventory has no unlock check, so only the current-hall check applies.
        if (_currentBuildIndex == SceneControlManager.INVENTORY_ID) return;
        SceneControlManager.Instance.NavigateScene(NavigationOption.Inventory);
        gameObject.SetActive(false);
    }

    public void ButtonForge()
    {
        if (_currentBuildIndex == SceneControlManager.FORGE_ID || !unlockedHalls["forge"]) return;
        SceneControlManager.Instance.NavigateScene(NavigationOption.Forge);
        gameObject.SetActive(false);
    }

    public void ButtonStorage()
    {
        if (_currentBuildIndex == SceneControlManager.STORAGE_ID || !unlockedHalls["storage"]) return;
        SceneControlManager.Instance.NavigateScene(NavigationOption.Storage);
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // When the map opens inside the rune circle scene, runes are saved first.
        if (gameObject.scene == SceneManager.GetSceneByBuildIndex(SceneControlManager.RUNECIRCLE_ID))
        {
            RuneCircle.Instance.SaveRunes(-1);
        }
        GetComponent<ObjectFadeInOutAnimations>().PanelFadeIn();
    }
}
