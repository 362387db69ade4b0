/*
 * Displays one mythril cost slot: it starts hidden, and SetSpriteAndCost picks the sprite for a
 * rarity, shows how much of the cost the stored amount covers once earlier multiples are taken
 * off, then reveals itself.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MythrilIconForge : MonoBehaviour
{
    // Public changeable settings
    public Sprite mythrilNormal;
    public Sprite mythrilGood;
    public Sprite mythrilRare;
    public Sprite mythrilEpic;
    public Sprite mythrilLegendary;
    public Sprite mythrilMythic;

    // Public settings not changeable
    public Image mythrilImage;
    public TMP_Text mythrilAmountText;
    /// <summary>
    /// Number of cost multiples taken off the stored amount before this slot's share is worked out.
    /// </summary>
    public int mythrilNumber;

    [HideInInspector] public string rarity = "normal";

    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public void SetSpriteAndCost(string rarityString, int mythrilCost)
    {
        // A rarity string outside these six cases leaves the current sprite unchanged.
        switch (rarityString)
        {
            case "normal":
                mythrilImage.sprite = mythrilNormal;
                break;
            case "good":
                mythrilImage.sprite = mythrilGood;
                break;
            case "rare":
                mythrilImage.sprite = mythrilRare;
                break;
            case "epic":
                mythrilImage.sprite = mythrilEpic;
                break;
            case "legendary":
                mythrilImage.sprite = mythrilLegendary;
                break;
            case "mythic":
                mythrilImage.sprite = mythrilMythic;
                break;
        }

        int amountLeftAfterCost = MainManager.Instance.mythrilAmount[rarityString] - mythrilCost * mythrilNumber;

        // The result is clamped to 0..cost; with 25 stored and cost 10, mythrilNumber 1 gives 15,
        // shown as "10/10", 2 gives "5/10", and 3 gives "0/10".
        if (amountLeftAfterCost > mythrilCost)
        {
            amountLeftAfterCost = mythrilCost;
        }
        else if (amountLeftAfterCost < 0)
        {
            amountLeftAfterCost = 0;
        }
        
        mythrilAmountText.text = amountLeftAfterCost.ToString() + "/" + mythrilCost.ToString();

        gameObject.SetActive(true);

    }
}
