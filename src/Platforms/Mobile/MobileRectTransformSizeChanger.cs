/*
 * Holds inspector settings for resizing and repositioning a UI RectTransform on mobile: a legacy
 * fixed-size flag, a scale multiplier, a custom size, offsets for this object and for one
 * additional GameObject, an anchored-position override and an anchor min/max override. Each value
 * is paired with a bool that switches it on, and the tooltips describe several of them as
 * alternative modes. The private fields hold the original size, position, anchors and
 * additional-object position, next to a preview flag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Platforms.Mobile
{
    /// <summary>
    /// Changes the RectTransform size when running on mobile.
    /// Useful for making UI elements larger/different size on mobile without modifying prefabs.
    /// </summary>
    public class MobileRectTransformSizeChanger : MonoBehaviour
    {
        #region Fields
        [Tooltip("Use legacy fixed 44x44 size (for existing prefabs)")]
        [SerializeField] private bool _useLegacyFixedSize = true;
        
        [Tooltip("Scale factor applied to original size (only if not using legacy mode)")]
        [SerializeField] private float _scaleMultiplier = 1.5f;
        
        [Tooltip("Custom size in pixels")]
        [SerializeField] private Vector2 _customSize = new Vector2(60, 60);
        
        [Tooltip("Override size with specific dimensions (only if not using legacy or scale mode)")]
        [SerializeField] private bool _useCustomSize = false;
        
        [Tooltip("Position offset to apply (added to current position)")]
        [SerializeField] private Vector2 _positionOffset = Vector2.zero;
        
        [Tooltip("Apply position offset on mobile")]
        [SerializeField] private bool _applyPositionOffset = false;
        
        [Tooltip("Position offset for the additional object")]
        [SerializeField] private Vector2 _additionalObjectOffset = Vector2.zero;
        
        [Tooltip("Apply offset to another GameObject (e.g., child text element)")]
        [SerializeField] private bool _offsetAdditionalObject = false;
        
        [Tooltip("GameObject to apply offset to (e.g., child text)")]
        [SerializeField] private GameObject _additionalObject;
        
        [Tooltip("New anchored position on mobile")]
        [SerializeField] private Vector2 _mobileAnchorOverride = Vector2.zero;
        
        [Tooltip("Override anchor position on mobile (replaces current position)")]
        [SerializeField] private bool _overrideAnchorPosition = false;
        
        /// <summary>
        /// Both anchors default to (0.5, 0.5), a single centre point; under Unity's RectTransform
        /// rules, a min and max that differ, such as (0, 0) and (1, 1), make the rect stretch with
        /// its parent.
        /// </summary>
        [Tooltip("Anchor min (bottom-left)")]
        [SerializeField] private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        
        [Tooltip("Anchor max (top-right)")]
        [SerializeField] private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        
        [Tooltip("Override anchor min/max (for stretch/fill behavior)")]
        [SerializeField] private bool _overrideAnchors = false;
        #endregion

        #region Private Fields
        /// <summary>
        /// These stored values are private and not serialized, so they start at zero each time the
        /// component is loaded.
        /// </summary>
        private Vector2 _storedOriginalSize;
        private Vector2 _storedOriginalPosition;
        private Vector2 _storedOriginalAnchorMin;
        private Vector2 _storedOriginalAnchorMax;
        private Vector2 _storedAdditionalObjectPosition;
        private bool _isPreviewActive;
        #endregion

        #region Main Loop
        void Awake()
        {
        }
        #endregion
    }
}
