// Stand-in for UnityEngine.UI's Selectable, Navigation, Button and Slider. A Selectable tracks the
// pointer and the event system's selection to give its selection state, honours its interactable flag
// and the CanvasGroups above it, and finds its neighbours for navigation (explicit links, or the
// nearest interactable Selectable in the direction). Button.onClick fires on a left click or a submit.
using System;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        [Flags]
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode { get; set; }
        public bool wrapAround { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        /// <summary>The enabled Selectables; the slots past the last one are null.</summary>
        protected static Selectable[] s_Selectables = new Selectable[10];
        static int s_SelectableCount;

        bool m_Interactable = true;
        [NonSerialized] bool m_PointerInside, m_PointerDown, m_HasSelection;

        [ModuleInitializer]
        internal static void Register() => Engine.OnReset(() => { s_Selectables = new Selectable[10]; s_SelectableCount = 0; });

        public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                var es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }

        protected SelectionState currentSelectionState =>
            !IsInteractable() ? SelectionState.Disabled : m_PointerDown ? SelectionState.Pressed
            : m_HasSelection ? SelectionState.Selected : m_PointerInside ? SelectionState.Highlighted : SelectionState.Normal;

        public bool IsInteractable() => m_Interactable && CanvasGroup.AllAllow(gameObject, g => g.interactable);

        protected override void OnEnable()
        {
            base.OnEnable();
            if (s_SelectableCount == s_Selectables.Length) Array.Resize(ref s_Selectables, s_Selectables.Length * 2);
            s_Selectables[s_SelectableCount++] = this;
            var es = EventSystem.current;
            if (es != null && es.currentSelectedGameObject == gameObject) m_HasSelection = true;
            m_PointerDown = false;
        }

        protected override void OnDisable()
        {
            // Removal shifts the later entries down and so keeps the enable order, whereas Unity
            // moves the last entry into the gap, so the order can differ and, with it, which of
            // two equally scored candidates FindSelectable returns, since the first one found
            // wins.
            int i = Array.IndexOf(s_Selectables, this, 0, s_SelectableCount);
            if (i >= 0)
            {
                s_SelectableCount--;
                Array.Copy(s_Selectables, i + 1, s_Selectables, i, s_SelectableCount - i);
                s_Selectables[s_SelectableCount] = null;
            }
            m_PointerInside = m_PointerDown = m_HasSelection = false;
            base.OnDisable();
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            var es = EventSystem.current;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && es != null) es.SetSelectedGameObject(gameObject, eventData);
            m_PointerDown = true;
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_PointerDown = false;
        }

        /// <summary>
        /// Only the flag changes in these pointer and selection handlers; Unity also runs the
        /// colour tint, sprite swap or animation transition for the new state.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData) => m_PointerInside = true;
        public virtual void OnPointerExit(PointerEventData eventData) => m_PointerInside = false;
        public virtual void OnSelect(BaseEventData eventData) => m_HasSelection = true;
        public virtual void OnDeselect(BaseEventData eventData) => m_HasSelection = false;

        /// <summary>The interactable, navigable Selectable that lies best in the world direction: most straight ahead and nearest.</summary>
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            var rt = transform as RectTransform;
            Vector3 from = transform.TransformPoint(EdgePoint(rt, Quaternion.Inverse(transform.rotation) * dir));
            bool wrap = navigation.wrapAround && (navigation.mode == Navigation.Mode.Horizontal || navigation.mode == Navigation.Mode.Vertical);
            Selectable best = null, bestWrap = null;
            float bestScore = float.NegativeInfinity, bestWrapScore = float.NegativeInfinity;
            for (int i = 0; i < s_SelectableCount; i++)
            {
                var sel = s_Selectables[i];
                if (sel == this || sel == null || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None) continue;
                Vector3 center = sel.transform is RectTransform srt ? (Vector3)srt.rect.center : Vector3.zero;
                Vector3 to = sel.transform.TransformPoint(center) - from;
                float along = Vector3.Dot(dir, to);
                if (wrap && along < 0f)
                {
                    float s = -along * to.sqrMagnitude;
                    if (s > bestWrapScore) { bestWrapScore = s; bestWrap = sel; }
                    continue;
                }
                if (along <= 0f) continue;
                float score = along / to.sqrMagnitude;
                if (score > bestScore) { bestScore = score; best = sel; }
            }
            return wrap && best == null ? bestWrap : best;
        }

        static Vector3 EdgePoint(RectTransform rt, Vector2 dir)
        {
            if (rt == null) return Vector3.zero;
            if (dir != Vector2.zero) dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            Rect r = rt.rect;
            return r.center + Vector2.Scale(r.size, dir * 0.5f);
        }

        Selectable Neighbour(Selectable explicitLink, Navigation.Mode axis, Vector3 dir)
        {
            var nav = navigation;
            if (nav.mode == Navigation.Mode.Explicit) return explicitLink;
            return (nav.mode & axis) != 0 ? FindSelectable(transform.rotation * dir) : null;
        }

        public virtual Selectable FindSelectableOnLeft() => Neighbour(navigation.selectOnLeft, Navigation.Mode.Horizontal, Vector3.left);
        public virtual Selectable FindSelectableOnRight() => Neighbour(navigation.selectOnRight, Navigation.Mode.Horizontal, Vector3.right);
        public virtual Selectable FindSelectableOnUp() => Neighbour(navigation.selectOnUp, Navigation.Mode.Vertical, Vector3.up);
        public virtual Selectable FindSelectableOnDown() => Neighbour(navigation.selectOnDown, Navigation.Mode.Vertical, Vector3.down);

        /// <summary>The neighbour for a navigation move in the given direction (left, right, up or down).</summary>
        internal Selectable FindSelectableIn(Vector3 dir) =>
            dir.x < 0f ? FindSelectableOnLeft() : dir.x > 0f ? FindSelectableOnRight() : dir.y > 0f ? FindSelectableOnUp() : FindSelectableOnDown();
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        void Press()
        {
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float m_Value;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        /// <summary>Kept within 0..1; a change invokes onValueChanged.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                // Clamped to a fixed 0..1 in this stub, which has no minValue, maxValue or
                // wholeNumbers; Unity clamps to the slider's minValue..maxValue (0..1 by default)
                // and rounds when wholeNumbers is set.
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
