/*
 * Drives a row of three cards, taking each card's EventButton and ButtonCreator in Awake, and acts
 * on all three together. It prices and performs rerolls through MainManager, reports card states
 * such as ambush and rare cards, and shows or hides the deck with a DOTween fade and a 600-unit
 * vertical slide. While a show or hide animation plays, WaitForAnimations holds _isFullyReady
 * false, which blocks CanPickCard. _hideRoutine marks a pending hide so EnableDeck can cancel it.
 * After a battle reroll, Update waits until the cards can be picked, then checks the jackpot
 * achievement once.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class CardDeck : MonoBehaviour
{
    public GameObject card1;
    public GameObject card2;
    public GameObject card3;
    EventButton _card1EB;
    EventButton _card2EB;
    EventButton _card3EB;
    ButtonCreator _card1BC;
    ButtonCreator _card2BC;
    ButtonCreator _card3BC;
    /// <summary>
    /// Starts true so a deck shown without animation can be picked at once; only WaitForAnimations
    /// clears it, for the length of its delay.
    /// </summary>
    bool _isFullyReady = true;
    Vector3 _posOrig;
    CanvasGroup _canvasGroup;
    bool _isActiveDeck;
    bool _checkAchievements;
    /// <summary>
    /// Non-null only between an animated DisableDeck and the moment its coroutine deactivates the
    /// object.
    /// </summary>
    Coroutine _hideRoutine;

    void Awake()
    {
        _card1EB = card1.GetComponent<EventButton>();
        _card1BC = card1.GetComponent<ButtonCreator>();
        _card2EB = card2.GetComponent<EventButton>();
        _card2BC = card2.GetComponent<ButtonCreator>();
        _card3EB = card3.GetComponent<EventButton>();
        _card3BC = card3.GetComponent<ButtonCreator>();
        _posOrig = transform.localPosition;
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    void Update()
    {
        // The flag is raised by a battle reroll, and the check is held back until every card and
        // the deck report pickable, so it reads the new cards rather than the old ones.
        if (!_checkAchievements) return;

        if (CanPickCard())
            CheckRollAchievements();
    }

    public bool CanPickCard()
    {
        return _card1EB.CanPick() && _card2EB.CanPick() && _card3EB.CanPick() && _isFullyReady;
    }

    /// <summary>
    /// The cost type comes from card 1 alone. With a base cost of 10, an artifact item costs 80 (0
    /// in the first round), another item 20, a recruit 40, and a battle card stays at 10.
    /// </summary>
    public int GetRerollCost()
    {
        int goldCosts = MainManager.Instance.GetCurrentRerollCosts();

        switch (_card1BC.cardType)
        {
            case ButtonCreator.CardType.Battle:
                break;
            case ButtonCreator.CardType.Item:
                if (_card1BC.isEvent(ButtonCreator.SpecialEvent.Artifact))
                {
                    goldCosts *= 8;

                    if (MainManager.Instance.isFirstRound)
                        goldCosts = 0;
                }
                else goldCosts *= 2;
                break;
            case ButtonCreator.CardType.Recruit:
                goldCosts *= 4;
                break;
        }
        return goldCosts;
    }

    public int GetAmbushCardNumber()
    {
        int count = 0;
        if (_card1EB.IsAmbushCard()) count++;
        if (_card2EB.IsAmbushCard()) count++;
        if (_card3EB.IsAmbushCard()) count++;

        return count;
    }

    public void SetVeteranReroll()
    {
        _card1BC.isVeteranReroll = true;
        _card2BC.isVeteranReroll = true;
        _card3BC.isVeteranReroll = true;

    }

    public bool CheckRareEvent()
    {
        // The checks stop at the first card that qualifies.
        if (CheckButtonForRareEvent(_card1BC, _card1EB) ||
            CheckButtonForRareEvent(_card2BC, _card2EB) ||
            CheckButtonForRareEvent(_card3BC, _card3EB))
            return true;

        return false;
    }

    private bool CheckButtonForRareEvent(ButtonCreator bc, EventButton eb)
    {
        // A locked, ambush or battle-selected card never counts, even if it holds a special card.
        if (eb.IsCardLocked() || eb.IsAmbushCard() || eb.IsBattleSelected())
            return false;

        if (bc.specialCard != ButtonCreator.SpecialCard.None) return true;
        return false;
    }

    void CheckRollAchievements()
    {
        // Cleared before the test, so the achievement is checked only once per reroll.
        _checkAchievements = false;
        if (_card1BC.specialCard == ButtonCreator.SpecialCard.ChieftainOrc &&
            _card2BC.specialCard == ButtonCreator.SpecialCard.ChieftainOrc &&
            _card3BC.specialCard == ButtonCreator.SpecialCard.ChieftainOrc)
        {
            Debug.Log("Jackpot!");
            MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_JACKPOT, 0);
        }
    }

    public bool IsSelectionEvent()
    {
        return _card1BC.IsSelectionEvent();
    }

    // reduces gold then rerolls
    public void ReduceGoldAndReroll(int costMultiplier = 1)
    {
        // The cost is worked out before the ChampionSelection check. For example, a base of 10 on
        // a recruit card with costMultiplier 2 gives 80.
        int costs = GetRerollCost() * costMultiplier;

        //If this is the ChampionSelection event, reroll is not possible
        if (_card1BC.specialEvent == ButtonCreator.SpecialEvent.ChampionSelection)
        {
            _card1EB.CannotClickCard();
            _card2EB.CannotClickCard();
            _card3EB.CannotClickCard();
            return;
        }

        if (CanRerollAnyCard())
        {
            // Cards are rerolled only when ReduceGold returns true. When it returns false, the
            // code shows the message below and then falls through to lock the cards.
            if (MainManager.Instance.ReduceGold(costs))
            {
                SoundManager.Instance.PlaySound("reroll", false, 0.8f, 1.2f);

                _card1EB.RerollCard();
                _card2EB.RerollCard();
                _card3EB.RerollCard();

                // Only card 1's type decides whether the achievement check is armed.
                if (_card1BC.cardType == ButtonCreator.CardType.Battle)
                    _checkAchievements = true;

                _card1BC.CheckHover();
                _card2BC.CheckHover();
                _card3BC.CheckHover();
                return;
            }
            // This message appears only when a reroll was possible but unaffordable. When no card
            // can reroll, the cards are locked below with no message.
            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_GOLD", gameObject);
        }

        //Cards cannot be rolled or reroll is not affordable
        _card1EB.CannotClickCard();
        _card2EB.CannotClickCard();
        _card3EB.CannotClickCard();
    }

    public bool CanRerollAnyCard()
    {
        return _card1EB.CanReroll() || _card2EB.CanReroll() || _card3EB.CanReroll();
    }

    public void RerollAfterArtifactEvent(int buttonNumber)
    {
        // Check if a second artifact can be picked
        if (MainManager.Instance.CanPickAnotherArtifact())
        {
            _card1BC.specialEvent = ButtonCreator.SpecialEvent.Artifact;
            _card2BC.specialEvent = ButtonCreator.SpecialEvent.Artifact;
            _card3BC.specialEvent = ButtonCreator.SpecialEvent.Artifact;
        }
        else
        {
            _card1BC.specialEvent = ButtonCreator.SpecialEvent.None;
            _card2BC.specialEvent = ButtonCreator.SpecialEvent.None;
            _card3BC.specialEvent = ButtonCreator.SpecialEvent.None;
        }

        // The picked card keeps its content and is only rechecked, while the other two are
        // rerolled. The specialEvent set just above is already in place, so the new cards follow
        // whether another artifact may be picked.
        if (buttonNumber != 1)
            _card1EB.RerollCard();
        else
            _card1EB.CheckCardUnlocked();

        if (buttonNumber != 2)
            _card2EB.RerollCard();
        else
            _card2EB.CheckCardUnlocked();

        if (buttonNumber != 3)
            _card3EB.RerollCard();
        else
            _card3EB.CheckCardUnlocked();
    }

    public void RerollAfterChampionSelectionEvent(int buttonNumber)
    {
        _card1BC.specialEvent = ButtonCreator.SpecialEvent.None;
        _card2BC.specialEvent = ButtonCreator.SpecialEvent.None;
        _card3BC.specialEvent = ButtonCreator.SpecialEvent.None;

        // The picked card is kept and rechecked, and the rest are rerolled with no special event
        // left over from the champion selection.
        if (buttonNumber != 1)
            _card1EB.RerollCard();
        else
            _card1EB.CheckCardUnlocked();

        if (buttonNumber != 2)
            _card2EB.RerollCard();
        else
            _card2EB.CheckCardUnlocked();

        if (buttonNumber != 3)
            _card3EB.RerollCard();
        else
            _card3EB.CheckCardUnlocked();
    }

    public void ResetAllOtherPositions(int buttonNumber)
    {
        // Numbers other than 1 to 3 reset all three cards.
        if (buttonNumber != 1)
            _card1EB.ResetPosition();

        if (buttonNumber != 2)
            _card2EB.ResetPosition();

        if (buttonNumber != 3)
            _card3EB.ResetPosition();
    }

    public void EnableDeck(UIManagerEventScene.CardAnimation cardAnimation)
    {
        //if the object is already enabled and not being hidden, return
        if (gameObject.activeSelf)
        {
            // A deck that is visible with no hide pending needs nothing. If a hide is pending, its
            // coroutine and tweens are stopped, and readiness is restored because
            // WaitForAnimations had cleared it.
            if (_hideRoutine == null) return;
            StopCoroutine(_hideRoutine);
            _hideRoutine = null;
            transform.DOKill();
            _canvasGroup.DOKill();
            _isFullyReady = true;
        }

        // enable the gameobject
        gameObject.SetActive(true);
        _isActiveDeck = true;

        switch (cardAnimation)
        {
            case UIManagerEventScene.CardAnimation.MoveUp:
                // MoveUp starts 600 below the original spot so the tween slides up into place.
                // MoveDown starts 600 above it.
                transform.localPosition = new Vector3(_posOrig.x, _posOrig.y - 600f, _posOrig.z);
                break;
            case UIManagerEventScene.CardAnimation.MoveDown:
                transform.localPosition = new Vector3(_posOrig.x, _posOrig.y + 600f, _posOrig.z);
                break;
            case UIManagerEventScene.CardAnimation.None:

                // No animation, so show the deck at its original position right away
                _canvasGroup.alpha = 1f;
                transform.localPosition = _posOrig;
                return;

        }
        // MoveUp and MoveDown reach this fade-in from transparent. Both tweens share the id
        // "CardDeck".
        _canvasGroup.alpha = 0f;

        _canvasGroup.DOFade(1f, .5f).SetId("CardDeck");
        transform.DOLocalMoveY(_posOrig.y, .5f).SetId("CardDeck");

        // This coroutine is not stored in _hideRoutine. It only holds _isFullyReady false for the
        // 0.5 s of the slide.
        StartCoroutine(WaitForAnimations(.5f, false));
    }

    public void DisableDeck(UIManagerEventScene.CardAnimation cardAnimation)
    {
        //if the object is already disabled, return
        if (!gameObject.activeSelf) return;
        // The deck counts as inactive at once, even while the hide animation is still playing.
        _isActiveDeck = false;

        switch (cardAnimation)
        {
            case UIManagerEventScene.CardAnimation.MoveUp:
                // MoveUp leaves 600 upward, the mirror of how EnableDeck enters.
                transform.DOLocalMoveY(_posOrig.y + 600f, .5f).SetId("CardDeck");
                break;
            case UIManagerEventScene.CardAnimation.MoveDown:
                transform.DOLocalMoveY(_posOrig.y - 600f, .5f).SetId("CardDeck");
                break;
            case UIManagerEventScene.CardAnimation.None:

                // No animation, so just deactivate the object
                gameObject.SetActive(false);
                return;
        }

        _canvasGroup.DOFade(0f, .5f).SetId("CardDeck");

        // Stored so that a later EnableDeck can stop it before it deactivates the object.
        _hideRoutine = StartCoroutine(WaitForAnimations(.5f, true));
    }

    IEnumerator WaitForAnimations(float delay, bool disableObject)
    {
        // For the whole delay, both IsReady and CanPickCard return false.
        _isFullyReady = false;
        yield return new WaitForSeconds(delay);
        _isFullyReady = true;

        if (disableObject)
        {
            // Cleared before deactivation, so a later EnableDeck treats the deck as fully hidden
            // and shows it again.
            _hideRoutine = null;
            gameObject.SetActive(false);
        }
    }

    public bool IsReady()
    {
        return _isFullyReady;
    }

    public bool IsActiveDeck()
    {
        return _isActiveDeck;
    }
}
