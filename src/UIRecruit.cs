/*
 * Recruit slot that shows a dwarf's layered sprites and recruit cost, and opens a dwarf tooltip on
 * hover. Awake caches the child images and the cost text and blanks the slot with
 * UpdateDwarf(null). Start finds the tooltip through the parent ButtonCreator, so the tooltip
 * calls depend on Start having run.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIRecruit : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	public Dwarf dwarf;

	public int id;

	private int _recruitCost;

	private Image[] spriteImages;

	private TooltipDwarf _tooltip;

	private TMP_Text recruitCostText;

	public Color renderColor;

	private void Awake()
	{
		spriteImages = GetComponentsInChildren<Image>();
		renderColor = Color.white;
		recruitCostText = GetComponentInChildren<TMP_Text>();
		UpdateDwarf(null, isFree: false);
	}

	private void Start()
	{
		_tooltip = GetComponentInParent<ButtonCreator>().tooltipDwarf.GetComponent<TooltipDwarf>();
	}

	public void UpdateDwarf(Dwarf dwarf, bool isFree = false)
	{
		this.dwarf = dwarf;
		foreach (Image spriteImage in spriteImages)
		{
			// A null dwarf clears every image and leaves the cost and its text unchanged.
			if (this.dwarf == null)
			{
				spriteImage.color = Color.clear;
				continue;
			}
			// Names are matched by substring, so an image whose name holds WeaponOffhand also
			// matches Offhand; the later WeaponOffhand check sets its final state, and the same
			// applies to WeaponMainhand.
			CheckSprite(spriteImage, "Offhand");
			CheckSprite(spriteImage, "WeaponOffhand");
			CheckSprite(spriteImage, "Body");
			CheckSprite(spriteImage, "Face");
			CheckSprite(spriteImage, "Helmet");
			CheckSprite(spriteImage, "Mainhand");
			CheckSprite(spriteImage, "WeaponMainhand");
			CheckSprite(spriteImage, "Shoulders");
			CheckSprite(spriteImage, "Shield");
			_recruitCost = CalculateRecruitCosts(dwarf);
			if (isFree)
			{
				_recruitCost = 0;
				recruitCostText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "free");
			}
			else
			{
				recruitCostText.text = "<color=yellow>" + _recruitCost + "</color>";
			}
		}
	}

	public int GetRecruitCost()
	{
		return _recruitCost;
	}

	private int CalculateRecruitCosts(Dwarf dwarf)
	{
		int cost = 0;
		// Each stat adds its excess over a base: Strength over 10, Weight in tens over 8 (integer
		// division), Speed over 5, and any other stat in full. For example, Strength 12, Weight
		// 95, Speed 6 and one other stat of 3 give 2+1+1+3 = 7, which becomes 70 before items.
		foreach (KeyValuePair<MainStat, int> stat in dwarf.stats)
		{
			if (stat.Key == MainStat.Strength)
			{
				cost += stat.Value - 10;
			}
			else if (stat.Key == MainStat.Weight)
			{
				cost += stat.Value / 10 - 8;
			}
			else if (stat.Key == MainStat.Speed)
			{
				cost += stat.Value - 5;
			}
			else
			{
				cost += stat.Value;
			}
		}
		cost *= 10;
		// Equipment costs are added after the multiplication; these five keys are read without a
		// ContainsKey check, while Passive is checked first and adds a flat 1000.
		if (dwarf.items["WeaponMainhand"] != null)
		{
			cost += ItemHelpers.Instance.GetItemTotalCost(dwarf.items["WeaponMainhand"]);
		}
		if (dwarf.items["WeaponOffhand"] != null)
		{
			cost += ItemHelpers.Instance.GetItemTotalCost(dwarf.items["WeaponOffhand"]);
		}
		if (dwarf.items["Helmet"] != null)
		{
			cost += ItemHelpers.Instance.GetItemTotalCost(dwarf.items["Helmet"]);
		}
		if (dwarf.items["Shoulders"] != null)
		{
			cost += ItemHelpers.Instance.GetItemTotalCost(dwarf.items["Shoulders"]);
		}
		if (dwarf.items["Shield"] != null)
		{
			cost += ItemHelpers.Instance.GetItemTotalCost(dwarf.items["Shield"]);
		}
		if (dwarf.items.ContainsKey("Passive") && dwarf.items["Passive"] != null)
		{
			cost += 1000;
		}
		return cost;
	}

	private void CheckSprite(Image spriteImage, string name)
	{
		// Matching uses the image's ToString text; a missing sprite hides that layer, and a
		// non-matching image whose text contains RecruitCost is made white.
		if (spriteImage.ToString().Contains(name))
		{
			if (dwarf.GetSpriteFromName(name) != null)
			{
				spriteImage.color = renderColor;
				spriteImage.sprite = dwarf.GetSpriteFromName(name);
			}
			else
			{
				spriteImage.color = Color.clear;
			}
		}
		else if (spriteImage.ToString().Contains("RecruitCost"))
		{
			spriteImage.color = Color.white;
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		PopulateTooltip();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		HideTooltip();
	}

	public void CheckHover()
	{
		if (base.gameObject.activeSelf)
		{
			RectTransform slotRect = base.gameObject.GetComponent<RectTransform>();
			// Passes the mouse's screen position to InverseTransformPoint and tests the result
			// against the slot rect, so a caller can show the tooltip for a pointer already over
			// the slot without an enter event.
			Vector2 localMousePosition = (Vector2)slotRect.InverseTransformPoint(Input.mousePosition);
			if (slotRect.rect.Contains(localMousePosition))
			{
				PopulateTooltip();
			}
		}
	}

	public void PopulateTooltip()
	{
		// An empty slot shows no tooltip.
		if (dwarf != null)
		{
			_tooltip.GenerateTooltip(dwarf, isRecruit: true, activateTooltip: true);
		}
	}

	public void HideTooltip()
	{
		_tooltip.gameObject.SetActive(value: false);
	}
} // End of class UIRecruit
