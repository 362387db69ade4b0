/*
 * An arrow that pages the clan banners forward: it shows the second banner group and the back
 * arrow, hides the first group, then hides itself; ButtonPrevClan reverses this.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class ButtonNextClan : IconButton
{
    public GameObject bannerGroup1;
    public GameObject bannerGroup2;

    public GameObject prevButton;

    protected override void Awake()
    {
    }    

    protected override void CreateTooltipText()
    {
        _tooltipText = "";
    }

    public override void SymbolClicked()
    {
        prevButton.SetActive(true);
        bannerGroup2.SetActive(true);
        bannerGroup1.SetActive(false);

        gameObject.SetActive(false);
    }
}
