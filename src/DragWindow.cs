using UnityEngine;
using UnityEngine.EventSystems;

public class DragWindow : MonoBehaviour, IDragHandler
{
	[SerializeField] private RectTransform window; // move this window
	[SerializeField] private Canvas canvas; // use this canvas to compensate for scale changes

	public void OnDrag(PointerEventData eventData)
	{
		// Dividing by scaleFactor turns screen-pixel movement into canvas units.
		window.anchoredPosition += eventData.delta / canvas.scaleFactor;
	}
}
