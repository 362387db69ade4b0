/*
 * Shows a strip of controller button glyphs with labels, and only while the gamepad control scheme
 * is active. DisplayGlyphSelection stores the current navigation layer's GlyphSelection, InitPopup
 * fills a pool of GlyphDisplayEntry instances under _parent, and CheckAnimationIn either slides
 * _parent up from below or snaps it into place. Layer, control-scheme and sell-mode events rebuild
 * the strip, language changes only refresh text, and scene changes only replay the slide-in. While
 * the Bootstrapper is loading, subscribing to these events waits until it finishes.
 */
using Common;
using System.Collections.Generic;
using DG.Tweening;
using OPS.AntiCheat;
using Platforms.Ui;
using UnityEngine;
using UnityEngine.UI;

namespace Common.Display
{
    public class GlyphDisplay : PersistentSingleton<GlyphDisplay>
    {
        /// <summary>
        /// Pool of entries reused by position: index i shows entries[i] from the last InitPopup
        /// call.
        /// </summary>
        private List<GlyphDisplayEntry> _instances = new List<GlyphDisplayEntry>();


        [SerializeField] private GlyphDisplayEntry _glyphDisplayPrefab;
        [SerializeField] private RectTransform _parent;
        /// <summary>
        /// When set, the strip snaps into place instead of sliding in, whatever the selection asks
        /// for.
        /// </summary>
        [SerializeField] private bool _instantShow;

        /// <summary>
        /// The last selection passed to DisplayGlyphSelection, which CheckAnimationIn reads again
        /// on scene changes.
        /// </summary>
        private GlyphSelection _currentGlyphSelection;

        protected override void Awake()
        {
            if (!Exists)
            {
                DontDestroyOnLoad(gameObject);
            }

            base.Awake();
        }

        private void OnEnable()
        {
            // During bootstrap no events are subscribed yet; OnBootstrapperDone runs this method
            // again once loading finishes.
            if (Bootstrapper.Loading)
            {
                Bootstrapper.OnFinished += OnBootstrapperDone;
                HideAllEntries();
                return;
            }

            NavigationLayer.OnCurrentLayerChanged += OnLayerChanged;
            LocalizationManager.OnLanguageChanged += OnLanguageChanged;
            MainManager.OnControlSchemeChanged += OnControlSchemeChanged;
            SceneControlManager.OnSceneChanged += OnSceneChanged;
            ControllerItemSellDismantleManager.OnModeChanged += OnSellModeChanged;

            // The subscriptions stay in place while hidden, so a later switch to gamepad can still
            // show the strip.
            if (MainManager.CurrentControlScheme != EControlScheme.Gamepad)
            {
                HideAllEntries();
                return;
            }

            if (NavigationLayer.CurrentLayer != null)
            {
                DisplayGlyphSelection(NavigationLayer.CurrentLayer.GlyphSelection);
            }
        }

        private void OnDisable()
        {
            NavigationLayer.OnCurrentLayerChanged -= OnLayerChanged;
            LocalizationManager.OnLanguageChanged -= OnLanguageChanged;
            MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;
            SceneControlManager.OnSceneChanged -= OnSceneChanged;
            ControllerItemSellDismantleManager.OnModeChanged -= OnSellModeChanged;
            
            // Stops any slide tween so it does not keep moving _parent while this object is
            // disabled.
            _parent.DOKill();
        }

        private void OnControlSchemeChanged(EControlScheme obj)
        {
            if (obj != EControlScheme.Gamepad)
            {
                HideAllEntries();
                return;
            }

            if (NavigationLayer.CurrentLayer != null)
            {
                DisplayGlyphSelection(NavigationLayer.CurrentLayer.GlyphSelection);
            }
        }
        
        public void DisplayGlyphSelection(GlyphSelection selection)
        {
            // Ignores edit-mode calls, so the pool is never instantiated outside play mode.
            if (!Application.isPlaying)
            {
                return;
            }
            
            _currentGlyphSelection = selection;
            
            if (selection == null)
            {
                HideAllEntries();
                return;
            }
            
            InitPopup(selection.AvaliableEntries);
            CheckAnimationIn();
        }
        
        public void InitPopup(GlyphSelection.GlyphEntry[] entries)
        {
            if (entries == null)
            {
                HideAllEntries();
                return;
            }

            var managerRef = GlyphManager.Singleton;
            
            // Entries are rebuilt in order, and a pooled instance is created only when i reaches
            // the pool size. Action ids with no glyph are dropped, and no glyphs are looked up
            // when GlyphManager does not exist, so an entry may show its label with no image.
            for (int i = 0; i < entries.Length; i++)
            {
                var entry = entries[i];
                var instance = GetOrCreateInstance(i);

                List<Sprite> sprites = new List<Sprite>();

                if (GlyphManager.Exists)
                {
                    foreach (int actionId in entry.ActionIds)
                    {
                        var glyph = managerRef.GetButtonGlyph(actionId);

                        if (glyph != null)
                        {
                            sprites.Add(glyph);
                        }
                    }
                }

                instance.Init(entry.LocalisationTable, entry.LocalisationKey, sprites);
                // Each entry's conditions decide whether it is visible, so a built entry can still
                // stay hidden.
                instance.gameObject.SetActive(entry.MeetsConditions());
            }

            // Hides leftovers from a longer earlier selection: with 5 pooled instances and 3
            // entries, instances 3 and 4 are deactivated.
            if (_instances.Count > entries.Length)
            {
                for (int i = entries.Length; i < _instances.Count; i++)
                {
                    _instances[i].gameObject.SetActive(false);
                }
            }
        }
        
        private void AnimateIn(float startDelay = 2.0f, float duration = 0.5f)
        {
            _parent.DOKill();
            
            // The strip starts one full height below rest, so a height of 120 gives (0, -120), and
            // then tweens to zero after the delay. DOKill runs first so an earlier tween cannot
            // fight this one.
            _parent.anchoredPosition = new Vector3(0, -_parent.rect.height);
            _parent.DOAnchorPos(Vector2.zero, duration).SetDelay(startDelay);
        }

        private void AnimateOut(float duration = 0.5f)
        {
            _parent.DOKill();
            
            _parent.anchoredPosition = Vector3.zero;
            _parent.DOAnchorPos(new Vector2(0, -_parent.rect.height), duration);
        }

        private void HideAllEntries()
        {
            foreach (var entry in _instances)
            {
                entry.gameObject.SetActive(false);
            }

            _parent.DOKill();
            // Parks _parent off-screen below, at the same start position that AnimateIn uses.
            _parent.anchoredPosition = new Vector3(0, -_parent.rect.height);
        }

        private GlyphDisplayEntry GetOrCreateInstance(int index)
        {
            if (_instances.Count > index)
            {
                return _instances[index];
            }

            var image = Instantiate(_glyphDisplayPrefab, _parent);
            _instances.Add(image);
            return image;
        }

        private void CheckAnimationIn()
        {
            if (_currentGlyphSelection == null)
            {
                return;
            }
            
            if (_currentGlyphSelection.AnimateIn && !_instantShow)
            {
                AnimateIn();
            }
            else
            {
                _parent.anchoredPosition = Vector2.zero;
            }
        }

        private void OnLanguageChanged()
        {
            // Only active entries are refreshed; hidden ones get the new text the next time Init
            // runs on them.
            foreach (var entry in _instances)
            {
                if (entry.gameObject.activeSelf)
                {
                    entry.UpdateText();
                }
            }
        }

        private void OnLayerChanged()
        {
            if (MainManager.CurrentControlScheme != EControlScheme.Gamepad)
            {
                HideAllEntries();
                return;
            }
            
            if (NavigationLayer.CurrentLayer == null)
            {
                DisplayGlyphSelection(null);
            
                return;
            }
            
            var selection = NavigationLayer.CurrentLayer.GlyphSelection;
            DisplayGlyphSelection(selection);
        }

        /// <summary>
        /// Replays the slide-in for the stored selection without rebuilding entries or checking the
        /// control scheme.
        /// </summary>
        private void OnSceneChanged()
        {
            CheckAnimationIn();
        }

        private void OnSellModeChanged()
        {
           // Reuses the layer logic so entry conditions are evaluated again after the mode switch.
           OnLayerChanged();
        }

        #region Bootstrapper

        private void OnBootstrapperDone()
        {
            // Runs the normal enable path now that loading is over, then removes this one-shot
            // handler.
            OnEnable();
            Bootstrapper.OnFinished -= OnBootstrapperDone;
        }

        #endregion
    }
}
