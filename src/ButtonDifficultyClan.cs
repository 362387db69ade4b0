/*
 * A difficulty choice in the difficulty popout. Awake finds the parent DifficultyPopout, records
 * the Image's starting color and registers the button under buttonName. A pointer click or
 * SymbolClicked tints the button white and reports buttonName back, so the popout marks it active
 * and resets the others. Hovering greys an inactive button and shows a localized tooltip after 0.2
 * s. isActiveDifficulty is set by the popout and keeps the chosen button white through hover and
 * exit.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using Common.UI;

public class ButtonDifficultyClan : RewiredSelectable, IPointerClickHandler
{
    /// <summary>
    /// Start replaces this with the localized string keyed buttonName plus _INFO; an empty
    /// buttonName keeps the serialized value.
    /// </summary>
    [SerializeField]
    protected string _tooltipText = "";
    /// <summary>
    /// The popout registers buttons under this name, so it must be unique among its buttons; EASY,
    /// NORMAL and HARD also pick the game mode there.
    /// </summary>
    public string buttonName = "";

    public TooltipBase tooltip;

    [HideInInspector]
    public bool isActiveDifficulty = false;

    private Image _backgroundImage;
    private Color _defaultColor;
    private DifficultyPopout _difficultyPopout;


    protected bool _isHovering;
    protected float _hoverTime;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _difficultyPopout = GetComponentInParent<DifficultyPopout>();

        _backgroundImage = GetComponent<Image>();
        _defaultColor = _backgroundImage.color;

        _difficultyPopout.RegisterDifficultyButton(this);
    }

    protected override void OnEnable()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        // Each time the NORMAL button is enabled it becomes the selected difficulty, so the popout
        // opens on Normal with the other registered buttons reset.
        if (buttonName == "NORMAL")
        {
            ChangeButtonColor(Color.white);

            _difficultyPopout.DifficultyButtonClicked(buttonName);
        }

        base.OnEnable();
    }

    protected override void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        CreateTooltipText();
    }

    protected void CreateTooltipText()
    {
        if (buttonName == "")
        {
            return;
        }

        var localeKey = buttonName + "_INFO";
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Main Menu", localeKey);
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

            // Example: with frames of about 0.0167 s, the tooltip appears on the 12th hovered
            // frame; the flags are then cleared so it shows once per hover.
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
        {
            return;
        }

        tooltip.tooltipText.text = _tooltipText;
        tooltip.UpdateLayoutAndActivate();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        ChangeButtonColor(Color.white);
        _difficultyPopout.DifficultyButtonClicked(buttonName);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        _isHovering = true;

        // Time.deltaTime is zero while timeScale is zero, so the timer is preset past the 0.2 s
        // threshold and the tooltip shows on the next Update.
        if (Time.timeScale == 0f)
        {
            _hoverTime = 1f;
        }

        if (!isActiveDifficulty)
        {
            SoundManager.Instance.PlayHoverSound();
            ChangeButtonColor(new Color(0.75f, 0.75f, 0.75f, 1f));
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        // Hides the tooltip and cancels any pending hover timer; the active difficulty keeps its
        // white tint.
        tooltip.gameObject.SetActive(false);
        _isHovering = false;
        _hoverTime = 0f;

        if (!isActiveDifficulty)
        {
            ChangeButtonColor(_defaultColor);
        }
    }

    public void ResetButtonColor()
    {
        ChangeButtonColor(_defaultColor);
    }

    private void ChangeButtonColor(Color color)
    {
        _backgroundImage.color = color;
    }

    public override void SymbolClicked()
    {
        OnPointerClick(null);
    }
}
