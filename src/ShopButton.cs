/*
 * Shows the shop icon in one of two modes and opens the matching panel. CheckShopButtonUnlocked
 * first hides the button. It then shows it as a black market button, with a free or paid sprite,
 * when the black market is unlocked. Failing that, it shows it as an advanced shop button when any
 * advanced profession is unlocked, and otherwise leaves it hidden. Clicks toggle the black market
 * popout or the shop info panel. The first opening of the advanced shop records "ADVANCED_SHOP" in
 * the saved unlocked list and removes the indicator arrow. The tooltip text is set during the
 * unlock check, which is why CreateTooltipText does nothing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopButton : IconButton
{
    public GameObject shopInfoPopout;
    public ObjectFadeInOutAnimations blackMarketPopout;
    public TooltipInfoEventScene tooltipInfo;
    
    public Sprite advancedShopSprite;
    public Sprite blackMarketSprite;
    public Sprite freeBlackMarketSprite;
    
    public Image iconImage;
    
    private ObjectFadeInOutAnimations _shopPanelAnimations;
    private GameObject _indicatorArrow;

    private new void Start()
    {
        if (Application.isPlaying == false)
        {
            return;
        }
        
        base.Start();
        // Cached here for the shop panel fades in SymbolClicked.
        _shopPanelAnimations = shopInfoPopout.GetComponent<ObjectFadeInOutAnimations>();
        CheckShopButtonUnlocked();
    }

    protected override void CreateTooltipText()
    {
    }
    
    public void CheckShopButtonUnlocked()
    {
        // Hidden first so the button stays hidden when neither unlock applies.
        gameObject.SetActive(false);
        
        // The black market check comes first, so it takes precedence over the advanced shop.
        if (MainManager.Instance.IsBlackMarketUnlocked())
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BLACK_MARKET_ICON_INFO");
            if (MainManager.Instance.blackMarketMode == MainManager.BlackMarketMode.Free)
            {
                iconImage.sprite = freeBlackMarketSprite;
            }
            else
            {
                iconImage.sprite = blackMarketSprite;
            }
            
            gameObject.SetActive(true);
            return;
        }

        if (RuneCircleManager.Instance.IsAnyAdvancedProfessionUnlocked())
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "advanced shop info");
            iconImage.sprite = advancedShopSprite;
            gameObject.SetActive(true);
            
            // The arrow is shown only until the player has opened the advanced shop once.
            if (SaveDataManager.Instance.globalData.unlockedFunctionalities.Contains("ADVANCED_SHOP") == false)
            {
                PlaceIndicatorArrow();
            }
        }
    }

    //link shop panel directly to button
    public override void SymbolClicked()
    {
        if (MainManager.Instance.IsBlackMarketUnlocked())
        {
            // If the popout is open, it fades out. If it is closed, it is activated directly,
            // without a PanelFadeIn call.
            if(blackMarketPopout.gameObject.activeSelf)
            {
                blackMarketPopout.PanelFadeOut();
            }
            else
            {
                blackMarketPopout.gameObject.SetActive(true);
            }
        }
        else
        {
            if (shopInfoPopout.activeSelf)
            {
                _shopPanelAnimations.PanelFadeOut();
            }
            else
            {
                // The first opening removes the arrow and saves the unlock, so later unlock checks
                // place no new arrow.
                if (SaveDataManager.Instance.globalData.unlockedFunctionalities.Contains("ADVANCED_SHOP") == false)
                {
                    Destroy(_indicatorArrow);
                    SaveDataManager.Instance.globalData.unlockedFunctionalities.Add("ADVANCED_SHOP");
                }
                _shopPanelAnimations.PanelFadeIn();
            }
        }
    }
    
    private new void Update()
    {
        if (Application.isPlaying == false)
        {
            return;
        }
        
        if (SceneControlManager.Instance.GetNumberOfCurrentScenes() > 1)
        {
            return;
        }
        
        base.Update();
    }
    
    private void PlaceIndicatorArrow()
    {
        // At most one arrow is created per button.
        if(_indicatorArrow != null)
        {
            return;
        }
        
        _indicatorArrow = Instantiate(Resources.Load<GameObject>("Prefabs/IndicatorArrow"));
        
        _indicatorArrow.transform.SetParent(transform);
        _indicatorArrow.transform.localScale = new Vector3(1,1,1);
        // After parenting with unit local scale, the arrow is placed 32 units below the button in
        // world space and turned 180 degrees about z.
        _indicatorArrow.transform.position = transform.position + new Vector3(0,-32,0);
        _indicatorArrow.transform.Rotate(new Vector3(0,0,180));
    }
}
