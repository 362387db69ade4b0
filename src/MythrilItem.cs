/*
 * Shows one mythril stack in the forge panel: the sprite for its rarity, the amount, and a tooltip
 * on hover. When canUpgrade is set, each click asks ForgeManager to upgrade that rarity. Holding
 * the pointer or the select button repeats the click, speeding up after ten repeats and moving in
 * steps of 10 after sixty. Releasing the pointer or a gamepad press resets the hold counters.
 */
using Common.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public class MythrilItem : RewiredSelectable, IPointerClickHandler {
	/// <summary>
	/// Rarity key set by MythrilPanel before Start; it picks the sprite and is passed to tooltips
	/// and upgrades.
	/// </summary>
	[HideInInspector] public string rarity = "normal";
	public                   Sprite mythrilNormal;
	public                   Sprite mythrilGood;
	public                   Sprite mythrilRare;
	public                   Sprite mythrilEpic;
	public                   Sprite mythrilLegendary;
	public                   Sprite mythrilMythic;
	public                   Image  mythrilImage;
	public                   TMP_Text mythrilAmountText;
	public                   bool canUpgrade;
	[HideInInspector] public int                  amount;
	[HideInInspector] public TooltipInfoForge     tooltipInfoForge;
	private                  bool                 _isPointerDown;
	private                  float                _pointerDownTimer;
	/// <summary>
	/// Number of automatic repeats in the current hold; sets both the repeat speed and the step
	/// size.
	/// </summary>
	private                  int                  _mythrilAmount;


	protected override void Start() {
		if (!Application.isPlaying) {
			return;
		}

		// An unknown rarity string leaves the prefab's sprite unchanged.
		switch (rarity) {
			case "normal":
				mythrilImage.sprite = mythrilNormal;
				break;
			case "good":
				mythrilImage.sprite = mythrilGood;
				break;
			case "rare":
				mythrilImage.sprite = mythrilRare;
				break;
			case "epic":
				mythrilImage.sprite = mythrilEpic;
				break;
			case "legendary":
				mythrilImage.sprite = mythrilLegendary;
				break;
			case "mythic":
				mythrilImage.sprite = mythrilMythic;
				break;
		}
		mythrilAmountText.text = "x" + amount;
	}


	protected override void Update() {
		if (!Application.isPlaying) {
			return;
		}

		base.Update();

        if (canUpgrade) {
            // A held gamepad select button (_pressedSelectButton from the base class) repeats like
            // a held mouse button.
            if (_isPointerDown || _pressedSelectButton) {
                _pointerDownTimer += Time.deltaTime;
                // The first repeat fires after 0.5 s. Resetting the timer to 0.45 makes later
                // repeats come every 0.05 s. From the tenth repeat on, 0.49 makes them every 0.01
                // s.
                if (_pointerDownTimer >= 0.5f) {
                    _pointerDownTimer = 0.45f;
                    _mythrilAmount += 1;
                    if (_mythrilAmount >= 10) {
                        _pointerDownTimer = 0.49f;
                    }
                    OnPointerClick(null);
                }
            }
        }
	}


	public void UpdateAmountText(int newAmount) {
		amount = newAmount;
		mythrilAmountText.text = "x" + amount;
	}


	public override void OnPointerEnter(PointerEventData eventData) {
		if (canUpgrade) {
			tooltipInfoForge?.GenerateMythrilUpgradeTooltip(rarity);
		} else {
			tooltipInfoForge?.GenerateMythrilTooltip(rarity);
		}
	}


	public override void OnPointerExit(PointerEventData eventData) { 
		tooltipInfoForge?.gameObject.SetActive(false);
	}


	/// <summary>
	/// Forwards the click to the first other object under the mouse, so UI beneath this item still
	/// receives it. Then, if upgrading is allowed, it upgrades by 1, or by 10 once a hold has
	/// repeated 60 times.
	/// </summary>
	public void OnPointerClick(PointerEventData eventData) {
		PointerEventData pointData = new PointerEventData(EventSystem.current);
		pointData.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();

		EventSystem.current.RaycastAll(pointData, results);

		foreach (RaycastResult result in results) {
			if (result.gameObject != gameObject) {
				ExecuteEvents.Execute(result.gameObject, eventData, ExecuteEvents.pointerClickHandler);
				break;
			}
		}
		if (!canUpgrade) {
			return;
		}

		int upgradeAmount = 1;
		if (_mythrilAmount >= 60) {
			upgradeAmount = 10;
		}
		if (ForgeManager.Instance != null) {
            ForgeManager.Instance.UpgradeMythrilRarity(rarity, upgradeAmount);
        }
    }


    public override void OnPointerDown(PointerEventData eventData) {
		_isPointerDown = true;
    }


    public override void OnPointerUp(PointerEventData eventData) {
		// Releasing ends the hold and clears its counters, so the next hold starts slow again.
		_isPointerDown = false;
        _pointerDownTimer = 0;
        _mythrilAmount = 0;
    }


	/// <summary>
	/// Gamepad press: performs a single upgrade step, then clears the hold counters.
	/// </summary>
	public override void SymbolClicked() {
		OnPointerClick(null);
		_pointerDownTimer = 0;
		_mythrilAmount = 0;
	}
}
