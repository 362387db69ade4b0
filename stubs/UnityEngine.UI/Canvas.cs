// Stand-in for the engine's UI module (Canvas, CanvasGroup, RenderMode) and UnityEngine.UI's
// CanvasScaler, plus the raycast the event system uses: every raycast-target Graphic under a Canvas
// whose rect holds the screen point. A screen-space overlay canvas maps screen pixels 1:1 to world
// units; a canvas with a camera maps them through that camera.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public Rect pixelRect => renderMode != RenderMode.ScreenSpaceOverlay && worldCamera != null ? worldCamera.pixelRect : new Rect(0, 0, Screen.width, Screen.height);

        /// <summary>The camera that maps screen points onto this canvas; null for a screen-space overlay.</summary>
        internal Camera EventCamera => renderMode == RenderMode.ScreenSpaceOverlay ? null
            : worldCamera != null ? worldCamera : renderMode == RenderMode.WorldSpace ? Camera.main : null;
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;

        /// <summary>Whether every enabled group on the object and its parents lets the property through.</summary>
        internal static bool AllAllow(GameObject go, System.Func<CanvasGroup, bool> allows)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                    if (g.enabled && !allows(g)) return false;
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    internal static class ScreenPoints
    {
        internal static Vector2 ToLocal(RectTransform rt, Vector2 screen, Camera cam)
        {
            Vector3 world = cam == null ? new Vector3(screen.x, screen.y, 0f) : cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
            return rt.InverseTransformPoint(world);
        }

        internal static bool Contains(RectTransform rt, Vector2 screen, Camera cam) => rt != null && rt.rect.Contains(ToLocal(rt, screen, cam));
    }

    internal static class GraphicRaycast
    {
        /// <summary>Adds the hit graphics, topmost first: higher root canvas sorting order, then later in the hierarchy.</summary>
        internal static void Raycast(Vector2 screen, List<RaycastResult> results)
        {
            var hits = new List<RaycastResult>();
            foreach (var canvas in Object.FindObjectsOfType<Canvas>())
            {
                if (!canvas.isActiveAndEnabled || canvas.transform.parent != null && canvas.transform.parent.GetComponentInParent<Canvas>() != null) continue;
                int depth = 0;
                Walk(canvas.transform, canvas, screen, hits, ref depth);
            }
            hits.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
            results.AddRange(hits);
        }

        static void Walk(Transform t, Canvas canvas, Vector2 screen, List<RaycastResult> hits, ref int depth)
        {
            if (!t.gameObject.activeInHierarchy) return;
            depth++;
            foreach (var g in t.GetComponents<Graphic>())
                if (g.isActiveAndEnabled && g.raycastTarget && ScreenPoints.Contains(g.rectTransform, screen, canvas.EventCamera)
                    && CanvasGroup.AllAllow(g.gameObject, cg => cg.blocksRaycasts))
                    hits.Add(new RaycastResult { gameObject = g.gameObject, sortingOrder = canvas.sortingOrder, depth = depth });
            for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), canvas, screen, hits, ref depth);
        }
    }
}
