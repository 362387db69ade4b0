/*
 * Icon of one path-of-war node that swaps its sprite by type and shows a battle tooltip on hover.
 * Awake loads the sprite sheet into a name-keyed table. SetIconType picks the sprite and builds
 * the tooltip text. The pointer handlers push that text into the shared tooltip that PathOfWar
 * assigns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PathOfWarIcon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [HideInInspector]
    public TooltipBase tooltipBase;

    private Dictionary<string, Sprite> _iconSprites = new Dictionary<string, Sprite>();

    private Image _iconImage;
    private string _tooltipString;

    void Awake()
    {
        _iconImage = GetComponent<Image>();

        // 0 -> Normal, 1 -> Artifact, 2 -> Elite, 3 -> Champion, 4 -> Reaper, 5 -> Warlock
        Sprite[] iconSprites = Resources.LoadAll<Sprite>("icons_ui/path_of_war_icons");
        // The sheet must hold at least six sprites in this order, or the indexing throws.
        _iconSprites.Add("Normal", iconSprites[0]);
        _iconSprites.Add("Artifact", iconSprites[1]);
        _iconSprites.Add("Elite", iconSprites[2]);
        _iconSprites.Add("Champion", iconSprites[3]);
        _iconSprites.Add("Reaper", iconSprites[4]);
        _iconSprites.Add("Warlock", iconSprites[5]);
    }

    public void SetIconType(string iconType, int battleNum)
    {
        // Only the six names added in Awake are valid keys; any other name throws. Each call
        // replaces both the sprite and the text.
        _iconImage.sprite = _iconSprites[iconType];
        _tooltipString = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "battle") + " " + battleNum;
        // Normal matches no case and adds no suffix, leaving just the battle label and number.
        switch (iconType)
        {
            case "Artifact":
                _tooltipString += ": " + LocalizationManager.Instance.GetLocalizedString("Items", "Artifact");
                break;
            case "Elite":
                _tooltipString += ": " + LocalizationManager.Instance.GetLocalizedString("Orcs", "Elite Orc");
                break;
            case "Champion":
                _tooltipString += ": " + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "CHAMPION");
                break;
            case "Reaper":
                _tooltipString += ": " + LocalizationManager.Instance.GetLocalizedString("Orcs", "Elite Orc Reaper");
                break;
            case "Warlock":
                _tooltipString += ": " + LocalizationManager.Instance.GetLocalizedString("Orcs", "Elite Orc Warlock");
                break;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (tooltipBase == null)
            return;
        // The text is set before the layout update so the tooltip is sized to fit it.
        tooltipBase.tooltipText.text = _tooltipString;
        tooltipBase.UpdateLayoutAndActivate();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (tooltipBase == null)
            return;
        tooltipBase.gameObject.SetActive(false);
    }
}
