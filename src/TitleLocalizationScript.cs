/*
 * Swaps the Image's sprite to the title art for the active language and sizes its RectTransform
 * from that sprite. A coroutine polls every 0.1 s until LocalizationManager reports it is
 * initialized, then applies the sprite. Update compares the language setting every frame and
 * reapplies it on any change.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TitleLocalizationScript : MonoBehaviour
{
    public Sprite englishTitleSprite;
    public Sprite chineseTitleSprite;
    public Sprite chineseTraditionalTitleSprite;
    public Sprite koreanTitleSprite;
    public Sprite japaneseTitleSprite;
    
    Image _titleImage;
    /// <summary>
    /// Holds the language last applied. It is null at first, so the first Update with a non-null
    /// setting already applies the sprite.
    /// </summary>
    private string _currentLanguage;

    private void Awake()
    {
        _titleImage = GetComponent<Image>();
    }
    
    void Start()
    {
        StartCoroutine(DelayedLocalization());
    }
    
    private IEnumerator DelayedLocalization()
    {
        while (!LocalizationManager.Instance.IsInitialized())
        {
            yield return new WaitForSeconds(0.1f);
        }
        AdjustTitleImage();
    }

    void Update()
    {
        if (_currentLanguage != LocalizationManager.Instance.currentLanguageSetting)
        {
            AdjustTitleImage();
        }
    }

    void AdjustTitleImage()
    {
        float width = 0.0f;
        float height = 0.0f;

        _currentLanguage = LocalizationManager.Instance.currentLanguageSetting;

        // These four sprites are drawn at a fraction of their pixel size: 0.5 for zh-Hans and 0.45
        // for zh-TW, ko and ja. For example, an 800×400 sprite at 0.45 becomes 360×180. Any other
        // value falls back to the English sprite at full size.
        if (_currentLanguage == "zh-Hans")
        {
            _titleImage.sprite = chineseTitleSprite;
            width = _titleImage.sprite.rect.width * 0.5f;
            height = _titleImage.sprite.rect.height * 0.5f;
        } 
        else if (_currentLanguage == "zh-TW")
        {
            _titleImage.sprite = chineseTraditionalTitleSprite;
            width = _titleImage.sprite.rect.width * 0.45f;
            height = _titleImage.sprite.rect.height * 0.45f;
        } 
        else if (_currentLanguage == "ko")
        {
            _titleImage.sprite = koreanTitleSprite;
            width = _titleImage.sprite.rect.width * 0.45f;
            height = _titleImage.sprite.rect.height * 0.45f;
        } 
        else if (_currentLanguage == "ja")
        {
            _titleImage.sprite = japaneseTitleSprite;
            width = _titleImage.sprite.rect.width * 0.45f;
            height = _titleImage.sprite.rect.height * 0.45f;
        }
        else
        {
            _titleImage.sprite = englishTitleSprite;
            width = _titleImage.sprite.rect.width;
            height = _titleImage.sprite.rect.height;
        }
        
        // sizeDelta equals the displayed size only when the anchors do not stretch.
        _titleImage.rectTransform.sizeDelta = new Vector2(width, height);
    }
}
