using Steamworks;
using UnityEngine;

/// <summary>
/// Store banner that opens its page in the Steam overlay when possible, otherwise in the browser.
/// </summary>
public class ProductBanner : MonoBehaviour
{
    public string bannerURL = "https://store.steampowered.com/app/STEAM_APP_ID/";
    public bool isSteamProduct = true;

    public void OpenProductPage()
    {
        // The overlay is used only for Steam products while Steam is running.
        if (isSteamProduct && SteamManager.Initialized)
        {
            SteamFriends.ActivateGameOverlayToWebPage(bannerURL);
            return;
        }
        
        Application.OpenURL(bannerURL);
    }

    public void CloseBanner()
    {
        gameObject.SetActive(false);
    }
}
