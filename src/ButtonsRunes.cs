/*
 * Handlers for the rune screen's UI buttons, each toggling one panel through its
 * ObjectFadeInOutAnimations component: an active panel fades out and an inactive one fades in.
 * Start hides the back icon and shows navigation only when the title scene is not loaded. The back
 * and summary handlers save the runes first, and the back handler picks its scene change based on
 * whether the title scene is loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonsRunes : MonoBehaviour
{
    public GameObject topUIPanel;
    public GameObject bottomUIPanel;
    public GameObject navigationPanel;
    public GameObject backIcon;
    public GameObject runePanel;
    public GameObject buyRunePanel;
    public GameObject resetPopout;
    public GameObject helpPopout;
    public GameObject summaryPopout;

    void Start()
    {
        backIcon.SetActive(false);
        // Navigation visibility is the inverse of the title scene's loaded state, and it is
        // evaluated once, at Start.
        navigationPanel.SetActive(!SceneManager.GetSceneByBuildIndex(SceneControlManager.TITLESCENE_ID).isLoaded); 
    }

    public void ButtonRunes()
    {
        if (runePanel.activeSelf)
        {
            runePanel.GetComponent<ObjectFadeInOutAnimations>().PanelFadeOut();
            return;
        }
        runePanel.GetComponent<ObjectFadeInOutAnimations>().PanelFadeIn();
    }

    public void ButtonBack()
    {
        RuneCircle.Instance.SaveRunes(-1);
        // With the title scene loaded, the rune circle scene is swapped for the clan scene.
        // Otherwise only the current scene is unloaded.
        if (SceneManager.GetSceneByBuildIndex(SceneControlManager.TITLESCENE_ID).isLoaded)
        {
            SceneControlManager.Instance.UnloadAndLoadScene(SceneControlManager.RUNECIRCLE_ID, SceneControlManager.CLAN_ID);
            return;
        }
        SceneControlManager.Instance.UnloadCurrentScene();
    }

    public void ButtonBuyRune()
    {
        if (buyRunePanel.activeSelf)
        {
            buyRunePanel.GetComponent<ObjectFadeInOutAnimations>().PanelFadeOut();
            return;
        }
        buyRunePanel.GetComponent<ObjectFadeInOutAnimations>().PanelFadeIn();
    }

    public void ButtonReset()
    {
        // When RuneCircle disallows resetting, this button toggles the help popout instead of the
        // reset popout.
        if (RuneCircle.Instance.canReset)
        {
            if (resetPopout.activeSelf)
            {
                resetPopout.GetComponent<ObjectFadeInOutAnimations>().PanelFadeOut();
                return;
            }
            resetPopout.GetComponent<ObjectFadeInOutAnimations>().PanelFadeIn();
            return;
        }

        if (helpPopout.activeSelf)
        {
            helpPopout.GetComponent<ObjectFadeInOutAnimations>().PanelFadeOut();
            return;
        }
        helpPopout.GetComponent<ObjectFadeInOutAnimations>().PanelFadeIn();
    }

    public void ButtonHelp()
    {
        if (helpPopout.activeSelf)
        {
            helpPopout.GetComponent<ObjectFadeInOutAnimations>().PanelFadeOut();
            return;
        }
        helpPopout.GetComponent<ObjectFadeInOutAnimations>().PanelFadeIn();
    }

    public void ButtonSummary()
    {
        if (summaryPopout.activeSelf)
        {
            summaryPopout.GetComponent<ObjectFadeInOutAnimations>().PanelFadeOut();
            return;
        }

        RuneCircle.Instance.SaveRunes(-1);
        summaryPopout.GetComponent<ObjectFadeInOutAnimations>().PanelFadeIn();
    }

}
