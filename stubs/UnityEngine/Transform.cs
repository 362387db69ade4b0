// Stand-in for the Unity engine's Transform and RectTransform: the hierarchy (parent, children,
// sibling order, Find) and position/rotation/scale in local and world space. Every GameObject
// carries a RectTransform here, so UI casts of `transform` hold.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public partial class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public bool hasChanged { get; set; }
        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (Object.IsNull(p)) p = null;
            if (p == m_Parent) return;
            for (var t = p; t != null; t = t.m_Parent) if (t == this) { Debug.LogError("Cannot parent a transform to its own child."); return; }
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            var oldScene = root.gameObject.m_Scene;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            else gameObject.m_Scene = oldScene;
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive) World.OnHierarchyActiveChanged(gameObject, nowActive);
            hasChanged = true;
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Transform GetChild(int index)
        {
            Placeholders.AnswerChildren(this, index + 1);
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }

        internal Transform FindDirect(string n)
        {
            foreach (var c in m_Children) if (c.name == n) return c;
            return null;
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                var next = part == ".." ? t.m_Parent : t.FindDirect(part) ?? Placeholders.AnswerChild(t, part);
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public void SetSiblingIndex(int index)
        {
            // In this stub a root transform is left where it is, while Unity's SetSiblingIndex on
            // a root object reorders it among the scene's root objects.
            if (m_Parent == null) return;
            var list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        // ---- space ----
        public Vector3 localPosition { get => m_LocalPosition; set { m_LocalPosition = value; hasChanged = true; } }
        public Quaternion localRotation { get => m_LocalRotation; set { m_LocalRotation = value.normalized; hasChanged = true; } }
        public Vector3 localScale { get => m_LocalScale; set { m_LocalScale = value; hasChanged = true; } }

        /// <summary>Position, rotation and scale in the world, composed once from the root down (the
        /// same products as asking each parent in turn, in time linear in the depth).</summary>
        void WorldPose(out Vector3 pos, out Quaternion rot, out Vector3 scale)
        {
            if (m_Parent == null) { pos = m_LocalPosition; rot = m_LocalRotation; scale = m_LocalScale; return; }
            m_Parent.WorldPose(out var pp, out var pr, out var ps);
            pos = pp + pr * Vector3.Scale(ps, m_LocalPosition);
            rot = pr * m_LocalRotation;
            scale = Vector3.Scale(ps, m_LocalScale);
        }

        public Vector3 position
        {
            get { WorldPose(out var p, out _, out _); return p; }
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get { WorldPose(out _, out var r, out _); return r; }
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale { get { WorldPose(out _, out _, out var s); return s; } }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Matrix4x4 worldToLocalMatrix
        {
            get
            {
                Vector3 s = lossyScale;
                Vector3 o = InverseTransformPoint(Vector3.zero);
                Vector3 x = InverseTransformDirection(Vector3.right), y = InverseTransformDirection(Vector3.up), z = InverseTransformDirection(Vector3.forward);
                x = new Vector3(Div(x.x, s.x), Div(x.y, s.y), Div(x.z, s.z)); y = new Vector3(Div(y.x, s.x), Div(y.y, s.y), Div(y.z, s.z)); z = new Vector3(Div(z.x, s.x), Div(z.y, s.y), Div(z.z, s.z));
                return new Matrix4x4 { m00 = x.x, m10 = x.y, m20 = x.z, m01 = y.x, m11 = y.y, m21 = y.z, m02 = z.x, m12 = z.y, m22 = z.z, m03 = o.x, m13 = o.y, m23 = o.z };
            }
        }

        public Vector3 TransformPoint(Vector3 p) { WorldPose(out var pos, out var rot, out var s); return pos + rot * Vector3.Scale(s, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            WorldPose(out var pos, out var rot, out var s);
            Vector3 v = Quaternion.Inverse(rot) * (p - pos);
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v) => rotation * Vector3.Scale(lossyScale, v);
        public Vector3 InverseTransformVector(Vector3 v) { Vector3 s = lossyScale; Vector3 r = Quaternion.Inverse(rotation) * v; return new Vector3(Div(r.x, s.x), Div(r.y, s.y), Div(r.z, s.z)); }
        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.World ? translation : TransformDirection(translation);
        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public sealed partial class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        Vector2 m_SizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        /// <summary>
        /// In this stub the anchored position is always the local position's x and y, whereas Unity
        /// measures it from the anchor reference point, so in Unity the two differ once the anchors
        /// stand apart or away from the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => new Vector2(localPosition.x, localPosition.y); set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z); set => localPosition = value; }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }
        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta;
                if (parent is RectTransform p)
                    size += Vector2.Scale(anchorMax - anchorMin, p.rect.size);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = parent is RectTransform p ? p.rect.size : Vector2.zero;
            var sd = m_SizeDelta;
            int i = (int)axis;
            sd[i] = size - parentSize[i] * (anchorMax[i] - anchorMin[i]);
            m_SizeDelta = sd;
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
