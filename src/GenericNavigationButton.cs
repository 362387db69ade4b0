/*
 * Navigation button that registers with the INavigationPanel found in its parents and sends its
 * navigationButtonID to that panel when clicked. Its background turns white on click and light
 * grey on hover, then returns to its starting color on exit. Hover color changes are skipped while
 * isActiveNavigation is set.
 */
using Common.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Used for switching panels on the left side of the battle preparation screen
/// </summary>
public class GenericNavigationButton : RewiredSelectable, IPointerClickHandler
{
	public int navigationButtonID;
	private INavigationPanel _navigationPanel;
	public bool isDefaultButton;
	[HideInInspector] public bool isActiveNavigation;
	private Image _backgroundImage;
	private Color _defaultColor;

	protected override void Awake()
    {
		// Outside play mode no lookups or registration happen.
		if (!Application.isPlaying) return;
		_backgroundImage = GetComponent<Image>();
		_defaultColor = _backgroundImage.color;
		// GetComponentInParent also searches this object, and a panel must be found here.
		_navigationPanel = GetComponentInParent<INavigationPanel>();
		_navigationPanel.RegisterNavigationButton(this);
	}

    protected override void Start()
	{
		if (!Application.isPlaying) return;
		// The default button selects itself once, in Start, after its Awake has registered it.
		if(isDefaultButton)
		{
			ChangeButtonColor(Color.white);
			_navigationPanel.NavigationButtonClicked(navigationButtonID);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		ChangeButtonColor(Color.white);
		_navigationPanel.NavigationButtonClicked(navigationButtonID);
	}

    public override void OnPointerEnter(PointerEventData eventData)
    {
		SoundManager.Instance.PlayHoverSound();
		if (!isActiveNavigation)
		{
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

	private void ChangeButtonColor(Color color)
	{
		_backgroundImage.color = color;
	}

	public override void SymbolClicked()
    {
		// Passes a null event, which OnPointerClick never reads.
		OnPointerClick(null);
	}
}
