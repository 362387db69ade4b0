/*
 * A toggle for the eternal battle mode in the difficulty popout, locked until the global save
 * lists ETERNAL_MODE among its unlocked functionalities. Start reads that flag once, shows the
 * lock sprite when it is missing and picks the tooltip text. A locked button is dimmed and ignores
 * clicks, while an unlocked one forwards each click to DifficultyPopout.EternalButton, which flips
 * the on/off state. Hover works like the difficulty buttons: a 0.2 s tooltip delay and a grey
 * tint, plus a thicker lock outline that OnPointerExit and OnDisable reset to zero.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using Common.UI;
using TMPro;

public class ButtonEternalClan : RewiredSelectable, IPointerClickHandler
{
    [SerializeField]
    protected string _tooltipText = "";

    public TooltipBase tooltip;
    /// <summary>
    /// Optional border images tinted together with the background; either may be left unassigned.
    /// </summary>
    public Image extraBorderImage1;
    public Image extraBorderImage2;
    public TMP_Text descriptionText;
    public TMP_Text valueText;

    [SerializeField]
    private SpriteOutline _lock;

    protected bool _isHovering;
    protected float _hoverTime;

    protected Image _backgroundImage;
    protected Color _defaultColor;

    protected DifficultyPopout _difficultyPopout;
    /// <summary>
    /// Stays false until Start reads the save data, so clicks and hover tints before then are
    /// handled as locked.
    /// </summary>
    protected bool _hasEternalAccess = false;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _difficultyPopout = GetComponentInParent<DifficultyPopout>();

        _backgroundImage = GetComponent<Image>();
        _defaultColor = _backgroundImage.color;
    }

    protected override void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _hasEternalAccess = SaveDataManager.Instance.globalData.unlockedFunctionalities.Contains("ETERNAL_MODE");

        _lock.gameObject.SetActive(!_hasEternalAccess);

        CreateTooltipText();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Clears the hover outline so the lock does not come back highlighted when the popout is
        // shown again.
        _lock.Thickness = 0;
    }

    protected void CreateTooltipText()
    {
        if (_hasEternalAccess)
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Main Menu", "ETERNAL_INFO");
        }
        else
        {
            _tooltipText = LocalizationManager.Instance.GetLocalizedString("Main Menu", "ETERNAL_INFO_UNLOCK");

            // Overwrites the color captured in Awake, so dark grey becomes the locked button's
            // resting color; hover and exit skip recoloring while locked, so it stays grey.
            _defaultColor = new Color(0.25f, 0.25f, 0.25f, 1f);
            descriptionText.color = new Color(0.5f, 0.5f, 0.5f, 1);
            valueText.color = new Color(0.5f, 0.5f, 0.5f, 1);
            ChangeButtonColor(_defaultColor);
        }
    }

    protected override void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (_isHovering)
        {
            _hoverTime += Time.deltaTime;

            if (_hoverTime >= 0.2f)
            {
                ShowTooltip();
                _isHovering = false;
                _hoverTime = 0;
            }
        }

        base.Update();
    }

    protected void ShowTooltip()
    {
        if (_tooltipText == "")
            return;

        tooltip.tooltipText.text = _tooltipText;
        tooltip.UpdateLayoutAndActivate();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A locked button swallows the click, so the popout's eternal setting stays off.
        if(!_hasEternalAccess)
        {
            return;
        }

        _difficultyPopout.EternalButton();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        _isHovering = true;

        if (Time.timeScale == 0f)
        {
            // While paused, deltaTime is zero, so the timer is preset past the 0.2 s threshold and
            // the tooltip shows on the next Update.
            _hoverTime = 1f;
        }

        if (_hasEternalAccess)
        {
            SoundManager.Instance.PlayHoverSound();
            ChangeButtonColor(new Color(0.75f, 0.75f, 0.75f, 1f));
        }
        // The outline is thickened on every hover, locked or not; it is only visible while the
        // lock sprite is active.
        _lock.Thickness = 3;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        tooltip.gameObject.SetActive(false);
        _isHovering = false;
        _hoverTime = 0f;

        if (_hasEternalAccess)
        {
            ChangeButtonColor(_defaultColor);
        }

        _lock.Thickness = 0;
    }

    private void ChangeButtonColor(Color color)
    {
        _backgroundImage.color = color;

        if (extraBorderImage1 != null)
        {
            extraBorderImage1.color = color;
        }

        if (extraBorderImage2 != null)
        {
            extraBorderImage2.color = color;
        }
    }

    public override void SymbolClicked()
    {
        OnPointerClick(null);
    }
}
