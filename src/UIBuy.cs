/*
 * Shows one purchasable item slot, made of a rarity border, an icon and optional cost text, with a
 * tooltip on hover. Awake loads the border sprites and starts the slot empty, and UpdateItem later
 * fills or clears it. CheckHover lets callers show the tooltip for a pointer already resting on
 * the slot by testing the mouse position against the rect directly.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIBuy : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Item item;

    public Image borderImage;
    public Image spriteImage;
    public TooltipItem tooltip;
    public TMP_Text itemCost;
    /// <summary>
    /// Keyed by rarity name, so UpdateItem throws on a rarity outside these seven keys.
    /// </summary>
    Dictionary<string, Sprite> rarityBorderSprites = new Dictionary<string, Sprite>();

    void Awake()
    {
        // The slot sheet must hold at least seven sprites, in the order empty, normal, good, rare,
        // epic, legendary, mythic.
        Sprite[] itemSlotSprites = Resources.LoadAll<Sprite>("misc/item_slots");
        rarityBorderSprites.Add("empty", itemSlotSprites[0]);
        rarityBorderSprites.Add("normal", itemSlotSprites[1]);
        rarityBorderSprites.Add("good", itemSlotSprites[2]);
        rarityBorderSprites.Add("rare", itemSlotSprites[3]);
        rarityBorderSprites.Add("epic", itemSlotSprites[4]);
        rarityBorderSprites.Add("legendary", itemSlotSprites[5]);
        rarityBorderSprites.Add("mythic", itemSlotSprites[6]);

        UpdateItem(null);
    }

    public void UpdateItem(Item item)
    {
        this.item = item;
        if (this.item != null)
        {
            spriteImage.color = Color.white;
            // The cost label is optional. Without it the slot shows only the border and icon.
            if (itemCost != null)
            {
                itemCost.text = "<color=yellow>" + ItemHelpers.Instance.GetItemTotalCost(item).ToString() + "</color>";
            }
            spriteImage.sprite = this.item.icon;
            borderImage.sprite = rarityBorderSprites[this.item.rarity];
            borderImage.color = ItemHelpers.Instance.GetRarityColor(item.rarity);
            var customScaler = spriteImage.rectTransform.localScale;
            // Off-hand items are mirrored by flipping the x scale. Other items are set back to 1
            // in case the slot last held an off-hand item.
            if (item.type.Contains("(off-hand)"))
            {
                customScaler.x = -1;
            }
            else
            {
                customScaler.x = 1;
            }
            spriteImage.rectTransform.localScale = customScaler;
            float spriteWidth = spriteImage.sprite.bounds.size.x;
            float spriteHeight = spriteImage.sprite.bounds.size.y;
            // Sprite bounds are in units, meaning pixels divided by pixelsPerUnit, so at 100
            // pixels per unit a 64 pixel wide icon gets a width of 64.
            spriteImage.rectTransform.sizeDelta = new Vector2(spriteWidth * 100, spriteHeight * 100);
            // Runs after the sizing, so the rect keeps its size and only its pivot moves to the
            // centre of the visible content.
            AdjustItemSprite();
        }
        else
        {
            // An empty slot keeps the empty border sprite but makes both images transparent.
            borderImage.sprite = rarityBorderSprites["empty"];
            borderImage.color = Color.clear;
            spriteImage.color = Color.clear;
        }
    }

    /// <summary>
    /// Uses the same visible-bounds pivot as the advanced item tile. The pivot lands on the centre
    /// of pixels with alpha above 0.01, or on (0.5, 0.5) when there are none.
    /// </summary>
    private void AdjustItemSprite()
    {
        Sprite originalSprite = spriteImage.sprite;
        Texture2D texture = originalSprite.texture;
        if (!texture.isReadable)
        {
            Debug.LogError("Texture is not readable. Please enable 'Read/Write Enabled' in the texture import settings.");
            return;
        }
        Rect spriteRect = originalSprite.rect;
        Color[] pixels = texture.GetPixels(
                       (int)spriteRect.x,
                       (int)spriteRect.y,
                       (int)spriteRect.width,
                       (int)spriteRect.height);
        Vector2Int minPixel = new Vector2Int((int)spriteRect.width, (int)spriteRect.height);
        Vector2Int maxPixel = new Vector2Int(0, 0);
        for (int y = 0; y < spriteRect.height; y++)
        {
            for (int x = 0; x < spriteRect.width; x++)
            {
                if (pixels[x + y * (int)spriteRect.width].a > 0.01f)
                {
                    if (x < minPixel.x) minPixel.x = x;
                    if (x > maxPixel.x) maxPixel.x = x;
                    if (y < minPixel.y) minPixel.y = y;
                    if (y > maxPixel.y) maxPixel.y = y;
                }
            }
        }
        Vector2 fullSize = new Vector2((minPixel.x + maxPixel.x) / 2f, (minPixel.y + maxPixel.y) / 2f);
        Vector2 normalizedPivot = new Vector2(fullSize.x / spriteRect.width, fullSize.y / spriteRect.height);
        Sprite newSprite = Sprite.Create(
            texture,
            spriteRect,
            normalizedPivot,
            originalSprite.pixelsPerUnit
        );
        // Apply the new sprite
        spriteImage.sprite = newSprite;
        spriteImage.GetComponent<RectTransform>().pivot = normalizedPivot;
    }

    public void ChangeItemCostText(string newText)
    {
        if (itemCost != null)
        {
            itemCost.text = newText;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        PopulateTooltip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        HideTooltip();
    }

    public void CheckHover()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        // The mouse position is converted into the slot's local space and tested against its rect.
        // An inactive slot never shows a tooltip this way.
        Vector2 localMousePosition = rectTransform.InverseTransformPoint(Input.mousePosition);
        if(rectTransform.rect.Contains(localMousePosition))
        {
            PopulateTooltip();
        }
    }

    public void PopulateTooltip()
    {
        // An empty slot has nothing to show, so the tooltip is left as it is.
        if (item != null)
        {
            tooltip.GenerateTooltip(item);
        }
    }

    public void HideTooltip()
    {
        tooltip.gameObject.SetActive(false);
    }
}
