/*
 * Controls the title-screen banners: two product banners and a pair of wiki banners chosen by
 * language. Without the SupporterPack DLC, the product banners alternate every ten seconds until
 * SetClosed hides both; with it, only the second banner is shown. Update reruns AdjustVisibility
 * whenever the language setting changes, and that also reapplies the product banner choice.
 */
using Platforms;
using UnityEngine;

public class ProductBannerManager : MonoBehaviour
{
    public GameObject productBanner1;
    public GameObject productBanner2;
    public GameObject wikiBannerChina;
    public GameObject wikiBannerGlobal;

    private string _currentLanguage = "";
    
    private float _bannerTimer;
    /// <summary>
    /// The swap interval in seconds, counted with unscaled time so that changes to the time scale
    /// do not affect the rotation.
    /// </summary>
    private const float PRODUCT_SWAP_TIME = 10.0f;
    private bool _isClosed;

    private void Start()
    {
        AdjustVisibility();
    }

    private void Update()
    {
        if (!Application.isPlaying) 
            return;
        
        //language switching
        if (_currentLanguage != LocalizationManager.Instance.currentLanguageSetting)
        {
            AdjustVisibility();
        }

        
        //switch visibility
        if (_isClosed)
            return;
        
        // This is queried every frame. With the pack installed the timer never advances, and the
        // second banner stays as AdjustVisibility left it.
        bool hasSupporterPack = MainManager.PlatformHandler.IsDlcInstalled(EDlcType.SupporterPack);

        if (!hasSupporterPack)
        {
            _bannerTimer += Time.unscaledDeltaTime;
            if (_bannerTimer >= PRODUCT_SWAP_TIME)
            {
                _bannerTimer = 0;
                
                // activeSelf decides the swap, so whichever banner is off gets shown.
                if (productBanner1.activeSelf)
                {
                    productBanner1.SetActive(false);
                    productBanner2.SetActive(true);
                }
                else
                {
                    productBanner1.SetActive(true);
                    productBanner2.SetActive(false);
                }
            }
        }
    }

    private void AdjustVisibility()
    {
        _currentLanguage = LocalizationManager.Instance.currentLanguageSetting;
        
        bool hasSupporterPack = MainManager.PlatformHandler.IsDlcInstalled(EDlcType.SupporterPack);
        
        //product banner visibility
        if (hasSupporterPack)
        {
            productBanner1.SetActive(false);
            productBanner2.SetActive(true);
        }
        else
        {
            productBanner1.SetActive(true);
            productBanner2.SetActive(false);
        }
        
        //wiki banner visibility
        if (_currentLanguage == "zh-Hans")
        {
            wikiBannerChina.SetActive(true);
            wikiBannerGlobal.SetActive(false);
        }
        else
        {
            wikiBannerChina.SetActive(false);
            wikiBannerGlobal.SetActive(true);
        }
    }

    public void SetClosed()
    {
        _isClosed = true;
        productBanner1.SetActive(false);
        productBanner2.SetActive(false);
    }
}
