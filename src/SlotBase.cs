/*
 * Abstract slot contract: exposes the slot's Item and lets callers query or clear its selected
 * item.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class SlotBase : MonoBehaviour
{
    public abstract Item Item { get; }
    public abstract void ClearSelectedItem();
    public abstract bool HasSelectedItem();

}
