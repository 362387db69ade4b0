/*
 * Runs the inventory part of the tutorial, steps 7 to 17, as a scene singleton that is set up only
 * while MainManager reports a tutorial. Other UI code reports actions by name through
 * ButtonClicked. A name that matches the current step goes to TaskComplete, which lets MainManager
 * advance tutorialNumber. DisplayNewTask then sets the prompt text and moves a single indicator
 * arrow to the UI element for the new step. Arrow targets are read at display time from the dwarf
 * slots, inventory slots, sell button, close button and navigation symbols.
 * ChangeTutorialPanelAndButton can swap the panel and close button that the prompts use.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialManagerInventory : MonoBehaviour
{
    /// <summary>
    /// Set in Awake only when a tutorial is running, and stays null otherwise.
    /// </summary>
    public static TutorialManagerInventory Instance;

    [Header("Inventory")]
    public SellButton sellButton;

    [Header("General")]
    public NavigationPanel navigationPanel;
    public TutorialPanel tutorialPanel;

    public UIInventoryDwarf inventoryDwarf;
    public UIInventory inventory;

    public Transform detailsCloseButton;

    /// <summary>
    /// Deactivated once in Awake when the tutorial runs; nothing in this class turns them back on.
    /// </summary>
    public List<GameObject> disableObjects;

    /// <summary>
    /// A scene copy made in Awake from the IndicatorArrow resource; PlaceIndicatorArrow clones
    /// every shown arrow from this copy.
    /// </summary>
    private GameObject _indicatorArrowPrefab;
    /// <summary>
    /// The one arrow currently shown, or null; PlaceIndicatorArrow and RemoveCurrentIndicatorArrow
    /// keep at most one alive.
    /// </summary>
    private GameObject _indicatorArrow;
    /// <summary>
    /// Inspector values captured in Awake; ChangeTutorialPanelAndButton falls back to them when it
    /// receives null.
    /// </summary>
    private TutorialPanel _defaultTutorialPanel;
    private Transform _defaultDetailsCloseButton;

        private void Awake()
    {
        // A second copy removes its whole GameObject and leaves the existing Instance in charge.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        // Outside the tutorial the object deactivates before any setup, so Unity skips Start and
        // no prompt is shown.
        if (!MainManager.Instance.IsTutorial())
        {
            gameObject.SetActive(false);
            Instance = null;
            return;
        }

        foreach (var disableObject in disableObjects)
        {
            disableObject.SetActive(false);
        }
        _indicatorArrowPrefab = Instantiate(Resources.Load<GameObject>("Prefabs/IndicatorArrow"));
        Instance = this;
        _defaultTutorialPanel = tutorialPanel;
        _defaultDetailsCloseButton = detailsCloseButton;
    }

    private void Start()
    {
        // DisplayNewTask has no case below 7, so the inventory tutorial opens on step 7 whatever
        // tutorialNumber holds.
        DisplayNewTask(7);
    }

    public void TaskComplete(int taskNumber)
    {
        // MainManager decides whether taskNumber is accepted, and a false result leaves the prompt
        // and arrow unchanged. On success the next step is read back from tutorialNumber rather
        // than derived from taskNumber.
        if (MainManager.Instance.TryCompleteTutorialStep(taskNumber))
        {
            // With a gamepad, step 15 (the sell button) is skipped, as a gamepad sells with a press
            // on the item, so the prompt goes straight to step 16 and its arrow is cleared.
            if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad && MainManager.Instance.tutorialNumber == 15)
            {
                MainManager.Instance.tutorialNumber++;
                RemoveCurrentIndicatorArrow();
            }

            DisplayNewTask(MainManager.Instance.tutorialNumber);
        }
    }

    /// <summary>
    /// Moves the prompt to another panel. The old panel is hidden and its visible state is passed
    /// on to the new one. The current step is then shown again, so the text and arrow use the new
    /// panel and close button. Passing null for either argument restores the default captured in
    /// Awake.
    /// </summary>
    public void ChangeTutorialPanelAndButton(TutorialPanel overridePanel = null, Transform overrideDetailsCloseButton = null)
    {
        if (!MainManager.Instance.IsTutorial())
        {
            return;
        }

        bool active = tutorialPanel.gameObject.activeInHierarchy;
        tutorialPanel.gameObject.SetActive(false);
        tutorialPanel = overridePanel == null ? _defaultTutorialPanel : overridePanel;
        detailsCloseButton = overrideDetailsCloseButton == null ? _defaultDetailsCloseButton : overrideDetailsCloseButton;
        tutorialPanel.gameObject.SetActive(active);
        DisplayNewTask(MainManager.Instance.tutorialNumber);
    }

    /// <summary>
    /// Each of steps 7 to 16 accepts exactly one action name. Returns true only when the name
    /// matches the current step and TaskComplete was called; step 17 and other steps always return
    /// false. For example, at step 12 'moved' completes step 12, while 'sold' is ignored until step
    /// 16.
    /// </summary>
    public bool ButtonClicked(string buttonName)
    {
        if (MainManager.Instance.tutorialNumber == 7)
        {
            if (buttonName == "item")
            {
                TaskComplete(7);
                return true;
            }
        }
        else if (MainManager.Instance.tutorialNumber == 8)
        {
            if (buttonName == "equip")
            {
                TaskComplete(8);
                return true;
            }
        }
        else if (MainManager.Instance.tutorialNumber == 9)
        {
            if (buttonName == "placed")
            {
                TaskComplete(9);
                return true;
            }
        }
        else if (MainManager.Instance.tutorialNumber == 10)
        {
            if (buttonName == "pickup")
            {
                TaskComplete(10);
                return true;
            }
        }
        else if (MainManager.Instance.tutorialNumber == 11)
        {
            if (buttonName == "swapped")
            {
                TaskComplete(11);
                return true;
            }
        }
        else if (MainManager.Instance.tutorialNumber == 12)
        {
            if (buttonName == "moved")
            {
                TaskComplete(12);
                return true;
            }
        }
        else if (MainManager.Instance.tutorialNumber == 13)
        {
            if (buttonName == "details")
            {
                TaskComplete(13);
                return true;
            }
        }
        else if (MainManager.Instance.tutorialNumber == 14)
        {
            if (buttonName == "closed")
            {
                TaskComplete(14);
                return true;
            }
        }
        else if (MainManager.Instance.tutorialNumber == 15)
        {
            if (buttonName == "sell")
            {
                TaskComplete(15);
                return true;
            }
        }
        else if (MainManager.Instance.tutorialNumber == 16)
        {
            if (buttonName == "sold")
            {
                TaskComplete(16);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Steps 8 and 11 set no text, so they keep the text of the step before. A number without a
    /// case changes nothing. Offsets are added to the target's world position, and a rotation turns
    /// the arrow about z.
    /// </summary>
    private void DisplayNewTask(int taskNumber)
    {
        switch (taskNumber)
        {
            case 7:
                tutorialPanel.tutorialText.text = LocalizationManager.Instance.GetLocalizedString(
                    TutorialPanel.GetInputTable(false), "TUTORIAL_PROMPT_EQUIP");
                // The sell button stays hidden from step 7 until step 15 or 16 shows it again.
                sellButton.gameObject.SetActive(false);
                PlaceIndicatorArrow(new Vector3(-420, -32, 0));
                break;
            case 8:
                PlaceIndicatorArrow(GetDwarfPosition() + new Vector3(0, -56, 0), 180);
                break;
            case 9:
                tutorialPanel.tutorialText.text = LocalizationManager.Instance.GetLocalizedString(
                    TutorialPanel.GetInputTable(true), "TUTORIAL_PROMPT_PLACE_ITEM");
                PlaceIndicatorArrow(GetInventoryPosition(true) + new Vector3(0, 42, 0));
                break;
            case 10:
                tutorialPanel.tutorialText.text = LocalizationManager.Instance.GetLocalizedString(
                    TutorialPanel.GetInputTable(false), "TUTORIAL_PROMPT_SWAP_DWARVES");
                PlaceIndicatorArrow(GetDwarfPosition() + new Vector3(0, 56, 0));
                break;
            case 11:
                PlaceIndicatorArrow(GetDwarfPosition() + new Vector3(0, 56, 0));
                break;
            case 12:
                tutorialPanel.tutorialText.text = LocalizationManager.Instance.GetLocalizedString(
                    TutorialPanel.GetInputTable(false), "TUTORIAL_PROMPT_PLACE_DWARF");
                // Points at the first slot that holds no dwarf.
                PlaceIndicatorArrow(GetDwarfPosition(true) + new Vector3(0, 56, 0));
                break;
            case 13:
                tutorialPanel.tutorialText.text = LocalizationManager.Instance.GetLocalizedString(
                    TutorialPanel.GetInputTable(false), "TUTORIAL_PROMPT_DETAILS_OPEN");
                PlaceIndicatorArrow(GetDwarfPosition() + new Vector3(0, 32, 0), 180);
                break;
            case 14:
                // With a gamepad the panel stays where it is and the step shows no arrow. Other
                // schemes get an arrow parented to the close button, so the arrow moves with it.
                if (MainManager.CurrentControlScheme != Common.EControlScheme.Gamepad)
                {
                    tutorialPanel.MoveToBottom();
                }
                tutorialPanel.tutorialText.text = LocalizationManager.Instance.GetLocalizedString(
                    TutorialPanel.GetInputTable(false), "TUTORIAL_PROMPT_DETAILS_CLOSE");
                if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
                {
                    RemoveCurrentIndicatorArrow();
                }
                else
                {
                    PlaceIndicatorArrow(detailsCloseButton.position + new Vector3(0, -32, 0), 180, detailsCloseButton);
                }
                break;
            case 15:
                // Undoes the MoveToBottom of step 14. Step 16 repeats these calls, so it still
                // works when the gamepad path skips step 15.
                tutorialPanel.MoveToTop();
                tutorialPanel.tutorialText.text = LocalizationManager.Instance.GetLocalizedString(
                    TutorialPanel.GetInputTable(false), "TUTORIAL_PROMPT_SELL_INFO");
                sellButton.gameObject.SetActive(true);
                PlaceIndicatorArrow(sellButton.transform.position + new Vector3(-32, 0, 0), 90);
                break;
            case 16:
                tutorialPanel.MoveToTop();
                sellButton.gameObject.SetActive(true);
                tutorialPanel.tutorialText.text = LocalizationManager.Instance.GetLocalizedString(
                    TutorialPanel.GetInputTable(false), "TUTORIAL_PROMPT_SELL");
                // Points at the first inventory slot that holds an item.
                PlaceIndicatorArrow(GetInventoryPosition(false) + new Vector3(0, 42, 0));
                break;
            case 17:
                tutorialPanel.tutorialText.text = LocalizationManager.Instance.GetLocalizedString(
                    TutorialPanel.GetInputTable(false), "TUTORIAL_PROMPT_BATTLECARDS");
                // Touch platforms and gamepads get the BattleCards option selected in their own
                // navigation instead of an arrow; on touch the old arrow is also removed.
                var platform = MainManager.CurrentPlatform;
                switch (platform)
                {
                    case EPlatform.Android:
                    case EPlatform.Ios:
                        Platforms.Ui.TouchNavigation.TouchNavigationController.RequestSelection(
                        NavigationOption.BattleCards);
                        RemoveCurrentIndicatorArrow();
                        break;
                    default:
                        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
                        {
                            Platforms.Ui.Radial.RadialMenu.RequestSelection(
                            NavigationOption.BattleCards);
                        }
                        else
                        {
                            PlaceIndicatorArrow(
                            GetNavigationSymbolPosition(NavigationOption.BattleCards) +
                                                new Vector3(0, 32, 0));
                        }
                        break;
                }
                break;
        }
    }

    private Vector3 GetNavigationSymbolPosition(NavigationOption navigationOption)
    {
        var navigationPanelNavigationSymbol = navigationPanel.GetNavigationSymbol(navigationOption);
        return navigationPanelNavigationSymbol.transform.position;
    }

    /// <summary>
    /// Replaces any shown arrow with a fresh clone, placed under this manager when no parent is
    /// given.
    /// </summary>
    private void PlaceIndicatorArrow(Vector3 position, float rotation = 0, Transform parent = null)
    {
        if (_indicatorArrow != null)
        {
            RemoveCurrentIndicatorArrow();
        }
        _indicatorArrow = Instantiate(_indicatorArrowPrefab);
        if (parent == null)
        {
            parent = transform;
        }
        // SetParent keeps the world transform and can alter the local scale, so the scale is reset
        // to 1 afterwards; the position is then set in world space.
        _indicatorArrow.transform.SetParent(parent);
        _indicatorArrow.transform.localScale = new Vector3(1, 1, 1);
        _indicatorArrow.transform.position = position;
        if (rotation != 0)
        {
            _indicatorArrow.transform.Rotate(new Vector3(0, 0, rotation));
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame. Clearing the field at once lets the next
    /// PlaceIndicatorArrow treat the arrow as gone.
    /// </summary>
    private void RemoveCurrentIndicatorArrow()
    {
        if (_indicatorArrow != null)
        {
            Destroy(_indicatorArrow);
        }
        _indicatorArrow = null;
    }

    /// <summary>
    /// With isEmpty, returns the first slot without a dwarf. Otherwise it prefers the first dwarf
    /// whose WeaponMainhand entry is set and falls back to the first slot with a dwarf. Each search
    /// needs a match, because FindIndex returns -1 and the list indexer then throws.
    /// </summary>
    private Vector3 GetDwarfPosition(bool isEmpty = false)
    {
        int index;
        if (isEmpty)
        {
            index = inventoryDwarf.uIDwarfs.FindIndex(i => i.dwarf == null);
            return inventoryDwarf.uIDwarfs[index].transform.position;
        }

        foreach (var uIDwarf in inventoryDwarf.uIDwarfs)
        {
            if (uIDwarf.dwarf != null && uIDwarf.dwarf.items["WeaponMainhand"] != null)
            {
                return uIDwarf.transform.position;
            }
        }
        index = inventoryDwarf.uIDwarfs.FindIndex(i => i.dwarf != null);
        return inventoryDwarf.uIDwarfs[index].transform.position;
    }

    /// <summary>
    /// Returns the position of the first empty or the first filled item slot. As in
    /// GetDwarfPosition, an index of -1 makes the indexer throw.
    /// </summary>
    private Vector3 GetInventoryPosition(bool isEmpty)
    {
        int index;
        if (isEmpty)
        {
            index = inventory.uIItems.FindIndex(i => i.item == null);
        }
        else
        {
            index = inventory.uIItems.FindIndex(i => i.item != null);
        }

        return inventory.uIItems[index].transform.position;
    }
}
