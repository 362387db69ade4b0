/*
 * Shows one item in a details slot: an icon, a border coloured by rarity, and a tooltip on hover.
 * Awake loads the border sprites and starts the slot empty. UpdateItem then sets the icon,
 * mirroring, size and border for the given item, and AdjustItemSprite moves the icon's pivot to
 * the centre of its visible pixels. The dwarf passed to UpdateItem is kept only so the tooltip can
 * show that dwarf's set count.
 */
using System;
using System.Collections.Generic;
using Common;
using OPS.AntiCheat;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DetailsSingleItem : MonoBehaviour, ITargetAreaPointerReceiver
{
	public Item TargetItem()
	{
		return this.item;
	}

	private void Awake()
	{
		Sprite[] slotSprites;
		// Artifact slots use a different border sheet. Either sheet must hold at least seven
		// sprites, mapped in order to "empty" and the six rarity names that UpdateItem uses as
		// keys.
		if (this.isArtifact)
		{
			slotSprites = Resources.LoadAll<Sprite>("misc/artifact_slots_details");
		}
		else
		{
			slotSprites = Resources.LoadAll<Sprite>("misc/item_slots");
		}
		this.rarityBorderSprites.Add("empty", slotSprites[0]);
		this.rarityBorderSprites.Add("normal", slotSprites[1]);
		this.rarityBorderSprites.Add("good", slotSprites[2]);
		this.rarityBorderSprites.Add("rare", slotSprites[3]);
		this.rarityBorderSprites.Add("epic", slotSprites[4]);
		this.rarityBorderSprites.Add("legendary", slotSprites[5]);
		this.rarityBorderSprites.Add("mythic", slotSprites[6]);
		this.spriteImage = base.GetComponent<Image>();
		if (this.tooltip == null)
		{
			this.tooltip = PersistentSingleton<FindableManager>.Singleton.GetFindable<TooltipItem>();
		}
		// Starts the slot empty, so spriteImage has to be fetched before this call.
		this.UpdateItem(null, null, false);
	}

	public void UpdateItem(Item item)
	{
	}

	public void UpdateItem(Item item, Dwarf dwarf, bool isGhostItem = false)
	{
		this.item = item;
		this._dwarf = dwarf;
		if (this.item != null)
		{
			this.spriteImage.color = Color.white;
			this.spriteImage.sprite = this.item.icon;
			Vector3 localScale = this.spriteImage.rectTransform.localScale;
			// Off-hand items are mirrored with a negative x scale. The scale is set back to 1
			// otherwise because the same slot is reused for other items.
			if (item.type.Contains("(off-hand)"))
			{
				localScale.x = -1f;
			}
			else
			{
				localScale.x = 1f;
			}
			this.spriteImage.rectTransform.localScale = localScale;
			// Sizes the image from the sprite's bounds times 100, so the image keeps the sprite's
			// proportions.
			float x = this.spriteImage.sprite.bounds.size.x;
			float y = this.spriteImage.sprite.bounds.size.y;
			this.spriteImage.rectTransform.sizeDelta = new Vector2(x * 100f, y * 100f);
			if (this.borderImage != null)
			{
				// A ghost item shows the empty border and a half-transparent icon.
				if (isGhostItem)
				{
					this.borderImage.sprite = this.rarityBorderSprites["empty"];
					this.borderImage.color = new Color(0.75f, 0.75f, 0.75f, 1f);
					this.spriteImage.color = new Color(1f, 1f, 1f, 0.5f);
				}
				else
				{
					// This lookup throws if the item's rarity is not one of the six keys added in
					// Awake.
					this.borderImage.sprite = this.rarityBorderSprites[this.item.rarity];
					this.borderImage.color = Color.grey;
					this.borderImage.color = ItemHelpers.Instance.GetRarityColor(this.item.rarity);
				}
			}
			this.AdjustItemSprite();
			return;
		}
		// With no item, the icon is made fully transparent rather than disabled.
		this.spriteImage.color = Color.clear;
		if (this.borderImage != null)
		{
			this.borderImage.sprite = this.rarityBorderSprites["empty"];
			this.borderImage.color = Color.grey;
		}
	}

	/// <summary>
	/// Finds the bounding box of pixels with alpha above 0.01 inside the sprite's rect, then builds
	/// a new sprite whose pivot is that box's centre. Example: in a 32x32 rect with visible pixels
	/// in columns 4-27 and rows 2-29, the centre is (15.5, 15.5) and the pivot is about (0.48,
	/// 0.48). A fully transparent sprite leaves min at (32, 32) and max at (0, 0), which gives
	/// pivot (0.5, 0.5).
	/// </summary>
	private void AdjustItemSprite()
	{
		Sprite sprite = this.spriteImage.sprite;
		Texture2D texture = sprite.texture;
		// GetPixels needs a readable texture. Otherwise the icon keeps its original sprite and
		// pivot.
		if (!texture.isReadable)
		{
			Debug.LogError("Texture is not readable. Please enable 'Read/Write Enabled' in the texture import settings.");
			return;
		}
		Rect rect = sprite.rect;
		Color[] pixels = texture.GetPixels((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height);
		Vector2Int vector2Int = new Vector2Int((int)rect.width, (int)rect.height);
		Vector2Int vector2Int2 = new Vector2Int(0, 0);
		for (int i = 0; i < rect.height; i++)
		{
			for (int j = 0; j < rect.width; j++)
			{
				// Pixels are stored row by row from the rect's bottom-left corner, so j is the
				// column and i is the row.
				if (pixels[j + i * (int)rect.width].a > 0.01f)
				{
					if (j < vector2Int.x)
					{
						vector2Int.x = j;
					}
					if (j > vector2Int2.x)
					{
						vector2Int2.x = j;
					}
					if (i < vector2Int.y)
					{
						vector2Int.y = i;
					}
					if (i > vector2Int2.y)
					{
						vector2Int2.y = i;
					}
				}
			}
		}
		Vector2 vector = new Vector2((float)(vector2Int.x + vector2Int2.x) / 2f, (float)(vector2Int.y + vector2Int2.y) / 2f);
		Vector2 pivot = new Vector2(vector.x / rect.width, vector.y / rect.height);
		Sprite sprite2 = Sprite.Create(texture, rect, pivot, sprite.pixelsPerUnit);
		this.spriteImage.sprite = sprite2;
		// The RectTransform pivot is set to the same value so the image is placed around its
		// visible content.
		this.spriteImage.GetComponent<RectTransform>().pivot = pivot;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (this.item != null)
		{
			this.tooltip.GenerateTooltip(this.item, false, false, DwarfHelpers.Instance.GetItemSetCount(this._dwarf, this.item), false, 0f, 0, -1);
		}
	}

	/// <summary>
	/// Hides the tooltip even when no item was shown.
	/// </summary>
	public void OnPointerExit(PointerEventData eventData)
	{
		this.tooltip.gameObject.SetActive(false);
	}

	public Item item;

	public Image borderImage;

	public bool isArtifact;

	private Image spriteImage;

	private string itemString;

	public TooltipItem tooltip;

	private Dictionary<string, Sprite> rarityBorderSprites = new Dictionary<string, Sprite>();

	private Dwarf _dwarf;
}
