/*
 * Runs the reroll icon for whichever of three card decks is active and passes reroll, cost and
 * selection requests to that deck. A click goes through TryReroll. It stops when no card can be
 * picked or the tutorial refuses the click. Otherwise it opens a confirmation popout, when event
 * prompts are "on" and the deck reports a rare event, or it charges and rerolls at once.
 * ReduceGoldAndReroll counts battle rerolls for deck 1 and handles veteran rerolls for deck 3
 * before handing off to the deck. The tooltip and the gold check read the cost cached by
 * UpdateRerollCosts, which stays 0 until that method is called.
 */
using Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RerollButton : IconButton
{
    public CardDeck cardDeck1;
    public CardDeck cardDeck2;
    public CardDeck cardDeck3;
    
    public GameObject rerollPopout;

    /// <summary>
    /// Set only by RerollVeteran. While the popout is open, it carries the veteran request over to
    /// the later ReduceGoldAndReroll call.
    /// </summary>
    private bool _isVeteranReroll = false;
    
    private TMP_Text _rerollCostText;
    private int _rerollCost = 0;
    
    protected override void Awake()
    {
        // Nothing is cached outside play mode.
        if (Application.isPlaying == false)
        {
            return;
        }
        
        _rerollCostText = GetComponentInChildren<TMP_Text>();
        _rerollCost = 0;
    }
    
    private new void Update()
    {
        if (Application.isPlaying == false)
        {
            return;
        }
        
        
        // Base update logic runs only while SceneControlManager reports at most one current scene.
        if (SceneControlManager.Instance.GetNumberOfCurrentScenes() > 1)
        {
            return;
        }
        
        base.Update();
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = "<align=center><size=125%>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "EventScene/Canvas/Buttons/RerollButton/ButtonText (TMP)") + "</size>\n\n";
        _tooltipText += string.Format(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "gold cost"), _rerollCost) + "\n\n";
        string key = "Battle Preparation";
        // With a gamepad, the description comes from the "Switch" table instead.
        if (MainManager.CurrentControlScheme == EControlScheme.Gamepad)
        {
            key = "Switch";
        }
        _tooltipText += "</size></align><align=left>" +LocalizationManager.Instance.GetLocalizedString(key, "reroll description");
    }
    
    protected override void ShowTooltip()
    {
        CreateTooltipText();
        base.ShowTooltip();
    }

    public override void SymbolClicked()
    {
        // A normal click clears any veteran flag left over from an earlier request.
        _isVeteranReroll = false;
        TryReroll();
    }

    private void TryReroll()
    {
        if(CanPickCard() == false)
        {
            return;
        }
        if(MainManager.Instance.IsTutorial() && !TutorialManagerEventScene.Instance.ButtonClicked("reroll"))
        {
            return;
        }
        // On this path nothing is charged yet. Only the popout is shown.
        if(SaveDataManager.Instance.playerSettings.eventPrompt == "on" && GetActiveCardDeck().CheckRareEvent())
        {
            rerollPopout.SetActive(true);
        }
        else
        {
            ReduceGoldAndReroll();
        }
    }

    public void RerollVeteran()
    {
        // The flag must be set before TryReroll, because ReduceGoldAndReroll reads it and
        // clears it.
        _isVeteranReroll = true;
        TryReroll();
        // When the popout opened, the flag stays set so the deferred reroll still sees it.
        // Otherwise the reroll already ran or was refused, and the flag is cleared.
        if (rerollPopout.activeSelf == false)
        {
            _isVeteranReroll = false;
        }
    }

    public int GetAmbushCardNumber()
    {
        return GetActiveCardDeck().GetAmbushCardNumber();
    }

    public void ReduceGoldAndReroll(int rerollMultiplier = 1)
    {
        // When the deck says no card can be rerolled, the call is delegated with the multiplier
        // unchanged. No counters move and the veteran flag is left as it is.
        if (GetActiveCardDeck().CanRerollAnyCard() == false)
        {
            GetActiveCardDeck().ReduceGoldAndReroll(rerollMultiplier);
        }
        else
        {
            int activeCardDeckNumber = GetActiveCardDeckNumber();
            // A veteran reroll on deck 3 costs ten times as much. For example, a cost of 50 is
            // checked against 500 gold.
            if (activeCardDeckNumber == 3 && _isVeteranReroll)
            {
                rerollMultiplier = 10;
            }
            
            // Counters and pity advance only when there is enough gold. The deck call below runs
            // either way.
            if (MainManager.Instance.HasEnoughGold(_rerollCost * rerollMultiplier))
            {
                if (activeCardDeckNumber == 1)
                {
                    MainManager.Instance.battleRerolls++;
                    MainManager.Instance.RollRandomBattleCardNumber();
                }
                else if (activeCardDeckNumber == 3)
                {
                    if(_isVeteranReroll)
                    {
                        cardDeck3.SetVeteranReroll();
                    }

                    MainManager.Instance.IncreaseVeteranRerollPity(rerollMultiplier);
                }
            }
                
            _isVeteranReroll = false;
            GetActiveCardDeck().ReduceGoldAndReroll(rerollMultiplier);
        }
    }

    public void RerollAfterArtifactEvent(int buttonNumber)
    {
        GetActiveCardDeck().RerollAfterArtifactEvent(buttonNumber);
    }
    
    public void RerollAfterChampionSelectionEvent(int buttonNumber)
    {
        GetActiveCardDeck().RerollAfterChampionSelectionEvent(buttonNumber);
    }

    public int GetBattleRerolls()
    {
        return MainManager.Instance.battleRerolls;
    }
    
    public void ResetAllOtherPositions(int buttonNumber)
    {
        GetActiveCardDeck().ResetAllOtherPositions(buttonNumber);
    }
    
    public void UpdateRerollCosts()
    {
        // The cost comes from the active deck and is cached for the tooltip and the gold check.
        _rerollCost = GetActiveCardDeck().GetRerollCost();
        var cost = UIHelpers.NumberToDisplayString(_rerollCost);
        _rerollCostText.text = "<color=yellow>" + cost + "</color>";
    }
    
    public int GetRerollCost()
    {
        return _rerollCost;
    }

    public bool CanPickCard()
    {
        return GetActiveCardDeck().CanPickCard();
    }
    
    public CardDeck GetActiveCardDeck()
    {
        // Decks are checked in order 1, 2, 3, so the lowest-numbered active deck wins. With none
        // active, an error is logged and null is returned.
        if(cardDeck1.IsActiveDeck())
        {
            return cardDeck1;
        }
        if(cardDeck2.IsActiveDeck())
        {
            return cardDeck2;
        }
        if(cardDeck3.IsActiveDeck())
        {
            return cardDeck3;
        }
        Debug.LogError("No CardDeck is active!");
        return null;
    }
    
    private int GetActiveCardDeckNumber()
    {
        // Uses the same order as GetActiveCardDeck so that the number matches the returned deck.
        // Returns 0 when no deck is active.
        if(cardDeck1.IsActiveDeck())
        {
            return 1;
        }
        if(cardDeck2.IsActiveDeck())
        {
            return 2;
        }
        if(cardDeck3.IsActiveDeck())
        {
            return 3;
        }
        Debug.LogError("No CardDeck is active!");
        return 0;
    }

    public override Selectable FindSelectableOnLeft()
    {
        if (Application.isPlaying == false)
        {
            return base.FindSelectableOnLeft();
        }
            
        // In play mode, left navigation jumps to card3 of the active deck.
        return GetActiveCardDeck().card3.GetComponent<Selectable>();
    }
}
