/*
 * An icon button in a banner slot that starts the game for that slot through the parent BannerSlot
 * when its symbol is clicked; it has no tooltip.
 */
using UnityEngine;

public class ButtonSelectClan : IconButton
{
    private BannerSlot _bannerSlot;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _bannerSlot = GetComponentInParent<BannerSlot>();
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = "";
    }

    public override void SymbolClicked()
    {
        _bannerSlot.StartGameButton();
    }
}
