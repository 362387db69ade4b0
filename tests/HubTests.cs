// The EventScene hub: its card decks, navigation, shop and popouts, driven as a player does.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Tests start a clan, wait for the cards, then click cards, icons and buttons as a player would.
/// Gold checks rest on the new clan's 500 gold unless beforeHub sets another amount.
/// </summary>
public class HubTests : GameTest
{
    /// <summary>
    /// A new clan started from the title as a player does (clan slot 1, normal, tutorial declined); beforeHub sets
    /// what a player reaches only by playing long, before the EventScene is built. Then the first cards are dealt.
    /// </summary>
    UIManagerEventScene NewClan(Action beforeHub = null)
    {
        // The GameTest version does the start; this one also returns the scene's UI manager once
        // the first cards are dealt.
        base.NewClan(beforeHub: beforeHub);
        var ui = Find<UIManagerEventScene>();
        Dealt(ui);
        return ui;
    }

    static MainManager Main => MainManager.Instance;
    /// <summary>
    /// n is 1-based: 1 to 3 select card1 to card3, and any other value throws.
    /// </summary>
    static ButtonCreator Card(CardDeck deck, int n) => new[] { deck.card1, deck.card2, deck.card3 }[n - 1].GetComponent<ButtonCreator>();

    /// <summary>A click on the navigation panel's symbol for the option, as the player chooses a deck or a hall.</summary>
    static void Navigate(UIManagerEventScene ui, NavigationOption option) => Click(ui.navigationPanel.GetNavigationSymbol(option));

    /// <summary>The player has one gold less than the price and tries to buy: the code refuses, says so and takes nothing.</summary>
    static void TooLittleGold(int price, Action buy, bool says = true)
    {
        // Gold one short means a refused purchase must leave exactly price-1. The message check is
        // skipped for purchases that show none.
        Main.SetGold(price - 1);
        buy();
        Assert.Equal(price - 1, Main.GetCurrentGold());
        if (says) Assert.Equal("INFO_MESSAGE_NOT_ENOUGH_GOLD", InfoMessageManager.Instance.LastMessageKey);
    }

    [Fact]
    public void RecruitingADwarfPaysItsCost()
    {
        var ui = NewClan();
        Navigate(ui, NavigationOption.RecruitCards);
        // Switching decks deals anew, so the test waits before reading the first card.
        Dealt(ui);
        Assert.True(ui.cardDeckRecruits.IsActiveDeck());
        var card = Card(ui.cardDeckRecruits, 1);
        var dwarf = card.uIRecruit.dwarf;
        int cost = card.uIRecruit.GetRecruitCost();
        Assert.True(cost > 0);
        Click(card);
        Dealt(ui);
        // A new clan has two dwarfs, so the recruit becomes the third, and the card then offers a
        // different dwarf.
        Assert.Same(dwarf, Main.playerDwarfs[2]);
        Assert.Equal(500 - cost, Main.GetCurrentGold());
        Assert.NotSame(dwarf, card.uIRecruit.dwarf);

        // The second attempt uses the new card's own cost. Refused, the clan stays at three.
        TooLittleGold(card.uIRecruit.GetRecruitCost(), () => Click(card));
        Dealt(ui);
        Assert.Equal(3, Main.playerDwarfs.Count);
        NoExceptions();
    }

    [Fact]
    public void AtLevel101AChampionIsChosenFreeThenAFullClanRecruitsIntoTheTavernOnlyOnceItIsUnlocked()
    {
        // 100 battles won and the gold earned on the way.
        var ui = NewClan(() => { Main.level = 101; Main.SetGold(1000000); });
        Navigate(ui, NavigationOption.RecruitCards);
        Dealt(ui);
        var card = Card(ui.cardDeckRecruits, 2);
        // At level 101 the second recruit card is the champion selection. Taking it costs nothing
        // and is written to the slot 1 game save.
        Assert.Equal(ButtonCreator.SpecialEvent.ChampionSelection, card.specialEvent);
        var champion = card.uIRecruit.dwarf;
        Click(card);
        Dealt(ui);
        Assert.True(Main.championChosen);
        Assert.Same(champion, Main.playerDwarfs[2]);
        Assert.Equal(1000000, Main.GetCurrentGold());
        Assert.True(MainManager.PlatformHandler.Load<SaveDataManager.GameData>("gameData_1.save", null).championChosen);
        // After the choice, no recruit card carries the special event.
        Assert.All(Enumerable.Range(1, 3), n => Assert.Equal(ButtonCreator.SpecialEvent.None, Card(ui.cardDeckRecruits, n).specialEvent));

        // Recruits from the same card until ten dwarfs; the million gold keeps cost from stopping
        // the loop.
        while (Main.playerDwarfs.Count < 10)
        {
            Click(card);
            Dealt(ui);
        }
        double gold = Main.GetCurrentGold();
        Click(card);
        Dealt(ui);
        // With the tavern locked, one more recruit is refused with the no-space message. It is not
        // charged, and no dwarf goes to the tavern.
        Assert.Equal("INFO_MESSAGE_NO_DWARF_SPACE", InfoMessageManager.Instance.LastMessageKey);
        Assert.Equal(gold, Main.GetCurrentGold());
        Assert.Empty(Main.tavernDwarfs);

        // The tavern is unlocked at 40 battles won.
        SaveDataManager.Instance.globalData.unlockedHalls.Add("tavern");
        // The offered dwarf is read before the click, since the card deals a new one after. With
        // the tavern unlocked, the dwarf goes there and is paid for.
        var dwarf = card.uIRecruit.dwarf;
        Click(card);
        Dealt(ui);
        Assert.Same(dwarf, Assert.Single(Main.tavernDwarfs));
        Assert.Equal(10, Main.playerDwarfs.Count);
        Assert.True(Main.GetCurrentGold() < gold);
        NoExceptions();
    }

    [Fact]
    public void TheNavigationPanelOpensTheHallsAndTheDecksButNotALockedHall()
    {
        // The forge is unlocked at 20 battles won; the tavern is still locked.
        var ui = NewClan(() => SaveDataManager.Instance.globalData.unlockedHalls.Add("forge"));
        Navigate(ui, NavigationOption.Inventory);
        Until(() => SceneLoaded("Inventory"));
        Navigate(ui, NavigationOption.BattleCards);
        // The inventory is its own scene, and choosing the battle deck unloads it. The hub returns
        // with that deck active and the item deck hidden.
        Until(() => !SceneLoaded("Inventory"));
        Dealt(ui);
        Assert.True(ui.cardDeckBattles.IsActiveDeck());
        Assert.False(ui.cardDeckItems.gameObject.activeSelf);

        // A locked hall has no navigation symbol, and the map's tavern button leaves the map open
        // without loading the tavern.
        Assert.Null(ui.navigationPanel.GetNavigationSymbol(NavigationOption.Tavern));
        Tap(KeyCode.M);
        var map = Find<MapFunctions>();
        Assert.True(map.gameObject.activeSelf);
        Frames(30);
        map.ButtonTavern();
        Frames(10);
        Assert.False(SceneLoaded("TavernScene"));
        Assert.True(map.gameObject.activeSelf);
        // F is held from the open map until the forge, the unlocked hall, loads, and the
        // navigation then reports Forge.
        Input.Press(KeyCode.F);
        Until(() => SceneLoaded("ForgeScene"));
        Input.Release(KeyCode.F);
        Assert.Equal(NavigationOption.Forge, SceneControlManager.Instance.GetCurrentNavigation());
        NoExceptions();
    }

    /// <summary>After a key or a click: the scene that was open is gone and the new one is loaded.</summary>
    static void Moved(string from, string to)
    {
        // Both conditions must hold together, so a new scene that loads before the old one unloads
        // keeps the wait going.
        Until(() => !SceneLoaded(from) && SceneLoaded(to), what: $"{from} did not give way to {to}");
        Frames(2);
    }

    [Fact]
    public void EachCardDeckTabShowsItsDeck()
    {
        var ui = NewClan();
        // Each deck tab in turn: the navigation follows the tab, and exactly one of the three
        // decks is active.
        foreach (var (option, deck) in new[] { (NavigationOption.BattleCards, ui.cardDeckBattles), (NavigationOption.RecruitCards, ui.cardDeckRecruits), (NavigationOption.ItemCards, ui.cardDeckItems) })
        {
            Click(UnityEngine.Object.FindObjectsOfType<IconCardDeck>().Single(t => t.navigationOption == option));
            Dealt(ui);
            Assert.Equal(option, SceneControlManager.Instance.GetCurrentNavigation());
            Assert.True(deck.IsActiveDeck());
            Assert.Single(new[] { ui.cardDeckBattles, ui.cardDeckItems, ui.cardDeckRecruits }, d => d.IsActiveDeck());
        }
        NoExceptions();
    }

    [Fact]
    public void InsideAHallTheHotkeysKeypadAndArrowsReachTheOtherHallsAndDecksButNotALockedHall()
    {
        // Raid, forge and storage are unlocked by battles won; the tavern is still locked.
        var ui = NewClan(() => SaveDataManager.Instance.globalData.unlockedHalls.AddRange(new[] { "raid", "forge", "storage" }));
        // From the hub, 7 opens the inventory. Then 5 on the number row and on the keypad aim at
        // the locked tavern, and the inventory stays open.
        Tap(KeyCode.Alpha7);
        Until(() => SceneLoaded("Inventory"));
        Frames(2);
        Tap(KeyCode.Alpha5);
        Tap(KeyCode.Keypad5);
        Frames(10);
        Assert.False(SceneLoaded("TavernScene"));
        Assert.Equal(NavigationOption.Inventory, SceneControlManager.Instance.GetCurrentNavigation());

        // Left arrow from the inventory reaches the forge, and keypad 6 from the forge reaches
        // storage.
        Tap(KeyCode.LeftArrow);
        Moved("Inventory", "ForgeScene");
        Tap(KeyCode.Keypad6);
        Moved("ForgeScene", "StorageScene");
        // The tavern is unlocked at 40 battles won; the halls opened from now on offer it.
        SaveDataManager.Instance.globalData.unlockedHalls.Add("tavern");
        // 4 reaches the raid and 5 the now unlocked tavern. Keypad 8 returns to the hub with the
        // item deck active.
        Tap(KeyCode.Alpha4);
        Moved("StorageScene", "RaidScene");
        Tap(KeyCode.Alpha5);
        Moved("RaidScene", "TavernScene");
        Tap(KeyCode.Keypad8);
        Moved("TavernScene", "EventScene");
        Dealt(ui);
        Assert.Equal(NavigationOption.ItemCards, SceneControlManager.Instance.GetCurrentNavigation());
        Assert.True(ui.cardDeckItems.IsActiveDeck());
        NoExceptions();
    }

    [Fact]
    public void TheMapOpensAnUnlockedHallFromTheHubAndFromAHallThatEscClosesButNotALockedOne()
    {
        // The formation hall is unlocked by battles won; the tavern is still locked.
        NewClan(() => SaveDataManager.Instance.globalData.unlockedHalls.Add("formation"));
        // The same steps run from the hub and from the inventory, and the map must belong to the
        // scene it was opened in.
        foreach (var from in new[] { "EventScene", "Inventory" })
        {
            Tap(KeyCode.M);
            var map = UnityEngine.Object.FindObjectsOfType<MapFunctions>().Single();
            Assert.Equal(from, map.gameObject.scene.name);
            Frames(30);
            // The map's inventory label is green when opened from the inventory and white from the
            // hub.
            Assert.Equal(from == "Inventory" ? Color.green : Color.white, map.inventoryButtonText.color);
            map.ButtonTavern();
            Frames(10);
            Assert.False(SceneLoaded("TavernScene"));
            Assert.True(map.gameObject.activeSelf);

            map.ButtonFormation();
            Until(() => SceneLoaded("FormationScene"));
            Frames(2);
            // The map may be destroyed with its scene. Unity's null comparison catches that before
            // activeSelf is read.
            Assert.False(map != null && map.gameObject.activeSelf);
            Assert.Equal(NavigationOption.Formation, SceneControlManager.Instance.GetCurrentNavigation());
            // The formation replaces the inventory but leaves the hub loaded. Escape then opens
            // the inventory, so the pass from the hub ends there and the second pass starts there.
            Assert.True(SceneLoaded("EventScene") && !SceneLoaded("Inventory"));
            Tap(KeyCode.Escape);
            Moved("FormationScene", "Inventory");
            Assert.Equal(NavigationOption.Inventory, SceneControlManager.Instance.GetCurrentNavigation());
        }
        NoExceptions();
    }

    [Fact]
    public void BuyingAnItemCardPaysItsCost()
    {
        var ui = NewClan();
        var card = Card(ui.cardDeckItems, 2);
        var item = card.uIBuy.item;
        // The cost is taken from the card's item before buying. The bought item is matched by
        // title and rarity, not by instance.
        int cost = ItemHelpers.Instance.GetItemTotalCost(item);
        Click(card);
        Dealt(ui);
        Assert.Contains(Main.playerItems, i => i.title == item.title && i.rarity == item.rarity);
        Assert.Equal(500 - cost, Main.GetCurrentGold());
        Assert.NotSame(item, card.uIBuy.item);

        item = card.uIBuy.item;
        // One gold short of the next item's total cost: the inventory keeps its single item and
        // the card keeps its item.
        TooLittleGold(ItemHelpers.Instance.GetItemTotalCost(item), () => Click(card));
        Dealt(ui);
        Assert.Single(Main.playerItems);
        Assert.Same(item, card.uIBuy.item);
        NoExceptions();
    }

    [Fact]
    public void RerollingTheItemDeckPaysAndDealsNewCardsButALockedCardKeepsItsItem()
    {
        var ui = NewClan();
        var cards = Enumerable.Range(1, 3).Select(n => Card(ui.cardDeckItems, n)).ToArray();
        // A right click locks the first card, whose item is then held in lockedItems under 1.
        Click(cards[0], PointerEventData.InputButton.Right);
        var kept = cards[0].uIBuy.item;
        Assert.Same(kept, Main.lockedItems[1]);
        var before = cards.Select(c => c.uIBuy.item).ToArray();
        int cost = ui.rerollButton.GetRerollCost();
        // The reroll price is expected to be twice the current reroll cost.
        Assert.Equal(2 * Main.GetCurrentRerollCosts(), cost);
        Click(ui.rerollButton);
        // While the cards are being dealt, navigation to the inventory is refused.
        Assert.False(ui.navigationPanel.CanNavigate(NavigationOption.Inventory));
        Dealt(ui);
        Assert.Equal(500 - cost, Main.GetCurrentGold());
        Assert.Same(kept, cards[0].uIBuy.item);
        Assert.NotSame(before[1], cards[1].uIBuy.item);
        Assert.NotSame(before[2], cards[2].uIBuy.item);

        before = cards.Select(c => c.uIBuy.item).ToArray();
        TooLittleGold(cost, () => Click(ui.rerollButton));
        Dealt(ui);
        // A refused reroll leaves all three items as they were.
        Assert.Equal(before, cards.Select(c => c.uIBuy.item));
        NoExceptions();
    }

    [Fact]
    public void AVeteranRerollPressedWhileDealingIsIgnoredAndTheNextRerollIsANormalOne()
    {
        // 50 battles won (the veteran button shows) and the gold earned on the way.
        var ui = NewClan(() => { Main.level = 51; Main.SetGold(100000); });
        Navigate(ui, NavigationOption.RecruitCards);
        Dealt(ui);
        var veteran = Find<RecruitUpgradeButton>();
        Click(veteran);
        // Gold is read after the first press has been charged, so the second press during dealing
        // must take nothing.
        double gold = Main.GetCurrentGold();
        Assert.False(ui.rerollButton.CanPickCard());
        Click(veteran); // pressed again while the cards are dealt: ignored
        Dealt(ui);
        Assert.Equal(gold, Main.GetCurrentGold());
        // The reroll after it charges only what GetRerollCost reports.
        int cost = ui.rerollButton.GetRerollCost();
        Click(ui.rerollButton);
        Dealt(ui);
        Assert.Equal(gold - cost, Main.GetCurrentGold());
        NoExceptions();
    }

    [Fact]
    public void EnteringTheHubAgainDealsTheSameCards()
    {
        var ui = NewClan(() => Main.SetGold(1000)); // the gold of a few battles
        // The battle deck written as text: each card's biome and its enemies with their counts.
        string Battles()
        {
            Navigate(ui, NavigationOption.BattleCards);
            Dealt(ui);
            return string.Join(";", Enumerable.Range(1, 3).Select(n => Card(ui.cardDeckBattles, n))
                .Select(c => c.biome + ":" + string.Join(",", c.uIEnemys.Select(e => e.dwarf.name + "x" + e.enemyAmount))));
        }
        Battles();
        // A paid reroll first, so the compared deck is not just the opening deal.
        Click(ui.rerollButton);
        Dealt(ui);
        var dealt = Battles();
        SceneControlManager.Instance.StartGame(); // as the clan banner's Continue does
        // StartGame reloads the hub. The old UI manager compares equal to null once destroyed,
        // which is what Until waits for.
        Until(() => ui == null);
        ui = Find<UIManagerEventScene>();
        Dealt(ui);
        Assert.Equal(dealt, Battles());
        NoExceptions();
    }

    [Fact]
    public void AnArtifactMilestoneGivesAFreeArtifactAndTheOtherPicksAreSold()
    {
        // 40 battles won and no artifact picked yet: four picks are owed.
        var ui = NewClan(() => Main.level = 41);
        var card = Card(ui.cardDeckItems, 1);
        // The first item card is a selection event. Taking its artifact costs nothing and moves
        // the saved last pick to 10.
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
        // Selling the owed picks raises the gold, leaves no picks and moves the last pick to 40,
        // and the card stops being a selection.
        Assert.True(Main.GetCurrentGold() > gold);
        Assert.Equal(0, Main.GetRemainingArtifactPicks());
        Assert.Equal(40, SaveDataManager.Instance.GetLastArtifactPicked());
        Assert.False(card.IsSelectionEvent());
        NoExceptions();
    }

    [Fact]
    public void ATreasureCardGivesItsMythril()
    {
        // The forge is unlocked (20 battles won) and the gold for the battle rerolls was earned.
        var ui = NewClan(() => { SaveDataManager.Instance.globalData.unlockedHalls.Add("forge"); Main.SetGold(100000); });
        Navigate(ui, NavigationOption.BattleCards);
        Dealt(ui);
        ButtonCreator Treasure() => Enumerable.Range(1, 3).Select(n => Card(ui.cardDeckBattles, n)).FirstOrDefault(c => c.specialCard == ButtonCreator.SpecialCard.Treasure);
        // Rerolls until a treasure card shows, at most 300 times, with the 100000 gold covering
        // the rerolls.
        for (int i = 0; i < 300 && Treasure() == null; i++)
        {
            Click(ui.rerollButton);
            Dealt(ui);
        }
        var card = Treasure();
        Assert.NotNull(card);
        // The mythril shown on the card, keyed by rarity, is what the stock must gain, and the
        // card must show at least one.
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
        var ui = NewClan(() => Main.SetGold(1000)); // the gold of a few battles
        var card = Card(ui.cardDeckItems, 1);
        var item = card.uIBuy.item;
        var upgrade = Find<ItemUpgradeButton>();
        Click(upgrade);
        Dealt(ui);
        Assert.Equal(2, (int)Main.shopTier);
        // From 1000 gold, tier 2 leaves 200, so it cost 800, and the item deck is dealt anew. The
        // next tier at 1200 is refused with 1199.
        Assert.Equal(200, Main.GetCurrentGold());
        Assert.NotSame(item, card.uIBuy.item);

        TooLittleGold(1200, () => Click(upgrade));
        Assert.Equal(2, (int)Main.shopTier);
        NoExceptions();
    }

    [Fact]
    public void BuyingRetreatChargesRefillsThemToFive()
    {
        var ui = NewClan();
        // The shop popout is activated directly and given a frame before its NormalShop is used.
        ui.shopPopout.SetActive(true);
        Frames();
        var shop = ui.shopPopout.GetComponent<NormalShop>();
        // The price is five times the current reroll cost. One gold short buys nothing and shows
        // no message, while the exact price fills all five charges and leaves no gold.
        int price = 5 * Main.GetCurrentRerollCosts();
        TooLittleGold(price, shop.BuyRetreat, says: false);
        Assert.Equal(0, Main.GetRetreatCharges());
        Main.SetGold(price); // the gold of the next battle
        shop.BuyRetreat();
        Assert.Equal(5, Main.GetRetreatCharges());
        Assert.Equal(0, Main.GetCurrentGold());
        NoExceptions();
    }

    [Fact]
    public void TheAdvancedShopSellsTheWeaponOfAnUnlockedClassOnly()
    {
        // The paladin class was bought in the rune circle and the gold earned.
        var ui = NewClan(() => { RuneCircleManager.Instance.professionsUnlocked[Profession.Paladin] = true; Main.SetGold(5000); });
        Click(ui.shopButton);
        Frames(30);
        var items = ui.shopButton.shopInfoPopout.GetComponentsInChildren<UIAdvancedItem>();
        // Eight offers. The Warlock one is refused, while the unlocked Paladin's mainhand is
        // bought for all 5000 gold.
        Assert.Equal(8, items.Length);
        Click(items.First(i => i.skillNameString == "Warlock"));
        Assert.Equal("INFO_MESSAGE_CANNOT_DO_THAT", InfoMessageManager.Instance.LastMessageKey);
        var paladin = items.First(i => i.skillNameString == "Paladin Mainhand");
        Click(paladin);
        Assert.Equal("Sentry of Heaven", Assert.Single(Main.playerItems).title);
        Assert.Equal(0, Main.GetCurrentGold());

        TooLittleGold(5000, () => Click(paladin));
        Assert.Single(Main.playerItems);
        Frames(60);
        NoExceptions();
    }

    [Fact]
    public void TheBlackMarketSellsAnyItemForAHundredTimesItsCost()
    {
        // A mythic Arkenstone was forged.
        var ui = NewClan(() => Main.blackMarketMode = MainManager.BlackMarketMode.Arkenstone);
        Click(ui.shopButton);
        Frames(30);
        // The black market is the CheatConsole object, and it must be shown in the hierarchy.
        var market = Find<CheatConsole>();
        Assert.True(market.gameObject.activeInHierarchy);
        var slot = market.itemPanel.GetComponentsInChildren<UILootItem>().First(s => s.item.title == "Sentry of Heaven");
        // Each slot's price is a hundred times the item's cost, so buying with exactly that much
        // leaves zero.
        Assert.Equal(slot.item.cost * 100, slot.price);
        Main.SetGold(slot.price); // the gold of many battles
        Click(slot);
        Assert.Equal("Sentry of Heaven", Assert.Single(Main.playerItems).title);
        Assert.Equal(0, Main.GetCurrentGold());

        TooLittleGold(slot.price, () => Click(slot));
        Assert.Single(Main.playerItems);
        Frames(60);
        NoExceptions();
    }

    [Fact]
    public void TheBiomeGemAndACardGemShowTheObtainableItems()
    {
        var ui = NewClan();
        // The headline gem opens the obtainable items popout with at least one item. A card's gem
        // keeps it open, and neither changes gold or inventory.
        Click(Find<IconGemHeadline>());
        var popout = Find<ObtainableItemsPopout>();
        Until(() => popout.gameObject.activeSelf);
        Assert.NotEmpty(popout.itemPanel.GetComponentsInChildren<UILootItem>());
        Click(Card(ui.cardDeckItems, 1).GetComponentInChildren<IconGemEvent>());
        Frames(30);
        Assert.True(popout.gameObject.activeSelf);
        Assert.Equal(500, Main.GetCurrentGold());
        Assert.Empty(Main.playerItems);
        NoExceptions();
    }
}
