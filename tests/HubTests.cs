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

    /// <summary>A click on the navigation panel's symbol for the option, as the player chooses a deck or a hall.</summary>
    static void Navigate(UIManagerEventScene ui, NavigationOption option) => Click(ui.navigationPanel.GetNavigationSymbol(option));

    [Fact]
    public void RecruitingADwarfPaysItsCostAndAddsItToTheClan()
    {
        var ui = NewClan();
        Navigate(ui, NavigationOption.RecruitCards);
        Dealt(ui);
        Assert.True(ui.cardDeckRecruits.IsActiveDeck());
        var card = Creator(ui.cardDeckRecruits, 1);
        var dwarf = card.uIRecruit.dwarf;
        int cost = card.uIRecruit.GetRecruitCost();
        double gold = Main.GetCurrentGold();
        Click(card);
        Dealt(ui);
        Assert.Equal(3, Main.playerDwarfs.Count);
        Assert.Same(dwarf, Main.playerDwarfs[2]);
        Assert.True(cost > 0);
        Assert.Equal(gold - cost, Main.GetCurrentGold());
        Assert.NotSame(dwarf, card.uIRecruit.dwarf);
        NoExceptions();
    }

    [Fact]
    public void TheNavigationPanelOpensTheHallsAndTheDecksAndRefusesALockedHall()
    {
        var ui = NewClan(() => SaveDataManager.Instance.globalData.unlockedHalls.Add("forge"));
        Navigate(ui, NavigationOption.Inventory);
        Until(() => SceneLoaded("Inventory"));
        Navigate(ui, NavigationOption.BattleCards);
        Until(() => !SceneLoaded("Inventory"));
        Dealt(ui);
        Assert.True(ui.cardDeckBattles.IsActiveDeck());
        Assert.False(ui.cardDeckItems.gameObject.activeSelf);

        Assert.Null(ui.navigationPanel.GetNavigationSymbol(NavigationOption.Tavern));
        Input.Press(KeyCode.Alpha5);
        Frames(10);
        Input.Release(KeyCode.Alpha5);
        Assert.False(SceneLoaded("TavernScene"));
        Input.Press(KeyCode.F);
        Until(() => SceneLoaded("ForgeScene"));
        Input.Release(KeyCode.F);
        Assert.Equal(NavigationOption.Forge, SceneControlManager.Instance.GetCurrentNavigation());
        NoExceptions();
    }

    [Fact]
    public void RerollingTheItemDeckPaysAndDealsNewCardsButALockedCardKeepsItsItem()
    {
        var ui = NewClan();
        var cards = Enumerable.Range(1, 3).Select(n => Creator(ui.cardDeckItems, n)).ToArray();
        Click(cards[0], UnityEngine.EventSystems.PointerEventData.InputButton.Right);
        var kept = cards[0].uIBuy.item;
        Assert.Same(kept, Main.lockedItems[1]);
        var before = cards.Select(c => c.uIBuy.item).ToArray();
        int cost = ui.rerollButton.GetRerollCost();
        double gold = Main.GetCurrentGold();
        Click(ui.rerollButton);
        Assert.False(ui.navigationPanel.CanNavigate(NavigationOption.Inventory));
        Dealt(ui);
        Assert.Equal(2 * Main.GetCurrentRerollCosts(), cost);
        Assert.Equal(gold - cost, Main.GetCurrentGold());
        Assert.Same(kept, cards[0].uIBuy.item);
        Assert.NotSame(before[1], cards[1].uIBuy.item);
        Assert.NotSame(before[2], cards[2].uIBuy.item);
        NoExceptions();
    }

    [Fact]
    public void AnArtifactMilestoneGivesAFreeArtifactAndTheOtherPicksAreSold()
    {
        // 40 battles won and no artifact picked yet: four picks are owed.
        var ui = NewClan(() => Main.level = 41);
        var card = Creator(ui.cardDeckItems, 1);
        Assert.True(card.IsSelectionEvent());
        var artifact = card.uIBuy.item;
        double gold = Main.GetCurrentGold();
        Click(card);
        Dealt(ui);
        Assert.Contains(Main.playerItems, i => i.title == artifact.title);
        Assert.Equal(gold, Main.GetCurrentGold());
        Assert.Equal(10, SaveDataManager.Instance.GetLastArtifactPicked());

        var sell = Find<IconSellArtifacts>();
        Assert.True(sell.gameObject.activeInHierarchy);
        Click(sell);
        Dealt(ui);
        Assert.True(Main.GetCurrentGold() > gold);
        Assert.Equal(0, Main.GetRemainingArtifactPicks());
        Assert.Equal(40, SaveDataManager.Instance.GetLastArtifactPicked());
        Assert.False(card.IsSelectionEvent());
        NoExceptions();
    }

    [Fact]
    public void ATreasureCardGivesItsMythril()
    {
        // The forge is unlocked (20 battles won) and the gold for the rerolls was earned.
        var ui = NewClan(() => { SaveDataManager.Instance.globalData.unlockedHalls.Add("forge"); Main.SetGold(100000); });
        Navigate(ui, NavigationOption.BattleCards);
        Dealt(ui);
        ButtonCreator Treasure() => Enumerable.Range(1, 3).Select(n => Creator(ui.cardDeckBattles, n)).FirstOrDefault(c => c.specialCard == ButtonCreator.SpecialCard.Treasure);
        for (int i = 0; i < 300 && Treasure() == null; i++)
        {
            Click(ui.rerollButton);
            Dealt(ui);
        }
        var card = Treasure();
        Assert.NotNull(card);
        var gems = card.mythrilPanel.GetComponentsInChildren<MythrilItem>().ToDictionary(m => m.rarity, m => m.amount);
        var before = gems.Keys.ToDictionary(r => r, r => Main.mythrilAmount[r]);
        Click(card);
        Dealt(ui);
        Assert.NotEmpty(gems);
        Assert.All(gems, g => Assert.Equal(before[g.Key] + g.Value, Main.mythrilAmount[g.Key]));
        NoExceptions();
    }

    [Fact]
    public void UpgradingTheShopTierPaysAndRerollsTheItemDeckForFree()
    {
        var ui = NewClan(() => Main.SetGold(1000));
        var card = Creator(ui.cardDeckItems, 1);
        var item = card.uIBuy.item;
        Click(Find<ItemUpgradeButton>());
        Dealt(ui);
        Assert.Equal(2, (int)Main.shopTier);
        Assert.Equal(200, Main.GetCurrentGold());
        Assert.NotSame(item, card.uIBuy.item);
        NoExceptions();
    }

    [Fact]
    public void BuyingRetreatChargesRefillsThemToFive()
    {
        var ui = NewClan();
        Assert.Equal(0, Main.GetRetreatCharges());
        double gold = Main.GetCurrentGold();
        ui.shopPopout.SetActive(true);
        Frames();
        ui.shopPopout.GetComponent<NormalShop>().BuyRetreat();
        Assert.Equal(5, Main.GetRetreatCharges());
        Assert.Equal(gold - 5 * Main.GetCurrentRerollCosts(), Main.GetCurrentGold());
        NoExceptions();
    }

    [Fact]
    public void TheAdvancedShopSellsTheWeaponOfAnUnlockedClassOnly()
    {
        // The paladin class was bought in the rune circle and the gold earned.
        var ui = NewClan(() => { RuneCircleManager.Instance.professionsUnlocked[Profession.Paladin] = true; Main.SetGold(6000); });
        Click(ui.shopButton);
        Frames(30);
        var items = ui.shopButton.shopInfoPopout.GetComponentsInChildren<UIAdvancedItem>();
        Assert.Equal(8, items.Length);
        Click(items.First(i => i.skillNameString == "Warlock"));
        Assert.Equal("INFO_MESSAGE_CANNOT_DO_THAT", InfoMessageManager.Instance.LastMessageKey);
        Click(items.First(i => i.skillNameString == "Paladin Mainhand"));
        Assert.Contains(Main.playerItems, i => i.title == "Sentry of Heaven");
        Assert.Equal(1000, Main.GetCurrentGold());
        Frames(60);
        NoExceptions();
    }

    [Fact]
    public void TheBlackMarketSellsAnyItemForAHundredTimesItsCost()
    {
        // A mythic Arkenstone was forged.
        var ui = NewClan(() => { Main.blackMarketMode = MainManager.BlackMarketMode.Arkenstone; Main.SetGold(1000000); });
        Click(ui.shopButton);
        Frames(30);
        var market = Find<CheatConsole>();
        Assert.True(market.gameObject.activeInHierarchy);
        var slot = market.itemPanel.GetComponentsInChildren<UILootItem>().First(s => s.item.title == "Sentry of Heaven");
        Click(slot);
        Assert.Contains(Main.playerItems, i => i.title == slot.item.title);
        Assert.Equal(1000000 - slot.item.cost * 100, Main.GetCurrentGold());
        Frames(60);
        NoExceptions();
    }

    [Fact]
    public void TheBiomeGemAndACardGemShowTheObtainableItems()
    {
        var ui = NewClan();
        double gold = Main.GetCurrentGold();
        Click(Find<IconGemHeadline>());
        var popout = Find<ObtainableItemsPopout>();
        Until(() => popout.gameObject.activeSelf);
        Assert.NotEmpty(popout.itemPanel.GetComponentsInChildren<UILootItem>());
        Click(Cards(ui.cardDeckItems)[0].GetComponentInChildren<IconGemEvent>());
        Frames(30);
        Assert.True(popout.gameObject.activeSelf);
        Assert.Equal(gold, Main.GetCurrentGold());
        Assert.Empty(Main.playerItems);
        NoExceptions();
    }
}
