/*
 * Drives one button in the settings window. A click or a controller symbol press is routed by the
 * button's name string to a matching setting change on the parent SettingsWindow. Five
 * confirm-style names open a popout window instead. Hovering tints the background and border
 * images and starts a timer; after one second it fills the shared tooltip with localized text
 * built from the name and shows it. Awake must run before the pointer handlers, since it caches
 * the parent window, the background Image and the starting colour that pointer exit restores.
 */
using Common;
using Common.UI;
using DG.Tweening;
using Platforms.Ui;
using Rewired;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SettingsButton : RewiredSelectable, IPointerClickHandler
{
    public TooltipBase tooltip;
    public string buttonName;

    public Image extraBorderImage1;
    public Image extraBorderImage2;

    public GameObject popoutWindow;

    /// <summary>
    /// When true, extraBorderImage2 is always set to white instead of the requested colour, while
    /// the background and extraBorderImage1 still follow it.
    /// </summary>
    [SerializeField] private bool _ignoreColorChangeForControllers;

    /// <summary>
    /// Hover flag and seconds hovered, counted in Update; both are cleared when the tooltip fires
    /// and on pointer exit.
    /// </summary>
    protected bool _isHovering;
    protected float _hoverTime;
    /// <summary>
    /// Stays empty for names that CreateTooltipText skips, which makes ShowTooltip return without
    /// showing anything.
    /// </summary>
    protected string _tooltipText = "";

    protected Image _backgroundImage;
    protected Color _defaultColor;

    protected SettingsWindow _settingsWindow;

    protected override void Awake()
    {
        if (!Application.isPlaying)
            return;

        _settingsWindow = GetComponentInParent<SettingsWindow>();
        _backgroundImage = GetComponent<Image>();
        // Captured once here so OnPointerExit can restore the colour the Image had before any
        // hover tint.
        _defaultColor = _backgroundImage.color;
    }

    protected override void Start()
    {
        if (!Application.isPlaying)
            return;

        CreateTooltipText();
    }

    protected void CreateTooltipText()
    {
        // An empty name or LANGUAGE leaves _tooltipText empty, so those buttons never show a
        // tooltip.
        if (buttonName == "" || buttonName == "LANGUAGE")
            return;
        
        // The key is the name plus a suffix, e.g. VSYNC gives VSYNC_INFO.
        string tooltipKey = buttonName + "_INFO";
        string tableName = "Main Menu";
        
        // On gamepad the Switch table is used when it has the same key; otherwise, or with any
        // other scheme, the Main Menu text is used.
        if (MainManager.CurrentControlScheme == EControlScheme.Gamepad &&
            LocalizationManager.Instance.LocalizationEntryExists("Switch", tooltipKey))
            tableName = "Switch";
        
        _tooltipText = LocalizationManager.Instance.GetLocalizedString(tableName, tooltipKey);
    }

    protected override void Update()
    {
        if (!Application.isPlaying)
            return;

        if (_isHovering)
        {
            _hoverTime += Time.deltaTime;

            // Clearing the flag after firing shows the tooltip once per hover, not every frame
            // after the first second.
            if (_hoverTime >= 1.0f)
            {
                ShowTooltip();
                _isHovering = false;
                _hoverTime = 0.0f;
            }
        }

        base.Update();
    }

    protected void ShowTooltip()
    {
        if (_tooltipText == "")
            return;

        // Rebuilt before display so a control scheme change since Start picks the right table.
        CreateTooltipText();

        tooltip.tooltipText.text = _tooltipText;
        tooltip.UpdateLayoutAndActivate();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        ButtonClicked();
    }

    public void ButtonClicked()
    {
        // Matches buttonName exactly; an unlisted name does nothing.
        switch (buttonName)
        {
            case "BATTLE_PREPARATION":
                _settingsWindow.ChangeBattlePreparation();
                break;
            case "AUTOSELL":
                _settingsWindow.ChangeAutosell();
                break;
            case "TUTORIAL":
                _settingsWindow.ChangeShowTutorial();
                break;
            case "LEADERBOARD":
                _settingsWindow.ChangeLeaderboards();
                break;
            case "EVENT_PROMPT":
                _settingsWindow.ChangeEventPrompt();
                break;
            case "HEALTHBAR":
                _settingsWindow.ChangeShowHP();
                break;
            case "SHOW_DMG":
                _settingsWindow.ChangeShowDmg();
                break;
            case "DISPLAY":
                _settingsWindow.ChangeDisplay();
                break;
            case "RESOLUTION":
                _settingsWindow.ChangeResolution();
                break;
            case "VSYNC":
                _settingsWindow.ChangeVSync();
                break;
            case "SCREEN_SHAKE":
                _settingsWindow.ChangeScreenShake();
                break;
            case "EFFECT_DETAILS":
                _settingsWindow.ChangeEffectDetails();
                break;
            case "VISUAL_CUES":
                _settingsWindow.ChangeVisualCues();
                break;
            case "CURSOR_SIZE":
                _settingsWindow.ChangeCursorSize();
                break;
            case "CURSOR_COLOR":
                _settingsWindow.ChangeCursorColor();
                break;
            case "FPS":
                _settingsWindow.ChangeFPS();
                break;
            case "SHOW_ITEM_DETAILS":
                _settingsWindow.ChangeShowItemDetails();
                break;
            case "MENU_SOUNDS":
                _settingsWindow.ChangeMenuSounds();
                break;
            case "CONTROLLER_RUMBLE":
                _settingsWindow.ChangeRumble();
                break;
            case "CONTROLLER_DETECT":
                _settingsWindow.ChangeControllerDetection();
                break;
            case "ENABLE_PET":
                _settingsWindow.ChangeEnablePet();
                break;
            case "PET_COLOR":
                _settingsWindow.ChangePetColor();
                break;
            case "ENABLE_EXTRA_BEARDS":
                _settingsWindow.ChangeEnableBeards();
                break;
            case "PLAYLIST_MODE":
                _settingsWindow.ChangeEnablePlaylistMode();
                break;
            case "MUTE_IN_BACKGROUND":
                _settingsWindow.ChangeMuteInBackground();
                break;
            case "BURP_SOUNDS":
                _settingsWindow.ChangeBurpSounds();
                break;
            case "IMPORT_RUNE_CIRCLE_LOADOUT":
            case "EXPORT_RUNE_CIRCLE_LOADOUT":
            case "SAVE_RUNE_CIRCLE_LOADOUT":
            case "RESET_GAME_DATA":
            case "DEFAULT_SETTINGS":
                popoutWindow.SetActive(true);
                break;
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        _isHovering = true;

        // While time is paused, deltaTime is zero and the timer would never grow, so it is preset
        // to 1.0 and the tooltip shows on the next Update.
        if (Time.timeScale == 0.0f)
            _hoverTime = 1.0f;

        SoundManager.Instance.PlayHoverSound();
        ChangeButtonColor(new Color(0.75f, 0.75f, 0.75f, 1.0f));
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        // Stopping the timer here keeps a partly counted hover from carrying over to the next
        // entry.
        tooltip.gameObject.SetActive(false);
        _isHovering = false;
        _hoverTime = 0.0f;

        ChangeButtonColor(_defaultColor);
    }

    private void ChangeButtonColor(Color color)
    {
        _backgroundImage.color = color;

        if (extraBorderImage1 != null)
        {
            extraBorderImage1.color = color;
        }

        // This comes after extraBorderImage1 is set, so only the second border ignores the tint.
        if (_ignoreColorChangeForControllers)
        {
            color = Color.white;
        }

        if (extraBorderImage2 != null)
        {
            extraBorderImage2.color = color;
        }
    }

    public override void SymbolClicked()
    {
        ButtonClicked();
    }

    public override Selectable FindSelectableOnLeft()
    {
        // Returning null keeps left navigation from moving focus to a neighbour; when a layer is
        // current, it escapes its sub-layer instead.
        if (NavigationLayer.CurrentLayer == null)
            return null;

        NavigationLayer.EscapeSubLayer();
        return null;
    }
}
