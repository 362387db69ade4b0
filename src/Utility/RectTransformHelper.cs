using UnityEngine;

namespace Utility
{
    public static class RectTransformHelper
    {
        /// <summary>
        /// Checks if the rectTransform is fully within its parent bounds.
        /// </summary>
        public static bool IsFullyInsideParent(this RectTransform rectTransform)
        {
            if (rectTransform == null || rectTransform.parent == null)
                return false; // No valid RectTransform or parent

            var parentRect = rectTransform.parent as RectTransform;
            if (parentRect == null)
                return false; // Parent is not a RectTransform

            var targetCorners = new Vector3[4];
            var parentCorners = new Vector3[4];

            rectTransform.GetWorldCorners(targetCorners);
            parentRect.GetWorldCorners(parentCorners);

            // Convert to local space of the parent
            for (var i = 0; i < 4; i++)
            {
                // Both sets of corners are mapped into parent local space so an axis-aligned
                // min/max test works when the parent is rotated or scaled.
                targetCorners[i] = parentRect.InverseTransformPoint(targetCorners[i]);
                parentCorners[i] = parentRect.InverseTransformPoint(parentCorners[i]);
            }

            // Check if all corners of the target RectTransform are within the parent's bounds
            var minBounds = parentCorners[0]; // Bottom-left
            var maxBounds = parentCorners[2]; // Top-right

            foreach (var corner in targetCorners)
            {
                if (corner.x < minBounds.x || corner.x > maxBounds.x || corner.y < minBounds.y ||
                    corner.y > maxBounds.y)
                    return false; // Corner is outside bounds
            }

            return true; // All corners are within bounds
        }

        /// <summary>
        /// Tests where the rect would sit at testAnchoredPosition without leaving it there. The
        /// position is set, the corners are read, and the original position is restored straight
        /// away.
        /// </summary>
        public static bool IsAnchoredPositionInsideParent(this RectTransform rectTransform, Vector2 testAnchoredPosition)
        {
            if (rectTransform == null || rectTransform.parent == null)
                return false; // No valid RectTransform or parent
        
            var parentRect = rectTransform.parent as RectTransform;
            if (parentRect == null)
                return false; // Parent is not a RectTransform

            // Store the original anchored position
            var originalAnchoredPosition = rectTransform.anchoredPosition;

            // Temporarily set the test anchored position
            rectTransform.anchoredPosition = testAnchoredPosition;
        
            var targetCorners = new Vector3[4];
            var parentCorners = new Vector3[4];

            rectTransform.GetWorldCorners(targetCorners);
            parentRect.GetWorldCorners(parentCorners);

            // Reset the original anchored position
            rectTransform.anchoredPosition = originalAnchoredPosition;

            // Convert to local space of the parent
            for (var i = 0; i < 4; i++)
            {
                targetCorners[i] = parentRect.InverseTransformPoint(targetCorners[i]);
                parentCorners[i] = parentRect.InverseTransformPoint(parentCorners[i]);
            }

            // Check if all corners of the target RectTransform are within the parent's bounds
            var minBounds = parentCorners[0]; // Bottom-left
            var maxBounds = parentCorners[2]; // Top-right

            foreach (var corner in targetCorners)
            {
                if (corner.x < minBounds.x || corner.x > maxBounds.x || corner.y < minBounds.y ||
                    corner.y > maxBounds.y)
                    return false; // Corner is outside bounds
            }

            return true; // All corners are within bounds
        }
        
        /// <summary>
        /// Unlike IsAnchoredPositionInsideParent, this passes when at least one corner of the rect
        /// at the test position lies inside the parent, so partial overlap is accepted.
        /// </summary>
        public static bool IsCornerInsideParent(this RectTransform rectTransform, Vector2 testAnchoredPosition)
        {
            if (rectTransform == null || rectTransform.parent == null)
                return false; // No valid RectTransform or parent
        
            var parentRect = rectTransform.parent as RectTransform;
            if (parentRect == null)
                return false; // Parent is not a RectTransform

            // Store the original anchored position
            var originalAnchoredPosition = rectTransform.anchoredPosition;

            // Temporarily set the test anchored position
            rectTransform.anchoredPosition = testAnchoredPosition;
        
            var targetCorners = new Vector3[4];
            var parentCorners = new Vector3[4];

            rectTransform.GetWorldCorners(targetCorners);
            parentRect.GetWorldCorners(parentCorners);

            // Reset the original anchored position
            rectTransform.anchoredPosition = originalAnchoredPosition;

            // Convert to local space of the parent
            for (var i = 0; i < 4; i++)
            {
                targetCorners[i] = parentRect.InverseTransformPoint(targetCorners[i]);
                parentCorners[i] = parentRect.InverseTransformPoint(parentCorners[i]);
            }

            // Check if all corners of the target RectTransform are within the parent's bounds
            var minBounds = parentCorners[0]; // Bottom-left
            var maxBounds = parentCorners[2]; // Top-right

            foreach (var corner in targetCorners)
            {
                //any corner inside is fine
                if (corner.x >= minBounds.x && corner.x <= maxBounds.x && corner.y >= minBounds.y &&
                    corner.y <= maxBounds.y)
                    return true;
            }

            return false; 
        }
    }
}
