using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Common.UI;

public class UILootItem : RewiredSelectable, IPointerClickHandler {

    [HideInInspector]
    public bool canCollect = true;
    [HideInInspector]
    public int price = -1;

    public Item item;
    public Image spriteImage;
    public ImageItem imageItemPrefab;
    [HideInInspector]
    public float dropChance;
    [HideInInspector]
    public bool canBuy;
    [HideInInspector]
    public int shopTier;

    private Dictionary<string, Sprite> rarityBorderSprites = new Dictionary<string, Sprite>();
    private Image borderImage;

    private Color _currentColor = Color.grey;
    private TooltipItem _tooltip;

    private bool _isShadow = false;

    protected override void Awake() {
        
        #if UNITY_EDITOR
        if ( !Application.isPlaying) {
            return;
        }
        #endif

        Sprite[] itemBorders = Resources.LoadAll<Sprite>("misc/item_slots");
        rarityBorderSprites.Add("random", itemBorders[0]);
        rarityBorderSprites.Add("empty", itemBorders[0]);
        rarityBorderSprites.Add("normal", itemBorders[1]);
        rarityBorderSprites.Add("good", itemBorders[2]);
        rarityBorderSprites.Add("rare", itemBorders[3]);
        rarityBorderSprites.Add("epic", itemBorders[4]);
        rarityBorderSprites.Add("legendary", itemBorders[5]);
        rarityBorderSprites.Add("mythic", itemBorders[6]);

        borderImage = GetComponent<Image>();

        if (_tooltip == null) {
            _tooltip = FindableManager.Singleton.GetFindable<TooltipItem>();
        }

        UpdateItem(null);
    }

    public void SetTooltip(TooltipItem tooltip) {
        _tooltip = tooltip;
    }

    public void SetToShadow() {
        spriteImage.color = Color.black;
        _isShadow = true;
    }
    public void SetSpriteColor(Color color) {
        spriteImage.color = color;
    }

    public void SetBorderColor(Color color) {
        _currentColor = color;
        borderImage.color = color;
    }

    public void UpdateItem(Item item) {
        this.item = item;

        if (this.item != null) {

            // to handle off-hand items and to make the sprite flipped horizontally, we need to invert the x scale
            var _scale = spriteImage.rectTransform.localScale;
            if (item.type.Contains("(off-hand)")) {
                _scale.x = -1;
            } else {
                _scale.x = 1;
            }
            spriteImage.rectTransform.localScale = _scale;

            spriteImage.color = Color.white;
            spriteImage.sprite = this.item.icon;

            borderImage.sprite = rarityBorderSprites[this.item.rarity];

            _currentColor = ItemHelpers.Instance.GetRarityColor(this.item.rarity);
            borderImage.color = _currentColor;

            float width = spriteImage.sprite.bounds.size.x;
            float height = spriteImage.sprite.bounds.size.y;
            spriteImage.rectTransform.sizeDelta = new Vector2(width * 100, height * 100);

            AdjustItemSprite();
        } else {
            borderImage.sprite = rarityBorderSprites["empty"];
            spriteImage.color = Color.clear;
            _currentColor = Color.clear;
            borderImage.color = _currentColor;
        }
    }

    private void AdjustItemSprite() {
        Sprite sprite = spriteImage.sprite;
        Texture2D texture = sprite.texture;

        if (!texture.isReadable) {
            Debug.LogError("Texture is not readable. Please enable 'Read/Write Enabled' in the texture import settings.");
            return;
        }

        Rect spriteRect = sprite.rect;
        Color[] pixels = texture.GetPixels((int)spriteRect.x, (int)spriteRect.y, (int)spriteRect.width, (int)spriteRect.height);

        Vector2Int min = new Vector2Int((int)spriteRect.width, (int)spriteRect.height);
        Vector2Int max = new Vector2Int(0, 0);

        for (int y = 0; y < spriteRect.height; y++) {
            for (int x = 0; x < spriteRect.width; x++) {
                if (pixels[x + y * (int)spriteRect.width].a > 0.01f) {

                    if (x < min.x)
                        min.x = x;
                    if (x > max.x)
                        max.x = x;
                    if (y < min.y)
                        min.y = y;
                    if (y > max.y)
                        max.y = y;
                }
            }
        }

        Vector2 center = new Vector2((min.x + max.x) / 2f, (min.y + max.y) / 2f);
        Vector2 normalizedCenter = new Vector2(center.x / spriteRect.width, center.y / spriteRect.height);

        Sprite newSprite = Sprite.Create(texture, spriteRect, normalizedCenter, sprite.pixelsPerUnit);
        spriteImage.sprite = newSprite;
        spriteImage.GetComponent<RectTransform>().pivot = normalizedCenter;
    }

    public override void OnPointerEnter(PointerEventData eventData) {

        if (_isShadow) {
            return;
        }

        if (this.item != null) {
            if (canBuy) {
                _tooltip.GenerateBuyTooltip(this.item, price);
            } else {
                _tooltip.GenerateTooltip(this.item, dropChance: dropChance, shopTier: shopTier);
            }
        }

        if (borderImage != null) {
            Color.RGBToHSV(borderImage.color, out float h, out float s, out float v);

            // Increase brightness and decrease saturation
            v = Mathf.Clamp01(v + 0.25f);
            s = Mathf.Clamp01(s - 0.25f);

            // Convert back to Color
            Color brightColor = Color.HSVToRGB(h, s, v);
            brightColor.a = borderImage.color.a;
            borderImage.color = brightColor;
        }
    }

    public override void OnPointerExit(PointerEventData eventData) {
        if (_isShadow) {
            return;
        }

        _tooltip.gameObject.SetActive(false);

        if (borderImage != null) {
            borderImage.color = _currentColor;
        }
    }

    // on pointer click
    public void OnPointerClick(PointerEventData eventData) {

        if (!canCollect || item == null) {
            return;
        }

        if (MainManager.Instance.IsTutorial()) {
            TutorialManagerResults.Instance.ButtonClicked("item");
        }

        bool successful = true;

        if (canBuy) {
            if (MainManager.Instance.ReduceGold(price)) {
                if (item.type.Contains("Artifact") || item.type.Contains("Consumable")) {
                    successful = MainManager.Instance.AddNewPlayerItem(item, true, gameObject);
                } else {
                    Item newItem = ItemHelpers.Instance.CreateNewItem(item, item.rarity, true);
                    successful = MainManager.Instance.AddNewPlayerItem(newItem, true, gameObject);
                }

                if (!successful) {
                    MainManager.Instance.AddGold(price); // refund
                }
            } else {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_GOLD", gameObject);
                successful = false;
            }
        } 

        if (successful) {
            ImageItem temp =  Instantiate<ImageItem>(imageItemPrefab, transform.position, Quaternion.identity);

            Canvas canvas = GetComponentInParent<Canvas>();
            temp.transform.SetParent(canvas.transform);
            temp.transform.SetAsLastSibling();

            temp.UpdateItemSprite(this.item);
            temp.FadeUp();

            SoundManager.Instance.PlaySound("equip", false, 0.8f, 1.2f);
        }

        if (canBuy) {
            return;
        }

        MainManager.Instance.loot.Remove(item);
        _tooltip.gameObject.SetActive(false);

        SelectNextSelectable();

        Destroy(gameObject);
    }

    public override void SymbolClicked() {
        OnPointerClick(null);
    }

    //------------------------------
    // SELECT NEXT SELECTABLE
    //------------------------------

    private void SelectNextSelectable() {

        Selectable selectable = FindSelectableOnRight();
        if (selectable == null) {
            selectable = FindSelectableOnLeft();
        }
        if (selectable == null) {
            selectable = FindSelectableOnDown();
        }
        if (selectable == null) {
            selectable = FindSelectableOnUp();
        }
        if (selectable == null) {
            return;
        }
        selectable.Select();
    }
}
