/*
 * Drives one selectable forge card that offers a random modifier for the item on the anvil. It
 * rolls a modifier, previews the upgraded item through a child UIBuy, and hands the stored
 * modifier to ForgeManager when the card is chosen. Enabling the card runs GetNewCard with no
 * delay to roll and reveal a card. Choosing it slides the card up and fades it, then GetNewCard
 * applies the stored modifier and flips the card back in. While GetNewCard or RotateCard runs,
 * _coroutineAllowed is false, so clicks, hovers and rerolls are ignored. A locked card keeps its
 * roll, ignores rerolls and hover, and any click toggles the lock instead of buying.
 */
using Common.UI;
using DG.Tweening;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utility;
using static Common.CommonEvents;

public class ModifierCard : RewiredSelectable, IPointerClickHandler {
	/// <summary>
	/// Biome-keyed sprites, filled once in Awake; the entries for the current biome are cached in
	/// _currentBackground and _currentGem.
	/// </summary>
	private Dictionary<MainManager.Biome, Sprite> _cardSpritesBackgrounds      = new Dictionary<MainManager.Biome, Sprite>();
	private Dictionary<MainManager.Biome, Sprite> _gemSprites                  = new Dictionary<MainManager.Biome, Sprite>();
	private Color                                 _outlineColor                = new Color(1f, 1f, 1f);
	public  GameObject                            cardObjects;
	public  Sprite                                cardSpriteBack;
	public  Sprite                                cardSpriteItem;
	public  Sprite                                cardSpriteItemSpecial;
	public  Sprite                                cardSpriteItemLocked;
	public  TMP_Text                              modifierText;
	public  Image                                 cardBorderImage;
	public  Image                                 lockImage;
	public  Image                                 gemImage;
	private Image                                 _cardImage;
	private CanvasGroup                           _canvasGroup;
	/// <summary>
	/// Local position captured in Awake. Every hover, lock and choose tween is an offset from it,
	/// and GetNewCard snaps the card back to it.
	/// </summary>
	private Vector3                               _posOrig;
	/// <summary>
	/// False while GetNewCard or RotateCard is running; input handlers return early until it is
	/// true again.
	/// </summary>
	private bool                                  _coroutineAllowed;
	private bool                                  _cardLocked;
	private RerollButton                          _rerollButton;
	private RectTransform                         _rectTransform;
	/// <summary>
	/// _modIdentifier and _modValue hold the last roll, and they are what GetNewCard hands to
	/// ForgeManager when the card is bought.
	/// </summary>
	private string                                _modIdentifier;
	private int                                   _modValue;
	private UIBuy                                 _uIBuy;
	private Sprite                                _lockSpriteOpen;
	private Sprite                                _lockSpriteClosed;
	private Sprite                                _currentBackground;
	private Sprite                                _currentGem;
	private Material                              _outlineMaterial;
	private Material                              _origMaterial;
	/// <summary>
	/// Set by the roll methods; decides whether the purchase goes to AddMythicModifier or
	/// AddStatModifier.
	/// </summary>
	private bool                                  _isMythicModifier;
	/// <summary>
	/// Passed by ref to RewiredHelper.CheckActionUp to track the Lockdown action's state across
	/// frames.
	/// </summary>
	private bool                                  _lockDown;


	protected override void Awake() {
		// Outside play mode no setup is done.
		if (!Application.isPlaying) {
			return;
		}

		_cardImage   = GetComponent<Image>();
		_canvasGroup = GetComponent<CanvasGroup>();
		_posOrig     = transform.localPosition;
		_rectTransform      = (RectTransform) transform;
		_uIBuy       = GetComponentInChildren<UIBuy>();

		// Backgrounds are mapped to biomes by their index in the loaded sheet. A biome with no
		// entry here would make the current-biome lookups below throw KeyNotFoundException.
		var cardSprites = Resources.LoadAll<Sprite>("cards/card_backgrounds_240");
		_cardSpritesBackgrounds.Add(MainManager.Biome.Forest, cardSprites[0]);
		_cardSpritesBackgrounds.Add(MainManager.Biome.MountainPass, cardSprites[1]);
		_cardSpritesBackgrounds.Add(MainManager.Biome.Cave, cardSprites[2]);
		_cardSpritesBackgrounds.Add(MainManager.Biome.Ruins, cardSprites[3]);
		_cardSpritesBackgrounds.Add(MainManager.Biome.Glacier, cardSprites[4]);

		var lockSprites = Resources.LoadAll<Sprite>("cards/card_locks");
		_lockSpriteOpen   = lockSprites[0];
		_lockSpriteClosed = lockSprites[1];

		Sprite[] gemSprites = Resources.LoadAll<Sprite>("cards/card_gems");
		_gemSprites.Add(MainManager.Biome.Forest, gemSprites[1]);
		_gemSprites.Add(MainManager.Biome.MountainPass, gemSprites[0]);
		_gemSprites.Add(MainManager.Biome.Cave, gemSprites[2]);
		_gemSprites.Add(MainManager.Biome.Ruins, gemSprites[3]);
		_gemSprites.Add(MainManager.Biome.Glacier, gemSprites[4]);

		_currentBackground = _cardSpritesBackgrounds[MainManager.Instance.GetBiome()];
		_currentGem        = _gemSprites[MainManager.Instance.GetBiome()];

		_cardImage.sprite      = _currentBackground;
		gemImage.sprite        = _currentGem;

		_origMaterial  = cardBorderImage.material;
		// A copy of the loaded material is made so that setting the outline colour does not change
		// the shared asset.
		_outlineMaterial    = Instantiate<Material>(Resources.Load<Material>("OutlineSpriteMaterial"));
		_outlineMaterial.SetColor("_OutlineColor", _outlineColor);
	}


	protected override void OnEnable() {
		if (!Application.isPlaying) {
			return;
		}
		
		// Each enable starts the card unlocked and non-mythic. It then reveals a fresh roll
		// immediately, with delay 0 and no purchase.
		_coroutineAllowed     = true;
		_cardLocked           = false;
		lockImage.sprite = _lockSpriteOpen;
		_isMythicModifier     = false;
		
		StartCoroutine(GetNewCard(0, false));
	}


	public void OnPointerClick(PointerEventData eventData) {
		bool rightClick = false;

		// A right click toggles the lock instead of buying.
		if (eventData.button == PointerEventData.InputButton.Right) {
			rightClick = true;
		}

		ChooseModifier(rightClick);
	}


	/// <summary>
	/// Buys the card. It plays a sound and tweens the card to y 500 and alpha 0 over 0.5 s.
	/// GetNewCard waits the same 0.5 s, then applies the stored modifier and flips the card back in
	/// with the plain border. GetNewCard does not roll a new modifier on this path.
	/// </summary>
	public void ChooseModifier(bool rightClick = false) {
		if (!_coroutineAllowed) {
			return;
		}
		// A right click, or any click on a locked card, goes to LockCard, so clicking a locked
		// card unlocks it.
		if (rightClick || _cardLocked) {
			LockCard();
			return;
		}

		SoundManager.Instance.PlaySound("buy", false, 0.8f, 1.2f);

		// DOAnchorPos takes a Vector2, so the z component is dropped.
		_rectTransform.DOAnchorPos(new Vector3(_posOrig.x, 500, _posOrig.z), 0.5f).SetEase(Ease.InOutQuint);
		_canvasGroup.DOFade(0, 0.5f);
		StartCoroutine(GetNewCard(0.5f, true));
	}


	/// <summary>
	/// Feedback shake, used for example by ReforgeButton when a reroll cannot go ahead.
	/// </summary>
	public void CannotClickCard() {
		_rectTransform.DOShakePosition(0.25f, 5, 50);
	}


	/// <summary>
	/// Toggles the lock. Locking drops the card 12 units below _posOrig and shows the closed lock.
	/// The flag is flipped first, so on unlock ResetPosition does not return early.
	/// </summary>
	public void LockCard() {
		_cardLocked = !_cardLocked;
		if (_cardLocked) {
			_rectTransform.DOAnchorPos(new Vector3(_posOrig.x, _posOrig.y - 12, _posOrig.z), 0.5f).SetEase(Ease.InOutQuint);
			lockImage.sprite      = _lockSpriteClosed;
		} else {
			ResetPosition();
			lockImage.sprite      = _lockSpriteOpen;
		}
	}


	/// <summary>
	/// Moves the card back to _posOrig and clears any tint; a locked card keeps its lowered
	/// position.
	/// </summary>
	public void ResetPosition() {
		if (_cardLocked) {
			return;
		}
		_rectTransform.DOAnchorPos(_posOrig, 0.5f).SetEase(Ease.InBack);
		_cardImage.color = Color.white;
	}


	/// <summary>
	/// Starts the flip-and-reroll animation unless the card is locked; a call made while an
	/// animation runs is dropped.
	/// </summary>
	public void RerollCard() {
		if (_cardLocked) {
			return;
		}
		if (_coroutineAllowed) {
			StartCoroutine(RotateCard());
		}
	}


	public bool CanReroll() {
		return !_cardLocked;
	}


	/// <summary>
	/// Shared reveal routine. It clears _coroutineAllowed, waits delay seconds, and restores alpha
	/// and position. It then either applies the stored modifier (buttonClicked) or rolls a new one,
	/// and reveals the face with or without the flip.
	/// </summary>
	private IEnumerator GetNewCard(float delay, bool buttonClicked) {
		bool isMaxRoll = false;
		
		_coroutineAllowed = false;

		yield return new WaitForSeconds(delay);

		_canvasGroup.alpha  = 1;
		transform.localPosition = _posOrig;
		

		bool flipCards = true;
		// Any setting value other than "off" keeps the flip animation.
		if (SaveDataManager.Instance.playerSettings.cardFlipAnimation == "off") {
			flipCards = false;
		}

		if (flipCards) {
			// The card starts turned away at 180 degrees, showing the back sprite, so the loop
			// below turns it to the front.
			transform.rotation = Quaternion.Euler(0, 180, 0);
			cardObjects.SetActive(false);
			_cardImage.sprite      = cardSpriteBack;
		}
		if (buttonClicked) {
			if (_isMythicModifier) {
				ForgeManager.Instance.AddMythicModifier(_modIdentifier, _modValue);
			} else {
				ForgeManager.Instance.AddStatModifier(_modIdentifier, _modValue);
			}
		} else {
			isMaxRoll = RollNewStatModifier();
		}

		
		if (flipCards) {
			bool flippedCard = false;
			// Each step is the frame's share of 180 degrees per 0.25 s, capped at 45 degrees. At
			// 60 fps the step is 720 × 1/60 = 12 degrees, so the half-turn takes about 15 frames.
			for (float angle = 180f; angle <= 360f; angle += Mathf.Min(45f, Time.deltaTime * (180f / 0.25f))) {
				transform.rotation = Quaternion.Euler(0, angle, 0);

				// The face is swapped in at 270 degrees, when the card is edge-on, so the change
				// is hidden.
				if (!flippedCard && angle >= 270f) {
					CreateCardLayout(isMaxRoll);
					flippedCard = true;
				}

				yield return null;
			}
			// Snaps to exactly 0, since the loop's last angle can stop short of 360.
			transform.rotation = Quaternion.Euler(0, 0, 0);
		} else {
			CreateCardLayout(isMaxRoll);
		}
		

		_coroutineAllowed = true;
		// Reapplies the selection outline if this card is still the current selection, now that
		// input is allowed again.
		CheckSelect();
	}

	/// <summary>
	/// Full 360-degree reroll flip at the same speed as GetNewCard. The back is shown at 90
	/// degrees, the new modifier is rolled at 180, and the new face appears at 270. Each flag makes
	/// its step run once, and steps of at most 45 degrees can cross at most one threshold per
	/// frame.
	/// </summary>
	private IEnumerator RotateCard() {
		_coroutineAllowed = false;
		bool flipCards = true;

		if (SaveDataManager.Instance.playerSettings.cardFlipAnimation == "off") {
			flipCards = false;
		}
		bool isMaxRoll = false;

		if (flipCards) {
			bool rotate90  = false;
			bool rotate180 = false;
			bool rotate270 = false;
			for (float angle = 0; angle <= 360f; angle += Mathf.Min(45f, Time.deltaTime * (180f / 0.25f))) {
				transform.rotation = Quaternion.Euler(0, angle, 0);

				if (!rotate90 && angle >= 90f) {
					ShowCardBackside();
					rotate90 = true;
				}
				if (!rotate180 && angle >= 180f) {
					isMaxRoll = RollNewStatModifier();
					rotate180 = true;
				}
				if (!rotate270 && angle >= 270f) {
					CreateCardLayout(isMaxRoll);
					rotate270 = true;
				}

				yield return null;
			}
			transform.rotation = Quaternion.Euler(0, 0, 0);
		} else {
			isMaxRoll = RollNewStatModifier();
			CreateCardLayout(isMaxRoll);
		}

		_coroutineAllowed = true;
	}


	/// <summary>
	/// Hides the face elements and the border so only the back sprite shows mid-flip.
	/// </summary>
	private void ShowCardBackside() {
		cardObjects.SetActive(false);
		cardBorderImage.color = Color.clear;
		_cardImage.sprite      = cardSpriteBack;
	}


	/// <summary>
	/// Shows the face with the biome background and gem. A max roll, and every mythic roll, gets
	/// the special border sprite.
	/// </summary>
	private void CreateCardLayout(bool isMaxRoll) {
		cardObjects.SetActive(true);
		gemImage.sprite    = _currentGem;
		_cardImage.sprite = _currentBackground;
		cardBorderImage.color = Color.white;
		if (isMaxRoll) {
			cardBorderImage.sprite = cardSpriteItemSpecial;
		} else {
			cardBorderImage.sprite = cardSpriteItem;
		}
	}


	public override void OnPointerEnter(PointerEventData eventData) {
		if (!_coroutineAllowed) {
			return;
		}
		if (_cardLocked) {
			return;
		}
		// Hover adds the outline and lifts the card 8 units. The lift starts only when no tween is
		// running on the card, so it does not cut into a choose or lock tween.
		cardBorderImage.material = _outlineMaterial;
		if (!DOTween.IsTweening(_rectTransform)) {
			_rectTransform.DOAnchorPos(new Vector3(_posOrig.x, _posOrig.y + 8, _posOrig.z), 0.25f).SetEase(Ease.InOutQuint);
		}
	}


	public override void OnPointerExit(PointerEventData eventData) {
		if (!_coroutineAllowed) {
			return;
		}
		if (_cardLocked) {
			return;
		}
		// fullyExited is false when the pointer has only moved onto a child, which keeps the card
		// lifted while over its own text or gem.
		if (!eventData.fullyExited) {
			return;
		}

		cardBorderImage.material = _origMaterial;
		_rectTransform.DOAnchorPos(_posOrig, 0.25f).SetEase(Ease.InBack);
	}


	/// <summary>
	/// Picks the roll type. A mythic-rarity item with forgeLevel 0 gets a mythic upgrade, and any
	/// other item gets a regular stat. Returns whether the card should use the special border.
	/// </summary>
	public bool RollNewStatModifier() {
		Item anvilItem = ForgeManager.Instance.anvilItem.item;
		if (anvilItem.rarity == "mythic" && anvilItem.forgeLevel == 0) {
			return RollNewMythicModifier();
		} else {
			return RollNewRegularModifier();
		}
	}


	/// <summary>
	/// Rolls a random stat, writes its label, and previews the result in _uIBuy. The preview item
	/// from UpgradeItem gets the rolled value added to that stat, or the stat added if it is
	/// absent.
	/// </summary>
	private bool RollNewRegularModifier() {
		_isMythicModifier = false;

		bool isMaxRoll;
		(_modIdentifier, _modValue, isMaxRoll) = ItemHelpers.Instance.GetRandomStatModifier(ForgeManager.Instance.anvilItem.item, true);

		// Identifiers containing these names are shown as percentages; for example critChance with
		// value 5 shows "+5% " followed by the localized stat name.
		if (_modIdentifier.Contains("critChance") || _modIdentifier.Contains("critDamage") || _modIdentifier.Contains("ailmentChance")) {
			modifierText.text = "+" + _modValue + "% ";
		} else {
			modifierText.text = "+" + _modValue + " ";
		}

		modifierText.text += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", _modIdentifier);

		Item newItem = ItemHelpers.Instance.UpgradeItem(ForgeManager.Instance.anvilItem.item, true);
		if (newItem.statModifiers.ContainsKey(_modIdentifier)) {
			newItem.statModifiers[_modIdentifier] += _modValue;
		} else {
			newItem.statModifiers.Add(_modIdentifier, _modValue);
		}
		_uIBuy.UpdateItem(newItem);

		return isMaxRoll;
	}


	/// <summary>
	/// Mythic counterpart of the regular roll. The localized string for the identifier plus "Forge"
	/// is used as a format string with the value as {0}. It always reports a max roll.
	/// </summary>
	private bool RollNewMythicModifier() {
		_isMythicModifier = true;

		Item anvilItem = ForgeManager.Instance.anvilItem.item;

		(_modIdentifier, _modValue) = ItemHelpers.Instance.GetRandomForgeMythicUpgrade(anvilItem);

		modifierText.text = string.Format(LocalizationManager.Instance.GetLocalizedString("Classes and Stats", _modIdentifier + "Forge"), _modValue);

		Item newItem = ItemHelpers.Instance.UpgradeItem(ForgeManager.Instance.anvilItem.item, true);
		if (newItem.mythicModifiers.ContainsKey(_modIdentifier)) {
			newItem.mythicModifiers[_modIdentifier] += _modValue;
		} else {
			newItem.mythicModifiers.Add(_modIdentifier, _modValue);
		}
		_uIBuy.UpdateItem(newItem);

		return true;
	}

	protected override void OnDisable() {
		base.OnDisable();
		if (!Application.isPlaying) {
			return;
		}
		
		// The outline is cleared on disable so a re-enabled card does not start outlined.
		cardBorderImage.material = _origMaterial;
	}


	/// <summary>
	/// Gamepad confirm: buys only if this card is the selected one, then runs the deselect visuals.
	/// </summary>
	public override void SymbolClicked() {
		if (currentSelectionState != SelectionState.Selected) {
			return;
		}

		ChooseModifier();

		OnDeselect(null);
	}


	protected override void AdditionalButtonsToCheck(Player player) {
		if (currentSelectionState != SelectionState.Selected) {
			return;
		}

		// While the card is selected, releasing the Lockdown action works like a right click and
		// toggles the lock.
		if (RewiredHelper.CheckActionUp(player, (int) ERewiredCorrespondence.Lockdown, ref _lockDown)) {
			ChooseModifier(true);
		}
	}


	public override void OnSelect(BaseEventData eventData) {
		base.OnSelect(eventData);
		
		if (!Application.isPlaying) {
			return;
		}
		
		// The outline marks selection only for gamepad; with a mouse, hover shows it instead.
		if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad) {
			cardBorderImage.material = _outlineMaterial;
		}
	}

	public override void OnDeselect(BaseEventData eventData) {
		base.OnDeselect(eventData);
		
		if (!Application.isPlaying) {
			return;
		}
		
		cardBorderImage.material = _origMaterial;
	}


	private void CheckSelect() {
		// Treats the card as selected if either its selection state or the EventSystem says so,
		// then replays OnSelect with null event data.
		if (currentSelectionState == SelectionState.Selected || EventSystem.current.currentSelectedGameObject == gameObject) {
			OnSelect(null);
		}
	}
}
