/*
 * Offers the tutorial before a new game: confirming resets the clan and sets the tutorial step to
 * 1, and declining starts normally.
 */
using UnityEngine;

public class TutorialPopout : MonoBehaviour
{
    public GameObject infoTooltip;

    void OnEnable()
    {
        // Hides the info tooltip each time the popout opens.
        infoTooltip.SetActive(false);
    }

    public void ConfirmTutorial()
    {
        // ResetClan(false) and tutorialNumber 1 are both set before StartGame runs.
        MainManager.Instance.ResetClan(false);
        MainManager.Instance.tutorialNumber = 1;
        SceneControlManager.Instance.StartGame();
    }

    public void DeclineTutorial()
    {
        SceneControlManager.Instance.StartGame();
    }
}
