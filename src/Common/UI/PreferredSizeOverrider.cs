/*
 * Publishes min and max size overrides through static fields when its navigation layer is
 * selected, and clears them when that layer is deselected or the overrider is destroyed. Listeners
 * are notified through a static event. The static state is shared by every instance, so the most
 * recently selected overrider wins.
 */
using System;
using Platforms.Ui;
using UnityEngine;

namespace Common.UI {
    public class PreferredSizeOverrider : MonoBehaviour {
        [SerializeField] private NavigationLayer _navigationLayer;
        [SerializeField] private bool _hasMinOverride = false;
        [SerializeField] private Vector2 _minOverride;
        [SerializeField] private bool _hasMaxOverride = false;
        [SerializeField] private Vector2 _maxOverride;
        
        public static event Action OnOverrideChanged;
        public static bool HasMinOverride;
        public static Vector2 MinOverride;
        public static bool HasMaxOverride;
        public static Vector2 MaxOverride;

        /// <summary>
        /// Records which overrider set the current values, so only that one may clear them.
        /// </summary>
        public static PreferredSizeOverrider Caller;
        
        private void Start() {
            _navigationLayer.OnLayerSelected += SetValues;
            _navigationLayer.OnLayerDeselected += ResetValues;
        }

        private void OnDestroy() {
            _navigationLayer.OnLayerSelected -= SetValues;
            _navigationLayer.OnLayerDeselected -= ResetValues;

            ResetValues();
        }

        private void SetValues() {
            HasMinOverride = _hasMinOverride;
            HasMaxOverride = _hasMaxOverride;
            // With a flag off, the previous vector stays in the static field; listeners read it
            // only when the flag is set.
            if (_hasMinOverride) {
                MinOverride = _minOverride;
            }

            if (_hasMaxOverride) {
                MaxOverride = _maxOverride;
            }

            Caller = this;

            OnOverrideChanged?.Invoke();
        }

        private void ResetValues() {
            if (Caller != this) {
                return;
            }

            HasMinOverride = false;
            HasMaxOverride = false;

            OnOverrideChanged?.Invoke();
        }
    }
}
