// ForgeScene (an overlay on the EventScene): the forge manager with its anvil and three ingredient
// slots, the hammer, the upgrade panel with its three modifier cards, the mythril panel, the
// inventory grid, the carried item ("SelectedItem"), the recipe and help popouts, the popout
// that confirms disassembling a locked item, the navigation panel and the halls map.
using UnityEngine;
using UnityEngine.UI;
using Platforms.Ui;

public static partial class Scenes
{
    static void BuildForgeScene()
    {
        var canvas = View();
        var layer = Make<NavigationLayer>("Forge", canvas);
        Make<UIItemStorage>("SelectedItem", canvas);
        var forgePanel = Group("ForgePanel", layer);
        var upgradePanel = Group("UpgradePanel", layer, false);
        var animationPanel = Group("AnimationPanel", layer, false);

        // The four forge slots: a target area (the selectable the pointer hits) holding the slot.
        UIItemForge Slot(string name, bool ingredient) =>
            Make<UIItemForge>(name, Make<TargetAreaUIItemForge>(name + "Area", forgePanel), ("isIngredient", (object)ingredient));
        var anvil = Slot("AnvilItem", false);
        var ingredients = new[] { Slot("IngredientItem1", true), Slot("IngredientItem2", true), Slot("IngredientItem3", true) };

        var hammer = Make<HammerButtonForge>("HammerButtonForge", forgePanel);
        Engine.AddTo<UISymbol>(hammer.gameObject);
        var icons = new MythrilIconForge[3];
        for (int i = 0; i < 3; i++) icons[i] = Make<MythrilIconForge>("MythrilIconForge" + (i + 1), forgePanel, ("mythrilNumber", (object)i));
        var upgradeInfo = Make<UpgradeInfoPanel>("UpgradeInfoPanel", forgePanel);

        // The mythril panel lists one MythrilItem per rarity held; the same prefab shows the drops.
        var mythrilPrefab = Prefabs.Mythril();
        var mythrilPanel = Make<MythrilPanel>("MythrilPanel", forgePanel, ("mythrilPrefab", (object)mythrilPrefab));
        var dropPanel = Group("MythrilDropPanel", animationPanel);

        // The inventory grid: each slot is a target area holding its UIItemStorage.
        var slotPrefab = Engine.CreatePrefab("InventorySlot");
        Engine.AddTo<TargetAreaUIItemStorage>(slotPrefab);
        var slotItem = Engine.AddChild(slotPrefab, "Item");
        Engine.AddTo<UIItemStorage>(slotItem, ("borderImage", (object)Prefabs.Part<Image>(slotItem, "Border")), ("lockImageObject", (object)Engine.AddChild(slotItem, "Lock")));
        var inventory = Make<UIInventoryStorage>("UIInventoryStorage", layer, ("slotPrefab", (object)slotPrefab), ("_navigationLayer", (object)layer));
        inventory.slotPanel = Group("SlotPanel", inventory);

        // The upgrade panel: three cards (each with its gem and lock icons), reroll and cancel.
        var cards = new ModifierCard[3];
        for (int i = 0; i < 3; i++)
        {
            cards[i] = Make<ModifierCard>("ModifierCard" + (i + 1), upgradePanel);
            Make<UIBuy>("UIBuy", cards[i]);
            Make<IconGemForge>("IconGemForge", cards[i]);
            Make<IconLockForge>("IconLockForge", cards[i]);
        }
        Make<ReforgeButton>("ReforgeButton", upgradePanel, ("modCard1", (object)cards[0]), ("modCard2", (object)cards[1]), ("modCard3", (object)cards[2]));
        Make<IconCancelForge>("IconCancelForge", upgradePanel);

        // The recipe list and the help pages, opened by their icons.
        var entryPrefab = Engine.CreatePrefab("ForgeRecipeEntry");
        var entry = Engine.AddChild(entryPrefab, "Entry");
        object LootSlot(string field)
        {
            var slot = Engine.AddChild(entry, field);
            return (field, (object)Engine.AddTo<UILootItem>(slot, ("spriteImage", (object)Prefabs.Part<Image>(slot, "Sprite"))));
        }
        Engine.AddTo<ForgeRecipeEntry>(entry, LootSlot("resultItem"), LootSlot("ingredientItem1"), LootSlot("ingredientItem2"), LootSlot("ingredientItem3"));
        var recipes = Popout<RecipeInfoPanel>("RecipeInfoPanel", canvas, ("recipeEntryPrefab", (object)entryPrefab));
        recipes.recipeEntryPanel = Group("RecipeEntryPanel", recipes).gameObject;
        var help = Popout<InstructionInfo>("InstructionInfo", canvas);
        Make<IconRecipesForge>("IconRecipesForge", forgePanel, ("recipesPopout", (object)recipes.gameObject));
        Make<HelpButtonForge>("HelpButtonForge", forgePanel, ("helpPopout", (object)help.gameObject));
        Make<ButtonsForge>("ButtonsForge", canvas);
        var confirm = Make<ConfirmDisassemblePopout>("ConfirmDisassemblePopout", canvas);
        confirm.gameObject.SetActive(false);

        Make<ForgeManager>("ForgeManager", layer, ("_navigationLayer", (object)layer), ("anvilItem", (object)anvil),
            ("ingredientItem1", (object)ingredients[0]), ("ingredientItem2", (object)ingredients[1]), ("ingredientItem3", (object)ingredients[2]),
            ("upgradePanel", (object)upgradePanel.gameObject), ("animationPanel", (object)animationPanel.gameObject), ("forgePanel", (object)forgePanel.gameObject),
            ("mythrilPanel", (object)mythrilPanel), ("mythrilPrefab", (object)mythrilPrefab), ("mythrilDropPanel", (object)dropPanel.gameObject),
            ("uIInventoryStorage", (object)inventory), ("hammerButton", (object)hammer), ("mythrilIconForge1", (object)icons[0]),
            ("mythrilIconForge2", (object)icons[1]), ("mythrilIconForge3", (object)icons[2]), ("upgradeInfoPanel", (object)upgradeInfo),
            ("confirmDisassemblePopout", (object)confirm.gameObject));
        Navigation(canvas);
        Map(canvas);
    }
}
