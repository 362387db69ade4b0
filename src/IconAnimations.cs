/*
 * Shows and toggles the card flip animation setting as an icon button. Start reads the saved
 * player setting into _flipAnimationOn and picks the matching sprite. Each click flips the flag,
 * writes "on" or "off" back, saves, and then rebuilds and shows the tooltip so its text matches
 * the new state. Lifecycle methods return early outside play mode, and base per-frame handling
 * pauses while more than one scene is loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconAnimations : IconButton
{
    public Sprite spriteAnimationOn;
    public Sprite spriteAnimationOff;

    [SerializeField]
    private RerollButton _rerollButton;

    private Image _icon;
    /// <summary>
    /// Mirrors the saved setting; CreateTooltipText reads it, so it must be set before the tooltip
    /// is built.
    /// </summary>
    private bool _flipAnimationOn;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _icon = GetComponent<Image>();
    }

    private void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // Any stored value other than exactly "on" is treated as off.
        if (SaveDataManager.Instance.playerSettings.cardFlipAnimation == "on")
        {
            _flipAnimationOn = true;
            _icon.sprite = spriteAnimationOn;
        }
        else
        {
            _flipAnimationOn = false;
            _icon.sprite = spriteAnimationOff;
        }

        base.Start();
    }

    protected override void CreateTooltipText()
    {
        if (_flipAnimationOn)
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "CARD_ANIMATION_ON_INFO");
        }
        else
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "CARD_ANIMATION_OFF_INFO");
        }
    }

    public override void SymbolClicked()
    {
        // The flag flips first, so the sprite, the saved string and the tooltip below all follow
        // the new state.
        _flipAnimationOn = !_flipAnimationOn;

        if (_flipAnimationOn)
        {
            _icon.sprite = spriteAnimationOn;
            SaveDataManager.Instance.playerSettings.cardFlipAnimation = "on";
        }
        else
        {
            SaveDataManager.Instance.playerSettings.cardFlipAnimation = "off";
            _icon.sprite = spriteAnimationOff;
        }

        SaveDataManager.Instance.SavePlayerSettings(false);
        CreateTooltipText();
        ShowTooltip();
    }

    private void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // Base per-frame handling is skipped whenever more than one scene is loaded.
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

        // In play, pressing left jumps to the third card of the deck the reroll button reports as
        // active; outside play mode the default navigation is used.
        return _rerollButton.GetActiveCardDeck().card3.GetComponent<Selectable>();
    }
}
