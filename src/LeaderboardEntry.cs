/*
 * Fills one leaderboard row with its text and a medal for the top three ranks, and shades the row
 * and shows a clan tooltip while the pointer is over it. SetEntry should run before any hover,
 * since the tooltip shows the text it stores.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

/// <summary>
/// this is the UI element for a clan in a leaderboard. 
/// </summary>
public class LeaderboardEntry : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public TMP_Text entryText;

    public Image medalImage;
    public Image backgroundImage;

    public Sprite goldMedalSprite;
    public Sprite silverMedalSprite;
    public Sprite bronzeMedalSprite;

    [HideInInspector] public TooltipClanInfo tooltipClanInfo;
    string _tooltipText;

    public void SetEntry(string text, int rank, string tooltipText)
    {
        entryText.text = text;
        _tooltipText = tooltipText;
        // Ranks 1 to 3 get gold, silver and bronze medals; any other rank, such as 4 or 0, hides
        // the medal object instead of swapping its sprite.
        switch (rank)
        {
            case 1:
                medalImage.sprite = goldMedalSprite;
                return;
            case 2:
                medalImage.sprite = silverMedalSprite;
                return;
            case 3:
                medalImage.sprite = bronzeMedalSprite;
                return;
            default:
                medalImage.gameObject.SetActive(false);
                return;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Greys the row to 75% brightness while hovered; OnPointerExit sets it back to white.
        backgroundImage.color = new Color(0.75f, 0.75f, 0.75f);
        tooltipClanInfo.GenerateFormationInfoTooltip(_tooltipText);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        backgroundImage.color = Color.white;
        // Hiding is skipped when no tooltip reference has been set.
        if (tooltipClanInfo != null)
        {
            tooltipClanInfo.HideTooltip();
        }
    }
}
