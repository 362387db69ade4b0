using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class HubTests : GameTest
{
    /// <summary>
    /// A new clan started from the title as a player does (clan slot 1, normal, tutorial declined); beforeHub
    /// sets what a player reaches only by playing long, before the EventScene is built. Then the first cards are dealt.
    /// </summary>
    UIManagerEventScene NewClan(Action beforeHub = null)
    {
        Boot();
        Click(Find<ButtonStartTitle>());
        Until(() => SceneLoaded("ClanScene"));
        Frames(2);
        Click(Array.Find(UnityEngine.Object.FindObjectsOfType<BannerSlot>(), b => b.slotID == 1).GetComponentInChildren<ButtonSelectClan>());
        Find<DifficultyPopout>().NormalButton();
        Find<TutorialPopout>().DeclineTutorial();
        beforeHub?.Invoke();
        Until(() => SceneLoaded("EventScene"));
        var ui = Find<UIManagerEventScene>();
        Dealt(ui);
        return ui;
    }

    static MainManager Main => MainManager.Instance;
    static EventButton[] Cards(CardDeck deck) => new[] { deck.card1, deck.card2, deck.card3 }.Select(c => c.GetComponent<EventButton>()).ToArray();
    static ButtonCreator Creator(CardDeck deck, int n) => Cards(deck)[n - 1].GetComponent<ButtonCreator>();
    static void Dealt(UIManagerEventScene ui) => Until(() => ui.rerollButton.CanPickCard(), what: "the cards were not dealt");

    [Fact]
    public void BuyingAnItemCardPaysItsCostAndPutsTheItemInTheInventory()
    {
        var ui = NewClan();
        var card = Creator(ui.cardDeckItems, 2);
        var item = card.uIBuy.item;
        int cost = ItemHelpers.Instance.GetItemTotalCost(item);
        double gold = Main.GetCurrentGold();
        Click(card);
        Dealt(ui);
        Assert.Contains(Main.playerItems, i => i.title == item.title && i.rarity == item.rarity);
        Assert.Equal(gold - cost, Main.GetCurrentGold());
        Assert.NotSame(item, card.uIBuy.item);
        NoExceptions();
    }
}
