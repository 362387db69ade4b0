/*
 * An arrow that pages the clan banners back: it shows the first banner group and the forward
 * arrow, hides the second group, then hides itself, reversing ButtonNextClan.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class ButtonPrevClan : IconButton
{
    public GameObject bannerGroup1;
    public GameObject bannerGroup2;

    public GameObject nextButton;

    protected override void Awake()
    {
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = "";
    }

    public override void SymbolClicked()
    {
        nextButton.SetActive(true);
        bannerGroup1.SetActive(true);
        bannerGroup2.SetActive(false);

        gameObject.SetActive(false);
    }
}
