// Inventory (overlay on EventScene): the inventory grid, the clan's dwarf slots, the held item and
// dwarf, the details popout with its tabs and rename box, the confirmation popout, the tooltips,
// the sell/disassemble/lock buttons, the navigation panel and the halls map. The dwarf panel parts
// are shared with the TavernScene.
using UnityEngine;

public static partial class Scenes
{
    static void BuildInventory()
    {
        var canvas = View();
        var parts = DwarfPanelParts(canvas);
        Make<UIInventory>("InventoryPanel", canvas, ("slotPrefab", (object)ItemSlotPrefab<TargetAreaUIItem, UIItem>("ItemSlot")),
            ("slotPanel", (object)Group("Slots", canvas)));
        Make<UIInventoryDwarf>("CharacterPanel", canvas, ("slotPrefab", (object)DwarfSlotPrefab()), ("slotPanel", (object)Group("DwarfSlots", canvas)));
        var sell = Make<SellButton>("SellButton", canvas, ("tooltipInfo", (object)parts.info));
        Make<DisassembleButtonInventory>("DisassembleButton", canvas);
        Make<RewiredConsts.Inventory.LockButton>("LockButton", canvas);
        Make<InventoryManager>("InventoryManager", null, ("sellButton", (object)sell), ("confirmPopout", (object)parts.confirm));
        Make<UIEffectManager>("UIEffectManager", canvas, ("effectCanvas", (object)canvas));
        Navigation(canvas);
        Map(canvas);
    }

    /// <summary>What a scene with dwarf slots holds: the tooltips, the held item and dwarf, the details popout and the confirmation popout.</summary>
    internal static (TooltipInfo info, ConfirmPopout confirm) DwarfPanelParts(Canvas canvas)
    {
        Make<TooltipItem>("TooltipItem", canvas);
        Make<TooltipDwarf>("TooltipDwarf", canvas);
        Make<TooltipBaseStats>("TooltipBaseStats", canvas);
        var info = Make<TooltipInfo>("TooltipInfo", canvas);
        Make<UIItem>("SelectedItem", canvas);
        var held = Make<UIDwarf>("UIDwarf", Group("SelectedDwarf", canvas));
        // The held dwarf is a bare figure: no artifact row, equipment slots or level bar.
        Drop(held.artifact1, held.artifact2, held.dwarfExpText, held.BarExpBorder);
        (held.artifact1, held.artifact2, held.dwarfExpText, held.BarExpBorder) = (null, null, null, null);
        Engine.AddTo<DwarfItemBodyAnimation>(Engine.AddChild(held.gameObject, "Body"));
        DetailsPopout(canvas);
        var confirm = Make<ConfirmPopout>("ConfirmPopout", canvas);
        confirm.gameObject.SetActive(false);
        return (info, confirm);
    }

    /// <summary>The details popout (it hides itself in Start): portrait, equipment, the four tab panels with their buttons, and the rename box.</summary>
    static void DetailsPopout(Canvas canvas)
    {
        Transform overview = Group("Overview", canvas), abilities = Group("Abilities", canvas), passives = Group("Passives", canvas), effects = Group("StatusEffects", canvas);
        var portrait = Make<DetailsDwarfBase>("DetailsDwarf", overview);
        Engine.AddTo<DwarfItemBodyAnimation>(Engine.AddChild(portrait.gameObject, "Body"));
        object Item(string name, bool artifact = false) => Make<DetailsSingleItem>(name, overview, ("isArtifact", (object)artifact));
        var details = Make<DetailsScript>("DetailsPopout", canvas, ("detailsDwarf", (object)portrait),
            ("itemMainhand", Item("ItemMainhand")), ("itemOffhand", Item("ItemOffhand")), ("itemHelmet", Item("ItemHelmet")),
            ("itemShoulders", Item("ItemShoulders")), ("itemArtifact1", Item("ItemArtifact1", true)), ("itemArtifact2", Item("ItemArtifact2", true)),
            ("panelAutoAttack", (object)Make<PanelAutoAttack>("PanelAutoAttack", abilities)), ("panelUltimate", (object)Make<PanelUltimate>("PanelUltimate", abilities)),
            ("panelPassives", (object)Make<PanelPassives>("PanelPassives", passives)), ("panelStatusEffects", (object)Make<PanelStatusEffects>("PanelStatusEffects", effects)),
            ("overviewPanel", (object)overview.gameObject), ("abilitiesPanel", (object)abilities.gameObject), ("passivesPanel", (object)passives.gameObject),
            ("statusEffectsPanel", (object)effects.gameObject));
        foreach (var tab in new[] { overview, abilities, passives, effects })
        {
            tab.SetParent(details.transform, false);
            Make<DetailsNavigationButton>("Button" + tab.name, details, ("navigationButtonName", (object)tab.name));
        }
        Make<IconNavigateDwarves>("IconNextDwarf", details, ("symbolName", (object)"NextDwarfKey"));
        Make<IconNavigateDwarves>("IconPrevDwarf", details, ("symbolName", (object)"PrevDwarfKey"));
        Make<RenamePopout>("RenamePopout", details, ("detailsScript", (object)details)).gameObject.SetActive(false);
    }

    /// <summary>A dwarf slot as UIInventoryDwarf instantiates it: the slot with its figure, its four equipment slots and two artifact slots.</summary>
    internal static GameObject DwarfSlotPrefab()
    {
        var prefab = Engine.CreatePrefab("DwarfSlot");
        var slot = Engine.AddTo<UIDwarf>(prefab);
        Engine.AddTo<DwarfItemBodyAnimation>(Engine.AddChild(prefab, "Body"));
        ItemSlotDisplay Equipment(int n) => Engine.AddTo<ItemSlotDisplay>(Engine.AddChild(prefab, "ItemSlot" + n), ("_uiDwarf", (object)slot));
        UIArtifact Artifact(int n) => Engine.AddTo<UIArtifact>(Engine.AddChild(prefab, "Artifact" + n), ("dwarfSlot", (object)slot), ("slotID", (object)n));
        Drop(slot.itemSlot1, slot.itemSlot2, slot.itemSlot3, slot.itemSlot4, slot.artifact1, slot.artifact2);
        (slot.itemSlot1, slot.itemSlot2, slot.itemSlot3, slot.itemSlot4) = (Equipment(1), Equipment(2), Equipment(3), Equipment(4));
        (slot.artifact1, slot.artifact2) = (Artifact(1), Artifact(2));
        return prefab;
    }

    /// <summary>A slot as the item and rune grids instantiate it: the target area (T) with the item or rune (I) inside.</summary>
    internal static GameObject ItemSlotPrefab<T, I>(string name) where T : Component where I : Component
    {
        var prefab = Engine.CreatePrefab(name);
        Engine.AddTo<T>(prefab);
        Engine.AddTo<I>(Engine.AddChild(prefab, "Item"));
        return prefab;
    }

    /// <summary>Removes blank placeholders the host replaces with real parts (or with nothing).</summary>
    static void Drop(params Object[] placeholders)
    {
        foreach (var p in placeholders) Object.DestroyImmediate(p is Component c ? c.gameObject : p);
    }
}
