using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Common.UI;

/// <summary>
/// Shows a reward artifact's icon and its item tooltip on hover. SetRewardItem must run before
/// hovering: it looks up the artifact at normal rarity, sets its rarity to random and puts its icon
/// on this object's Image.
/// </summary>
public class RewardPreview : RewiredSelectable, IPointerEnterHandler, IPointerExitHandler {
    public TooltipItem tooltip;
    public string rewardItemTitle;

    private Item _rewardItem;

    public void SetRewardItem(string itemTitle){
        _rewardItem = ArtifactDatabase.Instance.GetArtifact(itemTitle, "normal");
        _rewardItem.rarity = "random";
        this.GetComponent<Image>().sprite = _rewardItem.icon;
    }

    public override void OnPointerEnter(PointerEventData eventData){
        tooltip.GenerateTooltip(_rewardItem);
    }
    public override void OnPointerExit(PointerEventData eventData){
        tooltip.gameObject.SetActive(false);
    }

    public override void SymbolClicked()
    {
        return;
    }
}
