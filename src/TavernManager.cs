/*
 * Runs the tavern screen as a scene singleton. It links the clan panel, the tavern panel and a
 * held-dwarf slot, each found by name. It keeps two cursor modes, beer (with an amount in
 * _levelsFromBeer) and selling, and turning either on clears the other. Right click or the gamepad
 * cancel action leaves a mode or puts a held dwarf back. RetireDwarf moves a dwarf's equipment to
 * the inventory, removes the dwarf and converts its experience into beer experience.
 */
using Common;
using Platforms.Ui;
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Utility;

public class TavernManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake; any later instance destroys itself.
    /// </summary>
    public static TavernManager Instance;

    public ButtonRetireTavern sellButton;
    public ButtonExpBeerTavern beerButton1;
    public ButtonExpBeerTavern beerButton10;
    public ConfirmPopout confirmPopout;

    private UIInventoryDwarf _uIActiveClanPanel;
    private UIInventoryTavernDwarf _uITavernPanel;
    private UIDwarf _selectedDwarf;

    [SerializeField] private Platforms.Ui.NavigationLayer _navigationLayer;

    private bool _isBeerCursor;
    private bool _isSellingCursor;
    private int _levelsFromBeer;

    public int LevelsFromBeer { get => _levelsFromBeer; }

    /// <summary>
    /// create instance of this class
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;

        // GameObject.Find returns null when no object has that name, so each of these objects must
        // exist in the scene or Awake throws.
        _uITavernPanel = GameObject.Find("TavernPanel").GetComponent<UIInventoryTavernDwarf>();
        _uIActiveClanPanel = GameObject.Find("CharacterPanel").GetComponent<UIInventoryDwarf>();
        _selectedDwarf = GameObject.Find("SelectedDwarf").GetComponentInChildren<UIDwarf>();
    }

    private void OnEnable()
    {
        _navigationLayer.OnLayerSelected += OnLayerChanged;
    }

    private void OnDisable()
    {
        _navigationLayer.OnLayerSelected -= OnLayerChanged;
    }

    private void OnLayerChanged()
    {
        // Focus is given only when this layer is current, no selection is in progress and the
        // layer has no remembered selection; then the first clan slot is selected as the starting
        // point for gamepad navigation.
        if (NavigationLayer.CurrentLayer != _navigationLayer) return;
        if (EventSystem.current.alreadySelecting) return;
        if (_navigationLayer.LastSelectedGameObject != null) return;

        _uIActiveClanPanel.uIDwarfs[0].Select();
    }

    void Update()
    {
        // if right click, cancel activity of sell, beer or exp
        if (Input.GetMouseButtonDown(1))
        {
            // Right click leaves either mode. Clearing _levelsFromBeer matters because the beer
            // buttons compare LevelsFromBeer against their own amount.
            if (_isBeerCursor)
            {
                _isBeerCursor = false;
                _levelsFromBeer = 0;
                CursorManager.Instance.SetNormalCursor();
            }
            if (_isSellingCursor)
            {
                _isSellingCursor = false;
                CursorManager.Instance.SetNormalCursor();
            }
        }

        CheckControllerInput();
    }

    public bool IsSellingCursor()
    {
        return _isSellingCursor;
    }

    public bool IsBeerCursor()
    {
        return _isBeerCursor;
    }

    public int GetBeerExp()
    {
        return _levelsFromBeer;
    }

    public void BeerButtonClicked(int beerExp)
    {
        // set sell cursor to false
        _isSellingCursor = false;

        // Any beer button toggles beer mode rather than switching the amount: with beer 1 active,
        // pressing the beer 10 button turns beer mode off and resets the amount to 0.
        _isBeerCursor = !_isBeerCursor;
        if (_isBeerCursor)
        {
            // set beer level
            _levelsFromBeer = beerExp;

            CursorManager.Instance.SetBeerCursor();
        }
        else
        {
            _levelsFromBeer = 0;
            CursorManager.Instance.SetNormalCursor();
        }
    }

    public void SellButtonClicked()
    {

        // if you have a dwarf selected, you are in gamepad mode, and the sell button was clicked, remove the dwarf from the inventory
        if (_selectedDwarf.dwarf != null)
        {
            // The held slot is cleared only if retirement succeeds, and the method returns either
            // way without touching the cursor modes.
            if (RetireDwarf(_selectedDwarf.dwarf))
            {
                _selectedDwarf.UpdateDwarf(null);
            }
            return;
        }

        // set beer cursor to false
        _isBeerCursor = false;
        _levelsFromBeer = 0;

        // This branch clears beer mode before toggling sell mode.
        _isSellingCursor = !_isSellingCursor;
        if (_isSellingCursor)
        {
            CursorManager.Instance.SetSellCursor();
        }
        else
        {
            CursorManager.Instance.SetNormalCursor();
        }
    }

    public void AskRetirement(Dwarf dwarf, UIDwarf uIDwarfRef)
    {
        // if the popout is currently open, ignore any further clicks on the sell button until the popout is closed again
        if (confirmPopout.gameObject.activeInHierarchy) return;

        // colorStrings
        string colorStringBlue = UIHelpers.blueColorString + DwarfHelpers.Instance.GetTotalExpOfDwarf(dwarf, MainManager.RETIREMENT_EXP_PERC).ToString("0") + "</color>";
        // The localized confirmation text receives the red name as {0} and the blue experience
        // value as {1}.
        string colorStringRed = "<color=red>" + dwarf.name + "</color>";

        confirmPopout.gameObject.SetActive(true);
        confirmPopout.SetConfirmText(string.Format(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "RETIREMENT_CONFIRMATION_TAVERN"), colorStringRed, colorStringBlue));
        // The action captures this dwarf and slot; confirming retires the dwarf and empties the
        // slot only if RetireDwarf returns true.
        confirmPopout.SetConfirmAction(() =>
        {
            if (RetireDwarf(dwarf))
            {
                uIDwarfRef.UpdateDwarf(null);
            }
        });
    }

    public List<UIDwarf> GetOtherDwarfSelectableList(UIInventoryDwarf sender)
    {
        // Returns the slots of the panel opposite to sender; any sender other than the clan panel
        // gets the clan panel's slots.
        return _uIActiveClanPanel == sender ? _uITavernPanel.uIDwarfs : _uIActiveClanPanel.uIDwarfs;
    }

    public List<UIDwarf> GetOtherActiveDwarfSelectableList(UIInventoryDwarf sender)
    {
        return _uIActiveClanPanel == sender ? _uITavernPanel.UiDwarfSlotsWithDwarves : _uIActiveClanPanel.UiDwarfSlotsWithDwarves;
    }

    private bool RetireDwarf(Dwarf dwarf)
    {
        /* the last dwarf of the clan cannot be retired
         *        (dwarves in the tavern are not part of the clan)
         */
        if (dwarf != null)
        {
            // Tavern membership decides both the last-clan-dwarf rule and which list the dwarf is
            // removed from.
            var isTavernDwarf = MainManager.Instance.tavernDwarfs.Contains(dwarf);

            if (!isTavernDwarf && MainManager.Instance.playerDwarfs.Count == 1)
            {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_MOVE_LAST_DWARF", gameObject);
                return false;
            }

            // check if there is enough inventory space
            int itemCount = DwarfHelpers.Instance.GetNumItemsEquipped(dwarf);
            // The equipped items must fit the inventory or else the storage. For example, if
            // maxInventorySpace were 50, holding 48 items and retiring a dwarf with 3 equipped
            // would show the storage message. Retirement would then fail only if the storage could
            // not take the 3 either.
            if (MainManager.Instance.playerItems.Count + itemCount > MainManager.maxInventorySpace)
            {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_ITEM_SENT_TO_STORAGE", gameObject);
                if (MainManager.Instance.storageItems.Count + itemCount > MainManager.maxStorageSpace)
                {
                    InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_INVENTORY_FULL", gameObject);
                    return false;
                }
            }

            // create a copy of the dwarfs exp
            int dwarfExpTemp = DwarfHelpers.Instance.GetTotalExpOfDwarf(dwarf, MainManager.RETIREMENT_EXP_PERC);

            // play sell sound
            SoundManager.Instance.PlaySound("sell", false, 0.8f, 1.2f);

            // if dwarf has golden set, downgrade one item to legendary
            dwarf.items["Shield"] = ItemHelpers.Instance.GoldenSetDowngrade(dwarf.items["Shield"]);

            // add all equipped items to the inventory
            AddItemToInventory(dwarf.items["WeaponMainhand"]);
            AddItemToInventory(dwarf.items["WeaponOffhand"]);
            AddItemToInventory(dwarf.items["Helmet"]);
            AddItemToInventory(dwarf.items["Shoulders"]);
            // This is the Shield value replaced by GoldenSetDowngrade above, so the downgraded
            // item is what gets stored.
            AddItemToInventory(dwarf.items["Shield"]);
            AddItemToInventory(dwarf.items["Artifact1"]);
            AddItemToInventory(dwarf.items["Artifact2"]);

            // remove dwarf from list
            if (isTavernDwarf)
            {
                // remove dwarf from list
                MainManager.Instance.tavernDwarfs.Remove(dwarf);
            }
            else
            {
                // The earlier check keeps at least one dwarf in playerDwarfs after this removal.
                MainManager.Instance.playerDwarfs.Remove(dwarf);
            }

            // add exp to beer
            MainManager.Instance.AddBeerExp(dwarfExpTemp);

            // update both panels
            _uIActiveClanPanel.UpdateAll();
            _uITavernPanel.UpdateAll();

            // unlock achievement
            MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_NURSING_HOME);

            return true;
        }

        return false;
    }

    private void AddItemToInventory(Item item)
    {
        MainManager.Instance.AddItemToInventory(item, gameObject);
    }

    /// <summary>
    /// Tracks the cancel action's state across frames for RewiredHelper.CheckActionUp, which
    /// receives it by reference.
    /// </summary>
    private bool _cancelUp;
    private void CheckControllerInput()
    {
        // Controller cancel is only polled in the gamepad scheme, through Rewired player 0.
        if (MainManager.CurrentControlScheme != EControlScheme.Gamepad)
        {
            return;
        }

        Player player = ReInput.players.GetPlayer(RewiredConsts.Player.Player0);

        if (RewiredHelper.CheckActionUp(player, RewiredConsts.Action.UiCancel, ref _cancelUp))
        {
            TryCancelControllerAction();
        }
    }

    public bool TryCancelControllerAction()
    {
        // first see if you are currently holding a dwarf
        if (_selectedDwarf.dwarf != null)
        {
            Dwarf uiDwarfReference = _selectedDwarf.dwarf;
            _selectedDwarf.UpdateDwarf(null);
            // ReturnToPreviousPosition is called before TryPositionDwarfAtOldPosition reads the
            // dwarf's Position.
            uiDwarfReference.ReturnToPreviousPosition();

            // if the uiDwarfRef is an active dwarf, put it back into its spot
            var isActiveDwarf = MainManager.Instance.IsDwarfInActiveUse(uiDwarfReference);
            var isSuccessfullyPositioned = false;
            // A dwarf in active use first tries the clan panel. Any dwarf not placed there goes to
            // the tavern panel, and the result of that attempt is returned.
            if (isActiveDwarf)
            {
                isSuccessfullyPositioned = TryPositionDwarfAtOldPosition(_uIActiveClanPanel, uiDwarfReference);
            }

            if (isSuccessfullyPositioned)
            {
                return true;
            }
            else
            {
                return TryPositionDwarfAtOldPosition(_uITavernPanel, uiDwarfReference);
            }
        }
        else if (NavigationLayer.CurrentLayer == _navigationLayer)
        {
            // With nothing held, cancel closes the current context through IconGemClose but still
            // returns false; true only means a held dwarf was put back.
            IconGemClose.TryCloseCurrentContext(gameObject);
            return false;
        }

        return false;
    }

    public static bool TryPositionDwarfAtOldPosition(UIInventoryDwarf inventory, Dwarf dwarf)
    {
        // The slot at the dwarf's Position is tried first; if that fails, AddNewDwarf is tried,
        // and success from either returns true.
        bool success = inventory.TryUpdateSlot(dwarf.Position, dwarf);

        // we might have changed it's roster so we need to handle that
        if (!success)
        {
            success = inventory.AddNewDwarf(dwarf);
        }

        return success;
    }
}
