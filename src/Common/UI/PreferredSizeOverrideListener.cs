/*
 * Applies the shared static size overrides to one ContentSizeFitterEx and restores the sizes it
 * had at Awake whenever an override flag is off.
 */
using UnityEngine;

namespace Common.UI {
    public class PreferredSizeOverrideListener : MonoBehaviour {
        [SerializeField] private ContentSizeFitterEx _contentSizeFitterEx;

        private Vector2 _startMin;
        private Vector2 _startMax;

        private void Awake() {
            _startMax = _contentSizeFitterEx.sizeMax;
            _startMin = _contentSizeFitterEx.sizeMin;
        }

        private void OnEnable() {
            // Nothing is applied on enable; the fitter changes only at the next override event.
            PreferredSizeOverrider.OnOverrideChanged += OnOverrideChanged;
        }

        private void OnDisable() {
            PreferredSizeOverrider.OnOverrideChanged -= OnOverrideChanged;
        }

        private void OnOverrideChanged() {
            _contentSizeFitterEx.sizeMax = PreferredSizeOverrider.HasMaxOverride
                ? PreferredSizeOverrider.MaxOverride
                : _startMax;
            _contentSizeFitterEx.sizeMin = PreferredSizeOverrider.HasMinOverride
                ? PreferredSizeOverrider.MinOverride
                : _startMin;
        }
    }
}
