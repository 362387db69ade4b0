/*
 * Drives the event-scene tutorial as a step machine whose current step number lives in
 * MainManager.Instance.tutorialNumber. UI code reports button presses through ButtonClicked and
 * navigation attempts through CanNavigate, and a matching input calls TaskComplete. TaskComplete
 * asks MainManager to advance and, if it does, DisplayNewTask updates the prompt text, shows or
 * hides buttons and points at the next target. The pointer is either the one arrow object kept in
 * _indicatorArrow or, on touch platforms and gamepad, a selection request to the navigation
 * controllers. The component lives as a singleton only while the tutorial is running.
 */
using Common;
using DG.Tweening;
using Platforms.Ui.Radial;
using Platforms.Ui.TouchNavigation;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManagerEventScene : MonoBehaviour
{
    /// <summary>
    /// Set only by an instance that passes both checks in Awake. It stays null outside the
    /// tutorial, and any later duplicate destroys itself.
    /// </summary>
    public static TutorialManagerEventScene Instance;
    /// <summary>
    /// Maps a tutorial step to the navigation destinations it permits. A step without an entry
    /// permits only the Menu, which CanNavigate always allows.
    /// </summary>
    private static readonly Dictionary<int, List<NavigationOption>> ALLOWED_NAVIGATIONS = new()
    {
        { 4, new List<NavigationOption> { NavigationOption.RecruitCards } },
        { 6, new List<NavigationOption> { NavigationOption.Inventory } },
        { 17, new List<NavigationOption> { NavigationOption.BattleCards } },
        { 18, new List<NavigationOption> { NavigationOption.BattleCards } }
    };

    /// <summary>
    /// A scene copy of the loaded resource that serves as the template for every arrow clone, while
    /// _indicatorArrow holds the one arrow currently shown, or null.
    /// </summary>
    private GameObject _indicatorArrowPrefab;
    private GameObject _indicatorArrow;

    public ItemUpgradeButton itemUpgradeButton;
    public RerollButton rerollButton;
    public NavigationPanel navigationPanel;
    public TutorialPanel tutorialPanel;
    public IconCardDeck iconItemCards;
    public IconCardDeck iconBattleCards;
    public IconCardDeck iconRecruitCards;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        if (!MainManager.Instance.IsTutorial())
        {
            gameObject.SetActive(false);
            Instance = null;
            return;
        }

        // Instantiated once here so PlaceIndicatorArrow clones from this copy instead of loading
        // the resource each time.
        _indicatorArrowPrefab = Instantiate(Resources.Load<GameObject>("Prefabs/IndicatorArrow"));

        Instance = this;
    }

    private void Start()
    {
        // Start runs after every Awake, so the panel and button references are ready when the
        // current step's prompt is first drawn.
        DisplayNewTask(MainManager.Instance.tutorialNumber);
    }

    public void TaskComplete(int taskNumber)
    {
        // The panel changes only when MainManager accepts the step, so a rejected or repeated
        // report leaves the current prompt in place.
        if (MainManager.Instance.TryCompleteTutorialStep(taskNumber))
        {
            DisplayNewTask(MainManager.Instance.tutorialNumber);
        }
    }

    /// <summary>
    /// Returns true only when the button is the one the current step waits for, after completing
    /// that step. For example, at step 2 "reroll" completes step 2, while "event" at step 2 returns
    /// false and changes nothing.
    /// </summary>
    public bool ButtonClicked(string buttonName)
    {
        switch (MainManager.Instance.tutorialNumber)
        {
            case 1:
                if (buttonName == "event")
                {
                    TaskComplete(1);
                    return true;
                }

                break;

            case 2:
                if (buttonName == "reroll")
                {
                    TaskComplete(2);
                    return true;
                }

                break;

            case 3:
                if (buttonName == "lock")
                {
                    TaskComplete(3);
                    return true;
                }

                break;

            case 5:
                if (buttonName == "event")
                {
                    TaskComplete(5);
                    return true;
                }

                break;

            case 18:
                if (buttonName == "event")
                {
                    TaskComplete(18);
                    return true;
                }

                break;
        }

        return false;
    }

    /// <summary>
    /// Menu is always reachable, and other destinations only when they are listed for the current
    /// step. With progressTutorial false the check has no side effects.
    /// </summary>
    public bool CanNavigate(NavigationOption navigationDestination, bool progressTutorial = true)
    {
        if (navigationDestination == NavigationOption.Menu)
        {
            return true;
        }

        if (ALLOWED_NAVIGATIONS.ContainsKey(MainManager.Instance.tutorialNumber))
        {
            if (ALLOWED_NAVIGATIONS[MainManager.Instance.tutorialNumber].Contains(navigationDestination))
            {
                if (progressTutorial)
                {
                    // Caps the reported step at 17. At step 17, navigating to BattleCards
                    // completes step 17, but at step 18 it still reports 17, so within this class
                    // step 18 is completed only by the "event" button.
                    int lastTaskAllowingNavigation = 17;
                    TaskComplete(Math.Min(MainManager.Instance.tutorialNumber, lastTaskAllowingNavigation));
                }

                return true;
            }
        }

        return false;
    }

    private void DisplayNewTask(int taskNumber)
    {
        EControlScheme controlScheme = MainManager.CurrentControlScheme;
        // Steps not listed here leave the panel, buttons and indicator unchanged.
        switch (taskNumber)
        {
            case 1:
                if (controlScheme == EControlScheme.Gamepad || controlScheme == EControlScheme.Touch)
                {
                    tutorialPanel.MoveToTop(true);
                }
                else
                {
                    tutorialPanel.MoveToBottom(true);
                }

                tutorialPanel.tutorialText.text = LocalizationManager.Instance.GetLocalizedString(TutorialPanel.GetInputTable(true), "TUTORIAL_PROMPT_INTRO");

                // Both buttons start hidden. Step 2 reveals the reroll button, and this class
                // never shows the upgrade button again.
                rerollButton.gameObject.SetActive(false);
                itemUpgradeButton.gameObject.SetActive(false);

                break;
            case 2:
                tutorialPanel.tutorialText.text = LocalizationManager.Instance.GetLocalizedString(TutorialPanel.GetInputTable(false), "TUTORIAL_PROMPT_REROLL");
                rerollButton.gameObject.SetActive(true);

                // The arrow goes 32 units below the reroll button, rotated 180 degrees, and its
                // position is read one frame after the button is activated.
                PlaceIndicatorArrowDelayed(rerollButton.transform, new Vector3(0, -32, 0), 180);
                break;
            case 3:
                tutorialPanel.tutorialText.text = LocalizationManager.Instance.GetLocalizedString(TutorialPanel.GetInputTable(false), "TUTORIAL_PROMPT_LOCK");
                RemoveCurrentIndicatorArrow();
                break;
            case 4:
                tutorialPanel.MoveToTop(false);
                tutorialPanel.tutorialText.text = LocalizationManager.Instance.GetLocalizedString(TutorialPanel.GetInputTable(true), "TUTORIAL_PROMPT_RECRUIT");
                PlaceIndicator(NavigationOption.RecruitCards);
                break;
            case 5:
                tutorialPanel.tutorialText.text = LocalizationManager.Instance.GetLocalizedString(TutorialPanel.GetInputTable(true), "TUTORIAL_PROMPT_RECRUIT_INFO");
                RemoveCurrentIndicatorArrow();
                break;
            case 6:
                tutorialPanel.tutorialText.text = LocalizationManager.Instance.GetLocalizedString(TutorialPanel.GetInputTable(true), "TUTORIAL_PROMPT_INVENTORY");
                PlaceIndicator(NavigationOption.Inventory);
                break;
            case 18:
                tutorialPanel.tutorialText.text = LocalizationManager.Instance.GetLocalizedString(TutorialPanel.GetInputTable(true), "TUTORIAL_PROMPT_SELECT_BATTLE");
                RemoveCurrentIndicatorArrow();
                break;
        }
    }

    private Vector3 GetNavigationSymbolPosition(NavigationOption navigationOption)
    {
        return navigationPanel.GetNavigationSymbol(navigationOption).transform.position;
    }

    /// <summary>
    /// Android and iOS, and gamepads on other platforms, highlight the destination through their
    /// own navigation controllers and leave any existing arrow untouched. Mouse and keyboard get an
    /// arrow 32 units above the destination's symbol.
    /// </summary>
    private void PlaceIndicator(NavigationOption option)
    {
        switch (MainManager.CurrentPlatform)
        {
            case EPlatform.Android:
            case EPlatform.Ios:
                TouchNavigationController.RequestSelection(option);
                break;
            default:
                if (MainManager.CurrentControlScheme == EControlScheme.Gamepad)
                {
                    RadialMenu.RequestSelection(option);
                }
                else
                {
                    PlaceIndicatorArrow(GetNavigationSymbolPosition(option) + new Vector3(0, 32, 0));
                }

                break;
        }
    }

    private void PlaceIndicatorArrow(Vector3 position, float rotation = 0)
    {
        // Replacing the previous arrow keeps at most one arrow alive.
        if (_indicatorArrow != null)
        {
            RemoveCurrentIndicatorArrow();
        }

        _indicatorArrow = Instantiate(_indicatorArrowPrefab);
        _indicatorArrow.transform.SetParent(transform);
        // SetParent keeps the world scale by default, so the local scale is reset to make the
        // arrow take on the parent's scale.
        _indicatorArrow.transform.localScale = new Vector3(1f, 1f, 1f);
        _indicatorArrow.transform.position = position;
        if (rotation != 0)
        {
            _indicatorArrow.transform.Rotate(new Vector3(0, 0, rotation));
        }
    }

    private void PlaceIndicatorArrowDelayed(Transform target, Vector3 offset, float rotation)
    {
        StartCoroutine(DelayedPlaceIndicatorArrow(target, offset, rotation));
    }

    private IEnumerator DelayedPlaceIndicatorArrow(Transform target, Vector3 offset, float rotation)
    {
        // Waiting one frame means target.position is read only after the frame in which the target
        // was activated.
        yield return null;
        PlaceIndicatorArrow(target.position + offset, rotation);
    }

    private void RemoveCurrentIndicatorArrow()
    {
        if (_indicatorArrow != null)
        {
            Destroy(_indicatorArrow);
        }

        // Destroy takes effect at the end of the frame, so the field is cleared at once for any
        // check made before then.
        _indicatorArrow = null;
    }
}
