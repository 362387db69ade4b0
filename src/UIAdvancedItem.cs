/*
 * Shows one advanced-profession weapon for sale and handles buying it. CheckUnlocked must run
 * before any hover or purchase. It initializes the border and locked label on first use, resolves
 * skillNameString to an item and profession through InitItem, and greys the tile out when
 * RuneCircleManager has not unlocked that profession. BuyItem then checks the unlock flag, free
 * inventory space and a fixed price of 5000 gold, adds a fresh normal-rarity copy of the item and
 * plays a rising icon from the tile. AdjustItemSprite re-pivots the icon on its visible pixels.
 */
using Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIAdvancedItem : RewiredSelectable, IPointerClickHandler
{
    /// <summary>
    /// Selects the item and profession in InitItem, so it must match one of the cases there
    /// exactly, including case and spacing.
    /// </summary>
    public string skillNameString;
    public UIManagerEventScene uIManager;
    public Image itemImage;
    public TooltipItem tooltip;
    public TMP_Text lockedText;
    public GameObject costObject;
    public ImageItem imageItemPrefab;

    private Item _buyItem;
    private bool _unlocked;
    private Profession _advancedProfession;
    private Image _borderImage;
    private bool _isInitialized = false;

    private void Initialize()
    {
        _borderImage = GetComponent<Image>();
        lockedText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "locked");
        _isInitialized = true;
    }

    /// <summary>
    /// The Mainhand and Offhand variants of one profession sell different items but share the same
    /// unlock.
    /// </summary>
    void InitItem()
    {
        switch (skillNameString)
        {
            case "Paladin Mainhand":
                _buyItem = ItemDatabase.Instance.GetItemBase("Sentry of Heaven");
                _advancedProfession = Profession.Paladin;
                break;
            case "Paladin Offhand":
                _buyItem = ItemDatabase.Instance.GetItemBase("Justice");
                _advancedProfession = Profession.Paladin;
                break;
            case "Warpriest":
                _buyItem = ItemDatabase.Instance.GetItemBase("Oathkeeper");
                _advancedProfession = Profession.Warpriest;
                break;
            case "Reaper":
                _buyItem = ItemDatabase.Instance.GetItemBase("Crimson Scythe");
                _advancedProfession = Profession.Reaper;
                break;
            case "Warlock":
                _buyItem = ItemDatabase.Instance.GetItemBase("Nightstaff");
                _advancedProfession = Profession.Warlock;
                break;
            case "Cannoneer":
                _buyItem = ItemDatabase.Instance.GetItemBase("Bronze Boomstick");
                _advancedProfession = Profession.Cannoneer;
                break;
            case "Beastmaster Mainhand":
                _buyItem = ItemDatabase.Instance.GetItemBase("Bearclaw");
                _advancedProfession = Profession.Beastmaster;
                break;
            case "Beastmaster Offhand":
                _buyItem = ItemDatabase.Instance.GetItemBase("Eagle Talon");
                _advancedProfession = Profession.Beastmaster;
                break;
        }
        // The preview is forced to normal rarity, matching the rarity of the copy BuyItem creates.
        _buyItem.rarity = "normal";
    }

    public void CheckUnlocked()
    {
        // Initialization happens on the first check rather than in Awake, and only once.
        if (!_isInitialized)
        {
            Initialize();
        }

        InitItem();

        // Unlocked tiles show the item in full colour with its price. Locked tiles show a black
        // silhouette with a grey border and the locked label, and the price is hidden.
        if (RuneCircleManager.Instance.professionsUnlocked[_advancedProfession])
        {
            _unlocked = true;
            itemImage.color = Color.white;
            _borderImage.color = Color.white;
            costObject.SetActive(true);
            lockedText.gameObject.SetActive(false);
        }
        else
        {
            _unlocked = false;
            itemImage.color = Color.black;
            _borderImage.color = Color.gray;
            costObject.SetActive(false);
            lockedText.gameObject.SetActive(true);
        }

        AdjustItemSprite();
    }

    public void BuyItem()
    {
        if (!_unlocked)
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_CANNOT_DO_THAT", gameObject);
            return;
        }

        // The checks run in this order, so a full inventory is reported before gold is looked at,
        // and gold is spent only when a slot is free.
        if (MainManager.Instance.playerItems.Count < MainManager.maxInventorySpace)
        {
            if (MainManager.Instance.ReduceGold(5000))
            {
                SoundManager.Instance.PlaySound("buy");
                // The purchase is a new item built from the preview's title, not the preview
                // object itself.
                Item itemToBuy = ItemHelpers.Instance.GetItem(_buyItem.title, "normal", true);
                MainManager.Instance.playerItems.Add(itemToBuy);
                uIManager.UpdateUI();

                // Spawned at the tile and moved to the end of the nearest parent canvas's children
                // so it draws above the shop UI.
                ImageItem newImageItem = Instantiate(imageItemPrefab, transform.position, Quaternion.identity);
                Canvas canvasItem = GetComponentInParent<Canvas>();
                newImageItem.transform.SetParent(canvasItem.transform);
                newImageItem.transform.SetAsLastSibling();

                newImageItem.UpdateItemSprite(itemToBuy);
                newImageItem.FadeUp();
            }
            else
            {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_GOLD", gameObject);
            }
        }
        else
        {
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_INVENTORY_FULL", gameObject);
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Shows the item resolved by the most recent CheckUnlocked.
        tooltip.GenerateTooltip(_buyItem);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        tooltip.gameObject.SetActive(false);
    }

    protected override void OnDisable()
    {
        // Hides the tooltip whenever the tile is disabled, before the base handling runs.
        tooltip.gameObject.SetActive(false);
        base.OnDisable();
    }

    /// <summary>
    /// A mouse click and the selectable's symbol press both lead to the same purchase.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        BuyItem();
    }

    public override void SymbolClicked()
    {
        BuyItem();
    }

    /// <summary>
    /// Finds the bounding box of pixels with alpha above 0.01 and puts the pivot at its centre. For
    /// a 64 by 64 sprite whose visible pixels span x 10 to 40 and y 0 to 30, the centre is (25, 15)
    /// and the pivot is (0.390625, 0.234375). A fully transparent sprite keeps min (64, 64) and max
    /// (0, 0), which gives a pivot of (0.5, 0.5).
    /// </summary>
    private void AdjustItemSprite()
    {
        Sprite originalSprite = itemImage.sprite;
        Texture2D texture = originalSprite.texture;
        // GetPixels needs a readable texture. Otherwise the sprite and pivot stay as they were.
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
        // Rows count from the bottom of the sprite rect, matching the bottom-left origin of Unity
        // pivots.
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
        itemImage.sprite = newSprite;
        // Setting the RectTransform pivot as well moves the rect so the visible content, not the
        // padded sprite, is centred on the transform's position.
        itemImage.GetComponent<RectTransform>().pivot = normalizedPivot;
    }
}
