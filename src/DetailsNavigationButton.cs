/*
 * Runs one tab button in the details view. In Awake the button registers with the DetailsScript
 * above it and caches its starting colour. Clicking turns it white and reports its name to that
 * script. Hover tinting and restoring are skipped while isActiveNavigation is set, so the active
 * tab keeps its highlight.
 */
using Common.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DetailsNavigationButton : RewiredSelectable, IPointerClickHandler
{
    public string navigationButtonName;
    [HideInInspector] public bool isActiveNavigation;
    private Image _backgroundImage;
    private Color _defaultColor;
    private DetailsScript _dwarfDetails;

    protected override void Awake()
    {
        if (!Application.isPlaying)
    {
        return;
    }
        _dwarfDetails = GetComponentInParent<DetailsScript>();
        _backgroundImage = GetComponent<Image>();
        _defaultColor = _backgroundImage.color;
        // Registration happens in Awake, so every button is known before any Start selects the
        // default tab.
        _dwarfDetails.RegisterNavigationButton(this);
    }

    protected override void Start()
    {
        if (!Application.isPlaying)
    {
        return;
    }
        // Default button
        if (navigationButtonName == "Overview")
        {
            ChangeButtonColor(Color.white);
            _dwarfDetails.NavigationButtonClicked(navigationButtonName);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        ChangeButtonColor(Color.white);
        _dwarfDetails.NavigationButtonClicked(navigationButtonName);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        SoundManager.Instance.PlayHoverSound();
        if (!isActiveNavigation)
        {
            // A light grey hover tint, e.g. RGB 0.75 at full opacity.
            ChangeButtonColor(new Color(0.75f, 0.75f, 0.75f, 1));
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (!isActiveNavigation)
        {
            ChangeButtonColor(_defaultColor);
        }
    }

    public void ResetButtonColor()
    {
        ChangeButtonColor(_defaultColor);
    }

    void ChangeButtonColor(Color color)
    {
        _backgroundImage.color = color;
    }

    public override void SymbolClicked()
    {
        // Passing null works because OnPointerClick never reads the event data.
        OnPointerClick(null);
    }
}
