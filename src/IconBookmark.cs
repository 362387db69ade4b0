/*
 * Marks whether the current navigation is the saved bookmark, and lets a click save the current
 * navigation as the new bookmark. Start loads the stored bookmark from MainManager before
 * CheckBookmark compares it with SceneControlManager's current navigation. That comparison sets
 * the sprite, the active flag and the tooltip text together. A click is ignored while the bookmark
 * is already active; otherwise it saves, re-checks and shows the tooltip.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconBookmark : IconButton
{
    public Sprite spriteBookmark;
    public Sprite spriteBookmarkActive;
    public NavigationPanel navigationPanel;

    [SerializeField]
    private RerollButton _rerollButton;
    private UnityEngine.UI.Image _icon;
    private bool _isBookmarkActive;
    /// <summary>
    /// Cached copy of the saved bookmark, updated on click together with the save so CheckBookmark
    /// compares against the latest value.
    /// </summary>
    private NavigationOption _navigationBookmark;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _icon = GetComponent<UnityEngine.UI.Image>();
    }

    private void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        base.Start();
        _navigationBookmark = MainManager.Instance.GetBookmark();
        // The bookmark must be loaded before this check, or the comparison would use an unset
        // value.
        CheckBookmark();
    }

    /// <summary>
    /// The result holds only for the navigation current at call time, so it has to run again after
    /// navigation changes for the sprite and tooltip to stay right.
    /// </summary>
    public void CheckBookmark()
    {
        if (SceneControlManager.Instance.GetCurrentNavigation() == _navigationBookmark)
        {
            _icon.sprite = spriteBookmarkActive;
            _isBookmarkActive = true;
        }
        else
        {
            _icon.sprite = spriteBookmark;
            _isBookmarkActive = false;
        }

        CreateTooltipText();
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BOOKMARK_INFO");

        if (_isBookmarkActive)
        {
            // The active note is appended after a blank line, only when the current navigation is
            // the bookmark.
            _tooltipText += "\n\n" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BOOKMARK_ACTIVE_INFO");
        }
    }

    public override void SymbolClicked()
    {
        // Clicks do nothing while the current navigation is already the bookmark.
        if (_isBookmarkActive)
        {
            return;
        }

        _navigationBookmark = SceneControlManager.Instance.GetCurrentNavigation();
        MainManager.Instance.SaveBookmark(_navigationBookmark);
        CheckBookmark();
        ShowTooltip();
    }

    private void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (SceneControlManager.Instance.GetNumberOfCurrentScenes() > 1)
        {
            return;
        }

        base.Update();
    }

    public override Selectable FindSelectableOnLeft()
    {
        if (!Application.isPlaying)
        {
            return base.FindSelectableOnLeft();
        }

        // Pressing left goes to the third card of the active deck, as in the other preparation
        // icons.
        return _rerollButton.GetActiveCardDeck().card3.GetComponent<Selectable>();
    }
}
