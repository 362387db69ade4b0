/*
 * An indicator for one profession that shows its tooltip after the pointer has rested on it for
 * 0.2 seconds and hides the tooltip on exit. Hover time builds up in Update from scaled delta
 * time, and the tooltip is generated once per hover.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClassIndicatorScript : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image background;
    public Image symbol;
    [HideInInspector]
    public TMP_Text amountText;
    [HideInInspector]
    public Profession profession;
    [HideInInspector]
    public TooltipInfoFormation tooltip;

    private bool _isHovering;
    private float _hoverTime;

    private void Update()
    {
        if (_isHovering)
        {
            _hoverTime += Time.deltaTime;

            if (_hoverTime >= 0.2f)
            {
                tooltip?.GenerateProfessionTooltip(profession);
                // Hovering is switched off after generating, so the tooltip is built only once per
                // pointer entry.
                _isHovering = false;
                _hoverTime = 0f;
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _isHovering = true;

        // While paused, deltaTime is 0, so the timer is preset past 0.2 and the tooltip appears on
        // the next frame.
        if (Time.timeScale == 0f)
        {
            _hoverTime = 1f;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        tooltip.gameObject.SetActive(false);
        _isHovering = false;
        _hoverTime = 0f;
    }
}
