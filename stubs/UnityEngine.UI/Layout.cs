// Stand-in for UnityEngine.UI's ScrollRect and the layout components. Layout does nothing: the layout
// components keep their settings and a rebuild changes no rect. ScrollRect's normalized position is
// worked out from the content's and the viewport's rects and moves the content when set.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }

        RectTransform ViewRect => viewport != null ? viewport : (RectTransform)transform;

        /// <summary>The content's bounds in the view's space.</summary>
        Bounds ContentBounds()
        {
            var corners = new Vector3[4];
            content.GetWorldCorners(corners);
            var view = ViewRect;
            var b = new Bounds(view.InverseTransformPoint(corners[0]), Vector3.zero);
            for (int i = 1; i < 4; i++) b.Encapsulate(view.InverseTransformPoint(corners[i]));
            return b;
        }

        /// <summary>0 when the content's bottom is at the view's bottom, 1 when its top is at the view's top.</summary>
        public float verticalNormalizedPosition
        {
            get
            {
                if (content == null) return 0f;
                Rect view = ViewRect.rect;
                Bounds c = ContentBounds();
                float hidden = c.size.y - view.height;
                if (hidden <= 0f) return view.yMin > c.min.y ? 1f : 0f;
                return (view.yMin - c.min.y) / hidden;
            }
            set
            {
                if (content == null) return;
                Rect view = ViewRect.rect;
                Bounds c = ContentBounds();
                float hidden = c.size.y - view.height;
                float wantedMin = view.yMin - value * hidden;
                float shift = wantedMin - c.min.y;
                if (Mathf.Abs(shift) < 0.01f) return;
                Vector3 worldShift = ViewRect.TransformVector(new Vector3(0f, shift, 0f));
                content.localPosition += content.parent != null ? content.parent.InverseTransformVector(worldShift) : worldShift;
            }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : UIBehaviour
    {
        public float spacing { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        /// <summary>Would size the rect to its content's preferred width; layout does nothing here.</summary>
        public virtual void SetLayoutHorizontal() { }
        /// <summary>Would size the rect to its content's preferred height; layout does nothing here.</summary>
        public virtual void SetLayoutVertical() { }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Layout does nothing, so a rebuild leaves every rect as it is.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
