// Inventory: the tutorial manager that leads the inventory steps (it switches itself off outside the
// tutorial) with its prompt panel, and the details popout's close button its arrow points at. Its
// arrows point at the Inventory's navigation panel.
using UnityEngine;

public static partial class Scenes
{
    static void BuildInventory_Tutorial()
    {
        var details = Built<DetailsScript>("DetailsPopout");
        var close = Make<IconCloseObject>("IconCloseDetails", details, ("objectToClose", (object)details.gameObject));
        var manager = Make<TutorialManagerInventory>("TutorialManager", SceneCanvas, ("sellButton", (object)Built<SellButton>("SellButton")),
            ("navigationPanel", (object)Built<NavigationPanel>("NavigationPanel")), ("inventoryDwarf", (object)Built<UIInventoryDwarf>("CharacterPanel")),
            ("inventory", (object)Built<UIInventory>("InventoryPanel")), ("detailsCloseButton", (object)close.transform));
        manager.tutorialPanel = TutorialPanel(manager);
    }
}
