// Stand-in for UnityEngine.EventSystems.EventSystem: the current event system (the most recently
// enabled one), the selected object with its select/deselect events, raycasts against the UI, and the
// work of the standalone input module: in its Update the current event system lets the selected
// object take the frame's keys (an input field being edited), turns the mouse or touches into
// enter/exit, down/up/click, drag/drop events, and, while sendNavigationEvents is on and the keys were
// not taken, the arrow keys into navigation between Selectables and Return into a submit event.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>A component that takes the keyboard while it has focus (an input field being edited): true when it took the frame's keys.</summary>
    internal interface IKeyboardFocus { bool UpdateSelected(); }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        /// <summary>
        /// This is a fixed value here. Unity reads the threshold from the settable
        /// pixelDragThreshold property, which also defaults to 10.
        /// </summary>
        const float DragThreshold = 10f;

        [System.NonSerialized] GameObject m_CurrentSelected;
        [System.NonSerialized] bool m_SelectionGuard;
        [System.NonSerialized] readonly Dictionary<int, PointerEventData> m_Pointers = new Dictionary<int, PointerEventData>();

        public static EventSystem current => s_Systems.Count > 0 ? s_Systems[0] : null;
        public GameObject currentSelectedGameObject => m_CurrentSelected;
        public bool alreadySelecting => m_SelectionGuard;
        public bool sendNavigationEvents { get; set; } = true;

        [ModuleInitializer]
        internal static void Register()
        {
            Engine.OnReset(() => s_Systems.Clear());
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Systems.Remove(this);
            // Putting the newly enabled system first makes it current. Unity's EventSystem appends
            // it to the list instead, so the one enabled earliest stays current until current is
            // set.
            s_Systems.Insert(0, this);
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        internal void SetSelectedGameObject(GameObject selected, BaseEventData eventData)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError($"Attempting to select {selected} while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, eventData, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, eventData, ExecuteEvents.selectHandler);
            }
            finally { m_SelectionGuard = false; }
        }

        /// <summary>Every UI graphic under the screen position, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            GraphicRaycast.Raycast(eventData.position, raycastResults);
        }

        // ---- the input module's work ----
        void Update()
        {
            if (current != this) return;
            bool used = false;
            if (m_CurrentSelected != null)
                foreach (var k in m_CurrentSelected.GetComponents<IKeyboardFocus>()) used |= k.UpdateSelected();
            if (Input.touchCount > 0) ProcessTouches();
            else ProcessMouse();
            if (sendNavigationEvents && !used) ProcessNavigation();
        }

        PointerEventData GetPointer(int id, out bool created)
        {
            created = !m_Pointers.TryGetValue(id, out var data);
            if (created) m_Pointers[id] = data = new PointerEventData(this);
            return data;
        }

        /// <summary>The topmost UI object under the screen position.</summary>
        static GameObject Hit(Vector2 position)
        {
            var hits = new List<RaycastResult>();
            GraphicRaycast.Raycast(position, hits);
            return hits.Count > 0 ? hits[0].gameObject : null;
        }

        static void Move(PointerEventData data, Vector2 position, bool created)
        {
            data.delta = created ? Vector2.zero : position - data.position;
            data.position = position;
        }

        void ProcessMouse()
        {
            Vector2 pos = Input.mousePosition;
            var over = Hit(pos);
            PointerEventData left = null;
            for (int b = 0; b < 3; b++)
            {
                var data = GetPointer(-1 - b, out bool created);
                data.button = (PointerEventData.InputButton)b;
                Move(data, pos, created);
                if (left != null) data.pointerEnter = left.pointerEnter;
                ProcessPress(data, over, Input.GetMouseButtonDown(b), Input.GetMouseButtonUp(b));
                if (left == null) { HandleEnterExit(data, over); left = data; }
                ProcessDrag(data);
            }
        }

        void ProcessTouches()
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                var touch = Input.GetTouch(i);
                var data = GetPointer(touch.fingerId, out bool created);
                data.button = PointerEventData.InputButton.Left;
                Move(data, touch.position, created);
                var over = Hit(touch.position);
                bool pressed = touch.phase == TouchPhase.Began;
                bool released = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
                if (pressed) HandleEnterExit(data, over);
                ProcessPress(data, over, pressed, released);
                if (released)
                {
                    HandleEnterExit(data, null);
                    m_Pointers.Remove(touch.fingerId);
                }
                else
                {
                    HandleEnterExit(data, over);
                    ProcessDrag(data);
                }
            }
        }

        /// <summary>
        /// No click count or click time is kept, and no initialize-potential-drag event is sent on
        /// press. Unity's standalone input module does both.
        /// </summary>
        void ProcessPress(PointerEventData data, GameObject over, bool pressed, bool released)
        {
            if (pressed)
            {
                data.eligibleForClick = true;
                data.delta = Vector2.zero;
                data.dragging = false;
                data.pressPosition = data.position;
                if (ExecuteEvents.GetEventHandler<ISelectHandler>(over) != m_CurrentSelected) SetSelectedGameObject(null, data);

                var press = ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.pointerDownHandler);
                var click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                if (press == null) press = click;
                data.pointerPress = press;
                data.pointerClick = click;
                data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
            }
            if (released)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                var click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                if (data.pointerClick != null && data.pointerClick == click && data.eligibleForClick)
                    ExecuteEvents.Execute(data.pointerClick, data, ExecuteEvents.pointerClickHandler);
                if (data.pointerDrag != null && data.dragging) ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
                data.eligibleForClick = false;
                data.pointerPress = data.pointerClick = null;
                if (data.pointerDrag != null && data.dragging) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
                data.dragging = false;
                data.pointerDrag = null;
            }
        }

        void ProcessDrag(PointerEventData data)
        {
            if (data.pointerDrag == null || data.delta.sqrMagnitude == 0f) return;
            if (!data.dragging && (data.position - data.pressPosition).sqrMagnitude >= DragThreshold * DragThreshold)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            if (!data.dragging) return;
            if (data.pointerPress != data.pointerDrag)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
            }
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
        }

        /// <summary>Exit to the object the pointer left and its parents, enter to the one it came over and its parents, short of the parent they share.</summary>
        static void HandleEnterExit(PointerEventData data, GameObject target)
        {
            if (target != null && data.pointerEnter == target) return;
            Transform common = null;
            if (target != null && data.pointerEnter != null)
                for (var t = data.pointerEnter.transform; t != null && common == null; t = t.parent)
                    if (target.transform.IsChildOf(t)) common = t;

            data.fullyExited = true;
            for (var t = data.pointerEnter != null ? data.pointerEnter.transform : null; t != null && t != common; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
            data.fullyExited = false;
            data.pointerEnter = target;
            for (var t = target != null ? target.transform : null; t != null && t != common; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
        }

        /// <summary>
        /// Only presses of the arrow keys, Return and keypad Enter are read here, with no repeat
        /// while a key is held and no move or cancel event. Unity's standalone input module reads
        /// the Horizontal, Vertical, Submit and Cancel inputs and sends a move event, which the
        /// selected Selectable answers by choosing the next object.
        /// </summary>
        void ProcessNavigation()
        {
            if (m_CurrentSelected == null) return;
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                ExecuteEvents.Execute(m_CurrentSelected, new BaseEventData(this), ExecuteEvents.submitHandler);
            Vector3 dir = Input.GetKeyDown(KeyCode.LeftArrow) ? Vector3.left : Input.GetKeyDown(KeyCode.RightArrow) ? Vector3.right
                : Input.GetKeyDown(KeyCode.UpArrow) ? Vector3.up : Input.GetKeyDown(KeyCode.DownArrow) ? Vector3.down : Vector3.zero;
            if (dir == Vector3.zero || m_CurrentSelected == null) return;
            var from = m_CurrentSelected.GetComponent<Selectable>();
            if (from == null || !from.isActiveAndEnabled) return;
            var next = from.FindSelectableIn(dir);
            if (next != null && next.isActiveAndEnabled) SetSelectedGameObject(next.gameObject, new AxisEventData(this));
        }
    }
}
