/*
 * Contract for the component a target area forwards pointer events to; SelectionActive is false
 * unless an implementer supplies its own.
 */
using UnityEngine.EventSystems;

namespace Common {
    public interface ITargetAreaPointerReceiver {
        Item TargetItem();
        void UpdateItem(Item item);
        void OnPointerClick(PointerEventData eventData);
        void OnPointerEnter(PointerEventData eventData);
        void OnPointerExit(PointerEventData eventData);
        public bool SelectionActive => false;
    }
}
