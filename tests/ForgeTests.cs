/*
 * Drives the forge scene as a player would. Each test starts a new clan, puts the named items and
 * a mythril stock into the inventory, opens the forge, then moves items with shift-clicks onto
 * ingredient slots or with pick-and-drop clicks onto the anvil. What is placed sets the forge
 * mode: three ingredients give reforge and one item on the anvil gives upgrade. The hammer button
 * then spends gold and mythril and plays an animation that ends with forgePanel active again. It
 * also changes the player's items, quests and saved recipes. Forge is read through its singleton,
 * so it is only meaningful after OpenForge.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ForgeTests : GameTest
{
    /// <summary>A new clan started from the title as a player does, given mythril and items (artifacts too) of these titles, all of one rarity (the job's precondition), then the forge opened as NavigateScene does.</summary>
    Item[] OpenForge(int mythril, params string[] titles) => OpenForge("normal", mythril, titles);

    Item[] OpenForge(string rarity, int mythril, params string[] titles)
    {
        NewClan();
        // Each title is looked up as an item first and as an artifact when that returns null, so
        // one list can mix both kinds.
        var items = titles.Select(t => ItemHelpers.Instance.GetItem(t, rarity) ?? ArtifactDatabase.Instance.GetArtifact(t, rarity)).ToArray();
        MainManager.Instance.playerItems.AddRange(items);
        // The mythril is stocked for the same rarity the items have, and both are in place before
        // the scene is opened.
        MainManager.Instance.mythrilAmount[rarity] = mythril;
        OpenHall(NavigationOption.Forge, "ForgeScene");
        return items;
    }

    static ForgeManager Forge => ForgeManager.Instance;

    /// <summary>Shift and a click on the inventory slot that shows the item: it goes into the first free ingredient slot.</summary>
    static void PlaceAsIngredient(Item item)
    {
        Input.Press(KeyCode.LeftShift);
        Click(SlotOf(item));
        Input.Release(KeyCode.LeftShift);
        Frames();
    }

    /// <summary>A click on the inventory slot that shows the item picks it up, a click on the anvil puts it there.</summary>
    static void PutOnAnvil(Item item)
    {
        Click(SlotOf(item));
        Click(Forge.anvilItem.GetComponentInParent<TargetAreaUIItemForge>());
    }

    /// <summary>
    /// First throws when no inventory slot shows the item, which fails the test at the click that
    /// needed it.
    /// </summary>
    static TargetAreaUIItemStorage SlotOf(Item item) => Forge.uIInventoryStorage.uIItems.First(s => s.item == item).GetComponentInParent<TargetAreaUIItemStorage>();

    [Fact]
    public void ReforgingTheThreeIngredientsOfARecipeMakesItsItemAndRemembersTheRecipe()
    {
        // The ingredient titles come from the recipe table itself. A recipe reforge is expected to
        // succeed with no mythril at all.
        var ingredients = OpenForge(0, DwarfDatabase.ForgeRecipeItems["Executioner Mask"].ToArray());
        foreach (var item in ingredients) PlaceAsIngredient(item);
        Assert.Equal(ForgeManager.ForgeMode.reforge, Forge.forgeMode);

        Click(Forge.hammerButton);
        // When the animation ends the forge panel is shown again, and the anvil then holds the
        // product.
        Until(() => Forge.forgePanel.activeSelf, what: "the hammer animation did not end");

        Assert.Equal("Executioner Mask", Forge.anvilItem.item.title);
        Assert.Contains(Forge.anvilItem.item, MainManager.Instance.playerItems);
        Assert.DoesNotContain(MainManager.Instance.playerItems, i => ingredients.Contains(i));
        Assert.Contains("Executioner Mask", SaveDataManager.Instance.globalData.unlockedForgeRecipes);
        // The recipe is checked both in memory and in globalData.save loaded through the platform
        // handler, so it must be written out right after forging.
        Assert.Contains("Executioner Mask", MainManager.PlatformHandler.Load<SaveDataManager.GlobalData>("globalData.save", null).unlockedForgeRecipes);
        NoExceptions();
    }

    [Fact]
    public void UpgradingOnTheAnvilTakesTheGoldThenTheMythrilForTheChosenModifier()
    {
        // One Steel Helmet and three normal mythril, the amount a single upgrade uses, since the
        // end expects none left.
        var item = OpenForge(3, "Steel Helmet")[0];
        double gold = MainManager.Instance.GetCurrentGold();
        PutOnAnvil(item);
        Assert.Equal(ForgeManager.ForgeMode.upgrade, Forge.forgeMode);
        // hammerCost is read once the item is on the anvil and is expected to be a positive gold
        // price.
        int cost = Forge.hammerCost;
        Assert.True(cost > 0);

        Click(Forge.hammerButton);
        Assert.True(Forge.upgradePanel.activeSelf);
        Frames(60); // the cards flip in
        // Cancelling the card panel returns to the forge, yet the stroke's gold is gone and the
        // item is not upgraded: gold is charged at the stroke, and the upgrade waits for a choice.
        Click(Find<IconCancelForge>());
        Assert.True(Forge.forgePanel.activeSelf);
        Assert.Equal(gold - cost, MainManager.Instance.GetCurrentGold());
        Assert.Equal(0, item.forgeLevel);

        Click(Forge.hammerButton);
        Frames(60);
        Click(Find<ReforgeButton>());
        Frames(60);
        // Three charges so far: the cancelled stroke, the second stroke and the card reroll. With
        // a cost of 50, for example, the gold falls by 150.
        Assert.Equal(gold - 3 * cost, MainManager.Instance.GetCurrentGold());
        var card = Find<ModifierCard>();
        // Neither the right click nor the first left click applies the modifier. Only the second
        // left click upgrades the item.
        Click(card, UnityEngine.EventSystems.PointerEventData.InputButton.Right);
        Click(card);
        Frames(60);
        Assert.Equal(0, item.forgeLevel);
        Click(card);
        Until(() => Forge.forgePanel.activeSelf, what: "the upgrade did not end");

        Assert.Equal(1, item.forgeLevel);
        Assert.Single(item.statModifiers);
        Assert.Equal(0, MainManager.Instance.mythrilAmount["normal"]);
        // The same instance stays on the anvil, so an upgrade changes the item rather than
        // replacing it.
        Assert.Same(item, Forge.anvilItem.item);
        NoExceptions();
    }

    [Fact]
    public void ReforgingWithoutARecipeNeedsThreeItemsAndGivesARandomOneOfTheirKind()
    {
        // Two Steel Helmets and a Copper Helmet: one item type and no recipe.
        var items = OpenForge(0, "Steel Helmet", "Copper Helmet", "Steel Helmet");
        // Daily quests to forge items of either rarity the forge may give.
        var quests = QuestManager.Instance.currentQuests;
        // Indexes 0 and 1 are overwritten, so the quest list needs at least two entries. One
        // counts normal forging and the other good, covering either rarity of the result.
        quests[0] = new Quest(Quest.QuestType.Forging, "QUEST_INFO_FORGING") { targetQuantity = 5, targetName = "normal" };
        quests[1] = new Quest(Quest.QuestType.Forging, "QUEST_INFO_FORGING") { targetQuantity = 5, targetName = "good" };
        PlaceAsIngredient(items[0]);
        PlaceAsIngredient(items[1]);
        Click(Forge.hammerButton);
        Assert.Equal("FORGE_NOT_ENOUGH_INGREDIENTS", InfoMessageManager.Instance.LastMessageKey);
        // With two ingredients the hammer refuses, and all three items stay in the inventory.
        Assert.Equal(3, MainManager.Instance.playerItems.Count);

        // Placing the third ingredient, taking it out (a right click) and putting it back forges nothing.
        PlaceAsIngredient(items[2]);
        // A right click on the third ingredient slot empties it, and the next shift-click refills
        // that first free slot.
        Click(Forge.ingredientItem3.GetComponentInParent<TargetAreaUIItemForge>(), UnityEngine.EventSystems.PointerEventData.InputButton.Right);
        Assert.Null(Forge.ingredientItem3.item);
        PlaceAsIngredient(items[2]);
        // Placing and removing ingredients advances no quest. Only the finished forge adds one, to
        // one of the two quests.
        Assert.Equal(0, quests[0].currentQuantity + quests[1].currentQuantity);
        Click(Forge.hammerButton);
        Until(() => Forge.forgePanel.activeSelf, what: "the hammer animation did not end");
        Assert.Equal(1, quests[0].currentQuantity + quests[1].currentQuantity);

        // The three ingredients are consumed and one item replaces them; Assert.Single fails if
        // any of them remained.
        var made = Assert.Single(MainManager.Instance.playerItems);
        Assert.Same(made, Forge.anvilItem.item);
        Assert.Equal("Helmet", made.type);
        Assert.Contains(made.rarity, new[] { "normal", "good" });
        // A reforge without a recipe unlocks no recipe.
        Assert.Empty(SaveDataManager.Instance.globalData.unlockedForgeRecipes);
        NoExceptions();
    }

    [Fact]
    public void ThreeDifferentArtifactsShowNoPreviewOnTheAnvil()
    {
        // Their result is a random artifact, so none is shown in advance.
        var items = OpenForge(0, "Tesla Coil", "Ankh", "Hot Coal");
        foreach (var item in items) PlaceAsIngredient(item);
        Assert.Equal(ForgeManager.ForgeMode.reforge, Forge.forgeMode);
        // Three different artifacts still set reforge mode, but the anvil holds no item and its
        // image is fully transparent.
        Assert.Null(Forge.anvilItem.item);
        Assert.Equal(Color.clear, Forge.anvilItem.GetComponent<UnityEngine.UI.Image>().color);
        NoExceptions();
    }

    [Fact]
    public void ClickingAMythrilRefinesFourIntoOneOfTheNextRarityAndHoldingRepeatsItFaster()
    {
        // No items and 400 normal mythril. One click takes four normal and gives one good, so 400
        // becomes 396 and 0 becomes 1.
        OpenForge(400);
        var mythril = Forge.mythrilPanel.MythrilItemList.Single(m => m.rarity == "normal");
        Click(mythril);
        Assert.Equal(396, MainManager.Instance.mythrilAmount["normal"]);
        Assert.Equal(1, MainManager.Instance.mythrilAmount["good"]);

        // Held down: 59 repeats of one, then the 60th converts ten at once.
        var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        // Starting from 396 normal and 1 good: 59 single steps take 236 normal, and the step of
        // ten takes 40 more. That leaves 120 normal and 70 good.
        mythril.OnPointerDown(pointer);
        Until(() => MainManager.Instance.mythrilAmount["good"] >= 70, what: "holding did not repeat");
        mythril.OnPointerUp(pointer);
        Frames(60);
        // Read after release plus sixty frames, so no conversion may continue once the pointer is
        // up.
        Assert.Equal(70, MainManager.Instance.mythrilAmount["good"]);
        Assert.Equal(120, MainManager.Instance.mythrilAmount["normal"]);
        NoExceptions();
    }

    [Fact]
    public void TheRecipesAndTheHelpPagesOpenFromTheirIconsAndChangeNothing()
    {
        OpenForge(0);
        // The precondition: one recipe found before.
        SaveDataManager.Instance.globalData.unlockedForgeRecipes.Add("Executioner Mask");
        // Find includes inactive objects, so the panel is found before it is opened.
        var recipes = Find<RecipeInfoPanel>();
        Click(Find<IconRecipesForge>());
        Frames(2);
        Assert.True(recipes.gameObject.activeSelf);
        var entries = recipes.recipeEntryPanel.GetComponentsInChildren<ForgeRecipeEntry>();
        // One entry per recipe. The unlocked recipe is expected first and in colour, while the
        // next, still locked, is drawn black.
        Assert.Equal(DwarfDatabase.ForgeRecipeItems.Count, entries.Length);
        Assert.NotEqual(Color.black, entries[0].resultItem.spriteImage.color);
        Assert.Equal(Color.black, entries[1].resultItem.spriteImage.color);
        recipes.ButtonNext();
        Click(Find<IconRecipesForge>());
        // Paging and closing through the same icon must leave the unlocked recipes untouched.
        Until(() => !recipes.gameObject.activeSelf, what: "the recipes did not close");

        var help = Find<InstructionInfo>();
        Click(Find<HelpButtonForge>());
        Frames(2);
        // The help opens on the upgrade page. Prev goes to reforge, and two Next steps from there
        // reach disassemble.
        Assert.Equal(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "upgrade"), help.titleText.text);
        help.ButtonPrev();
        Assert.Equal(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "reforge"), help.titleText.text);
        help.ButtonNext();
        help.ButtonNext();
        Assert.Equal(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "disassemble"), help.titleText.text);
        help.ButtonOk();
        Until(() => !help.gameObject.activeSelf, what: "the help did not close");

        // Nothing changed: still the one recipe, and the forge back in idle mode.
        Assert.Equal(new[] { "Executioner Mask" }, SaveDataManager.Instance.globalData.unlockedForgeRecipes);
        Assert.Equal(ForgeManager.ForgeMode.idle, Forge.forgeMode);
        NoExceptions();
    }

    [Fact]
    public void AnArtifactIsUpgradedAtOnceAndAMythicArkenstoneOpensTheBlackMarket()
    {
        // A legendary Arkenstone with three legendary mythril.
        var arkenstone = OpenForge("legendary", 3, "Arkenstone")[0];
        PutOnAnvil(arkenstone);
        // Gold is set to exactly the hammer price, so a correct charge leaves zero.
        MainManager.Instance.SetGold(Forge.hammerCost); // the precondition: its price in gold
        Click(Forge.hammerButton);
        // An artifact upgrade needs no card choice; the hammer stroke alone finishes it.
        Until(() => Forge.forgePanel.activeSelf, what: "the hammer animation did not end");

        Assert.Equal(0, MainManager.Instance.GetCurrentGold());
        var made = Assert.Single(MainManager.Instance.playerItems);
        // The Arkenstone becomes a mythic of the same title, the only item in the inventory, and
        // it uses up the three mythril.
        Assert.Equal(("Arkenstone", "mythic"), (made.title, made.rarity));
        Assert.Same(made, Forge.anvilItem.item);
        Assert.Equal(0, MainManager.Instance.mythrilAmount["legendary"]);
        // This mode is what HubTests' black market test sets directly before entering the hub.
        Assert.Equal(MainManager.BlackMarketMode.Arkenstone, MainManager.Instance.blackMarketMode);
        NoExceptions();
    }

    [Fact]
    public void TheForgeRefusesWhenMythrilOrGoldIsShort()
    {
        var item = OpenForge(3, "Steel Helmet")[0];
        Click(Forge.mythrilPanel.MythrilItemList.Single(m => m.rarity == "normal"));
        // Three normal mythril is fewer than four, so a click converts nothing.
        Assert.Equal(3, MainManager.Instance.mythrilAmount["normal"]);
        Assert.Equal(0, MainManager.Instance.mythrilAmount["good"]);

        PutOnAnvil(item);
        int cost = Forge.hammerCost;
        // The preconditions of each case: the mythril, then the gold, one short.
        MainManager.Instance.mythrilAmount["normal"] = 2;
        MainManager.Instance.SetGold(cost);
        Click(Forge.hammerButton);
        Assert.Equal("FORGE_NOT_ENOUGH_INGREDIENTS", InfoMessageManager.Instance.LastMessageKey);
        MainManager.Instance.mythrilAmount["normal"] = 3;
        MainManager.Instance.SetGold(cost - 1);
        Click(Forge.hammerButton);
        Assert.Equal("FORGE_NOT_ENOUGH_GOLD", InfoMessageManager.Instance.LastMessageKey);
        Assert.Equal(cost - 1, MainManager.Instance.GetCurrentGold());
        Assert.False(Forge.upgradePanel.activeSelf);

        // Gold of 2*cost-1 pays the stroke, leaving cost-1, which is one short of the reroll. The
        // refused reroll takes nothing and upgrades nothing.
        MainManager.Instance.SetGold(2 * cost - 1);
        Click(Forge.hammerButton);
        Frames(60);
        Click(Find<ReforgeButton>());
        Frames(60);
        Assert.Equal(cost - 1, MainManager.Instance.GetCurrentGold());
        Assert.Equal(0, item.forgeLevel);
        // No modifier was chosen, so the three mythril remain.
        Assert.Equal(3, MainManager.Instance.mythrilAmount["normal"]);
        NoExceptions();
    }
}
