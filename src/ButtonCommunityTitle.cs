/*
 * Title-screen button that shows its label on hover and opens a community link chosen by language.
 * The icon and the link both follow the cached _currentLanguage. AdjustIconImage sets that value
 * and swaps the sprite; CreateTooltipText calls it once, and Update calls it again whenever
 * LocalizationManager's language differs, so the click matches the icon shown.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonCommunityTitle : IconButton
{
    public Sprite qqIcon;
    public Sprite discordIcon;
    public GameObject buttonTextObject;

    private string _currentLanguage;
    private Image _iconImage;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        buttonTextObject.SetActive(true);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        buttonTextObject.SetActive(false);
    }


    protected override void Awake()
    {
        if (!Application.isPlaying)
        { return; }

        // The Image is cached here for AdjustIconImage; this is skipped in edit mode, and
        // base.Awake is not called.
        _iconImage = GetComponent<Image>();
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = "";

        // adjust currently displayed icon to the chosen language
        AdjustIconImage();

        buttonTextObject.SetActive(false);
    }

    public override void SymbolClicked()
    {
        // zh-Hans (Simplified Chinese) selects OpenQQURL; every other language selects
        // OpenDiscordURL.
        if (_currentLanguage == "zh-Hans")
        {
            OpenQQURL();
        }
        else
        {
            OpenDiscordURL();
        }
    }
    private void Update()
    {
        base.Update();

        if (!Application.isPlaying)
        { return; }

        if (_currentLanguage != LocalizationManager.Instance.currentLanguageSetting)
        {
            AdjustIconImage();
        }
    }

    private void AdjustIconImage()
    {
        _currentLanguage = LocalizationManager.Instance.currentLanguageSetting;

        if (_currentLanguage == "zh-Hans")
        {
            _iconImage.sprite = qqIcon;
        }
        else
        {
            _iconImage.sprite = discordIcon;
        }
    }

    private void OpenDiscordURL()
    {
        Application.OpenURL("https://community.example/discord");
    }

    private void OpenQQURL()
    {
        Application.OpenURL("https://community.example/qq");
    }
}
