/*
 * Button in the difficulty popout that forwards clicks to DifficultyPopout.BlackMarketButton, but
 * only once "BLACK_MARKET_FREE" is in the unlocked functionalities of the global save data. Start
 * reads that flag once, shows the lock outline when access is missing, and builds the tooltip
 * text, greying the button if locked. Hovering for 0.2 seconds shows the tooltip, and leaving
 * hides it and restores the colors.
 */
using System;
using Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonBlackMarketClan : RewiredSelectable, IPointerClickHandler
{
    protected string _tooltipText = "";

    public TooltipBase tooltip;
    public Image extraBorderImage1;
    public Image extraBorderImage2;
    public TMP_Text descriptionText;
    public TMP_Text valueText;

    [SerializeField]
    private SpriteOutline _lock = null;

    protected bool _isHovering = false;
    protected float _hoverTime = 0;

    protected Image _backgroundImage;
    protected Color _defaultColor;
    protected DifficultyPopout _difficultyPopout;
    protected bool _hasBlackMarketAccess;

    protected override void Awake()
    {
        // Each Unity callback here returns at once outside play mode, so none of the manager
        // lookups run in the editor.
        if (!Application.isPlaying)
        {
            return;
        }

        _difficultyPopout = GetComponentInParent<DifficultyPopout>();

        _backgroundImage = GetComponent<Image>();
        // Stored so the hover tint can be undone on pointer exit.
        _defaultColor = _backgroundImage.color;
    }

    protected override void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _hasBlackMarketAccess = SaveDataManager.Instance.globalData.unlockedFunctionalities.Contains("BLACK_MARKET_FREE");
        this._lock.gameObject.SetActive(!_hasBlackMarketAccess);
        this.CreateTooltipText();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this._lock.Thickness = 0;
    }

    protected void CreateTooltipText()
    {
        if (_hasBlackMarketAccess)
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Main Menu", "BLACK_MARKET_INFO");
            _tooltipText = _tooltipText + "\n\n<align=center><b><color=red>"
                + LocalizationManager.Instance.GetLocalizedString("Main Menu", "BLACK_MARKET_INFO_NO_GEMS") +
                "</color></b></align>";
        }
        else
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Main Menu", "BLACK_MARKET_INFO_UNLOCK");
            // A locked button gets a darker default color and grey text; hovering never tints it,
            // because the color changes run only with access.
            _defaultColor = new Color(0.25f, 0.25f, 0.25f, 1);
            this.descriptionText.color = new Color(0.5f, 0.5f, 0.5f, 1);
            this.valueText.color = new Color(0.5f, 0.5f, 0.5f, 1);
            this.ChangeButtonColor(_defaultColor);
        }
    }

    protected override void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // The timer starts on pointer enter; after 0.2 seconds the tooltip is shown once and the
        // timer stops until the next enter.
        if (_isHovering)
        {
            _hoverTime = _hoverTime + Time.deltaTime;
            if (this._hoverTime >= 0.2f)
            {
                this.ShowTooltip();
                _isHovering = false;
                _hoverTime = 0f;
            }
        }

        base.Update();
    }

    protected void ShowTooltip()
    {
        if (_tooltipText == "")
        {
            return;
        }
        tooltip.tooltipText.text = this._tooltipText;
        tooltip.UpdateLayoutAndActivate();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!_hasBlackMarketAccess)
        {
            return;
        }

        this._difficultyPopout.BlackMarketButton();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        this._isHovering = true;
        // At time scale 0, Time.deltaTime is 0 and the timer would never advance, so it is preset
        // above the 0.2 second threshold and the tooltip shows on the next Update.
        if (Time.timeScale == 0f)
        {
            _hoverTime = 1f;
        }
        if (_hasBlackMarketAccess)
        {
            SoundManager.Instance.PlayHoverSound();
            this.ChangeButtonColor(new Color(0.75f, 0.75f, 0.75f, 1));
        }
        // The lock outline thickens on hover whether or not the button is locked; OnDisable clears
        // it so it does not stay thick after the popout closes.
        this._lock.Thickness = 3;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        this.tooltip.gameObject.SetActive(false);
        this._isHovering = false;
        this._hoverTime = 0;
        if (_hasBlackMarketAccess)
        {
            this.ChangeButtonColor(_defaultColor);
        }
        this._lock.Thickness = 0;
    }

    private void ChangeButtonColor(Color color)
    {
        this._backgroundImage.color = color;
        if (extraBorderImage1 != null)
        {
            this.extraBorderImage1.color = color;
        }
        if (extraBorderImage2 != null)
        {
            this.extraBorderImage2.color = color;
        }
    }

    /// <summary>
    /// OnPointerClick never reads eventData, so null is passed for symbol clicks.
    /// </summary>
    public override void SymbolClicked()
    {
        OnPointerClick(null);
    }
}
