/*
 * A gamepad-only popup menu, opened and closed by a short press of one Rewired action. It builds
 * one button per serialized entry and shows each only while that entry's conditions hold. Each
 * button runs its entry callback and then asks the popup to close. The popup also closes when the
 * control scheme leaves Gamepad, and it moves selection to the first visible button when its
 * navigation layer becomes current.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Ateo.Conditions;
using Rewired;
using TMPro;

namespace Platforms.UI
{
    public class ControllerUiPopup : MonoBehaviour
    {
        /** Variables **/
        // Serialized
        [SerializeField] private ControllerUiPopupButton _buttonPrefab;
        [SerializeField] private Transform _buttonParent;
        [SerializeField] private CloseableWindow _closeableWindow;
        [SerializeField] private bool _keepPopupOpenAfterClick;
        [SerializeField] private Platforms.Ui.NavigationLayer _navigationLayer;
        [SerializeField] private bool _onlyEnableWhenNavigationLayerActive;
        [SerializeField] private Platforms.Ui.NavigationLayer _otherNavigationLayer;
        [SerializeField] private List<ControllerUiPopupEntry> _popupEntries;
        /// <summary>
        /// Action polled in Update for the short press that toggles the popup.
        /// </summary>
        [ActionIdProperty(typeof(RewiredConsts.Action))]
        [SerializeField] private int _actionId = 3;

        // Private
        private List<ControllerUiPopupButton> _instantiatedButtons = new ();
        /// <summary>
        /// Press state carried between frames by reference through CheckActionUp.
        /// </summary>
        private bool _selectPressed;
        private float _selectDownTime;

        /** Methods **/
        // BEHAVIOUR
        private void Start()
        {
            // The window starts closed, and the buttons are then built from the entries.
            _closeableWindow.CloseWindow();
            InitPopup();
        }

        private void OnEnable()
        {
            MainManager.OnControlSchemeChanged += OnControlSchemeChanged;
            Ui.NavigationLayer.OnCurrentLayerChanged += OnNavigationLayerChanged;
            // Applies the current layer right away. On the first enable this runs before Start has
            // built the buttons, so only children already under the parent can be selected then.
            OnNavigationLayerChanged();
        }

        private void OnDisable()
        {
            MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;
            Ui.NavigationLayer.OnCurrentLayerChanged -= OnNavigationLayerChanged;
        }

        private void Update()
        {
            if (MainManager.CurrentControlScheme != Common.EControlScheme.Gamepad)
                return;
                    
            if (Utility.RewiredHelper.CheckActionUp(
                ReInput.players.GetPlayer(0),
                _actionId,
                ref _selectPressed,
                Common.UI.PressBehaviour.Short,
                ref _selectDownTime))
            {
                // An open popup always closes first. Otherwise it stays shut while any other
                // closeable window is open or, when restricted, while the current layer is not
                // _otherNavigationLayer.
                if (_closeableWindow.isActiveAndEnabled)
                    _closeableWindow.CloseWindow();
                else if (CloseableWindow.HasWindowsOpen)
                    return;
                else if(_onlyEnableWhenNavigationLayerActive && Ui.NavigationLayer.CurrentLayer != _otherNavigationLayer)
                    return;
                else
                {
                    _closeableWindow.gameObject.SetActive(true);
                    // With time stopped the window opens through OpenInstant instead of
                    // OpenWindow.
                    if (Time.timeScale == 0)
                        _closeableWindow.OpenInstant();
                    else
                        _closeableWindow.OpenWindow();
                }
                
            }
        }
        
        public void DisablePopup()
        {
            // Buttons call this after their entry callback, so with the flag set a click leaves
            // the popup open.
            if (_keepPopupOpenAfterClick) 
                return;
            
            _closeableWindow.CloseWindow();
        }

        public void InitPopup()
        {
            // Reuses buttons by index and creates only the missing ones, so calling this again
            // refreshes visibility and text without new instances.
            for (int i = 0; i < _popupEntries.Count; i++)
            {
                var entry = _popupEntries[i];
                var button = GetOrCreateButton(i);
                button.gameObject.SetActive(entry.MeetsConditions());
                button.InitButton(entry.LocalisationTable, entry.LocalisationKey, this, entry.Callback);
            }
            
            // Buttons beyond the entry count are hidden rather than destroyed: with 5 buttons and
            // 3 entries, indices 3 and 4 are deactivated.
            if (_instantiatedButtons.Count > _popupEntries.Count)
            {
                for (int i = _popupEntries.Count; i < _instantiatedButtons.Count; i++)
                {
                    _instantiatedButtons[i].gameObject.SetActive(false);
                }
            }
            
            // Passes every instantiated button in list order, hidden ones included.
            Utility.NavigationHelper.SetDirectionalNavigation(_instantiatedButtons, EDirection.Down);
        }

        private ControllerUiPopupButton GetOrCreateButton(int index)
        {
            if (_instantiatedButtons.Count > index)
                return _instantiatedButtons[index];

            var newButton = Instantiate(_buttonPrefab, _buttonParent);
            _instantiatedButtons.Add(newButton);
            return newButton;
        }

        private void OnControlSchemeChanged(Common.EControlScheme scheme)
        {
            if (scheme != Common.EControlScheme.Gamepad)
                _closeableWindow.CloseWindow();
        }

        private void OnNavigationLayerChanged() 
        {
            // Reacts only when this popup's own layer becomes current.
            if (_navigationLayer != Ui.NavigationLayer.CurrentLayer) 
                return;
            
            // Selects the first child under the button parent that is not hidden.
            Transform transform = null;
            for (int i = 0; i < _buttonParent.childCount; i++)
            {
                if (_buttonParent.GetChild(i).gameObject.activeSelf)
                {
                    transform = _buttonParent.GetChild(i);
                    break;
                }
            }
            if (transform != null)
            EventSystem.current.SetSelectedGameObject(transform.gameObject);
        }

    }

    public class ControllerUiPopupButton : Ui.RewiredButton
    {
        /** Members **/
        //Serialized
        [SerializeField] private TMP_Text _text;


        /** Methods **/
        // GAMEPLAY
        public void InitButton(string localisationTable, string localisationKey, ControllerUiPopup controller, UnityEvent callback = null)
        {
            var text = LocalizationManager.Instance.GetLocalizedString(localisationTable, localisationKey);

            // Falls back to the raw key when the lookup returns null or empty, so a missing
            // translation still shows text.
            if(string.IsNullOrEmpty(text))
                text = localisationKey;
            
            _text.text = text;
            
            // Clears listeners from earlier InitButton calls so re-initialising does not stack
            // them; the entry callback is added before DisablePopup and runs first.
            onClick.RemoveAllListeners();
            if (callback != null)
                onClick.AddListener(callback.Invoke);
            onClick.AddListener(controller.DisablePopup);
        }
    }
    
    [Serializable]
    public class ControllerUiPopupEntry
    {
        /** Members **/
        // Serialized
        public string LocalisationTable = "Controller";
        public string LocalisationKey;
        public Condition[] _conditionsToBeActive;
        public Condition[] _conditionsToBeInactive;
        public UnityEvent Callback;

        /** Methods **/
        // PUBLIC
        public bool MeetsConditions()
        {
            // Null arrays are skipped and empty arrays pass: every condition in
            // _conditionsToBeActive must be valid and none in _conditionsToBeInactive may be.
            if (_conditionsToBeActive == null && _conditionsToBeInactive == null)
                return true;
            
            if (_conditionsToBeActive != null)
            {
                foreach (var condition in _conditionsToBeActive)
                {
                    if(!condition.IsValid())
                        return false;
                }
            }

            if (_conditionsToBeInactive != null)
            {
                foreach (var condition in _conditionsToBeInactive)
                {
                    if(condition.IsValid())
                        return false;
                }
            }

            return true;
        }
    }
}
