/*
 * Builds the bar of scene-navigation buttons and turns clicks, number-pad keys, arrow keys,
 * gamepad view buttons and external requests into scene changes. Awake settles the current and
 * previous option, asks GetAllCurrentNavigationOptions for the ordered list, and instantiates one
 * symbol per option. Each frame, Update gathers a target from the keyboard, the gamepad and any
 * pending radial or touch request, checks CanNavigate, and lets the matching symbol start the
 * change. Control-scheme changes decide whether the panel is visible, interactable and parked off
 * screen.
 */
using System;
using System.Collections.Generic;
using Common;
using Platforms.Ui;
using Platforms.Ui.Radial;
using Platforms.Ui.TouchNavigation;
using Rewired;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.UI;
using Debug = System.Diagnostics.Debug;

public class NavigationPanel : MonoBehaviour
{
    /// <summary>
    /// Raised only when SymbolClicked actually loads a scene, with this panel as sender.
    /// </summary>
    [HideInInspector]
    public event EventHandler onNavigationChanged;
    /// <summary>
    /// Static counterpart raised on every SymbolClicked call, including selection-only syncs,
    /// carrying the requested option.
    /// </summary>
    public static event Action<NavigationOption> OnNavigationChanged;

	public GameObject symbolPrefab;
    public RerollButton rerollButton;
    public TooltipInfoNavigation tooltip;

    private List<UISymbolNavigation> _navigationSymbols = new List<UISymbolNavigation>();
    private UISymbolNavigation _menuNavigationSymbol;
	private Vector2 _startAnchoredPosition;
	private RectTransform _rectTransform;

    /// <summary>
    /// Maps each option to an index into the sprite array loaded from icons_ui in Awake. An option
    /// missing here would throw when its symbol is built.
    /// </summary>
    public static Dictionary<NavigationOption, int> NAVIGATION_SPRITE_NUM = new()
    {
        { NavigationOption.CardDecks, 16 }, { NavigationOption.BattleCards, 0 },
        { NavigationOption.ItemCards, 2 }, { NavigationOption.RecruitCards, 1 },
        { NavigationOption.Menu, 9 }, { NavigationOption.Formation, 14 },
        { NavigationOption.Forge, 13 }, { NavigationOption.Tavern, 12 },
        { NavigationOption.Raid, 10 }, { NavigationOption.Runes, 4 },
        { NavigationOption.Inventory, 3 }, { NavigationOption.Storage, 24 }
    };

    public Dictionary<NavigationOption, bool> unlockedHalls = new Dictionary<NavigationOption, bool>();
    /// <summary>
    /// Holds a pending request from the radial menu or touch icons. Update consumes it once through
    /// HandleChangeRequest, and it overrides key input from the same frame.
    /// </summary>
    private NavigationOption _changeRequest = NavigationOption.Invalid;

    /// <summary>
    /// HandleKeyboardInput checks every entry, so if two entries match a pressed key, the one later
    /// in enumeration order is kept.
    /// </summary>
    private static Dictionary<NavigationOption, List<KeyCode>> NAVIGATION_KEYCODE = new()
    {
        { NavigationOption.Formation, new List<KeyCode>() { KeyCode.Keypad0 } },
        { NavigationOption.RecruitCards, new List<KeyCode>() { KeyCode.Keypad9 } },
        { NavigationOption.ItemCards, new List<KeyCode>() { KeyCode.Keypad8 } },
        { NavigationOption.Inventory, new List<KeyCode>() { KeyCode.Keypad7 } },
        { NavigationOption.Forge, new List<KeyCode>() { KeyCode.Keypad7 } },
        { NavigationOption.Storage, new List<KeyCode>() { KeyCode.Keypad6 } },
        { NavigationOption.Tavern, new List<KeyCode>() { KeyCode.Keypad5 } },
        { NavigationOption.Raid, new List<KeyCode>() { KeyCode.Keypad4 } },
        { NavigationOption.BattleCards, new List<KeyCode>() { KeyCode.Keypad3 } },
        { NavigationOption.Menu, new List<KeyCode>() { KeyCode.Keypad2 } },
        { NavigationOption.Runes, new List<KeyCode>() { KeyCode.Keypad1 } },
    };

    private void Awake()
    {
        NavigationOption current, previous;
        // In the event scene the bookmark decides the current option, is pushed into
        // SceneControlManager, and there is no previous option. Elsewhere both values come from
        // SceneControlManager.
        if (gameObject.scene.name == "EventScene")
        {
            current = MainManager.Instance.GetBookmark();
            previous = NavigationOption.Invalid;
            SceneControlManager.Instance.SetCurrentNavigation(current);
        }
        else
        {
            current = SceneControlManager.Instance.GetCurrentNavigation();
            previous = SceneControlManager.Instance.GetPreviousNavigation();
        }

        // Create all navigation panels relevant to the game
        var navigationOptions = GetAllCurrentNavigationOptions(current);
        var allSymbols = Resources.LoadAll<Sprite>("icons_ui/icons_ui");
        foreach (var navigationOption in navigationOptions)
        {
            // Instantiate the button prefab and save the reference to the collection of symbols that are on the navigation panel
            var symbol = Instantiate(symbolPrefab, transform);
            symbol.transform.localScale = new Vector3(1, 1, 1);
            var symbolDetails = symbol.GetComponentInChildren<UISymbolNavigation>();

            // Add the symbol to the container
            symbolDetails.NavigationPanel = this;
            _navigationSymbols.Add(symbolDetails);
            _navigationSymbols[^1].symbolSprite = allSymbols[NAVIGATION_SPRITE_NUM[navigationOption]];
            _navigationSymbols[^1].navigationOption = navigationOption;
            // Passes a name built from the option; for example, Forge gives "ForgeKey".
            _navigationSymbols[^1].SetSymbolName($"{navigationOption}Key");

            // Check for settings menu
            if (navigationOption == NavigationOption.Menu)
                _menuNavigationSymbol = symbolDetails;

            // If specific symbol is the same as the current scene then the symbol needs to be selected at start.
            // If symbol clicked last then it needs to be not selected at start.
            if (current == navigationOption)
                _navigationSymbols[^1].selectOnStart = true;
            else if (previous == navigationOption)
                _navigationSymbols[^1].deactivateOnStart = true;
        }
        
        // The CanvasGroup is added here so that it exists before Start calls
        // OnControlSchemeChanged.
        _rectTransform = (RectTransform)transform;
        _startAnchoredPosition = _rectTransform.anchoredPosition;
        _canvasGroup = gameObject.AddComponent<CanvasGroup>();
    }

    private CanvasGroup _canvasGroup;
    
    private void Start()
    {
        // Static events keep references to this panel, so each subscription is undone in
        // OnDestroy. The current scheme is applied right away instead of waiting for a change.
        MainManager.OnControlSchemeChanged += OnControlSchemeChanged;
        RadialMenu.OnNavigationChangeRequested += OnNavigationChangeRequested;
        TouchIcon.OnNavigationChangeRequested += OnNavigationChangeRequested;
        OnControlSchemeChanged(MainManager.CurrentControlScheme);

        if (MainManager.CurrentControlScheme == EControlScheme.Gamepad)
            ShowThenHideNavigation();
    }

    private void OnDestroy()
    {
        MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;
        RadialMenu.OnNavigationChangeRequested -= OnNavigationChangeRequested;
        TouchIcon.OnNavigationChangeRequested -= OnNavigationChangeRequested;
    }

    private void OnNavigationChangeRequested(NavigationOption request) =>
        _changeRequest = request;

    private void OnControlSchemeChanged(EControlScheme scheme)
    {
        // Touch makes the bar invisible and non-interactable, while keyboard and gamepad keep it
        // visible. Any non-gamepad scheme also moves it back to its start position.
        _canvasGroup.alpha = scheme == EControlScheme.Touch ? 0 : 1;
        _canvasGroup.interactable = scheme != EControlScheme.Touch;
        
        if (scheme != EControlScheme.Gamepad)
            ShowNavigation();

        // Without a Menu symbol, as when the option list was emptied for Formation or Runes, the
        // gamepad hide below is skipped.
        if (_menuNavigationSymbol == null) return;

        var gamepad = scheme == EControlScheme.Gamepad;
        if (gamepad)
            ShowThenHideNavigation();

        // On gamepad the Menu symbol is hidden, and the pause button reaches Menu through
        // HandleControllerInput instead.
        _menuNavigationSymbol.gameObject.SetActive(!gamepad);
    }

	/// <summary>
	/// Order matters because symbols are built in this order and arrow and view cycling move by
	/// index. Menu is always last when present. Example outside the tutorial, with all halls
	/// unlocked, no conquest V run and IsConquestVLevel(-1) false: Raid, BattleCards, ItemCards,
	/// RecruitCards, Inventory, Forge, Storage, Tavern, Menu.
	/// </summary>
	public static List<NavigationOption> GetAllCurrentNavigationOptions(NavigationOption currentNavigation)
    {
        var navigationOptions = new List<NavigationOption>();
        // The tutorial gets a fixed five-option bar, except when it is already in Inventory, where
        // the normal list is built.
        if (MainManager.Instance.IsTutorial() && currentNavigation != NavigationOption.Inventory)
        {
            navigationOptions.Add(NavigationOption.BattleCards);
            navigationOptions.Add(NavigationOption.ItemCards);
            navigationOptions.Add(NavigationOption.RecruitCards);
            navigationOptions.Add(NavigationOption.Inventory);
            navigationOptions.Add(NavigationOption.Menu);
            return navigationOptions;
        }
        var unlockedHalls = SaveDataManager.Instance.globalData.unlockedHalls;
        if (unlockedHalls.Contains("raid"))
        {
            // In a conquest V run, Raid appears only when IsConquestVLevel(-1) holds or raidLevel
            // is at least 9.
            if (MainManager.Instance.IsConquestVRun())
            {
                if (MainManager.Instance.IsConquestVLevel(-1) || MainManager.Instance.raidLevel >= 9)
                    navigationOptions.Add(NavigationOption.Raid);
            }
            else
            {
                navigationOptions.Add(NavigationOption.Raid);
            }
        }
        // BattleCards is left out while IsConquestVLevel(-1) holds and raidLevel is below 9.
        if (!MainManager.Instance.IsConquestVLevel(-1) || MainManager.Instance.raidLevel >= 9)
            navigationOptions.Add(NavigationOption.BattleCards);
        navigationOptions.Add(NavigationOption.ItemCards);
        navigationOptions.Add(NavigationOption.RecruitCards);
        navigationOptions.Add(NavigationOption.Inventory);
        if (unlockedHalls.Contains("forge"))
            navigationOptions.Add(NavigationOption.Forge);
        if (unlockedHalls.Contains("storage"))
            navigationOptions.Add(NavigationOption.Storage);
        if (unlockedHalls.Contains("tavern"))
            navigationOptions.Add(NavigationOption.Tavern);
        navigationOptions.Add(NavigationOption.Menu);

        // Formation and Runes get an empty list, so no symbols are built there.
        if (currentNavigation == NavigationOption.Formation || currentNavigation == NavigationOption.Runes)
            navigationOptions.Clear();

        return navigationOptions;
    }

    /// <summary>
    /// The first applicable check decides. Invalid never navigates, the tutorial manager rules
    /// during the tutorial, then a reroll button's card state, then the forge's state. When none of
    /// these apply, navigation is allowed.
    /// </summary>
    public bool CanNavigate(NavigationOption navigationDestination, bool progressTutorial = true)
    {
        if (navigationDestination == NavigationOption.Invalid)
            return false;

        if (MainManager.Instance.IsTutorial())
        {
            return TutorialManagerEventScene.Instance.CanNavigate(navigationDestination, progressTutorial);
        }
        
        if (rerollButton != null)
            return rerollButton.CanPickCard();
        if (ForgeManager.Instance != null)
            return ForgeManager.Instance.CanNavigate();
        
        return true;
    }

	/// <summary>
	/// With loadScene false only the visuals change: the matching symbol is selected and nothing is
	/// loaded, which is how UpdateNavigationVisuals uses it.
	/// </summary>
	public void SymbolClicked(NavigationOption navigationOption, bool loadScene = true)
	{
        NavigationOption changedNavigation = NavigationOption.Invalid;
        foreach (var navigationElement in _navigationSymbols)
        {
            if (navigationElement.navigationOption == navigationOption)
            {
                changedNavigation = navigationElement.navigationOption;
                if (!loadScene)
                    navigationElement.SelectSymbol();
            }
            else if (navigationOption != NavigationOption.Menu)
            {
                navigationElement.DeselectSymbol();
            }
        }

        if (loadScene)
        {
            SceneControlManager.Instance.NavigateScene(changedNavigation);
            onNavigationChanged?.Invoke(this, EventArgs.Empty);
        }

        if (MainManager.CurrentControlScheme == EControlScheme.Gamepad) // Drop the navigation panel off the screen
            ShowThenHideNavigation();

        OnNavigationChanged?.Invoke(navigationOption);
    }

    public void ShowTooltip(NavigationOption navigationOption)
    {
        tooltip.ShowTooltipForNavigation(navigationOption);        
	}

    public void DisableTooltip()
    {
        tooltip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing before any navigation has happened. Otherwise it resets every symbol's position
    /// and re-selects the current option without loading a scene.
    /// </summary>
    public void UpdateNavigationVisuals()
    {
        if (SceneControlManager.Instance.GetPreviousNavigation() == NavigationOption.Invalid)
            return;

        foreach (var navSymbol in _navigationSymbols)
        {
            navSymbol.ResetPosition();
        }

        SymbolClicked(SceneControlManager.Instance.GetCurrentNavigation(), false);
    }

    private void Update()
    {
        // Only the panel whose scene is the current scene handles input, so a panel in another
        // loaded scene stays idle.
        if (SceneControlManager.Instance.GetCurrentScene() != gameObject.scene.name)
            return;

        // Did the user click on key to navigate somewhere else?
        var quickNavigation = NavigationOption.Invalid;
        HandleKeyboardInput(ref quickNavigation);
        HandleControllerInput(ref quickNavigation);

        // Later sources override earlier ones: keyboard, then gamepad, then a pending request. A
        // request made during the tutorial does not advance the tutorial.
        var changeRequested = HandleChangeRequest(ref quickNavigation, out var progressTutorial);
        if (!CanNavigate(quickNavigation, progressTutorial))
            return;

        // Activate the symbol, which triggers the rest
        foreach (var symbol in _navigationSymbols)
            if (symbol.navigationOption == quickNavigation)
                symbol.TryChangeNavigation();

        // After a key or button jump, the gamepad panel is parked off screen again. A radial or
        // touch request leaves it where it is.
        if (MainManager.CurrentControlScheme == EControlScheme.Gamepad && !changeRequested)
            ShowThenHideNavigation(); // Drop the navigation panel off the screen
    }

    /// <summary>
    /// Deactivates at most one popout per call, checking DetailsPopout, then ShopPopout, then
    /// BrawlSettingsPopout. GameObject.Find sees only active objects, so a hidden popout is
    /// skipped.
    /// </summary>
    private bool CloseOpenPanels()
    {
        var panel = GameObject.Find("DetailsPopout");
        if (panel != null)
        {
            panel.SetActive(false);
            return true;
        }
        
        panel = GameObject.Find("ShopPopout");
        if (panel != null)
        {
            panel.SetActive(false);
            return true;
        }
        
        panel = GameObject.Find("BrawlSettingsPopout");
        if (panel != null)
        {
            panel.SetActive(false);
            return true;
        }
        
        return false;
    }
    
    public UISymbolNavigation GetNavigationSymbol(NavigationOption navigationOption)
    {
        return _navigationSymbols.Find(n => n.navigationOption == navigationOption);
    }

    private void HandleKeyboardInput(ref NavigationOption quickNavigation)
    {
        // Exits early on frames with no new key press, and ignores input while userIsTyping is
        // set.
        if (!Input.anyKeyDown)
            return;

        if (MainManager.Instance.userIsTyping)
			return;
        
        // Check every keycode that should be used for a specific navigation
        foreach (KeyValuePair<NavigationOption, List<KeyCode>> kvp in NAVIGATION_KEYCODE)
            foreach (KeyCode keycode in kvp.Value)
                if (Input.GetKeyDown(keycode))
                    quickNavigation = kvp.Key;

        if (quickNavigation == NavigationOption.Invalid)
        {
            var currentNavigation = SceneControlManager.Instance.GetCurrentNavigation();

            // The left arrow moves one index up the list and the right arrow one index down. The
            // bound excludes the last index, which holds Menu. Example with nine symbols and
            // Inventory at index 4: left gives index 5, Forge. From index 7, left gives 8 and
            // nothing happens.
            var shiftAmount = 0;
            if (Input.GetKeyDown(KeyCode.LeftArrow))
                shiftAmount = 1;
            else if (Input.GetKeyDown(KeyCode.RightArrow))
                shiftAmount = -1;
            if (shiftAmount == 0)
                return;

            var nextIndex = _navigationSymbols.FindIndex(n => n.navigationOption == currentNavigation) + shiftAmount;
            if (nextIndex >= 0 && nextIndex < _navigationSymbols.Count - 1)
                quickNavigation = _navigationSymbols[nextIndex].navigationOption;
        }
    }

    private void HandleControllerInput(ref NavigationOption quickNavigation)
    {
        if (MainManager.CurrentControlScheme != EControlScheme.Gamepad)
            return;

        if (NavigationLayer.CurrentLayer != null && NavigationLayer.CurrentLayer.BlockQuickNavigation)
            return;

        var player = ReInput.players.GetPlayer(0);
        // Pause is read on release, goes straight to Menu, and overrides anything the keyboard
        // chose this frame.
        if (player.GetButtonUp(RewiredConsts.Action.UiPause))
        {
            quickNavigation = NavigationOption.Menu;
            return;
        }
        
        if (quickNavigation == NavigationOption.Invalid)
        {
            var shift = 0;
            if (player.GetButtonDown(RewiredConsts.Action.PreviousView))
                shift = 1;
            else if (player.GetButtonDown(RewiredConsts.Action.NextView))
                shift = -1;
            if (shift == 0)
                return;

            var currentNavigation = SceneControlManager.Instance.GetCurrentNavigation();
            var maxIndex = _navigationSymbols.Count - 1;
            if (maxIndex <= 0)
                return;
            // If the current option has no symbol, index is -1. With maxIndex 5, shift 1 then
            // gives 0 and shift -1 gives 3.
            var index = _navigationSymbols.FindIndex(n => n.navigationOption == currentNavigation);
            // Wraps over all buttons except the last, which is normally Menu. With 6 buttons,
            // maxIndex is 5: from index 4 with shift 1, (4 + 1 + 5) % 5 = 0. With one button or
            // none there is nothing to cycle.
            var wrappedIndex = (index + shift + maxIndex) % maxIndex;
            quickNavigation = _navigationSymbols[wrappedIndex].navigationOption;
        }
    }

    /// <summary>
    /// Moves a pending request into quickNavigation and clears it, so each request is acted on only
    /// once. During the tutorial it also tells CanNavigate not to advance the tutorial.
    /// </summary>
    private bool HandleChangeRequest(ref NavigationOption quickNavigation, out bool progressTutorial)
    {
        progressTutorial = true;

        if (_changeRequest == NavigationOption.Invalid)
            return false;

        quickNavigation = _changeRequest;
        _changeRequest = NavigationOption.Invalid;

        if (MainManager.Instance.IsTutorial())
            progressTutorial = false;

        return true;
    }

    private void ShowNavigation() => _rectTransform.anchoredPosition = _startAnchoredPosition;
    
    private void HideNavigation()
    {
        // Moves the panel down from its start position by its own height plus half the screen
        // height. Screen.height / 2 is integer division, so a height of 1081 gives 540.
        var hideLeftAmount = new Vector2(0, _rectTransform.rect.height + Screen.height / 2);
        _rectTransform.anchoredPosition = _startAnchoredPosition - hideLeftAmount;
    }    
    
    /// <summary>
    /// Only hides the panel. It comes back through ShowNavigation when the scheme changes away from
    /// gamepad.
    /// </summary>
    private void ShowThenHideNavigation() => HideNavigation();
}
