/*
 * Relays pointer click, enter and exit events from this object to the UIRuneSlot found in its
 * hierarchy, so this object's area triggers that slot's handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TargetAreaUIRuneSlot : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    private UIRuneSlot _targetObject;


    public void OnPointerClick(PointerEventData eventData)
    {
        _targetObject.OnPointerClick(eventData);
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        _targetObject.OnPointerEnter(eventData);
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        _targetObject.OnPointerExit(eventData);
    }


    private void Start()
    {
        // Looked up once in Start; GetComponentInChildren checks this GameObject before its
        // descendants.
        _targetObject = GetComponentInChildren<UIRuneSlot>();
    }
}
