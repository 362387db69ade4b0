/*
 * A sign-in button for the mobile platform handler that either signs the player in or shows
 * achievements. OnEnable subscribes to MobileHandler.OnLoginSuccess and OnDisable unsubscribes, so
 * the label refreshes after a login only while the button is enabled. The icon comes from the
 * first serialized entry whose platform matches MainManager.CurrentPlatform. The label text comes
 * from the Mobile localization table, as ACHIEVEMENTS or SIGN_IN depending on authentication.
 */
using Platforms;
using Platforms.Handler;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonMobileSignIn : IconButton
{
    [SerializeField] private PlatformSpriteEntry[] _platformSpriteEntry;

    private Image _image;
    private TMP_Text _text;
    
    protected override void Awake()
    {
        base.Awake();
        // TryGetComponent leaves _image null when there is no Image, and SetSymbol checks for
        // that.
        TryGetComponent(out _image);
        _text = GetComponentInChildren<TMP_Text>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        MobileHandler.OnLoginSuccess += OnLoginSuccess;
        UpdateIcon();
        UpdateHeader();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        MobileHandler.OnLoginSuccess -= OnLoginSuccess;
    }

    private void SetSymbol(Sprite entrySprite)
    {
        if (_image == null)
            return;

        _image.sprite = entrySprite;
    }

    private void UpdateIcon()
    {
        // If no entry matches the current platform, the sprite stays as set in the scene.
        var entries = _platformSpriteEntry;
        foreach (var entry in entries)
        {
            if (entry.Platform != MainManager.CurrentPlatform)
                continue;
            
            SetSymbol(entry.Sprite);
            return;
        }
    }

    private void UpdateHeader()
    {
        // With any other platform handler the label keeps its existing text, and SymbolClicked
        // likewise does nothing.
        if (MainManager.PlatformHandler is not MobileHandler handler)
            return;
        
        var isAuthenticated = handler.IsAuthenticated();
        _text.text = LocalizationManager.Instance.GetLocalizedString("Mobile", isAuthenticated ? "ACHIEVEMENTS" : "SIGN_IN");
    }

    public override void SymbolClicked()
    {
        if (MainManager.PlatformHandler is not MobileHandler handler)
            return;
        
        handler.SignInOrShowAchievements();
    }

    private void OnLoginSuccess()
    {
        UpdateHeader();
    }

    [System.Serializable]
    private class PlatformSpriteEntry
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private EPlatform _platform;

        public Sprite Sprite => _sprite;
        public EPlatform Platform => _platform;
    }
}
