/*
 * Keeps UI transforms and GameObjects in step with the active control scheme. Awake runs before
 * OnEnable, so every layout entry snapshots its target's starting parent, pose and scale before
 * anything is moved. OnEnable subscribes to MainManager's scheme event and also applies once right
 * away. Each scheme change re-runs both entry lists. Layout entries move or reparent their targets
 * only while the scheme is Gamepad and restore the snapshot otherwise. Device entries toggle
 * object lists whenever their configured scheme is entered or left.
 */
using System;
using Common;
using UnityEngine;

namespace Platforms.Ui
{
    /// <summary>
    /// This class is used for overriding ui layouts for certain control schemes (keyboard, gamepad) and specific input devices (e.g. Xbox, PS4)
    /// In general this script can be used for overriding transforms when specific devices are being used
    /// There is one overridable default value: if control schemes change, reset to default
    /// </summary>
    public class ControllerUiLayoutOverrider : MonoBehaviour
    {
        /// <summary>
        /// Applied as an override only for Gamepad; for any other scheme each entry is put back to
        /// its stored snapshot.
        /// </summary>
        [SerializeField] private UiLayoutOverrideEntry[] _sceneOverrides;

        [Space(20)]
        [SerializeField][Tooltip("Entries for specific InputDevices (if Certain Buttons should just be visible for Controller for example")] 
        private InputDeviceChangeEntry[] _inputDeviceOverrides; 

        private void Awake()
        {
            StoreDefaultValues();
        }

        private void OnEnable()
        {
            MainManager.OnControlSchemeChanged += OnControlSchemeChanged;
            // The event fires only on changes, so a component enabled after a switch, or
            // re-enabled after missing one while unsubscribed, would otherwise keep a stale
            // layout.
            OnControlSchemeChanged(MainManager.CurrentControlScheme);
        }

        private void OnDisable()
        {
            // The event is static on MainManager, so without unsubscribing it would keep calling
            // into a disabled or destroyed component.
            MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;
        }

        private void StoreDefaultValues()
        {
            foreach(UiLayoutOverrideEntry entry in _sceneOverrides)
            {
                entry.StoreValues();
            }
        }

        private void ApplyLayoutOverrides()
        {
            EControlScheme scheme = MainManager.CurrentControlScheme;
            foreach (UiLayoutOverrideEntry entry in _sceneOverrides)
            {
                // Gamepad is the only scheme treated as the override; every other value restores
                // the defaults.
                entry.Apply(scheme == EControlScheme.Gamepad);
            }
        }

        private void ApplyInputDeviceOverrides()
        {
            foreach(InputDeviceChangeEntry entry in _inputDeviceOverrides)
            {
                // The previous scheme is passed so an entry can undo its toggles when its scheme
                // is left, not only when it is entered.
                entry.Apply(MainManager.CurrentControlScheme, MainManager.PreviousControlScheme);
            }
        }

        private void OnControlSchemeChanged(EControlScheme scheme)
        {
            // The scheme argument is not used; both helpers read MainManager's current and
            // previous schemes directly.
            ApplyLayoutOverrides();
            ApplyInputDeviceOverrides();
        }

        [Serializable]
        public class UiLayoutOverrideEntry
        {
            public Transform Target;
            public Transform NewParent;

            public bool localSpace;
            public Vector3 Offset = Vector3.zero;

            public bool StoreRectTransform;

            private Vector3 _startPosition;
            private Vector3 _startScale;
            private Vector2 _startAnchoredPosition;
            private Vector2 _startPivot;
            private Quaternion _startRotation;
            private Transform _startParent;

            /// <summary>
            /// In RectTransform mode only anchored position and pivot are recorded. Otherwise
            /// position and rotation are recorded in local or world space according to localSpace.
            /// Scale and parent are recorded in both modes.
            /// </summary>
            public void StoreValues()
            {
                if (StoreRectTransform)
                {
                    RectTransform rectTransform = Target.GetComponent<RectTransform>();
                    if (rectTransform != null)
                    {
                        _startAnchoredPosition = rectTransform.anchoredPosition;
                        _startPivot = rectTransform.pivot;
                    }
                }
                else
                {
                    if (localSpace)
                    {
                        _startPosition = Target.localPosition;
                        _startRotation = Target.localRotation;
                    }
                    else
                    {
                        _startPosition = Target.position;
                        _startRotation = Target.rotation;
                    }
                }

                _startScale = Target.localScale;
                _startParent = Target.parent;
            }

            public void Apply(bool overrideActive)
            {
                if (overrideActive)
                {
                    if (NewParent != null)
                    {
                        // worldPositionStays keeps the world pose during the reparent; the
                        // position is then overwritten below.
                        Target.SetParent(NewParent, true);
                    }

                    // Offset is not used in this mode. The stored anchored position and pivot are
                    // written back, but they now resolve against NewParent's rect, so the same
                    // anchoring lands inside the new parent.
                    if (StoreRectTransform)
                    {
                        RectTransform rectTransform = Target.GetComponent<RectTransform>();
                        if (rectTransform != null)
                        {
                            rectTransform.anchoredPosition = _startAnchoredPosition;
                            rectTransform.pivot = _startPivot;
                        }
                    }
                    else
                    {
                        if (localSpace)
                        {
                            // Always computed from the snapshot, so repeated applies do not
                            // accumulate. For example, a start of (10,0,0) with Offset (0,-5,0)
                            // gives (10,-5,0) every time.
                            Target.localPosition = _startPosition + Offset;
                        }
                        else
                        {
                            Target.position = _startPosition + Offset;
                        }
                    }
                }
                else
                {
                    // Runs even when NewParent is null. If the target started at the scene root,
                    // _startParent is null and the target is unparented again.
                    Target.SetParent(_startParent, true);
                    
                    if (StoreRectTransform)
                    {
                        RectTransform rectTransform = Target.GetComponent<RectTransform>();
                        if (rectTransform != null)
                        {
                            rectTransform.anchoredPosition = _startAnchoredPosition;
                            rectTransform.pivot = _startPivot;
                        }
                    }
                    else
                    {
                        if (localSpace)
                        {
                            Target.localPosition = _startPosition;
                            Target.localRotation = _startRotation;
                        }
                        else
                        {
                            Target.position = _startPosition;
                            Target.rotation = _startRotation;
                        }
                    }

                    // Reparenting with worldPositionStays can rewrite localScale to preserve world
                    // scale under a differently scaled parent, so scale is reset explicitly.
                    Target.localScale = _startScale;
                }
            }
        }

        [Serializable]
        public class InputDeviceChangeEntry
        {
            /// <summary>
            /// The scheme this entry reacts to: objects are switched when the game enters or leaves
            /// it.
            /// </summary>
            [SerializeField] private EControlScheme _controlScheme;
            [SerializeField] private GameObject[] objectsToDisable;
            [SerializeField] private GameObject[] objectsToEnable;

            public void Apply(EControlScheme currentScheme, EControlScheme previousScheme)
            {
                // Transitions that neither enter nor leave this entry's scheme leave its objects
                // untouched.
                if (previousScheme != _controlScheme && currentScheme != _controlScheme)
                {
                    return;
                }

                // For an entry set to Gamepad: switching to Gamepad gives true, which enables
                // objectsToEnable and disables objectsToDisable; switching away from Gamepad gives
                // false and reverses both lists.
                bool active = _controlScheme == currentScheme;

                foreach (GameObject go in objectsToDisable)
                {
                    go.SetActive(!active);
                }

                foreach (GameObject go in objectsToEnable)
                {
                    go.SetActive(active);
                }
            }
        }
    }
}
