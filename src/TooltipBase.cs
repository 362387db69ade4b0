/*
 * A tooltip that caches its first child text and hides itself on Awake; UpdateLayoutAndActivate
 * shows it and rebuilds the layout at once so its size fits the current text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TooltipBase : FindableBaseTooltip
{
    [HideInInspector]
    public TMP_Text tooltipText;

    protected override void Awake()
    {
        base.Awake();
        tooltipText = GetComponentInChildren<TMP_Text>();
        gameObject.SetActive(false);
    }

    public void UpdateLayoutAndActivate()
    {
        gameObject.SetActive(true);
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);
    }
}
