/*
 * A Unity card button in the event scene that shows one rolled item, recruit or battle event,
 * animates it in, out and through flips, and lets the player pick, lock or reroll it by mouse,
 * gamepad or touch. Awake caches components and biome sprite tables, and Start either restores a
 * locked card or starts GetNewCard. GetNewCard and RotateCard are coroutines that clear
 * _coroutineAllowed while they run, ask ButtonCreator to click or roll, rebuild the face with
 * CreateCardLayout, and then reapply selection and ambush state. Every input path ends in
 * PerformAction, and locks persist through MainManager's lockedItems and lockedRecruits, indexed
 * by button number.
 */
using System.Collections;
using System.Collections.Generic;
using Common.UI;
using DG.Tweening;
using Platforms.Ui;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

using UnityEngine.UI;
using Utility;

public class EventButton : RewiredSelectable, IPointerClickHandler, IDragHandler, IBeginDragHandler
{
	[SerializeField] public GameObject cardObjects;
	[SerializeField] public GameObject lockSkull;
	[SerializeField] public Sprite cardSpriteBack;
	[SerializeField] public Sprite cardSpriteItem;
	[SerializeField] public Sprite cardSpriteBattle;
	[SerializeField] public Sprite cardSpriteRecruit;
	[SerializeField] public Sprite cardSpriteItemSpecial;
	[SerializeField] public Sprite cardSpriteBattleSpecial;
	[SerializeField] public Sprite cardSpriteRecruitSpecial;
	[SerializeField] public Image cardBorderImage;
	[SerializeField] public Image lockImage;
	[SerializeField] public Image gemImage;

	[SerializeField] public ObtainableItemsPopout obtainableItemsPopout;

	/// <summary>
	/// Biome-to-sprite lookups filled in Awake from sprite sheets by fixed index; each loaded sheet
	/// must hold at least six sprites or Awake throws.
	/// </summary>
	private Dictionary<MainManager.Biome, Sprite> _cardSpritesBackgrounds = new();
	private Sprite _lockSpriteOpen;
	private Sprite _lockSpriteClosed;
	private Dictionary<MainManager.Biome, Sprite> _gemSprites = new();
	/// <summary>
	/// Set through SetAmbushCard. An ambush card also ends up with _cardLocked true (see
	/// CheckAmbush), so it cannot be rerolled, locked or hovered.
	/// </summary>
	private bool _isAmbushCard = false;
	private ButtonCreator _buttonCreator;
	private Image _cardImage;
	private CanvasGroup _canvasGroup;
	private Vector3 _posOrig;
	/// <summary>
	/// False while GetNewCard or RotateCard is running. Hover, exit and CanPick all read it to keep
	/// the card inert mid-animation.
	/// </summary>
	private bool _coroutineAllowed;
	/// <summary>
	/// True while this battle card is pushed down as the chosen battle; cleared by ResetPosition.
	/// </summary>
	private bool _battleSelected;
	private bool _cardLocked;
	private RerollButton _rerollButton;
	private RectTransform _rectTransform;
	private int _buttonNumber;
	private Color _outlineColor = new (0f, 0.5f, 1f);
	private Material _outlineMaterial;
	private Material _origMaterial;

	private bool _lockPressed = false;
	private float _lockPressedTime = 0;
	private bool _isInSubNavigation = false;
	private bool _cancelPressed = false;
	private bool _toggleInfoPressed = false;
	private bool _selectPressed = false;
	private CanvasGroup _cardObjectsCanvasGroup;
	/// <summary>
	/// Captured on the first SetOutlineThickness call; the zero vector (default) marks it as not
	/// yet taken.
	/// </summary>
	private Vector3 _startScale;
	/// <summary>
	/// Limits each touch drag to a single action; reset in OnBeginDrag.
	/// </summary>
	private bool _dragIntentionDetected;

	protected override void Awake()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		// Makes sure cardObjects has a CanvasGroup, so ShowCardBackside and CreateCardLayout can
		// hide and show all card contents with one alpha value.
		if (!cardObjects.TryGetComponent(out _cardObjectsCanvasGroup))
		{
			_cardObjectsCanvasGroup = cardObjects.AddComponent<CanvasGroup>();
		}
		_cardObjectsCanvasGroup.alpha = 1;
		_buttonCreator = GetComponent<ButtonCreator>();
		_cardImage = GetComponent<Image>();
		_canvasGroup = GetComponent<CanvasGroup>();
		_posOrig = transform.localPosition;
		_rectTransform = (RectTransform)transform;
		_buttonNumber = _buttonCreator.buttonNumber;

		Sprite[] cardSprites = Resources.LoadAll<Sprite>("cards/card_backgrounds_240");
		this._cardSpritesBackgrounds.Add(MainManager.Biome.Forest, cardSprites[0]);
		this._cardSpritesBackgrounds.Add(MainManager.Biome.MountainPass, cardSprites[1]);
		this._cardSpritesBackgrounds.Add(MainManager.Biome.Cave, cardSprites[2]);
		this._cardSpritesBackgrounds.Add(MainManager.Biome.Ruins, cardSprites[3]);
		this._cardSpritesBackgrounds.Add(MainManager.Biome.Glacier, cardSprites[4]);
		this._cardSpritesBackgrounds.Add(MainManager.Biome.Basic, cardSprites[5]);

		Sprite[] lockSprites;
		// Battle cards use their own lock sheet. In both sheets, index 0 is the open lock and
		// index 1 the closed one.
		if (_buttonCreator.cardType == ButtonCreator.CardType.Battle)
		{
			lockSprites = Resources.LoadAll<Sprite>("cards/card_locks_battle");
		}
		else
		{
			lockSprites = Resources.LoadAll<Sprite>("cards/card_locks");
		}
		this._lockSpriteOpen = lockSprites[0];
		this._lockSpriteClosed = lockSprites[1];

		Sprite[] cardGems = Resources.LoadAll<Sprite>("cards/card_gems");
		// Forest and MountainPass take indices 1 and 0 here, the reverse of the background table
		// above.
		this._gemSprites.Add(MainManager.Biome.Forest, cardGems[1]);
		this._gemSprites.Add(MainManager.Biome.MountainPass, cardGems[0]);
		this._gemSprites.Add(MainManager.Biome.Cave, cardGems[2]);
		this._gemSprites.Add(MainManager.Biome.Ruins, cardGems[3]);
		this._gemSprites.Add(MainManager.Biome.Glacier, cardGems[4]);
		this._gemSprites.Add(MainManager.Biome.Basic, cardGems[5]);

		_origMaterial = cardBorderImage.material;
		// Instantiate gives each button its own material copy, so the per-frame position and
		// thickness writes do not change the shared asset.
		_outlineMaterial = Instantiate(Resources.Load<Material>("OutlineSpriteMaterial"));
		_outlineMaterial.SetVector(SpriteOutline.ShaderProperties.SpriteBounds, SpriteOutlineHelper.GetSpriteBounds(cardBorderImage));
		_outlineMaterial.SetColor(SpriteOutline.ShaderProperties.OutlineColor, Color.white);
		_outlineMaterial.SetFloat(SpriteOutline.ShaderProperties.Shrink, 0.0f);
	}

	public ButtonCreator.CardType GetCardType()
	{
		return _buttonCreator.cardType;
	}

	protected override void Start()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		// Unsubscribed again in OnDestroy.
		if (_navigationLayer != null)
			_navigationLayer.OnLayerDeselected += OnLayerDeselected;

		this._rerollButton = _buttonCreator.rerollButton;
		_coroutineAllowed = true;
		_battleSelected = false;
		_cardLocked = false;
		if (lockSkull != null)
		{
			lockSkull.SetActive(false);
		}

		// A restored locked item or recruit is already shown and locked by CheckCardUnlocked, so
		// it skips the deal-in animation.
		if (!CheckCardUnlocked())
		{
			return;
		}

		// Start the coroutine to get a new card
		float delay = (this._buttonNumber - 1) * 0.25f;
		if (SaveDataManager.Instance.playerSettings.cardFlipAnimation == "off")
		{
			delay = 0f;
		}
		StartCoroutine(GetNewCard(0f, false, delay));
	}

	protected override void Update()
	{
		base.Update();
		if (!Application.isPlaying)
		{
			return;
		}

		// The outline shader needs the border's current world position every frame, because the
		// card moves during tweens.
		_outlineMaterial.SetVector(SpriteOutline.ShaderProperties.WorldPosition, cardBorderImage.rectTransform.position);
	}

	public bool CheckCardUnlocked()
	{
		// Selection events are never restored from a lock. For items, a stored lock is checked
		// only when the card is not a selection event.
		if (_buttonCreator.cardType == ButtonCreator.CardType.Item)
		{
			if (_buttonCreator.IsSelectionEvent())
			{
				return true;
			}
			else if (MainManager.Instance.lockedItems[_buttonNumber] != null)
			{
				// Rolls the slot, then sets _cardLocked false so that LockCard's toggle turns it
				// true. LockCard then writes the card's current item back to the same slot and
				// lowers the card.
				this._buttonCreator.RollEvent(false);
				_cardLocked = false;
				this.LockCard();
				return false;
			}
		}
		if (_buttonCreator.cardType == ButtonCreator.CardType.Recruit)
		{
			if (MainManager.Instance.lockedRecruits[_buttonNumber] != null)
			{
				if (_buttonCreator.IsSelectionEvent())
				{
					return true;
				}
				this._buttonCreator.RollEvent(false);
				_cardLocked = false;
				this.LockCard();
				return false;
			}
		}
		return true;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		UserIntention intention = GetUserIntentionFromPointerEventData(eventData);
		PerformAction(intention);
	}

	/// <summary>
	/// Gates run in order: no-op intent, the reroll button's permission, then the tutorial. A
	/// tutorial lock only notifies the tutorial and continues; any other intent on an unlocked card
	/// stops if the tutorial rejects it.
	/// </summary>
	public void PerformAction(UserIntention intention)
	{
		if (intention == UserIntention.Nothing)
		{
			return;
		}

		if (!_rerollButton.CanPickCard())
		{
			return;
		}

		if (MainManager.Instance.IsTutorial())
		{
			if (intention == UserIntention.LockCard)
			{
				TutorialManagerEventScene.Instance.ButtonClicked("lock");
			}
			else if (!_cardLocked && !TutorialManagerEventScene.Instance.ButtonClicked("event"))
			{
				CannotClickCard();
				return;
			}
		}

		if (_buttonCreator.cardType == ButtonCreator.CardType.Battle)
		{
			// Treasure battle cards behave like bought items instead of selectable battles.
			if (_buttonCreator.specialCard == ButtonCreator.SpecialCard.Treasure)
			{
				BuyOrRecruitCardClicked();
				return;
			}

			if (intention == UserIntention.SelectCard)
			{
				// The first select lowers the card through BattleCardClicked; a select on an
				// already chosen card skips straight to the battleChosen check.
				if (!_battleSelected)
				{
					BattleCardClicked();
				}
				// Uses the shared flag that BattleCardClicked clears on deselect. When it is set,
				// the battle starts at once if preparation is off or in the tutorial; otherwise
				// the scene moves to the inventory.
				if (MainManager.Instance.battleChosen)
				{
					MainManager.Instance.isAmbushBattle = _isAmbushCard;
					if (SaveDataManager.Instance.playerSettings.battlePreparation == "off" || MainManager.Instance.IsTutorial())
					{
						SceneControlManager.Instance.StartBattle();
					}
					else
					{
						SceneControlManager.Instance.NavigateScene(NavigationOption.Inventory);
					}
				}
				return;
			}
			else
			{
				// A lock intent on a battle card toggles its selection instead of locking.
				BattleCardClicked();
			}
		}
		else
		{
			if (intention == UserIntention.LockCard)
			{
				// Selection events cannot be locked, so the request is dropped without feedback.
				if (!_buttonCreator.IsSelectionEvent())
				{
					LockCard();
				}
				return;
			}

			if (!_buttonCreator.CanClick() || _cardLocked)
			{
				CannotClickCard();
				return;
			}
			BuyOrRecruitCardClicked();
		}
	}

	public void CannotClickCard()
	{
		_rectTransform.DOShakePosition(0.25f, 5, 50);
	}

	/// <summary>
	/// Toggles the lock. Locking lowers the card 12 units and stores its content in MainManager.
	/// Unlocking clears the stored slot and calls ResetPosition; that call only moves the card
	/// because _cardLocked was already flipped to false.
	/// </summary>
	private void LockCard()
	{
		if (_isAmbushCard)
		{
			return;
		}
		_cardLocked = !_cardLocked;

		if (_cardLocked)
		{
			_rectTransform.DOLocalMove(new Vector3(_posOrig.x, _posOrig.y - 12, _posOrig.z), 0.5f).SetEase(Ease.InOutQuint);

			this.lockImage.sprite = this._lockSpriteClosed;
			if (this._buttonCreator.cardType == ButtonCreator.CardType.Item)
			{
				MainManager.Instance.lockedItems[this._buttonNumber] = this._buttonCreator.uIBuy.item;
				this.CreateCardLayout();
			}
			else if (_buttonCreator.cardType == ButtonCreator.CardType.Recruit)
			{
				MainManager.Instance.lockedRecruits[this._buttonNumber] = this._buttonCreator.uIRecruit.dwarf;
				this.CreateCardLayout();
			}

			// On gamepad the card stays focused, so the outline is kept; other schemes drop it
			// once the card is locked.
			if (MainManager.CurrentControlScheme != Common.EControlScheme.Gamepad)
			{
				cardBorderImage.material = _origMaterial;
			}
		}
		else
		{
			ResetPosition();

			if (this._buttonCreator.cardType == ButtonCreator.CardType.Item)
			{
				MainManager.Instance.lockedItems[this._buttonNumber] = null;
			}
			else if (_buttonCreator.cardType == ButtonCreator.CardType.Recruit)
			{
				MainManager.Instance.lockedRecruits[this._buttonNumber] = null;
			}
			this.lockImage.sprite = this._lockSpriteOpen;
		}

		lockImage.gameObject.SetActive(true);
	}

	private void BuyOrRecruitCardClicked()
	{
		SoundManager.Instance.PlaySound("buy", false, 0.8f, 1.2f);
		// The card flies up to y = 500 while fading over 0.5 s. GetNewCard waits that same 0.5 s
		// before it resets the transform and performs the purchase.
		_rectTransform.DOLocalMove(new Vector3(_posOrig.x, 500, _posOrig.z), 0.5f).SetEase(Ease.InOutQuint);
		_canvasGroup.DOFade(0f, 0.5f);
		StartCoroutine(GetNewCard(0.5f, true));
	}

	private void BattleCardClicked()
	{
		if (_battleSelected)
		{
			ResetPosition();
			MainManager.Instance.battleChosen = false;
		}
		else
		{
			SoundManager.Instance.PlaySound("drum", false, 0.8f, 1.2f);
			_rectTransform.DOLocalMove(new Vector3(_posOrig.x, _posOrig.y - 12, _posOrig.z), 0.5f).SetEase(Ease.InOutQuint);

			this.lockImage.sprite = this._lockSpriteClosed;
			_battleSelected = true;
			cardBorderImage.material = _origMaterial;
			// Lets the reroll button put back the other cards so only one battle stays lowered,
			// then hands the choice to ButtonCreator.
			_rerollButton.ResetAllOtherPositions(this._buttonNumber);
			_buttonCreator.ButtonClick();
		}
	}

	public void ResetPosition()
	{
		// A locked card keeps its lowered position. An ambush card, which is always locked, only
		// gets its sprite and battle flag reset.
		if (_cardLocked)
		{
			if (_isAmbushCard)
			{
				this.lockImage.sprite = this._lockSpriteOpen;
				this._battleSelected = false;
			}
			return;
		}

		_rectTransform.DOLocalMove(_posOrig, 0.5f).SetEase(Ease.InBack);
		if (_buttonCreator.cardType == ButtonCreator.CardType.Battle)
		{
			this.lockImage.sprite = this._lockSpriteOpen;
			this._battleSelected = false;
		}
	}

	/// <summary>
	/// Silently ignores ambush, selected, locked or mid-animation cards. Locked item or recruit
	/// slots are also skipped through CheckCardUnlocked.
	/// </summary>
	public void RerollCard()
	{
		if (_isAmbushCard)
		{
			return;
		}
		if (_battleSelected)
		{
			return;
		}
		if (_cardLocked)
		{
			return;
		}
		if (_coroutineAllowed)
		{
			if (CheckCardUnlocked())
			{
				StartCoroutine(RotateCard());
			}
		}
	}

	public bool CanReroll()
	{
		if (_isAmbushCard)
		{
			return false;
		}
		return (!_cardLocked && !_battleSelected);
	}

	public bool CanPick()
	{
		return _coroutineAllowed;
	}

	/// <summary>
	/// Deals in a new card. It waits `delay`, kills leftover fade and move tweens so they cannot
	/// fight the reset, and in animated mode shows the back at y = -600, waits stayHiddenDelay and
	/// slides up for 0.5 s. It then either performs the click (buttonClicked) or rolls, and flips
	/// the face in.
	/// </summary>
	private IEnumerator GetNewCard(float delay, bool buttonClicked, float stayHiddenDelay = 0)
	{
		// Block the event button until the new card is shown
		this._coroutineAllowed = false;
		cardBorderImage.material = _origMaterial;

		yield return new WaitForSeconds(delay);

		this._canvasGroup.DOKill();
		this._canvasGroup.alpha = 1;
		
		transform.DOKill();
		transform.localPosition = this._posOrig;

		bool animateCard = true;
		if (SaveDataManager.Instance.playerSettings.cardFlipAnimation == "off")
		{
			animateCard = false;
		}
		if (animateCard)
		{
			// Turn the card to its backside
			transform.rotation = Quaternion.Euler(0, 180, 0);

			ShowCardBackside();

			_rectTransform.DOKill();
			_rectTransform.transform.localPosition = new Vector3(_posOrig.x, -600, _posOrig.z);

			yield return new WaitForSeconds(stayHiddenDelay);
			_rectTransform.DOLocalMove(_posOrig, 0.5f).SetEase(Ease.OutBack);

			yield return new WaitForSeconds(0.5f);
		}

		if (buttonClicked)
		{
			_buttonCreator.ButtonClick();
		}
		else
		{
			// Roll a new card
			_buttonCreator.RollEvent(true);
		}

		if (animateCard)
		{
			float rotationSpeed = 10;
			bool flippedCard = false;

			// Rotates from 180 to 360 degrees and swaps in the face at 270, where the card is
			// edge-on and the swap cannot be seen.
			for (float i = 180; i <= 360; i += rotationSpeed)
			{
				transform.rotation = Quaternion.Euler(0, i, 0);

				if (!flippedCard && i >= 270)
				{
					flippedCard = true;
					CreateCardLayout();
				}

				// About 720 degrees per second, with frame time folded in. At 60 fps (about 0.0167
				// s) a step is roughly 12 degrees; steps cap at 45 once a frame takes 0.0625 s or
				// more. The first step is always 10.
				rotationSpeed = Mathf.Min(45, Time.deltaTime * 720);
				yield return null;
			}
			// The loop can stop short of 360, so the rotation is snapped to exactly upright.
			transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		else
		{
			CreateCardLayout();
		}

		// Allow the event button again
		this._coroutineAllowed = true;
		// A card that stayed selected during the flip gets its tooltip and outline reapplied for
		// the new content.
		CheckSelect();

		// Runs last, so an ambush card locks itself only after its face is shown.
		this.CheckAmbush();
	}

	private void CreateCardLayout()
	{
		_cardObjectsCanvasGroup.alpha = 1;
		_cardObjectsCanvasGroup.interactable = true;
		// Set the correct card image
		gemImage.sprite = _gemSprites[this._buttonCreator.biome];

		if (_buttonCreator.IsSelectionEvent())
		{
			// Hide the lock on selection cards because you cant lock them
			lockImage.gameObject.SetActive(false);
		}
		else
		{
			lockImage.gameObject.SetActive(true);
		}

		cardBorderImage.color = Color.white;
		if (_buttonCreator.cardType == ButtonCreator.CardType.Battle)
		{
			if (_buttonCreator.specialCard != ButtonCreator.SpecialCard.None)
			{
				this.cardBorderImage.sprite = this.cardSpriteBattleSpecial;
			}
			else
			{
				this.cardBorderImage.sprite = this.cardSpriteBattle;
			}
		}
		else if (_buttonCreator.cardType == ButtonCreator.CardType.Recruit)
		{
			if (_buttonCreator.specialCard != ButtonCreator.SpecialCard.None)
			{
				this.cardBorderImage.sprite = this.cardSpriteRecruitSpecial;
			}
			else
			{
				this.cardBorderImage.sprite = this.cardSpriteRecruit;
			}
		}
		else
		{
			if (_buttonCreator.specialCard != ButtonCreator.SpecialCard.None)
			{
				this.cardBorderImage.sprite = this.cardSpriteItemSpecial;
			}
			else
			{
				this.cardBorderImage.sprite = this.cardSpriteItem;
			}
		}
		this._cardImage.sprite = this._cardSpritesBackgrounds[this._buttonCreator.biome];
	}

	private void ShowCardBackside()
	{
		// Hides all face content through the CanvasGroup and makes the border transparent rather
		// than swapping its sprite.
		_cardObjectsCanvasGroup.alpha = 0;
		_cardObjectsCanvasGroup.interactable = false;
		cardBorderImage.color = Color.clear;
		this._cardImage.sprite = this.cardSpriteBack;
	}

	/// <summary>
	/// Full 360-degree reroll turn with three one-time triggers: show the back at 90, roll a new
	/// event at 180 (hidden from view) and build the new face at 270.
	/// </summary>
	private IEnumerator RotateCard()
	{
		// Block the event button until the new card is shown
		this._coroutineAllowed = false;
		cardBorderImage.material = _origMaterial;
		bool animateCard = true;
		if (SaveDataManager.Instance.playerSettings.cardFlipAnimation == "off")
		{
			animateCard = false;
		}

		if (animateCard)
		{
			float rotationSpeed = 10;
			bool rotate90 = false;
			bool rotate180 = false;
			bool rotate270 = false;

			// Rotate around a full 360 degrees
			for (float i = 0; i <= 360; i += rotationSpeed)
			{
				transform.rotation = Quaternion.Euler(0, i, 0);

				if (!rotate90 && i >= 90)
				{
					// Show the back of the card
					rotate90 = true;
					ShowCardBackside();
				}
				if (!rotate180 && i >= 180)
				{
					// Generate a new event card
					_buttonCreator.RollEvent(false);
					rotate180 = true;
				}
				if (!rotate270 && i >= 270)
				{
					// Show the cards new event type
					rotate270 = true;
					CreateCardLayout();
				}

				rotationSpeed = Mathf.Min(45, Time.deltaTime * 720);
				yield return null;
			}
			transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		else
		{
			// Generate a new event card
			_buttonCreator.RollEvent(false);

			CreateCardLayout();
		}

		// Allow the event button again
		this._coroutineAllowed = true;
		CheckSelect();

		this.CheckAmbush();
	}

	/// <summary>
	/// Pushes an ambush card down with a drum sound, shows the skull and marks it locked, which
	/// blocks lock, reroll and hover from then on.
	/// </summary>
	private void CheckAmbush()
	{
		if (this._isAmbushCard)
		{
			SoundManager.Instance.PlaySound("drum", false, 0.8f, 1.2f);
			_rectTransform.DOLocalMove(new Vector3(_posOrig.x, _posOrig.y - 12, _posOrig.z), 0.5f).SetEase(Ease.InOutQuint);

			lockSkull.SetActive(true);
			this._cardLocked = true;
		}
	}
	
	public void SetAmbushCard()
	{
		// Requires lockSkull; without one, the card never becomes an ambush card, because
		// CheckAmbush would need the skull.
		if (this.lockSkull != null)
		{
			this._isAmbushCard = true;
		}
	}

	public bool IsAmbushCard()
	{
		return _isAmbushCard;
	}

	public bool IsBattleSelected()
	{
		return _battleSelected;
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		if (!this._coroutineAllowed)
		{
			return;
		}
		if (this._battleSelected)
		{
			return;
		}
		if (this._cardLocked)
		{
			return;
		}

		// Hover is ignored while animating, selected or locked, because those states own the
		// card's position and material.
		cardBorderImage.material = _outlineMaterial;

		// Raises the card 8 units only if no tween is running on it, so a hover does not cut into
		// a deal-in or reset move.
		if (!DOTween.IsTweening(_rectTransform))
		{
			_rectTransform.DOLocalMove(new Vector3(_posOrig.x, _posOrig.y + 8f, _posOrig.z), 0.25f).SetEase(Ease.InOutQuint);
		}

		// A null eventData leaves the outline thickness unchanged.
		if (eventData != null)
		{
			SetOutlineThickness(1);
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		if (!this._coroutineAllowed)
		{
			return;
		}

		// Moving onto a child of the card is not treated as leaving it.
		if (!eventData.fullyExited)
		{
			return;
		}

		if (this._battleSelected)
		{
			return;
		}
		if (this._cardLocked)
		{
			return;
		}

		cardBorderImage.material = _origMaterial;
		_rectTransform.DOLocalMove(_posOrig, 0.25f).SetEase(Ease.InBack);
	}

	private UserIntention GetUserIntentionFromPointerEventData(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left)
		{
			return UserIntention.SelectCard;
		}
		else if (eventData.button == PointerEventData.InputButton.Right)
		{
			return UserIntention.LockCard;
		}
		else
		{
			return UserIntention.Nothing;
		}
	}

	public bool IsCardLocked()
	{
		return _cardLocked;
	}

	public void OpenObtainableItemsPopup()
	{
		obtainableItemsPopout.UpdateObtainableItems(_buttonCreator.biome, (int)MainManager.Instance.shopTier);
	}

	protected override void OnDisable()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		cardBorderImage.material = _origMaterial;
		base.OnDisable();
	}

	/// <summary>
	/// Also drops any long-press subscription left open, so a destroyed card is not left on the
	/// static TouchController event.
	/// </summary>
	protected override void OnDestroy()
	{	base.OnDestroy();
		if (_navigationLayer != null)
			_navigationLayer.OnLayerDeselected -= OnLayerDeselected;

		TouchController.OnLongPressReleased -= OnLongPressReleased;
	}

	#region Button Outline
	/// <summary>
	/// Widens the border quad so the outline fits outside the sprite. Each axis scales by (size + 2
	/// × pixels) / size; for example, a 200-unit-wide rect with 3 pixels gives 206 / 200 = 1.03.
	/// The scale is applied on top of the scale captured at the first call.
	/// </summary>
	private void SetOutlineThickness(int pixels)
	{
		if (_startScale == default)
		{
			_startScale = transform.localScale;
		}

		Rect spriteRect = cardBorderImage.sprite.textureRect;

		float xScale = 1f / spriteRect.width * (spriteRect.width + pixels * 2);
		float yScale = 1f / spriteRect.height * (spriteRect.height + pixels * 2);

		Vector3 scale = Vector3.Scale(_startScale, new Vector3(xScale, yScale));

		// Writes to the border's current material, so the effect is visible only while the outline
		// material is assigned.
		cardBorderImage.material.SetFloat(SpriteOutline.ShaderProperties.OutlineThickness, pixels);
		cardBorderImage.material.SetVector(SpriteOutline.ShaderProperties.Scale, scale);
	}
	#endregion

	protected override void AdditionalButtonsToCheck(Rewired.Player player)
	{
		// Cancel: leave the sub navigation or close the current context
		if (_buttonCreator.cardType == ButtonCreator.CardType.Battle && player.CheckActionUp(RewiredConsts.Action.UiCancel, ref _cancelPressed))
		{
			if (_isInSubNavigation)
			{
				Select();
			}
			else if (this.currentSelectionState == SelectionState.Selected)
			{
				IconGemClose.TryCloseCurrentContext(gameObject);
			}
		}

		// ToggleInformation -> Show Enemy Information
		if (player.CheckActionUp(RewiredConsts.Action.ToggleInfo, ref _toggleInfoPressed))
		{
			TrySelectEnemyNavigation();
		}
		

		if (this.currentSelectionState != SelectionState.Selected)
		{
			return;
		}
		// Only a short press of the secondary action counts, using the timing limits passed to
		// CheckActionUp.
		if (player.CheckActionUp(RewiredConsts.Action.UiSecondaryAction, ref _lockPressed, PressBehaviour.Short, ref _lockPressedTime, 0.2f, 0.8f))
		{
			PerformAction(UserIntention.LockCard);
		}

		if (_buttonCreator.cardType == ButtonCreator.CardType.Battle)
		{
			if (player.CheckActionUp(RewiredConsts.Action.UiSelect, ref _selectPressed))
			{
				OpenObtainableItemsPopup();
			}
		}
	}


	/// <summary>
	/// Moves gamepad focus into the enemy list, or to the horde target when there are no enemies,
	/// and forces tooltips on. Calling it again re-selects this card; OnSelect then clears
	/// _isInSubNavigation, and the tooltip override is reset to Ignore.
	/// </summary>
	private void TrySelectEnemyNavigation()
	{
		// Toggle off
		if (_isInSubNavigation)
		{
			MainManager.ShowTooltipForControllerForcedState = TooltipVisibleState.Ignore;
			this.Select();
			return;
		}

		if (currentSelectionState != SelectionState.Selected)
		{
			return;
		}

		// Select first enemy card
		if (_buttonCreator.uIEnemys != null && _buttonCreator.uIEnemys.Count > 0)
		{
			_buttonCreator.SetupEnemyNavigation();
			_buttonCreator.uIEnemys[0].Select();
			_isInSubNavigation = true;
			MainManager.ShowTooltipForControllerForcedState = TooltipVisibleState.ForceActive;
		}
		else
		{
			// No enemies -> Select enemy count horde instead
			if (_buttonCreator.EnemyUpTarget == null)
			{
				return;
			}
			_buttonCreator.EnemyUpTarget.Select();
			_isInSubNavigation = true;
			MainManager.ShowTooltipForControllerForcedState = TooltipVisibleState.ForceActive;
		}
	}
	
	public override void SymbolClicked()
	{
		PerformAction(UserIntention.SelectCard);
		this._buttonCreator.HideTooltip();
	}
	
	public override void SymbolLongPressed()
	{
		this._buttonCreator.PopulateTooltip();
		// Unsubscribed again by OnLongPressReleased after one release.
		TouchController.OnLongPressReleased += OnLongPressReleased;
	}

	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect(eventData);
		if (!Application.isPlaying)
		{
			return;
		}
		if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
		{

			_buttonCreator.PopulateTooltip();
		}
		// Any selection of this card itself counts as leaving enemy sub-navigation.
		_isInSubNavigation = false;
		if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
		{
			cardBorderImage.material = _outlineMaterial;
		}

		bool outline = MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad;
		// Gamepad focus gets a 3-pixel outline; other schemes get 1 pixel.
		SetOutlineThickness(outline ? 3 : 1);
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect(eventData);
		if (!Application.isPlaying)
		{
			return;
		}

		// The tooltip is not hidden when the scheme holds its default enum value.
		if (MainManager.CurrentControlScheme != default(Common.EControlScheme))
		{
			_buttonCreator.HideTooltip();
		}
		cardBorderImage.material = _origMaterial;
	}
	
	private void CheckSelect()
	{
		// Also catches the case where the EventSystem still points at this object but the
		// selectable state was not updated.
		if (this.currentSelectionState == SelectionState.Selected || EventSystem.current.currentSelectedGameObject == this.gameObject)
		{
			// Passes null because the reapply does not come from an event; OnSelect does not read
			// the argument.
			this.OnSelect(null);
		}
	}

	/// <summary>
	/// When the layer remembers its last selection and focus was inside the enemy list, this card
	/// is stored instead of the enemy, so returning to the layer lands on the card.
	/// </summary>
	private void OnLayerDeselected()
	{
		if (!_navigationLayer.RememberLastSelection)
		{
			return;
		}
		// We were never in sub navigation -> regular selection
		if (!_isInSubNavigation)
		{
			return;
		}

		_navigationLayer.LastSelectedGameObject = gameObject;
		_isInSubNavigation = false;
	}

	private void OnLongPressReleased()
	{
		_buttonCreator.HideTooltip();
		TouchController.OnLongPressReleased -= OnLongPressReleased;
	}
	
	public void OnDrag(PointerEventData eventData)
	{
		if (this._dragIntentionDetected)
		{
			return;
		}

		if (MainManager.CurrentControlScheme != Common.EControlScheme.Touch)
		{
			return;
		}

		if (TouchController.Instance != null && TouchController.Instance.LongPressActive)
		{
			return;
		}
		
		// Unity screen coordinates grow upward, so the dot product with Vector2.down is positive
		// for a downward swipe. Dragging by (0, -100) gives 1 and passes both the 50-pixel and the
		// 0.75 thresholds.
		Vector2 dragDirection = eventData.position - eventData.pressPosition;
		float dragDirectionDown = Vector2.Dot(Vector2.down, dragDirection.normalized);

		// Ignore very small drags
		if (dragDirection.magnitude < 50)
		{
			return;
		}
		
		// An upward swipe only undoes something: it unlocks a locked card or deselects a chosen
		// battle through the lock intent.
		if (dragDirectionDown < -0.75f)
		{
			if ( _cardLocked || _battleSelected)
			{
				PerformAction(UserIntention.LockCard);
				_dragIntentionDetected = true;
			}
		}

		// A downward swipe sends the lock intent, which locks items and recruits and toggles
		// selection on battle cards.
		if (dragDirectionDown > 0.75f)
		{
			PerformAction(UserIntention.LockCard);
			_dragIntentionDetected = true;
		}
	}
	
	public void OnBeginDrag(PointerEventData eventData)
	{
		this._dragIntentionDetected = false;
	}
	
	public enum UserIntention
	{
		HoverCard = 0,
		SelectCard = 1,
		LockCard = 2,
		Nothing = 3,
	}
}
