/*
 * Toggle button for the forge animation setting that shows an on or off sprite and a matching
 * tooltip. Start reads the saved setting, and each click flips it, saves the player settings and
 * refreshes the tooltip.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconForgeAnimations : IconButton
{
    public Sprite spriteAnimationOn;
    public Sprite spriteAnimationOff;
    
    private Image _icon;
    private bool _flipAnimationOn;

    protected override void Awake()
    {
        if (!Application.isPlaying) return;
        _icon = GetComponent<Image>();
    }

    void Start()
    {
        if (!Application.isPlaying) return;
        // Only the exact string on counts as enabled; any other stored value starts the toggle in
        // the off state.
        if (SaveDataManager.Instance.playerSettings.forgeAnimation == "on")
        {
            _flipAnimationOn = true;
            _icon.sprite = spriteAnimationOn;
        }
        else
        {
            _flipAnimationOn = false;
            _icon.sprite = spriteAnimationOff;
        }
        // The base Start runs after the flag and sprite are set.
        base.Start();
    }

    protected override void CreateTooltipText()
    {
        if (_flipAnimationOn)
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FORGE_ANIMATION_ON_INFO");
        }
        else
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FORGE_ANIMATION_OFF_INFO");
        }
    }

    public override void SymbolClicked()
    {
        _flipAnimationOn = !_flipAnimationOn;
        if (_flipAnimationOn)
        {
            _icon.sprite = spriteAnimationOn;
            SaveDataManager.Instance.playerSettings.forgeAnimation = "on";
        }
        else
        {
            SaveDataManager.Instance.playerSettings.forgeAnimation = "off";
            _icon.sprite = spriteAnimationOff;
        }
        SaveDataManager.Instance.SavePlayerSettings(false);
        // The tooltip is rebuilt and shown again, so it describes the new state right after the
        // click.
        CreateTooltipText();
        ShowTooltip();
    }
}
