/*
 * Helpers that measure a RectTransform's corners in another transform's local space and use that
 * to scroll a ScrollRect vertically so a target sits at the viewport's center. ScrollToCenter
 * relies on the other two methods to turn a pixel offset into a change of normalized scroll
 * position.
 */
using UnityEngine;
using UnityEngine.UI;
public static class UIExtensions
{
	public static Bounds TransformBoundsTo(this RectTransform source, Transform target)
	{
		// When source is null, the default Bounds (zero center and size) is returned; target is
		// always dereferenced otherwise, so it must be non-null.
		var bounds = new Bounds();
		if (source != null)
		{
			var vertices = new Vector3[4];
			source.GetWorldCorners(vertices);

			var matrix = target.worldToLocalMatrix;

			// Starting at the float extremes lets the first corner replace both min and max.
			var min = new Vector3 (float.MaxValue, float.MaxValue, float.MaxValue);
			var max = new Vector3 (float.MinValue, float.MinValue, float.MinValue);
			for (var j = 0; j < 4; j++) {
				var v = matrix.MultiplyPoint3x4 (vertices [j]);
				min = Vector3.Min (v, min);
				max = Vector3.Max (v, max);
			}

			// Building from min and then encapsulating max gives the axis-aligned box around all
			// four corners in the target's local space.
			bounds = new Bounds (min, Vector3.zero);
			bounds.Encapsulate (max);
		}
			
		return bounds;
	}
	
	public static float NormalizeScrollDistance(this ScrollRect scrollRect, int axis, float distance)
	{
		var viewport = scrollRect.viewport;
		var viewRect = viewport != null ? viewport : scrollRect.GetComponent<RectTransform>();

		var viewBounds = new Bounds(viewRect.rect.center, viewRect.rect.size);

		var content = scrollRect.content;
		var contentBounds = content != null ? content.TransformBoundsTo(viewRect) : new Bounds();

		// Only the part of the content larger than the view can scroll. For example, content 1000
		// tall in a 400 view leaves 600, so a distance of 150 normalizes to 0.25.
		var hiddenLength = contentBounds.size[axis] - viewBounds.size[axis];

		return distance / hiddenLength;
	}

	public static void ScrollToCenter(this ScrollRect scrollRect, RectTransform target)
	{
		var viewport = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.GetComponent<RectTransform>();
		var viewRect = viewport.rect;
		var targetBounds = target.TransformBoundsTo(viewport);

		// Positive when the target sits below the view center, since local y grows upward.
		var distance = viewRect.center.y - targetBounds.center.y;

		// A verticalNormalizedPosition of 1 is the top, so moving a lower target up to the center
		// means lowering the position. The result is clamped to the 0–1 range.
		var finalPosition = scrollRect.verticalNormalizedPosition - scrollRect.NormalizeScrollDistance(1, distance);
		scrollRect.verticalNormalizedPosition = Mathf.Clamp(finalPosition, 0f, 1f);
	}
}
