using UnityEngine;
using UnityEngine.UI;

namespace Platforms.Mobile
{
    /// <summary>
    /// Changes the text size of a TextMeshPro component when running on mobile.
    /// Useful for making text more readable on mobile devices without modifying the original prefab.
    /// </summary>
    public class MobileTextSizeChanger : MonoBehaviour
    {
        #region Fields
        /// <summary>
        /// A factor on the font size, for example 1.5 turns 20 into 30. The stored min and max
        /// sizes exist for auto-size text.
        /// </summary>
        [Tooltip("Scale multiplier for font size on mobile")]
        [SerializeField] private float _scaleBy = 1.5f;
        
        [Tooltip("Also scale the RectTransform to give text more space (recommended for auto-size)")]
        [SerializeField] private bool _scaleRectTransform = true;
        #endregion

        #region Private Fields
        private float _storedOriginalSize;
        private float _storedOriginalMinSize;
        private float _storedOriginalMaxSize;
        private Vector2 _storedOriginalRectSize;
        private bool _storedAutoSizeEnabled;
        private bool _isPreviewActive;
        #endregion

        #region Main Loop
        void Awake()
        {
        }
        #endregion
    }
}
