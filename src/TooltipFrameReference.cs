/*
 * Marker component naming which RectTransform a selected element's tooltip aligns to.
 */
using UnityEngine;

public class TooltipFrameReference : MonoBehaviour
{
    public RectTransform RectTransform;
}
