/*
 * Runs a radial quick-navigation menu for gamepad players. The available navigation options are
 * laid out as icons around a circle, the stick on the RadialNavigationMove axes points at one, and
 * releasing the stick commits it. Enabling the component builds the option list and icons. Update
 * polls the stick every frame, and a short debounce coroutine decides when a push shows the menu
 * and a release raises OnNavigationChangeRequested. Scene and navigation-layer changes turn the
 * active frame to the current option and briefly show the ring, hiding it once movement input
 * stops. RequestSelection can lock picking to a single option.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using OPS.AntiCheat;
using Platforms.Misc;
using Rewired;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;
using GlyphManager = Common.GlyphManager;

namespace Platforms.Ui.Radial
{
    public class RadialMenu : MonoBehaviour
    {
        [SerializeField] private Image _backGround;
        [SerializeField] private Image _glyphDisplay;
        [SerializeField] private CanvasGroup _glyphGroup;
        [SerializeField] private RadialIcon _visualPrefab;
        [SerializeField] private Image _selectionVisual;
        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("_selectionVisual2")] private RadialImage _selectionFrame;
        [SerializeField] private RadialImage _activeFrame;
        [SerializeField] private RectTransform _arrow;
        [SerializeField] private RectTransform _cursor;
        [SerializeField] private CanvasGroup _cursorGroup;
        [SerializeField] private RectTransform _parent;
        [SerializeField] private CanvasGroup _group;

        /// <summary>
        /// Both distances are fractions of the ring radius. Icons rest at _defaultDistance and move
        /// out to _selectionDistance when picked; at full deflection the cursor reaches half the
        /// parent width times _selectionDistance.
        /// </summary>
        [SerializeField] private float _selectionDistance;
        [SerializeField] private float _defaultDistance;

        private bool _selectionRequested;
        private NavigationOption _requestedOption;
        /// <summary>
        /// Holds the options shown, in _orderOverride order; the list is rebuilt on every enable.
        /// </summary>
        private List<NavigationOption> _cachedNavigationOptions;
        private readonly List<RadialIcon> _visualInstances = new List<RadialIcon>();
        private Sprite[] _sprites;
        private Player _player;
        private bool _directionDetected;

        /// <summary>
        /// Raises a static event, so every enabled RadialMenu gets the request.
        /// </summary>
        public static void RequestSelection(NavigationOption option)
        {
            OnSelectionRequested?.Invoke(option);
        }

        public static event System.Action<NavigationOption> OnSelectionRequested;

        public void HandleSelectionRequest(NavigationOption option)
        {
            // Options not in this ring are ignored. An accepted request limits picking to that
            // option until a release commits it, and an arrow is turned toward it.
            if (!_cachedNavigationOptions.Contains(option))
            {
                return;
            }
            
            _selectionRequested = true;
            _requestedOption = option;
            
            SetVisibility(true);
            ShowArrow(option);
        }

        private bool _selectionDetected;
        private int _selectedNavigationIndex;
        private NavigationOption SelectedOption
        {
            get
            {
                // An index of -1 means nothing is picked; any index outside the list reads as
                // Invalid.
                if(_selectedNavigationIndex < 0 || _selectedNavigationIndex >= _cachedNavigationOptions.Count)
                    return NavigationOption.Invalid;
                return _cachedNavigationOptions[_selectedNavigationIndex];
            }
        }
        private int Count => _cachedNavigationOptions.Count;

        /// <summary>
        /// Sets the slot order around the ring; an available option not listed here never appears.
        /// </summary>
        private List<NavigationOption> _orderOverride = new List<NavigationOption>()
        {
            NavigationOption.BattleCards,
            NavigationOption.RecruitCards,
            NavigationOption.ItemCards,
            NavigationOption.Storage,
            NavigationOption.Inventory,
            NavigationOption.Forge,
            NavigationOption.Tavern,
            NavigationOption.Raid
        };

        public static event System.Action<NavigationOption> OnNavigationChangeRequested;

        void Awake()
        {
            _sprites = Resources.LoadAll<Sprite>("icons_ui/icons_ui");
        }

        private void Start()
        {
            // Player 0's input drives the menu. The scene and layer events are joined here and
            // left only in OnDestroy, so they keep firing while the component is disabled; the
            // selection event follows OnEnable and OnDisable instead.
            _player = ReInput.players.GetPlayer(0);
            SetVisibility(false, true);
            NavigationLayer.OnCurrentLayerChanged += HandleNavigationLayerChange;
            SceneControlManager.OnSceneChanged += HandleNavigationChange;
        }

        private void OnEnable()
        {
            OnSelectionRequested += HandleSelectionRequest;
            var allCurrentNavigationOptions = NavigationPanel.GetAllCurrentNavigationOptions(SceneControlManager.Instance.GetCurrentNavigation());
            if(allCurrentNavigationOptions.Contains(NavigationOption.Menu))allCurrentNavigationOptions.Remove(NavigationOption.Menu);
            _cachedNavigationOptions = new List<NavigationOption>(_orderOverride);
            // Removes every override entry the current navigation does not offer, keeping the rest
            // in override order.
            for (var i = _orderOverride.Count - 1; i >= 0; i--)
            {
                if(!allCurrentNavigationOptions.Contains(_orderOverride[i])) _cachedNavigationOptions.Remove(_orderOverride[i]);
            }
            InitVisual();
        }

        private void OnDisable()
        {
            OnSelectionRequested -= HandleSelectionRequest;
            ResetValues();
        }

        private void OnDestroy()
        {
            NavigationLayer.OnCurrentLayerChanged -= HandleNavigationLayerChange;
            SceneControlManager.OnSceneChanged -= HandleNavigationChange;
        }

        void Update()
        {
            CheckControllerInput();
        }

        public void HideAllEntries()
        {
            foreach (var instance in _visualInstances)
            {
                instance.gameObject.SetActive(false);
            }
        }

        public void SetVisibility(bool isVisible, bool instant = false)
        {
            if (!isVisible)
            {
                HideArrow();
                _selectedNavigationIndex = -1;
                _directionDetected = false;
                _selectionDetected = false;
            }
            else
            {
                _glyphDisplay.sprite = GlyphManager.Singleton.GetButtonGlyph((int)ePlayerAction.UIRadialNavigation);
            }

            if (instant)
            {
                _group.alpha = isVisible ? 1 : 0;
                return;
            }
            _group.DOFade(isVisible ? 1 : 0, 0.2f);
            _backGround.DOKill();
            var color = _backGround.color;
            color.a = 0;
            _backGround.color = color;
            _backGround.DOFade(isVisible ? 0.33f : 0, 0.3f);
        }

        void CheckControllerInput()
        {
            if (MainManager.CurrentControlScheme != Common.EControlScheme.Gamepad) return;
            if(NavigationLayer.CurrentLayer.BlockQuickNavigation) return;
            var direction = _player.GetAxis2D((int)ePlayerAction.RadialNavigationMove_X, (int)ePlayerAction.RadialNavigationMove_Y);
            SetCursorPosition(direction);
            // A push beyond 0.5 of full deflection counts as a direction. While the stick is
            // pushed, a pending hide from DisableVisibility is cancelled so the menu stays up.
            var state = CheckMagnitude(direction, 0.5f);

            if (state && _disableRoutine != null) StopCoroutine(_disableRoutine);
            
            // Each change between pushed and released starts a handler that acts 0.1 seconds
            // later.
            if (state != _directionDetected)
            {
                _directionDetected = state;
                OnInputDirectionChanged();
            }
            
            // On release the last picked index is kept, so the delayed handler can commit it.
            if(!state) return;
            // The Count > 0 check keeps GetRadialIndex from taking a modulo by zero.
            var selection = CheckMagnitude(direction, 0.5f) && Count > 0 ? GetRadialIndex(direction.normalized, Count) : -1;
            var option = selection >= 0 && selection < _cachedNavigationOptions.Count ? _cachedNavigationOptions[selection] : NavigationOption.Invalid;
            // While a request is pending, pointing at any other option picks nothing.
            if (_selectionRequested && _requestedOption != option)
            {
                selection = -1;
            }
            if (_selectedNavigationIndex != selection)
            {
                var previousSelection = _selectedNavigationIndex;
                _selectedNavigationIndex = selection;
                OnSelectionChanged(selection, previousSelection);
            }
        }

        private void SetCursorPosition(Vector2 direction)
        {
            _cursor.anchoredPosition = direction * (_parent.rect.width * 0.5f * _selectionDistance);
            var magnitude = direction.magnitude;
            // The cursor and glyph share one position. As deflection rises from 0 to 0.5, the
            // cursor fades in and the glyph fades out, so both are at 0.5 alpha at 0.25.
            _cursorGroup.alpha = math.saturate(Mathf.InverseLerp(0, .5f, magnitude));
            _glyphDisplay.rectTransform.anchoredPosition = direction * (_parent.rect.width * 0.5f * _selectionDistance);
            _glyphGroup.alpha = math.saturate(Mathf.InverseLerp(0.5f, 0, magnitude));
        }
        
        private Coroutine _disableRoutine;
        void OnInputDirectionChanged()
        {
            // The coroutine is not stored, so several may run at once; each checks after its wait
            // whether the state still matches.
            StartCoroutine(HandleDirectionChangeDelayed());
        }
        
        IEnumerator HandleDirectionChangeDelayed()
        {
            var state = _directionDetected;
            yield return new WaitForSeconds(.1f);
            // If the stick changed state again during the wait, a newer handler owns the outcome
            // and this one stops.
            if(state != _directionDetected)
                yield break;
            if (_directionDetected)
            {
                MainManager.ShowTooltipForControllerForcedState = TooltipVisibleState.ForceInactive;
                SetVisibility(true);
                UpdateIconHighlights();
                yield break;
            }
            // A release on any option other than the requested one returns early, leaving the
            // request pending and skipping the reset.
            if (_selectionRequested && SelectedOption != _requestedOption)
            {
                yield break;
            }

            // A valid pick is announced and applied at once; a release with nothing picked only
            // schedules the hide.
            if (SelectedOption != NavigationOption.Invalid)
            {
                OnNavigationChangeRequested?.Invoke(SelectedOption);
                HandleNavigationChange(SelectedOption);
            }
            else
            {
                DisableVisibility();
            }
            MainManager.ShowTooltipForControllerForcedState = TooltipVisibleState.Ignore;
            _selectionRequested = false;
            ResetValues();
        }

        private void ResetValues()
        {
            _selectedNavigationIndex = -1;
            _directionDetected = false;
            _selectionVisual.DOKill();
            _selectionFrame.DOKill();
        }

        private bool CheckMagnitude(Vector2 input, float minNormalizedDistance = 0.2f)
        {
            // Squared lengths avoid a square root; the threshold itself does not count as past it.
            return input.sqrMagnitude > minNormalizedDistance * minNormalizedDistance;
        }
        
        private bool _tooltipsPreviouslyVisible;

        private void OnSelectionChanged(int current, int previous, float tweenDuration = 0.1f)
        {
            SetSelectionBackground(current);
            // Bounds use _visualInstances, which can hold more icons than there are options. The
            // new pick tweens out to _selectionDistance and the previous one back to
            // _defaultDistance.
            if (current >= 0 && current < _visualInstances.Count)
            {
                var localPos = GetRadialDirection(current, Count) * _selectionDistance;
                localPos = ConvertNormalizedToMinMax(localPos);
                _visualInstances[current].RectTransform.DOAnchorMax(localPos, tweenDuration);
                _visualInstances[current].RectTransform.DOAnchorMin(localPos, tweenDuration);
            }

            if (previous >= 0 && previous < _visualInstances.Count)
            {
                var prevPos = GetRadialDirection(previous, Count) * _defaultDistance;
                prevPos = ConvertNormalizedToMinMax(prevPos);
                _visualInstances[previous].RectTransform.DOAnchorMax(prevPos, tweenDuration);
                _visualInstances[previous].RectTransform.DOAnchorMin(prevPos, tweenDuration);
            }
        }

        private void SetSelectionBackground(int selected)
        {
            var active = selected >= 0 && selected < _cachedNavigationOptions.Count;
            // Turns the filled wedge to the slot: with 8 options, index 0 gives 1/8 × 360 − 22.5 =
            // 22.5 degrees, and index -1 gives −22.5. The frame shows only for a valid index,
            // while the background fades to 0.5 alpha either way.
            var rotation = (selected + 1f) / Count * 360;
            rotation -= 180f / Count;
            _selectionVisual.DOKill();
            var color = _selectionVisual.color;
            color.a = 0;
            _selectionVisual.color = color;
            _selectionVisual.DOFade(0.5f, 0.1f);
            _selectionFrame.DOKill();
            var frameColor = _selectionVisual.color;
            frameColor.a = active ? 1 : 0;
            _selectionFrame.color = frameColor;
            _selectionVisual.transform.DORotate(new Vector3(0, 0, rotation), 0.05f);
            _selectionFrame.transform.DORotate(new Vector3(0, 0, rotation), 0.05f);
        }

        private void InitVisual()
        {
            // With no options nothing is laid out, because the fill and icon angles divide by the
            // option count.
            if(_cachedNavigationOptions.Count == 0)
                return;
            
            CalculateSelectionFill();
            InitSelectionVisuals(_cachedNavigationOptions);
        }

        private void UpdateActiveFrame()
        {
            var current = SceneControlManager.Instance.GetCurrentNavigation();
            UpdateActiveFrame(current);
        }

        private void UpdateActiveFrame(NavigationOption navigation)
        {
            // An option missing from the list gives index -1, which hides the selection frame.
            var index = _cachedNavigationOptions.FindIndex(option => option == navigation);
            var fillAmount = 1f / Count;
            var rotation = (index + 1f) / Count * 360;
            rotation -= 180f / Count;

            _activeFrame.transform.DORotate(new Vector3(0, 0, rotation), 0.05f);
            _activeFrame.Fill = fillAmount;

            SetSelectionBackground(index);
        }

        private void HideArrow()
        {
            _arrow.gameObject.SetActive(false);
        }

        private void ShowArrow(NavigationOption option)
        {
            _arrow.gameObject.SetActive(true);
            var index = _cachedNavigationOptions.FindIndex(o => o == option);
            // Turns the arrow by index / Count × 360 degrees about Z, so index 2 of 8 gives 90.
            var worldRotation = (index / (float)Count) * 360;
            _arrow.transform.rotation = Quaternion.AngleAxis(worldRotation, Vector3.forward);
        }

        private void CalculateSelectionFill()
        {
            // Each wedge covers an equal share of the circle, for example 0.125 for 8 options.
            var fillAmount = 1f / Count;
            _selectionVisual.fillAmount = fillAmount;
            _selectionFrame.Fill = fillAmount;
            _activeFrame.Fill = fillAmount;
        }

        private void InitSelectionVisuals(List<NavigationOption> entries)
        {
            _selectedNavigationIndex = -1;
            SetSelectionBackground(_selectedNavigationIndex);
            if (entries == null)
            {
                HideAllEntries();
                return;
            }

            var entryCount = entries.Count;
            for (var i = 0; i < entryCount; i++)
            {
                var navigationOption = entries[i];
                var visual = GetOrCreateInstance(i);
                // Looks up the sprite through the option's NAVIGATION_SPRITE_NUM entry in the
                // sheet loaded in Awake.
                visual.SetImage(_sprites[NavigationPanel.NAVIGATION_SPRITE_NUM[navigationOption]], navigationOption);
                var localPos = GetRadialDirection(i, Count) * _defaultDistance;
                localPos = ConvertNormalizedToMinMax(localPos);
                visual.RectTransform.anchorMax = localPos;
                visual.RectTransform.anchorMin = localPos;
                visual.gameObject.SetActive(true);
            }

            // Icons are never destroyed; extras left from a longer earlier list are only
            // deactivated.
            if (_visualInstances.Count > entries.Count)
            {
                for (var i = entries.Count; i < _visualInstances.Count; i++)
                {
                    _visualInstances[i].gameObject.SetActive(false);
                }
            }
        }

        private RadialIcon GetOrCreateInstance(int index)
        {
            // Indices are requested in increasing order, so a new instance is appended at exactly
            // the asked index.
            if (_visualInstances.Count > index)
            {
                return _visualInstances[index];
            }

            var visual = Instantiate(_visualPrefab, _parent);
            _visualInstances.Add(visual);
            return visual;
        }

        private Vector2 GetRadialDirection(int index, int maxCount)
        {
            // Index 0 points straight up and indices run counterclockwise: for 4 options, index 1
            // has angle −π/2 and gives (−1, 0), the left side.
            var angle = (-index / (float)maxCount) * 2 * Mathf.PI;
            var x = Mathf.Sin(angle);
            var y = Mathf.Cos(angle);
            return new Vector2(x, y);
        }

        private int GetRadialIndex(Vector2 direction, int maxCount)
        {
            // Inverts GetRadialDirection. Atan2 measures counterclockwise from the right,
            // subtracting 90 puts zero at the top, and rounding gives each slot a wedge centred on
            // its icon. For 4 options, (−1, 0) gives 180 − 90 = 90 and index 1; a direction at 80
            // degrees gives 350, which rounds to 4 and wraps to 0.
            var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

            angle -= 90;
            if (angle < 0) angle += 360;
            return Mathf.RoundToInt((angle / 360f) * maxCount) % maxCount;
        }

        private Vector2 ConvertNormalizedToMinMax(Vector2 input)
        {
            // Maps a unit-circle point in [−1, 1] to anchor space [0, 1], so (0, 0.8) becomes
            // (0.5, 0.9).
            input *= 0.5f;
            input += new Vector2(0.5f, 0.5f);
            return input;
        }

        private void UpdateIconHighlights()
        {
            foreach (var radialVisual in _visualInstances)
            {
                radialVisual.UpdateHighlight();
            }
        }

        private NavigationOption _lastNavigation;
        private void HandleNavigationLayerChange()
        {
            var current = SceneControlManager.Instance.GetCurrentNavigation();
            // Acts only when the layer change also changed the current navigation option.
            if(current == _lastNavigation)
                return;
            
            _lastNavigation = current;
            HandleNavigationChange();
        }
        
        private void HandleNavigationChange()
        {
            var current = SceneControlManager.Instance.GetCurrentNavigation();
            HandleNavigationChange(current);
        }
        
        private void HandleNavigationChange(NavigationOption option)
        {
            // Under control schemes other than gamepad, navigation changes leave the ring
            // untouched.
            if (MainManager.CurrentControlScheme != Common.EControlScheme.Gamepad)
                return;

            UpdateActiveFrame(option);

            // In the pause menu the ring hides; otherwise it shows and DisableVisibility hides it
            // again later.
            if (SceneControlManager.Instance.IsInPauseMenu)
            {
                SetVisibility(false);
                return;
            }
            
            SetVisibility(true);
            DisableVisibility();
        }
        
        private void DisableVisibility()
        {
            // Only one hide routine is kept, and starting a new one replaces any that is pending.
            if(_disableRoutine != null) StopCoroutine(_disableRoutine);
            _disableRoutine = StartCoroutine(CheckForInput());
        }
        
        private IEnumerator CheckForInput()
        {
            var player = ReInput.players.GetPlayer(0);
            // Hides after a 0.5-second wait, and only once no movement or UI navigation button is
            // held, checking every frame.
            yield return new WaitForSeconds(.5f);
            while (player.GetButton((int)ePlayerAction.Move_X) || player.GetButton((int)ePlayerAction.Move_Y) ||
                   player.GetButton((int)ePlayerAction.NavigateInUIDirectional_X) || player.GetButton((int)ePlayerAction.NavigateInUIDirectional_Y))
                yield return null;
            SetVisibility(false);
        }
    }
}
