/*
 * Turns a selectable UI area into a proxy that forwards clicks, hovers, drags and drops to a
 * receiver component found among its children, which owns the item and the selection logic. Drag
 * and drop reach the receiver only as clicks: beginning a drag, dropping and ending a drag each
 * send one or two clicks. On touch, the shared TouchController long-press, drag and dropped flags
 * gate those clicks. A helper picks the next slot along a direction for gamepad navigation.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Common.UI;

namespace Common {
    public abstract class TargetAreaBase<T> : RewiredSelectable, IPointerClickHandler,
        IDragHandler, IBeginDragHandler, IEndDragHandler, IDropHandler where T : ITargetAreaPointerReceiver {
        /// <summary>
        /// Assigned in Awake only while playing, and every forwarding method dereferences it, so
        /// the area needs a T somewhere in its children.
        /// </summary>
        protected T _targetObject;
        public abstract int InventorySwapPosition { get; }
        public virtual bool CanDragDrop => true;
        public Item HeldItemToSwap() {
            return _targetObject.TargetItem();
        }

        public T TargetObject => _targetObject;

        protected override void Awake() {
            base.Awake();
            
            if (!Application.isPlaying) {
                return;
            }
            
            _targetObject = GetComponentInChildren<T>();
        }

        public void OnPointerClick(PointerEventData eventData) {
            // On touch, a tap that ends a long press is not also treated as a click.
            if (MainManager.CurrentControlScheme == EControlScheme.Touch && TouchController.Instance != null &&
                TouchController.Instance.LongPressActive) {
                return;
            }

            _targetObject.OnPointerClick(eventData);
        }

        public override void OnPointerEnter(PointerEventData eventData) {
            // On touch, hover reaches the receiver only while a long press is active, so a plain
            // tap shows no hover.
            if (MainManager.CurrentControlScheme == EControlScheme.Touch && TouchController.Instance != null && !TouchController.Instance.LongPressActive) {
                return;
            }

            _targetObject.OnPointerEnter(eventData);
        }

        public override void OnPointerExit(PointerEventData eventData) {
            _targetObject.OnPointerExit(eventData);
        }

        public override void SymbolClicked() {
            OnPointerClick(new PointerEventData(EventSystem.current));
        }

        public override void SymbolLongPressed() {
            // The receiver gets a null event here and has to accept it.
            _targetObject.OnPointerEnter(null);
        }

        /// <summary>
        /// Returns the nearest slot ahead along the direction among slots near the line through
        /// this area, wraps to the farthest slot behind when none is ahead, and otherwise falls
        /// back to the closest selectable that is not this object.
        /// </summary>
        protected Selectable NavigateSlotLeftRight(System.Collections.Generic.List<SlotBase> slots, Vector3 direction) {
            var selectables = slots.Select(slot => slot.GetComponentInParent<Selectable>()).ToList();

            // Determine the line direction (e.g., vertical or horizontal)
            var tangent = Vector3.Cross(direction, Vector3.forward).normalized;

            var rectTransform = (RectTransform)transform;

            // The band reaches half the area's height on each side of the line. For direction
            // right the tangent is (0,-1,0), so with height 50 a slot 20 units above counts and
            // one 30 units above does not.
            float slotSize = rectTransform.rect.height;
            var ownPos = rectTransform.position;

            // Filter slots that are within 1 slot width of the line
            var slotsInLine = selectables.Where(s =>
                Vector3.Project(s.transform.position - ownPos, tangent).magnitude < slotSize * 0.5f);

            // This area's own position has zero offset, so it lands in neither the ahead set nor
            // the behind set.
            var positiveSlots = slotsInLine.Where(s =>
                    Vector3.Dot(s.transform.position - ownPos, direction) > 0)
                .ToList();
            if (positiveSlots.Any()) {
                return positiveSlots.OrderBy(s =>
                        (s.transform.position - ownPos).sqrMagnitude)
                    .First();
            }

            var negativeSlots = slotsInLine.Where(s =>
                    Vector3.Dot(s.transform.position - ownPos, direction) < 0)
                .ToList();
            if (negativeSlots.Any()) {
                return negativeSlots.OrderByDescending(s =>
                        (s.transform.position - ownPos).sqrMagnitude)
                    .First();
            }

            // Reached only when no slot lies in line; excluding this area's object keeps
            // navigation from staying in place.
            return selectables.OrderBy(x
                    => (x.transform.position - ownPos).sqrMagnitude)
                .FirstOrDefault(s => s.gameObject != this.gameObject);
        }

        #region Drag

        public void OnDrag(PointerEventData eventData) {
        }

        public void OnBeginDrag(PointerEventData eventData) {
            if (CursorManager.Instance != null) {
                CursorManager.Instance.CurrentCursorType = CursorManager.CursorType.Normal;
            }

            if (TouchController.Instance != null && MainManager.CurrentControlScheme == EControlScheme.Touch) {
                // During an active long press the drag is ignored entirely: no drag touch type is
                // set and no pick-up click is sent.
                if (TouchController.Instance.LongPressActive) {
                    return;
                }

                TouchController.Instance.SetTouchType(TouchType.Drag);
            }

            if (TouchController.Instance != null) {
                // Cleared here so that OnEndDrag can tell whether an OnDrop landed during this
                // drag.
                TouchController.Instance.Dropped = false;
            }
            // The drag begins with a click on the receiver, the same path a tap takes.
            _targetObject.OnPointerClick(eventData);
        }

        public void OnEndDrag(PointerEventData eventData) {
            if (TouchController.Instance != null && MainManager.CurrentControlScheme == EControlScheme.Touch &&
                !TouchController.Instance.DragActive) {
                return;
            }

            // When no drop was recorded and the receiver has left selection mode, an extra click
            // goes out first. Without a TouchController the Dropped flag is not consulted.
            if ((TouchController.Instance == null || !TouchController.Instance.Dropped) && !_targetObject.SelectionActive) {
                _targetObject.OnPointerClick(eventData);
            }

            // Click on last slot again to return to selection mode
            _targetObject.OnPointerClick(eventData);
        }

        public void OnDrop(PointerEventData eventData) {
            if (TouchController.Instance != null && MainManager.CurrentControlScheme == EControlScheme.Touch) {
                if (!TouchController.Instance.DragActive) {
                    return;
                }

                // Tells OnEndDrag that this drag ended in a drop.
                TouchController.Instance.Dropped = true;
            }

            // Click for drop should always be done, regardless in which subtype in drag mode we currently are
            _targetObject.OnPointerClick(eventData);
        }

        #endregion
    }
}
