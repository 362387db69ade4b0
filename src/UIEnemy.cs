/*
 * Shows one enemy dwarf as stacked part images plus a matching outline set, with an "x" count
 * label and a background flame whose tier follows the dwarf's id. UpdateDwarf assigns the dwarf
 * and repaints every layer, and a null dwarf blanks them. Hovering shows a tooltip found through
 * the parent ButtonCreator. Clicks are handed to whatever lies under this slot, and the selection
 * frame is the outline group fading in and out.
 */
#pragma warning disable IDE0090

using DG.Tweening;
using System.Collections.Generic;
using Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class UIEnemy: RewiredSelectable, IPointerClickHandler
{
    public Dwarf             dwarf; 
    public int               id;
    public int               enemyAmount;
    public Image             backgroundAnimationImage;
    public Animator          backgroundFlameAnimator;
    [SerializeField] private Image[]    _spriteImages;
    [SerializeField] private Image[]    _outlineSpriteImages;
    [SerializeField] private CanvasGroup _outlineCanvasGroup;
    private TooltipEnemy     _tooltip;
    private TMP_Text         _enemyCounter;
    private Light2D          _lightSource;
    private Color            _renderColor;
    
    protected override void Awake()
    {
        // Setup runs only in Play mode. The counter must be found before UpdateDwarf(null) blanks
        // the slot.
        if (!Application.isPlaying) return;
        
        _lightSource  = GetComponentInChildren<Light2D>();
        _enemyCounter = GetComponentInChildren<TMP_Text>();
        _lightSource.enabled = false;
        _renderColor         = Color.white;
        UpdateDwarf(null);
    }
    
    protected override void Start()
    {
        if (!Application.isPlaying) return;
        _tooltip  = GetComponentInParent<ButtonCreator>().tooltipEnemy.GetComponent<TooltipEnemy>();
    }

    public void UpdateDwarf(Dwarf dwarf)
    {
        this.dwarf = dwarf;
		backgroundAnimationImage.gameObject.SetActive(false);
		backgroundFlameAnimator.gameObject.SetActive(false);
		// enemyAmount is read at this point, so it must be set before UpdateDwarf for the label to
		// show it.
		_enemyCounter.text = "x" + enemyAmount;
        
        UpdateSpriteArray(_spriteImages);
        UpdateSpriteArray(_outlineSpriteImages);
        
        // Show elite animation if boss has at least 100 as an ID
		if (dwarf != null && dwarf.id >= 100)
		{
			backgroundFlameAnimator.gameObject.SetActive(true);
			// The tiers are checked in rising order and each later one replays the animator, so
			// the highest matching tier wins. Id 175 plays elite, then rare, and ends on rare,
			// while id 250 ends on champion with the background image shown. The random start time
			// keeps the flames of several slots out of step.
			backgroundFlameAnimator.Play("indicator_flame_elite", -1, Random.Range(0f, 1f));
		}

        // Show rare animation if boss has more than 150 as an ID
        if (dwarf != null && dwarf.id > 150)
        {
            backgroundFlameAnimator.gameObject.SetActive(true);
            backgroundFlameAnimator.Play("indicator_flame_rare", -1, Random.Range(0f, 1f));
        }
        
		// Show champion graphic and animation if boss has more than 200 as an ID
		if (dwarf != null && dwarf.id > 200)
		{
			backgroundFlameAnimator.gameObject.SetActive(true);
			backgroundFlameAnimator.Play("indicator_flame_champion", -1, Random.Range(0f, 1f));
			backgroundAnimationImage.gameObject.SetActive(true);
			backgroundAnimationImage.color = _renderColor;
		}

		// The outline is hidden after each update, clearing any selection frame.
		_outlineCanvasGroup.alpha = 0f;
	}
    
    private void UpdateSpriteArray(Image[] array)
    {
        // An image matches a part when its object name contains that part's name, so an image
        // named with "WeaponOffhand" also matches "Offhand". Because WeaponOffhand is checked
        // later, its sprite or its clearing wins, and the same holds for WeaponMainhand after
        // Mainhand.
        foreach (Image spr in array)
        {
            if (dwarf == null)
            {
                spr.color = Color.clear;
            }
            else
            {
                CheckSprite(spr, "Offhand");
                CheckSprite(spr, "WeaponOffhand");
                CheckSprite(spr, "Body");
                CheckSprite(spr, "Face");
                CheckSprite(spr, "Helmet");
                CheckSprite(spr, "Mainhand");
                CheckSprite(spr, "WeaponMainhand");
                CheckSprite(spr, "Shoulders");
                CheckSprite(spr, "Shield");
            }
        }
    }

    void CheckSprite(Image spriteImage, string name)
    {
        // Image.ToString includes the object's name, which is what is matched here. If the dwarf
        // has no sprite for the part, the image becomes transparent.
        if (spriteImage.ToString().Contains(name))
        {
            if (dwarf.GetSpriteFromName(name) != null)
            {
                spriteImage.color = _renderColor;
                spriteImage.sprite = dwarf.GetSpriteFromName(name);
            }
            else
            {
                spriteImage.color = Color.clear;
            }
        }
    }
    
    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (dwarf != null)
        {
            _tooltip.GenerateTooltip(dwarf);
        }
    }
    
    public override void OnPointerExit(PointerEventData eventData)
    {
		_tooltip.gameObject.SetActive(false);
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
		// Raycasts at the mouse and forwards the original click to the first hit, in RaycastAll's
		// order, that is not this slot, so the click reaches what lies beneath. A click with no
		// other hit is dropped.
		PointerEventData pointerData = new (EventSystem.current) {position = Input.mousePosition};
		List<RaycastResult> raycastResults                           = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, raycastResults);
        
		foreach (RaycastResult result in raycastResults)
		{
			if (result.gameObject != gameObject)
			{
				ExecuteEvents.Execute(result.gameObject, eventData, ExecuteEvents.pointerClickHandler);
				return;
			}
		}
	}
    
    public override void SymbolClicked() { }
    
    protected override void DisplaySelectFrame(bool isVisible, bool instant = false)
    {
        // Without an outline group there is no select frame to show.
        if (_outlineCanvasGroup == null) return;
        
        if (instant)
        {
            _outlineCanvasGroup.alpha = isVisible ? 1 : 0;
            return;
        }
        // Changes that are not instant fade over 0.2 seconds.
        _outlineCanvasGroup.DOFade(isVisible ? 1 : 0, 0.2f);
    }
}
