// TavernScene (overlay on EventScene): the clan's dwarf slots and the tavern reserve's, with the
// dwarf panel parts of the Inventory (held dwarf, details, confirmation, tooltips), the beer and
// retire buttons, the beer counter, the navigation panel and the halls map.
using UnityEngine;

public static partial class Scenes
{
    static void BuildTavernScene()
    {
        var canvas = View();
        var parts = DwarfPanelParts(canvas);
        Make<UIInventoryDwarf>("CharacterPanel", canvas, ("slotPrefab", (object)DwarfSlotPrefab()), ("slotPanel", (object)Group("ClanSlots", canvas)));
        Make<UIInventoryTavernDwarf>("TavernPanel", canvas, ("slotPrefab", (object)DwarfSlotPrefab()), ("slotPanel", (object)Group("TavernSlots", canvas)));
        var retire = Make<ButtonRetireTavern>("ButtonRetireTavern", canvas);
        var beer1 = Make<ButtonExpBeerTavern>("ButtonExpBeer1", canvas, ("beerExp", (object)1));
        var beer10 = Make<ButtonExpBeerTavern>("ButtonExpBeer10", canvas, ("beerExp", (object)10));
        Make<BeerExpDisplay>("BeerExpDisplay", canvas, ("infoTooltip", (object)parts.info));
        Make<TavernManager>("TavernManager", null, ("sellButton", (object)retire), ("beerButton1", (object)beer1), ("beerButton10", (object)beer10),
            ("confirmPopout", (object)parts.confirm));
        Navigation(canvas);
        Map(canvas);
    }
}
