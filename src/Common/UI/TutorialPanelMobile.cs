/*
 * Mobile tutorial panel that moves to the top or bottom of its parent by setting anchor Y and
 * pivot Y to the same value, either at once or with eased DOTween tweens.
 */
using DG.Tweening;
using UnityEngine;

namespace Common.UI
{
    public class TutorialPanelMobile : TutorialPanel
    {
        [SerializeField] private Vector2 _minMaxMovementRange = new Vector2(0, 1);
        [SerializeField] private Ease _ease = Ease.InOutQuint;

        public override void MoveToTop(bool moveInstantly = false)
        {
            MoveAnchorYMinMax(1f, moveInstantly);
        }

        public override void MoveToBottom(bool moveInstantly = false)
        {
            MoveAnchorYMinMax(0f,  moveInstantly);
        }

        private void MoveAnchorYMinMax(float targetY, bool instant, float duration = 0.25f)
        {
            // Clamping bounds the target: with a range of (0.2, 0.8), MoveToTop uses 0.8 instead
            // of 1.
            targetY = Mathf.Clamp(targetY, _minMaxMovementRange.x, _minMaxMovementRange.y);

            if (instant)
            {
                SetAnchorInstant(targetY);
                return;
            }

            // The anchors span the full width, and giving the pivot the same Y keeps the matching
            // edge of the panel on the anchor line.
            _rectTransform.DOAnchorMax(new Vector2(1f, targetY), duration).SetEase(_ease);
            _rectTransform.DOAnchorMin(new Vector2(0f, targetY), duration).SetEase(_ease);
            _rectTransform.DOPivotY(targetY, duration).SetEase(_ease);
        }

        private void SetAnchorInstant(float targetY)
        {
            _rectTransform.anchorMax = new Vector2(1f, targetY);
            _rectTransform.anchorMin = new Vector2(0f, targetY);
            _rectTransform.pivot = new Vector2(0.5f, targetY);
        }
    }
}
