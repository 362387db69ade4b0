/*
 * A side tab in the settings menu that registers with the parent SettingsNavigationPanel in Awake
 * and asks the panel to switch pages when clicked or selected. The panel then clears
 * isActiveNavigation and resets the colour on the other tabs. The Game tab opens its own page in
 * Start, after the tabs' Awake calls have registered them.
 */
using Common.UI;
using Platforms.Ui;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SettingsNavigationButton : RewiredSelectable, IPointerClickHandler
{
    public string navigationButtonName;

    /// <summary>
    /// Set only by the panel; while true, hover enter and exit leave the colour alone so the active
    /// tab keeps its highlight.
    /// </summary>
    [HideInInspector] public bool isActiveNavigation;
    
    private Image _backgroundImage;
    private Color _defaultColor;

    private SettingsNavigationPanel _settingsNavigationPanel;

    protected override void Awake()
    {
        if (!Application.isPlaying)
            return;
        
        _settingsNavigationPanel = GetComponentInParent<SettingsNavigationPanel>();
        _backgroundImage = GetComponent<Image>();
        _defaultColor = _backgroundImage.color;
        
        _settingsNavigationPanel.RegisterNavigationButton(this);
    }

    protected override void Start()
    {
        if (!Application.isPlaying)
            return;
        
        // Game is the page shown when the menu starts.
        if (navigationButtonName == "Game")
        {
            ChangeButtonColor(Color.white);
            _settingsNavigationPanel.NavigationButtonClicked(navigationButtonName);
        }
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        ChangeButtonColor(Color.white);
        _settingsNavigationPanel.NavigationButtonClicked(navigationButtonName);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        SoundManager.Instance.PlayHoverSound();

        if (!isActiveNavigation)
            ChangeButtonColor(new Color(0.75f, 0.75f, 0.75f, 1.0f));
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (!isActiveNavigation)
            ChangeButtonColor(_defaultColor);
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
        NavigationLayer.SelectSubLayer();
    }

    /// <summary>
    /// Moving controller focus onto a tab switches the page at once, without a click.
    /// </summary>
    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        _settingsNavigationPanel.NavigationButtonClicked(navigationButtonName);
    }
    
    /// <summary>
    /// Moving right enters the sub-layer and returns null so focus does not jump to a neighbour.
    /// </summary>
    public override Selectable FindSelectableOnRight()
    {
        NavigationLayer.SelectSubLayer();
        return null;
    }
}
