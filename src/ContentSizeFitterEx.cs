using UnityEngine;
using UnityEngine.UI;

/// <summary> Same as regular but with minimal and maximal size. </summary>
public class ContentSizeFitterEx : ContentSizeFitter
{
    /// <summary> Minimal size </summary>
    public Vector2 sizeMin = new Vector2(0, 0);
    /// <summary> Maximum size </summary>
    public Vector2 sizeMax = new Vector2(1920, 1080);

    /// <summary> Like in the original, but with minimal and maximal size </summary>
    public override void SetLayoutHorizontal()
    {
        // The base class sets the preferred size first; the clamp then overrides it per axis.
        base.SetLayoutHorizontal();
        // All actual work is done by the base class, then we clamp dimensions
        RectTransform rt = transform as RectTransform;
        Vector2 size     = rt.sizeDelta;
        // The default maximum is 1920x1080. When sizeMin is larger than sizeMax, Mathf.Clamp
        // returns sizeMin.
        size.x = Mathf.Clamp(size.x, sizeMin.x, sizeMax.x);
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
    }

    /// <summary> Like in the original, but with minimal and maximal size </summary>
    public override void SetLayoutVertical()
    {
        base.SetLayoutVertical();
        // All actual work is done by the base class, then we clamp dimensions
        RectTransform rt = transform as RectTransform;
        Vector2 size     = rt.sizeDelta;
        size.y = Mathf.Clamp(size.y, sizeMin.y, sizeMax.y);
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
    }
}
