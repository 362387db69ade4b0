/*
 * Closes the current screen context, either when this button is clicked or when Escape is pressed
 * while the rune circle or formation scene is loaded. Windows register in a list, and Escape
 * closes the most recently added one first. The scene-level close runs only once that list is
 * empty. The scene-level close chooses its action from which scenes are loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;

public class IconGemClose : IconButton
{
    /// <summary>
    /// Ordered by registration, with the newest entry last. Entries leave only through
    /// RemoveObjectToClose.
    /// </summary>
    private List<CloseableWindow> _objectsToClose = new List<CloseableWindow>();

    protected override void Awake()
    {
        if (!Application.isPlaying)
            return;
        if (tooltip == null)
            tooltip = FindAnyObjectByType<TooltipBase>();
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "CLOSE_GEM_INFO");
    }

    public override void SymbolClicked()
    {
        TryCloseCurrentContext(gameObject);
    }

    /// <summary>
    /// When the rune circle is loaded, resets are blocked and runes are saved before any scene
    /// change. After that, the first matching case wins: TitleScene, then ResultScene, then a plain
    /// move to Inventory.
    /// </summary>
    public static void TryCloseCurrentContext(GameObject caller)
    {
        if (SceneControlManager.Instance.IsSceneLoaded("RuneCircleScene"))
        {
            RuneCircleManager.Instance.canReset = false;
            RuneCircle.Instance.SaveRunes(-1);
        }

        if (SceneControlManager.Instance.IsSceneLoaded("TitleScene"))
        {
            SceneControlManager.Instance.UnloadAndLoadScene("RuneCircleScene", "ClanScene");
        }
        else if (SceneControlManager.Instance.IsSceneLoaded("ResultScene"))
        {
            ResultsClosed();
        }
        else if (!MainManager.Instance.IsTutorial() && SceneControlManager.Instance.GetCurrentScene() == caller.scene.name)
        {
            SceneControlManager.Instance.NavigateScene(NavigationOption.Inventory);
        }
    }

    public void Update()
    {
        if (!Application.isPlaying)
            return;

        base.Update();

        if (SceneControlManager.Instance.IsSceneLoaded("RuneCircleScene") || SceneControlManager.Instance.IsSceneLoaded("FormationScene"))
            if (Input.GetKeyDown(KeyCode.Escape))
                CloseNextObjectInHierarchy();
    }

    private void CloseNextObjectInHierarchy()
    {
        // CloseWindow is called on the newest entry, but the entry is not removed here.
        if (_objectsToClose.Count > 0)
            _objectsToClose[_objectsToClose.Count - 1].CloseWindow();
        else
            SymbolClicked();
    }

    public bool AddObjectToClose(CloseableWindow objectToClose)
    {
        // Duplicates are refused and reported with false.
        if (_objectsToClose.Contains(objectToClose))
            return false;

        _objectsToClose.Add(objectToClose);
        return true;
    }

    public bool RemoveObjectToClose(CloseableWindow objectToClose)
    {
        return _objectsToClose.Remove(objectToClose);
    }

    public bool AreAnyClosableWindowsOpen()
    {
        return _objectsToClose.Count > 0;
    }

    private static void ResultsClosed()
    {
        SoundManager.Instance.PlayMenuTheme();
        // A cleared battle leads to the scene identified by EVENT_ID, finishing the tutorial first
        // if one is running. Otherwise play goes to the scene identified by TITLESCENE_ID.
        if (MainManager.Instance.BattleClear())
        {
            if (MainManager.Instance.IsTutorial())
                TutorialManagerResults.FinishTutorial();
            SceneManager.LoadScene(SceneControlManager.EVENT_ID);
        }
        else
            SceneManager.LoadScene(SceneControlManager.TITLESCENE_ID);
    }
}
