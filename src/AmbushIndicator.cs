/*
 * Shows the ambush tooltip while the pointer hovers this element, and deactivates the tooltip's
 * object on pointer exit or when this component is disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AmbushIndicator : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public TooltipInfoEventScene tooltipInfo;

    void Awake()
    {

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        tooltipInfo.ShowAmbushInfo();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        tooltipInfo.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        tooltipInfo.gameObject.SetActive(false);
    }
}
