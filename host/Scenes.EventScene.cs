// EventScene, the hub: the three card decks (battles, items, recruits; three cards each) with their
// reroll, lock, gem, shop-tier, shop, artifact-sale, veteran-reroll and bookmark icons; the shop
// popout (tier and retreat charges), the advanced shop, the black market and the obtainable-items
// popout; the navigation panel, the halls map (the halls build theirs with the same helpers) and the
// tooltips. Other areas add their parts as BuildEventScene_<Part>.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void BuildEventScene()
    {
        var canvas = View();
        var tooltipItem = Make<TooltipItem>("TooltipItem", canvas);
        var tooltipDwarf = Make<TooltipDwarf>("TooltipDwarf", canvas);
        var tooltipEnemy = Make<TooltipEnemy>("TooltipEnemy", canvas);
        var tooltipInfo = Make<TooltipInfoEventScene>("TooltipInfo", canvas);
        var tooltipShop = Make<TooltipShopInfo>("TooltipShopInfo", canvas);
        var tooltipForge = Make<TooltipInfoForge>("TooltipInfoForge", canvas);
        var ui = Make<UIManagerEventScene>("UIManager", canvas, ("tooltipItem", (object)tooltipItem.gameObject), ("tooltipDwarf", (object)tooltipDwarf.gameObject),
            ("tooltipEnemy", (object)tooltipEnemy.gameObject), ("tooltipInfo", (object)tooltipInfo.gameObject), ("tooltipShopInfo", (object)tooltipShop.gameObject),
            ("tooltipInfoForge", (object)tooltipForge));

        // The popouts: the obtainable items (a biome's loot table), the shop (tier, retreat charges),
        // the advanced shop (class weapons) and the black market.
        var lootItem = Prefabs.LootItem();
        var obtainable = Popout<ObtainableItemsPopout>("ObtainableItemsPopout", canvas, ("itemPrefab", (object)lootItem), ("tooltip", (object)tooltipItem));
        obtainable.itemPanel = Group("ItemPanel", obtainable);
        var shop = Make<NormalShop>("ShopPopout", canvas, ("uIManager", (object)ui));
        shop.gameObject.SetActive(false);
        var advancedShop = Popout<AdvancedShop>("ShopInfoPopout", canvas);
        foreach (var (slot, title) in new[] { ("Paladin Mainhand", "Sentry of Heaven"), ("Paladin Offhand", "Justice"), ("Warpriest", "Oathkeeper"), ("Reaper", "Crimson Scythe"),
                     ("Warlock", "Nightstaff"), ("Cannoneer", "Bronze Boomstick"), ("Beastmaster Mainhand", "Bearclaw"), ("Beastmaster Offhand", "Eagle Talon") })
        {
            var item = Make<UIAdvancedItem>(slot, advancedShop, ("skillNameString", (object)slot), ("uIManager", (object)ui), ("tooltip", (object)tooltipItem));
            item.itemImage.sprite = ItemDatabase.Instance.GetItemBase(title).icon;
        }
        var blackMarket = Popout<CheatConsole>("BlackMarketPopout", canvas, ("itemPrefab", (object)lootItem), ("tooltip", (object)tooltipItem));
        blackMarket.itemPanel = Group("ItemPanel", blackMarket);

        // The decks start hidden: UIManagerEventScene shows the bookmarked one.
        var reroll = Make<RerollButton>("RerollButton", canvas);
        var enemy = Prefabs.CardEnemy();
        var mythril = Prefabs.Mythril();
        CardDeck Deck(string name, ButtonCreator.CardType type)
        {
            var deck = Make<CardDeck>(name, canvas);
            var cards = new GameObject[3];
            for (int n = 1; n <= 3; n++)
            {
                var card = Make<ButtonCreator>("Card" + n, deck, ("buttonNumber", (object)n), ("cardType", (object)type), ("characterPrefab", (object)enemy),
                    ("mythrilPrefab", (object)mythril), ("uIManager", (object)ui), ("rerollButton", (object)reroll), ("tooltipEnemy", (object)tooltipEnemy.gameObject),
                    ("tooltipDwarf", (object)tooltipDwarf.gameObject), ("tooltipItem", (object)tooltipItem.gameObject));
                Engine.AddTo<EventButton>(card.gameObject, ("obtainableItemsPopout", (object)obtainable));
                card.characterPanel = Group("CharacterAnchor", card);
                card.mythrilPanel = Group("MythrilPanel", card);
                card.uIBuy = Make<UIBuy>("UIBuy", card, ("tooltip", (object)tooltipItem));
                card.uIRecruit = RecruitFigure(card);
                Make<IconGemEvent>("IconGemEvent", card);
                Make<IconLockEvent>("IconLockEvent", card);
                cards[n - 1] = card.gameObject;
            }
            (deck.card1, deck.card2, deck.card3) = (cards[0], cards[1], cards[2]);
            return deck;
        }
        ui.cardDeckBattles = reroll.cardDeck1 = Deck("CardDeckBattles", ButtonCreator.CardType.Battle);
        ui.cardDeckItems = reroll.cardDeck2 = Deck("CardDeckItems", ButtonCreator.CardType.Item);
        ui.cardDeckRecruits = reroll.cardDeck3 = Deck("CardDeckRecruits", ButtonCreator.CardType.Recruit);
        Make<IconSellArtifacts>("IconSellArtifacts", ui.cardDeckItems, ("uiManagerEventScene", (object)ui), ("rerollButton", (object)reroll));
        Make<RecruitUpgradeButton>("RecruitUpgradeButton", ui.cardDeckRecruits, ("rerollButton", (object)reroll));
        foreach (var deck in new[] { ui.cardDeckBattles, ui.cardDeckItems, ui.cardDeckRecruits }) deck.gameObject.SetActive(false);

        // The item deck's icons (shop tier, shop) and the icons above the decks.
        var upgrade = Make<ItemUpgradeButton>("ItemUpgradeButton", canvas, ("uIManager", (object)ui), ("rerollButton", (object)reroll));
        ui.shopButton = Make<ShopButton>("ShopButton", canvas, ("shopInfoPopout", (object)advancedShop.gameObject), ("blackMarketPopout", (object)blackMarket.GetComponent<ObjectFadeInOutAnimations>()),
            ("tooltipInfo", (object)tooltipInfo));
        ui.iconsItemDeck = new[] { upgrade.gameObject, ui.shopButton.gameObject };
        ui.shopPopout = shop.gameObject;
        ui.rerollButton = reroll;
        Make<IconGemHeadline>("IconGemHeadline", canvas, ("obtainableItemsPopout", (object)obtainable));
        ui.navigationPanel = Navigation(canvas, reroll);
        ui.iconBookmark = Make<IconBookmark>("IconBookmark", canvas, ("navigationPanel", (object)ui.navigationPanel), ("_rerollButton", (object)reroll));
        var cardIcons = new IconCardDeck[3];
        foreach (var (i, option) in new[] { (0, NavigationOption.BattleCards), (1, NavigationOption.ItemCards), (2, NavigationOption.RecruitCards) })
            cardIcons[i] = Make<IconCardDeck>("IconCardDeck" + option, canvas, ("navigationOption", (object)option), ("uiManagerEventScene", (object)ui));
        Make<TutorialManagerEventScene>("TutorialManager", canvas, ("itemUpgradeButton", (object)upgrade), ("rerollButton", (object)reroll), ("navigationPanel", (object)ui.navigationPanel),
            ("iconBattleCards", (object)cardIcons[0]), ("iconItemCards", (object)cardIcons[1]), ("iconRecruitCards", (object)cardIcons[2]));
        Map(canvas);
    }

    /// <summary>
    /// The navigation panel of the hub or of a hall, its symbols made from the one symbol prefab, with
    /// its tooltip (shown on a hovered symbol). Only the hub's has the reroll button; a hall's has none,
    /// so its CanNavigate asks the forge or lets go.
    /// </summary>
    internal static NavigationPanel Navigation(Canvas canvas, RerollButton reroll = null)
    {
        var panel = Make<NavigationPanel>("NavigationPanel", canvas, ("symbolPrefab", (object)UiPrefab<UISymbolNavigation>("NavigationSymbol", typeof(Image))),
            ("tooltip", (object)Make<TooltipInfoNavigation>("TooltipInfoNavigation", canvas)));
        // It runs along the bottom edge, over none of the scene's other content.
        panel.transform.localPosition = new Vector3(0f, -500f, 0f);
        Drop(panel.rerollButton);
        panel.rerollButton = reroll;
        return panel;
    }

    /// <summary>The halls map of the hub or of a hall, hidden until its container opens it on the halls key.</summary>
    internal static void Map(Canvas canvas)
    {
        var map = Popout<MapFunctions>("Map", canvas);
        Make<MapContainer>("MapContainer", canvas, ("mapObject", (object)map.gameObject));
    }

    /// <summary>A recruit card's figure: an image per body part and item slot (matched by name) and the cost tag.</summary>
    static UIRecruit RecruitFigure(Component card)
    {
        var figure = Group("UIRecruit", card);
        foreach (var part in new[] { "Body", "Face", "Helmet", "Shoulders", "WeaponMainhand", "WeaponOffhand", "Shield", "RecruitCost" })
            Group(part, figure).gameObject.AddComponent<Image>();
        Group("RecruitCostText", figure).gameObject.AddComponent<TextMeshPro>();
        return Engine.AddTo<UIRecruit>(figure.gameObject);
    }
}
