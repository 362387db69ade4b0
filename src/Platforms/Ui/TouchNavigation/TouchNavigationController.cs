/*
 * Builds and maintains touch navigation icons, one per available option, ordered by a fixed list
 * and placed under a side or bottom container depending on screen aspect ratio. Enabling
 * subscribes to scene, navigation, layer, resolution and tutorial events, builds the icons and
 * reparents them; disabling removes those subscriptions. Navigation changes move the matching icon
 * to its selected position, and visibility is recomputed from pause, layer and tutorial state. Any
 * code can call RequestSelection to point an arrow at an option's icon until that icon reports
 * being pressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Platforms.Ui.TouchNavigation
{
    public class TouchNavigationController : MonoBehaviour
    {
        [SerializeField] private RectTransform _arrow;
        [SerializeField] private TouchIcon _visualPrefab;
        [SerializeField] private RectTransform _bottomParent;
        [SerializeField] private RectTransform _sideParent;
        [SerializeField] private CanvasGroup _canvasGroup;
    
        /// <summary>
        /// Aspect ratios wider than 2:1 use the side container, e.g. 2400x1080 gives 2.22 and picks
        /// _sideParent, while 1920x1080 gives 1.78 and picks _bottomParent.
        /// </summary>
        private Transform ActiveParent => Screen.width / (float) Screen.height > 2f ? _sideParent : _bottomParent;
        
        public static event Action<NavigationOption> OnSelectionRequested;
    
        /// <summary>
        /// Options currently shown, in _orderOverride order; entry i is drawn by
        /// _visualInstances[i].
        /// </summary>
        private List<NavigationOption> _cachedNavigationOptions;
        /// <summary>
        /// Pooled icons, reused by index; surplus ones are hidden rather than destroyed.
        /// </summary>
        private readonly List<TouchIcon> _visualInstances = new();
        private Sprite[] _sprites;
        /// <summary>
        /// Together with _requestedOption this describes the pending arrow request set by
        /// HandleSelectionRequest and cleared by OnNavigationPressed.
        /// </summary>
        private bool _selectionRequested;
        private NavigationOption _requestedOption;
        private int Count => _cachedNavigationOptions.Count;
        
        //Might be used to block some options from being displayed in the selection panel at a later time
        private List<NavigationOption> _orderOverride = new()
        {
            NavigationOption.Menu,
            NavigationOption.Tavern,
            NavigationOption.Storage,
            NavigationOption.Forge,
            NavigationOption.Inventory,
            NavigationOption.RecruitCards,
            NavigationOption.ItemCards,
            NavigationOption.BattleCards,
            NavigationOption.Raid,
        };

        private void Awake()
        {
            // Sprites are indexed through NavigationPanel.NAVIGATION_SPRITE_NUM in
            // InitSelectionVisuals, so their load order determines which image each option gets.
            _sprites = Resources.LoadAll<Sprite>("icons_ui/icons_ui");
        }
        
        /// <summary>
        /// Raises the static event, so only controllers that are currently enabled and subscribed
        /// handle the request.
        /// </summary>
        public static void RequestSelection(NavigationOption option) => OnSelectionRequested?.Invoke(option);
        
        private void Start()
        {
            HideArrow();
        }

        private void OnEnable()
        {
            OnSelectionRequested += HandleSelectionRequest;
            CanvasHelper.OnResolutionOrOrientationChanged += OnResolutionOrientationChangeDetected;
            SceneControlManager.OnNavigationChanged += OnNavigationChanged;
            SceneControlManager.OnSceneChanged += CheckVisibility;
            NavigationLayer.OnCurrentLayerChanged += OnNavigationLayerChanged;
            _cachedNavigationOptions = NavigationPanel.GetAllCurrentNavigationOptions(SceneControlManager.Instance.GetCurrentNavigation());
            MainManager.OnTutorialNumberChange += OnTutorialNumberChange;
            
            InitVisual();
            // Reparenting after InitVisual also moves icons created under a previous ActiveParent
            // to the container matching the current screen shape.
            MigrateButtonsToParent(ActiveParent, SceneControlManager.Instance.GetCurrentNavigation());
        }

        private void OnDisable()
        {
            OnSelectionRequested -= HandleSelectionRequest;
            CanvasHelper.OnResolutionOrOrientationChanged -= OnResolutionOrientationChangeDetected;
            SceneControlManager.OnNavigationChanged -= OnNavigationChanged;
            SceneControlManager.OnSceneChanged -= CheckVisibility;
            NavigationLayer.OnCurrentLayerChanged -= OnNavigationLayerChanged;
            MainManager.OnTutorialNumberChange -= OnTutorialNumberChange;
        }
        
        private void OnDestroy()
        {
            // The TouchIcon subscription is made per request and not removed in OnDisable, so it
            // is released here if a request is still pending when the object is destroyed.
            TouchIcon.OnNavigationChangeRequested -= OnNavigationPressed;
        }
        
        public void HideAllEntries()
        {
            foreach (TouchIcon icon in _visualInstances)
                icon.gameObject.SetActive(false);
        }
        
        private void MigrateButtonsToParent(Transform newParent, NavigationOption newState)
        {
            foreach (TouchIcon icon in _visualInstances)
            {
                icon.transform.SetParent(newParent);
                // Passes true as the second argument, where selection-only updates pass false.
                icon.MoveToPosition(newState == icon.NavigationOption, true);
            }
        
            FixIphoneSaveArea();
        }

        private void HideArrow()
        {
            _arrow.gameObject.SetActive(false);
        }
        
        private void ShowArrow(NavigationOption option)
        {
            // Invalid means no pending request, so the arrow is hidden;
            // OnResolutionOrientationChangeDetected relies on this after a request has been
            // completed.
            if (option == NavigationOption.Invalid)
            {
                _arrow.gameObject.SetActive(false);
                return;
            }

            _arrow.gameObject.SetActive(true);
            TouchIcon icon = _visualInstances.Find(o => o.NavigationOption == option);
        
            _arrow.position = icon.RectTransform.position;
            _arrow.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, icon.RectTransform.rect.height);
            _arrow.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, icon.RectTransform.rect.width);
            // The arrow is rotated 90 degrees when the icons sit in the side container.
            _arrow.rotation = ActiveParent == _bottomParent ? Quaternion.identity : Quaternion.Euler(0, 0,90);
        }
    
        private void InitVisual()
        {
            List<NavigationOption> availableOptions = NavigationPanel.GetAllCurrentNavigationOptions(SceneControlManager.Instance.GetCurrentNavigation());
            
            // Initialize with the _orderOverride, then remove options that aren't available
            _cachedNavigationOptions = new List<NavigationOption>(_orderOverride);
            
            // Options that are available but not in _orderOverride are never shown, and the
            // surviving ones keep _orderOverride order, e.g. available Raid and Menu yields Menu
            // then Raid.
            for (int i = _orderOverride.Count - 1; i >= 0; i--)
            {
                if (!availableOptions.Contains(_orderOverride[i]))
                    _cachedNavigationOptions.Remove(_orderOverride[i]);
            }
            
            // With no options the existing instances are left as they were.
            if (_cachedNavigationOptions.Count == 0)
                return;
            
            InitSelectionVisuals(_cachedNavigationOptions);
        }
    
        private void InitSelectionVisuals(List<NavigationOption> entries)
        {
            if (entries == null)
            {
                HideAllEntries();
                return;
            }

            int count = entries.Count;
            NavigationOption quickTravelState = SceneControlManager.Instance.GetCurrentNavigation();
            for (int i = 0; i < count; i++)
            {
                NavigationOption option = entries[i];
                TouchIcon instance = GetOrCreateInstance(i);
            
                instance.SetImage(_sprites[NavigationPanel.NAVIGATION_SPRITE_NUM[option]], option);
                instance.MoveToPosition(quickTravelState == option, false);
                instance.gameObject.SetActive(true);
            }

            UpdateIconSizes(count);

            // Hides pooled icons beyond the new count, e.g. after 9 options shrink to 6 the last 3
            // instances are deactivated.
            if (_visualInstances.Count > entries.Count)
            {
                for (int i = entries.Count; i < _visualInstances.Count; i++)
                    _visualInstances[i].gameObject.SetActive(false);
            }
        }

        private TouchIcon GetOrCreateInstance(int index)
        {
            if (_visualInstances.Count > index)
                return _visualInstances[index];

            // New icons go to whichever container is active at creation; MigrateButtonsToParent
            // later moves them if the screen shape changes.
            TouchIcon newIcon = Instantiate(_visualPrefab, ActiveParent);
            _visualInstances.Add(newIcon);
            return newIcon;
        }
        
        /// <summary>
        /// Icons shrink 4 units and spacing 1.25 units per icon above five, down to floors of 95
        /// and 10, e.g. 9 icons give 110 - 16 = 94 clamped to 95 and spacing 15 - 5 = 10, while 7
        /// icons give 102 and 12.5.
        /// </summary>
        private void UpdateIconSizes(int activeCount)
        {
            //Calculate size 
            float iconSize;
            if (activeCount <= 5)
            {
                iconSize = 110f; // Full size for 3-5 items
            }
            else
            {
                float reduction = (activeCount - 5) * 4; // 4px reduction per extra item
                iconSize = Mathf.Max(95f, 110f - reduction);
            }
        
            // Calculate spacing
            float spacing;
            if (activeCount <= 5)
            {
                spacing = 15f; // Normal spacing for 3-5 items
            }
            else
            {
                float reduction = (activeCount - 5) * 1.25f; // 1.25px reduction per extra item
                spacing = Mathf.Max(10f, 15f - reduction);
            }

            // Bounded by both counts so a caller passing more than the pooled instances cannot
            // index past the list.
            for (int i = 0; i < activeCount && i < _visualInstances.Count; i++)
            {
                LayoutElement layoutElement = _visualInstances[i].GetComponent<LayoutElement>();
                if (layoutElement != null)
                {
                    layoutElement.preferredWidth = iconSize;
                    layoutElement.preferredHeight = iconSize;
                }
            }
            
            // Spacing is only applied when the active container has a VerticalLayoutGroup.
            VerticalLayoutGroup layoutGroup = ActiveParent.GetComponent<VerticalLayoutGroup>();
            if (layoutGroup != null)
                layoutGroup.spacing = spacing;
        }
    
        private void UpdateSelectionVisual(NavigationOption newState)
        {
            foreach (TouchIcon icon in _visualInstances)
                icon.MoveToPosition(newState == icon.NavigationOption, false);
        }
        
        /// <summary>
        /// Hidden in the pause menu, when the current navigation layer blocks quick navigation, and
        /// during the tutorial before step 4.
        /// </summary>
        private bool ShouldBeVisible()
        {
            if (SceneControlManager.Instance.IsInPauseMenu)
                return false;
            
            if (NavigationLayer.CurrentLayer != null && NavigationLayer.CurrentLayer.BlockQuickNavigation)
                return false;
            
            if (MainManager.Instance.IsTutorial() && MainManager.Instance.tutorialNumber < 4)
                return false;

            return true;
        }
        
        private void CheckVisibility()
        {
            bool visible = ShouldBeVisible();
            // Alpha alone would leave the hidden panel catching touches, so interaction and
            // raycast blocking are switched off with it.
            _canvasGroup.alpha = visible ? 1f : 0f;
            _canvasGroup.interactable = visible;
            _canvasGroup.blocksRaycasts = visible;
        }
        
        private void FixIphoneSaveArea()
        {
        }

        
        private void HandleSelectionRequest(NavigationOption option)
        {
            // Requests for options not currently shown are ignored, so no arrow appears.
            if (_cachedNavigationOptions.Contains(option) == false)
                return;
        
            // The press listener is attached only while a request is pending and removed again in
            // OnNavigationPressed.
            TouchIcon.OnNavigationChangeRequested += OnNavigationPressed;
            _selectionRequested = true;
            _requestedOption = option;
            ShowArrow(option);
        }
        
        private void OnNavigationPressed(NavigationOption request)
        {
            if (_selectionRequested == false)
                return;

            if (_requestedOption != request)
                return;
            
            HideArrow();
            _selectionRequested = false;
            _requestedOption = NavigationOption.Invalid;
            TouchIcon.OnNavigationChangeRequested -= OnNavigationPressed;
        }
        
        private void OnResolutionOrientationChangeDetected()
        {
            // Sizes are reapplied because spacing lives on the newly active container's layout
            // group.
            MigrateButtonsToParent(ActiveParent, SceneControlManager.Instance.GetCurrentNavigation());
            UpdateIconSizes(_cachedNavigationOptions.Count);
            ShowArrow(_requestedOption); //Note this should always update the arrow to its correct location even after reparenting
        }

        private void OnNavigationChanged(NavigationOption newState)
        {
            CheckVisibility();
            UpdateSelectionVisual(newState);
        }
        
        /// <summary>
        /// Only visibility is recomputed; the tutorial step matters because ShouldBeVisible hides
        /// the panel before step 4.
        /// </summary>
        private void OnTutorialNumberChange(int step) => CheckVisibility();

        private void OnNavigationLayerChanged() => CheckVisibility();
    }
}
