/*
 * Enlarges a tutorial panel's text and background for mobile. ApplyMobileScaling first requires a
 * TutorialPanel on the same GameObject with its tutorialText set, and otherwise logs a warning and
 * changes nothing. It then scales the font, line spacing and text rect, and optionally resizes the
 * panel and shifts it. Each step multiplies or adds to the current values, so running it twice
 * compounds the result: a 2x multiplier turns 24pt into 48pt, then 96pt.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Common.UI
{
    /// <summary>
    /// Scales tutorial panel UI for mobile platforms.
    /// Adjusts text size, panel size, and positioning for better mobile visibility.
    /// </summary>
    [DefaultExecutionOrder(-1)]
    public class TutorialMobileScaler : MonoBehaviour
    {
        /// <summary>
        /// Multiplies the text's existing size rather than setting an absolute one.
        /// </summary>
        [Header("Text Scaling")]
        [Tooltip("Font size multiplier for tutorial text on mobile")]
        [SerializeField] private float _textScaleMultiplier = 2f;

        [Header("Panel Scaling")]
        [Tooltip("Scale the panel height to fit larger text")]
        [SerializeField] private bool _scalePanelHeight = true;
        /// <summary>
        /// Only read when _scalePanelHeight is set.
        /// </summary>
        [Tooltip("Height multiplier for the panel background")]
        [SerializeField] private float _panelHeightMultiplier = 1.5f;
        /// <summary>
        /// Only read when _scalePanelWidth is set.
        /// </summary>
        [Tooltip("Width multiplier if scaling width")]
        [SerializeField] private float _panelWidthMultiplier = 1.2f;
        [Tooltip("Also scale panel width (usually not needed)")]
        [SerializeField] private bool _scalePanelWidth = false;

        [Header("Spacing Adjustments")]
        [Tooltip("Add extra vertical padding inside the panel")]
        [SerializeField] private float _extraVerticalPadding = 10f;
        [Tooltip("Increase line spacing for better readability")]
        [SerializeField] private float _lineSpacingAdjustment = 5f;

        [Header("Position Adjustments")]
        [Tooltip("Apply position offset to the panel on mobile")]
        [SerializeField] private bool _applyPositionOffset = false;
        [Tooltip("Position offset (positive Y = move up, negative Y = move down)")]
        [SerializeField] private Vector2 _positionOffset = new Vector2(0f, 50f);

        private void Awake()
        {
        }

        /// <summary>
        /// Text is scaled before the panel is resized or moved. Both early returns happen before
        /// any value is touched, so a missing component leaves the UI unchanged.
        /// </summary>
        private void ApplyMobileScaling()
        {
            // Get TutorialPanel component
            if (!TryGetComponent<TutorialPanel>(out var tutorialPanel))
            {
                Debug.LogWarning("[TutorialMobileScaler] No TutorialPanel found on this GameObject!");
                return;
            }

            // Scale tutorial text
            var tutorialText = tutorialPanel.tutorialText;
            if (tutorialText == null)
            {
                Debug.LogWarning("[TutorialMobileScaler] No tutorialText found on TutorialPanel!");
                return;
            }

            ScaleText(tutorialText);

            // Scale panel if needed
            if (_scalePanelHeight || _scalePanelWidth)
            {
                ScalePanel();
            }

            // Apply position offset if needed
            if (_applyPositionOffset)
            {
                ApplyPositionOffset();
            }

            var offsetInfo = _applyPositionOffset ? $", Offset: {_positionOffset}" : "";
            Debug.Log($"[TutorialMobileScaler] Applied mobile scaling: Text x{_textScaleMultiplier}, Panel height x{_panelHeightMultiplier}{offsetInfo}");
        }

        private void ScaleText(TMP_Text text)
        {
            // Scale font size
            if (text.enableAutoSizing)
            {
                // With auto-sizing on, TMP picks fontSize itself within the min and max bounds, so
                // the bounds are scaled instead of fontSize.
                text.fontSizeMin *= _textScaleMultiplier;
                text.fontSizeMax *= _textScaleMultiplier;
            }
            else
            {
                text.fontSize *= _textScaleMultiplier;
            }

            // Adjust line spacing
            if (_lineSpacingAdjustment > 0)
            {
                // The adjustment is added to the current spacing, and zero or negative values are
                // ignored.
                text.lineSpacing += _lineSpacingAdjustment;
            }

            // Increase text container padding if needed
            if (_extraVerticalPadding > 0 && text.TryGetComponent<RectTransform>(out var textRect))
            {
                // Moving the bottom edge down and the top edge up by the padding makes the text
                // rect taller by twice that amount, so 10 adds 20 units.
                textRect.offsetMin = new Vector2(textRect.offsetMin.x, textRect.offsetMin.y - _extraVerticalPadding);
                textRect.offsetMax = new Vector2(textRect.offsetMax.x, textRect.offsetMax.y + _extraVerticalPadding);
            }
        }

        private void ScalePanel()
        {
            // With no RectTransform, the panel is left unsized and no warning is logged.
            if (!TryGetComponent<RectTransform>(out var panelRect))
                return;

            // sizeDelta is the size relative to the anchors, so a 400x200 panel at 1.5 height
            // becomes 400x300. With stretched anchors only the extra beyond the anchor span is
            // multiplied.
            var size = panelRect.sizeDelta;

            // Scale width and height
            float newWidth = _scalePanelWidth ? size.x * _panelWidthMultiplier : size.x;
            float newHeight = _scalePanelHeight ? size.y * _panelHeightMultiplier : size.y;

            panelRect.sizeDelta = new Vector2(newWidth, newHeight);

            // If using Image (9-slice), enable it
            if (TryGetComponent<Image>(out var image))
            {
                // Sliced mode keeps the sprite's borders unstretched as the panel grows.
                image.type = Image.Type.Sliced;
            }
        }

        private void ApplyPositionOffset()
        {
            if (!TryGetComponent<RectTransform>(out var panelRect))
                return;

            // The offset is added to the current anchored position, so the default (0, 50) moves
            // the panel up 50 units.
            panelRect.anchoredPosition += _positionOffset;
        }
    }
}
