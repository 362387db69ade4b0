/*
 * Extends Unity's Selectable so a UI element can be activated from a gamepad through Rewired
 * player 0, either by its own action or by UI submit while selected, and also reacts to touch long
 * presses. Every gamepad activation funnels into SymbolClicked, which subclasses override; touch
 * long presses go to SymbolLongPressed. Each Update runs the gamepad check while the element is
 * interactable, gated by loading state, control scheme and the active navigation layer. On gamepad
 * it fades a select frame, shows an optional button glyph and draws a radial fill for hold
 * presses. It can also redirect directional navigation to the current layer's gathered
 * selectables.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using OPS.AntiCheat;
using Platforms.Ui;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utility;

namespace Common.UI {
    public class RewiredSelectable : Selectable {
        [Rewired.ActionIdProperty(typeof(RewiredConsts.Action))]
        [SerializeField] private int _inputAction = 8;
        [SerializeField] private PressBehaviour _activateOnPressBehaviour = PressBehaviour.Any;
        [SerializeField] private bool _allowUiSubmitWhenSelected = true;

        [SerializeField] private bool _submitOnSelect;
        /// <summary>
        /// Holds the selection state seen in the previous Update, so submit-on-select fires once
        /// per transition.
        /// </summary>
        private bool _wasSelected = false;

        [SerializeField] private bool _onlyActivateWhenLayerActive = false;

        [SerializeField, Tooltip("Preferably use single reference, list is just there for edge case where more layers should allow the input")]
        private List<NavigationLayer> _onlyActivateIfLayersActive = new List<NavigationLayer>();

        [SerializeField, Tooltip("Preferably use single reference, list is just there for edge case where more layers should allow the input")]
        protected NavigationLayer _navigationLayer;

        [SerializeField] protected Image _selectFrame;

        [SerializeField, Space(20)] private GlyphPlacement _glyphPlacement = GlyphPlacement.None;
        /// <summary>
        /// These are shared by every instance; glyphs already built keep their size if the values
        /// change.
        /// </summary>
        public static float GlyphSize = 26;
        public static float GlyphOffset = 30;

        private static float _holdDuration = .8f;
        public static float HoldDuration => _holdDuration;
        private Image _holdImage;
        private Image _glyphImage;

        /// <summary>
        /// These press flags and timestamps go by ref into RewiredHelper, which updates them.
        /// Deselection and a blocked layer clear the flags.
        /// </summary>
        protected bool _pressedButton;
        protected bool _pressedSelectButton;
        private float _pressedDownTime;
        private float _pressedSelectDownTime;
        private bool _hasHoldImage = false;

        protected override void Awake() {
            // In the editor base.Awake is skipped too, so no glyph objects are created outside
            // play mode.
            if (!Application.isPlaying) {
                return;
            }
            
            base.Awake();
            InitializeGlyphVisual();
        }

        protected override void OnEnable() {
            base.OnEnable();
            
            if (!Application.isPlaying) {
                return;
            }

            MainManager.OnControlSchemeChanged += OnControlSchemeChanged;
            
            // The frame starts hidden on every enable, without a fade, and the glyph is created or
            // re-shown for the current scheme.
            DisplaySelectFrame(false, true);
            UpdateGlyph();
        }

        protected override void OnDisable() {
            if (!Application.isPlaying) {
                return;
            }

            MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;
            // Also drops a long-press subscription left by a pointer that went down but never came
            // up.
            TouchController.OnLongPressDetected -= OnLongPressDetected;
            
            base.OnDisable();
            // Stops any running frame fade that targets the select frame image.
            DOTween.Kill(_selectFrame, false);
        }

        protected virtual void Update() {
            if (!Application.isPlaying) {
                return;
            }

            if (IsInteractable()) {
                CheckControllerInput();
            }
        }

        public override void OnPointerDown(PointerEventData eventData) {
            base.OnPointerDown(eventData);
            
            if (MainManager.CurrentControlScheme == EControlScheme.Touch) {
                // Removing first keeps a single subscription when pointer down repeats without a
                // pointer up.
                TouchController.OnLongPressDetected -= OnLongPressDetected;
                TouchController.OnLongPressDetected += OnLongPressDetected;
            }
        }

        public override void OnPointerUp(PointerEventData eventData) {
            base.OnPointerUp(eventData);
            
            if (MainManager.CurrentControlScheme == EControlScheme.Touch) {
                TouchController.OnLongPressDetected -= OnLongPressDetected;
            }
        }

        public override void OnSelect(BaseEventData eventData) {
            base.OnSelect(eventData);
            
            // Only gamepad selection shows the frame and simulates a hover, passing a null event.
            if (MainManager.CurrentControlScheme == EControlScheme.Gamepad) {
                DisplaySelectFrame(true);
                OnPointerEnter(null);
            }
        }

        public override void OnDeselect(BaseEventData eventData) {
            base.OnDeselect(eventData);

            DisplaySelectFrame(false);
            // Deselection ends hover with fullyExited set and drops half-finished presses, so they
            // cannot complete after focus has moved away.
            OnPointerExit(new PointerEventData(EventSystem.current) { fullyExited = true });
            _pressedButton = false;
            _pressedSelectButton = false;
        }
        
        public virtual void SymbolClicked() {
        }

        public virtual void SymbolLongPressed() {
        }

        /// <summary>
        /// Allowed unless the restriction flag is set. With the flag set, an assigned single layer
        /// must be current and a non-empty list must contain the current layer; a null layer with
        /// an empty list still allows everything.
        /// </summary>
        public bool AllowInteractionByNavigationLayer() {
            if (_onlyActivateWhenLayerActive) {
                if (_navigationLayer != null && NavigationLayer.CurrentLayer != _navigationLayer) {
                    return false;
                }

                if (_onlyActivateIfLayersActive.Count > 0 &&
                    !_onlyActivateIfLayersActive.Contains(NavigationLayer.CurrentLayer)) {
                    return false;
                }
            }

            return true;
        }

        protected void CheckTouchInput() {
            if (Bootstrapper.Loading) {
                return;
            }

            if (MainManager.CurrentControlScheme != EControlScheme.Touch) {
                return;
            }

            if (MainManager.HasControlSchemeChanged) {
                return;
            }

            if (TouchController.Instance == null) {
                return;
            }
        }

        protected void CheckControllerInput() {
            if (Bootstrapper.Loading) {
                return;
            }

            // Runs before the scheme and layer checks, so the fill is updated every frame whatever
            // the scheme.
            UpdateHoldFillVisual();
            
            if (MainManager.CurrentControlScheme != EControlScheme.Gamepad) {
                return;
            }

            if (MainManager.HasControlSchemeChanged) {
                return;
            }

            if (!AllowInteractionByNavigationLayer()) {
                // Clearing the flags stops a press that began while another layer was active from
                // completing here.
                _pressedButton = false;
                _pressedSelectButton = false;
                return;
            }

            // Only the first Rewired player drives these buttons.
            var player = ReInput.players.GetPlayer(0);

            AdditionalButtonsToCheck(player);

            // Exceptions needed for stuff like slider
            if ((_inputAction == RewiredConsts.Action.NextTab ||
                 _inputAction == RewiredConsts.Action.PreviousTab ||
                 _inputAction == RewiredConsts.Action.NextView ||
                 _inputAction == RewiredConsts.Action.PreviousView) &&
                player.GetButtonDown(_inputAction)) {
                SymbolClicked();
                return;
            }

            // A hit on the direct action returns early, so the same frame cannot also fire through
            // the selection checks below.
            if (_inputAction != 8 &&
                RewiredHelper.CheckActionUp(player, _inputAction, ref _pressedButton,
                    _activateOnPressBehaviour, ref _pressedDownTime, _holdDuration, .8f, null, null)) {
                SymbolClicked();
                return;
            }
            
            var selected = currentSelectionState == SelectionState.Selected;
            // This is edge detection: submit-on-select fires only on the frame selection turns on,
            // not on every frame while selected.
            if (_wasSelected != selected) {
                _wasSelected = selected;
                if (selected && _submitOnSelect) {
                    SymbolClicked();
                }
            }

            // UI submit counts only while this element is selected. It keeps its own flag and
            // timestamp, so it shares no hold progress with the direct action.
            if (currentSelectionState == SelectionState.Selected && _allowUiSubmitWhenSelected &&
                RewiredHelper.CheckActionUp(player, RewiredConsts.Action.UiSubmit, ref _pressedSelectButton,
                    _activateOnPressBehaviour, ref _pressedSelectDownTime, _holdDuration, .8f, null, null)) {
                SymbolClicked();
            }
        }

        /// <summary>
        /// Hook run on each allowed gamepad frame before the built-in checks, for subclasses that
        /// listen to extra actions.
        /// </summary>
        protected virtual void AdditionalButtonsToCheck(Player player) {
        }

        /// <summary>
        /// Works only for long-press behaviour. The fill image is created on first use and set to
        /// the seconds held, clamped to 0 to 1, so a 0.4 s hold shows 40% and anything past one
        /// second shows full.
        /// </summary>
        protected void UpdateHoldFillVisual() {
            if (_activateOnPressBehaviour != PressBehaviour.Long) {
                return;
            }
            
            if (!_hasHoldImage) {
                InitializeHoldImage();
            }

            if (ButtonPressed()) {
                float time = Mathf.Clamp01(Time.unscaledTime - LastPressTime());
                _holdImage.fillAmount = time;
            }
            else {
                _holdImage.fillAmount = 0;
            }
        }

        protected virtual bool ButtonPressed() {
            return _pressedButton || _pressedSelectButton;
        }

        /// <summary>
        /// Taking the larger timestamp measures the hold from the more recent press.
        /// </summary>
        protected virtual float LastPressTime() {
            return Mathf.Max(_pressedDownTime, _pressedSelectDownTime);
        }

        /// <summary>
        /// Builds a radial fill overlay the size of this element, centred on it and starting at the
        /// top. It is not a raycast target, so it does not intercept pointer input.
        /// </summary>
        private void InitializeHoldImage() {
            var holdImageObject = new GameObject("HoldCharge");
            holdImageObject.transform.SetParent(transform);
            
            var rect = holdImageObject.AddComponent<RectTransform>();
            _holdImage = holdImageObject.AddComponent<Image>();
            _holdImage.sprite = Resources.Load<Sprite>("misc/hold_fill_4");
            _holdImage.raycastTarget = false;
            _holdImage.type = Image.Type.Filled;
            _holdImage.fillMethod = Image.FillMethod.Radial360;
            _holdImage.fillOrigin = (int)Image.Origin360.Top;
            _holdImage.color = new Color(1, 1, 1, 0.75f);
            
            var thisRect = (RectTransform)transform;
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, thisRect.rect.width);
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, thisRect.rect.height);
            rect.localPosition = Vector3.zero;
            rect.localScale = Vector3.one;

            _hasHoldImage = true;
        }

        /// <summary>
        /// Returns whether a glyph image is ready. Placement None hides any existing glyph.
        /// Otherwise the image is created once; if GlyphManager has no sprite for the action,
        /// nothing is created, and a later call from UpdateGlyph tries again.
        /// </summary>
        private bool InitializeGlyphVisual() {
            if (_glyphPlacement == GlyphPlacement.None) {
                if (_glyphImage != null) {
                    _glyphImage.gameObject.SetActive(false);
                }
                return false;
            }

            if (_glyphImage != null) {
                return true;
            }

            var glyph = PersistentSingleton<GlyphManager>.Singleton.GetButtonGlyph(_inputAction, false);
            if (glyph == null) {
                return false;
            }

            var glyphObject = new GameObject("Glyph");
            glyphObject.transform.SetParent(transform, false);

            var rect = glyphObject.AddComponent<RectTransform>();
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, GlyphSize);
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, GlyphSize);
            rect.localScale = Vector3.one;
            rect.localPosition = Vector3.one;

            _glyphImage = glyphObject.AddComponent<Image>();
            _glyphImage.raycastTarget = false;
            _glyphImage.sprite = glyph;

            UpdateGlyphPosition();

            return true;
        }

        /// <summary>
        /// Called on enable and on scheme change. The glyph shows only on gamepad, and its position
        /// is recomputed each time, so Inside placement follows the element's current width.
        /// </summary>
        private void UpdateGlyph() {
            if (!InitializeGlyphVisual()) {
                return;
            }
            
            var isVisible = _glyphPlacement != GlyphPlacement.None &&
                            MainManager.CurrentControlScheme == EControlScheme.Gamepad;
            _glyphImage.gameObject.SetActive(isVisible);

            UpdateGlyphPosition();
        }

        private void UpdateGlyphPosition() {
            switch (_glyphPlacement) {
                case GlyphPlacement.Inside:
                    // Inside places the glyph at half the spare width on both axes: width 100 and
                    // GlyphSize 26 give (37, 37).
                    var rect = transform as RectTransform;
                    var pos = Vector2.zero;
                    if (rect != null) {
                        var newPos = (rect.rect.width - GlyphSize) * .5f;
                        pos = new Vector2(newPos, newPos);
                    }
                    PositionGlyphVisual(pos);
                    break;
                case GlyphPlacement.Left:
                    PositionGlyphVisual(Vector2.left * GlyphOffset);
                    break;
                case GlyphPlacement.Right:
                    PositionGlyphVisual(Vector2.right * GlyphOffset);
                    break;
                case GlyphPlacement.Up:
                    PositionGlyphVisual(Vector2.up * GlyphOffset);
                    break;
                case GlyphPlacement.Down:
                    PositionGlyphVisual(Vector2.down * GlyphOffset);
                    break;
            }
        }

        private void PositionGlyphVisual(Vector2 offset) {
            _glyphImage.rectTransform.anchoredPosition = offset;
        }
        
        /// <summary>
        /// Only the alpha changes, so the frame keeps its authored color. A non-instant change
        /// fades over 0.2 seconds, and OnDisable kills that fade.
        /// </summary>
        protected virtual void DisplaySelectFrame(bool isVisible, bool instant = false) {
            if (_selectFrame == null) {
                return;
            }
            
            if (instant) {
                var frameColor = _selectFrame.color;
                frameColor.a = isVisible ? 1f : 0f;
                _selectFrame.color = frameColor;
            } else {
                _selectFrame.DOFade(isVisible ? 1f : 0f, 0.2f);
            }
        }

        /// <summary>
        /// When the current layer gathers selectables, navigation is resolved only within its list,
        /// with the direction rotated by this element's rotation. It returns true even when no
        /// target is found, so the caller returns null instead of using Unity's own navigation.
        /// </summary>
        protected bool HasNavigationNavigationOverride(Vector3 direction, out Selectable output) {
            output = null;

            if (NavigationLayer.CurrentLayer != null && NavigationLayer.CurrentLayer.GatherSelectables) {
                output = SelectableHelper.FindSelectableOfList<Selectable>(this,
                    transform.rotation * direction, NavigationLayer.CurrentLayer.SelectablesUnderLayer, null);
                return true;
            }

            return false;
        }

        /// <summary>
        /// All four directions try the layer override first.
        /// </summary>
        public override Selectable FindSelectableOnDown() {
            if (HasNavigationNavigationOverride(Vector3.down, out var selectable)) {
                return selectable;
            }

            return base.FindSelectableOnDown();
        }

        public override Selectable FindSelectableOnLeft() {
            if (HasNavigationNavigationOverride(Vector3.left, out var selectable)) {
                return selectable;
            }

            return base.FindSelectableOnLeft();
        }

        public override Selectable FindSelectableOnRight() {
            if (HasNavigationNavigationOverride(Vector3.right, out var selectable)) {
                return selectable;
            }

            return base.FindSelectableOnRight();
        }

        public override Selectable FindSelectableOnUp() {
            if (HasNavigationNavigationOverride(Vector3.up, out var selectable)) {
                return selectable;
            }

            return base.FindSelectableOnUp();
        }

        protected virtual void OnControlSchemeChanged(EControlScheme scheme) {
            // Leaving gamepad hides the frame with a fade; switching to gamepad does not show it
            // until the next selection.
            if (scheme != EControlScheme.Gamepad) {
                DisplaySelectFrame(false);
            }
            
            UpdateGlyph();
        }

        /// <summary>
        /// Raised by TouchController after a pointer down on this element has subscribed it.
        /// </summary>
        private void OnLongPressDetected() {
            SymbolLongPressed();
        }
    }
}
