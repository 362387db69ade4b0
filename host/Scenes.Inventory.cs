// Inventory (overlay on EventScene): the inventory grid, the clan's dwarf slots, the held item and
// dwarf, the details popout with its tabs and rename box, the confirmation popout, the tooltips and
// the sell/disassemble/lock buttons. The dwarf panel parts are shared with the TavernScene.
using UnityEngine;

public static partial class Scenes
{
    static void BuildInventory()
    {
        var canvas = View();
        var parts = DwarfPanelParts(canvas);
        var inventory = Make<UIInventory>("InventoryPanel", canvas, ("slotPrefab", (object)ItemSlotPrefab<TargetAreaUIItem, UIItem>("ItemSlot")),
            ("slotPanel", (object)Group("Slots", canvas)));
        var characters = Make<UIInventoryDwarf>("CharacterPanel", canvas, ("slotPrefab", (object)DwarfSlotPrefab()), ("slotPanel", (object)Group("DwarfSlots", canvas)));
        var sell = Make<SellButton>("SellButton", canvas, ("tooltipInfo", (object)parts.info));
        Make<DisassembleButtonInventory>("DisassembleButton", canvas);
        Make<RewiredConsts.Inventory.LockButton>("LockButton", canvas);
        Make<InventoryManager>("InventoryManager", null, ("sellButton", (object)sell), ("confirmPopout", (object)parts.confirm));
        Make<UIEffectManager>("UIEffectManager", canvas, ("effectCanvas", (object)canvas));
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
        held.artifact1 = held.artifact2 = null;
        held.dwarfExpText = null;
        held.BarExpBorder = null;
        Engine.AddTo<DwarfItemBodyAnimation>(Engine.AddChild(held.gameObject, "Body"));
        DetailsPopout(canvas);
        var confirm = Make<ConfirmPopout>("ConfirmPopout", canvas);
        confirm.gameObject.SetActive(false);
        return (info, confirm);
    }

    /// <summary>The details popout (it hides itself in Start): portrait, equipment, the four tab panels with their buttons, and the rename box.</summary>
    static DetailsScript DetailsPopout(Canvas canvas)
    {
        var details = Make<DetailsScript>("DetailsPopout", canvas);
        var overview = Group("Overview", details);
        var portrait = Make<DetailsDwarfBase>("DetailsDwarf", overview);
        Engine.AddTo<DwarfItemBodyAnimation>(Engine.AddChild(portrait.gameObject, "Body"));
        details.detailsDwarf = portrait;
        details.itemMainhand = Make<DetailsSingleItem>("ItemMainhand", overview);
        details.itemOffhand = Make<DetailsSingleItem>("ItemOffhand", overview);
        details.itemHelmet = Make<DetailsSingleItem>("ItemHelmet", overview);
        details.itemShoulders = Make<DetailsSingleItem>("ItemShoulders", overview);
        details.itemArtifact1 = Make<DetailsSingleItem>("ItemArtifact1", overview, ("isArtifact", (object)true));
        details.itemArtifact2 = Make<DetailsSingleItem>("ItemArtifact2", overview, ("isArtifact", (object)true));
        details.overviewPanel = overview.gameObject;
        details.abilitiesPanel = Group("Abilities", details).gameObject;
        details.panelAutoAttack = Make<PanelAutoAttack>("PanelAutoAttack", details.abilitiesPanel.transform);
        details.panelUltimate = Make<PanelUltimate>("PanelUltimate", details.abilitiesPanel.transform);
        details.passivesPanel = Group("Passives", details).gameObject;
        details.panelPassives = Make<PanelPassives>("PanelPassives", details.passivesPanel.transform);
        details.statusEffectsPanel = Group("StatusEffects", details).gameObject;
        details.panelStatusEffects = Make<PanelStatusEffects>("PanelStatusEffects", details.statusEffectsPanel.transform);
        foreach (var tab in new[] { "Overview", "Abilities", "Passives", "StatusEffects" })
            Make<DetailsNavigationButton>("Button" + tab, details, ("navigationButtonName", (object)tab));
        Make<IconNavigateDwarves>("IconNextDwarf", details, ("symbolName", (object)"NextDwarfKey"));
        Make<IconNavigateDwarves>("IconPrevDwarf", details, ("symbolName", (object)"PrevDwarfKey"));
        var rename = Make<RenamePopout>("RenamePopout", details, ("detailsScript", (object)details));
        rename.gameObject.SetActive(false);
        return details;
    }

    /// <summary>A dwarf slot as UIInventoryDwarf instantiates it: the slot with its figure, its four equipment slots and two artifact slots.</summary>
    internal static GameObject DwarfSlotPrefab()
    {
        var prefab = Engine.CreatePrefab("DwarfSlot");
        var slot = Engine.AddTo<UIDwarf>(prefab);
        Engine.AddTo<DwarfItemBodyAnimation>(Engine.AddChild(prefab, "Body"));
        ItemSlotDisplay Equipment(int n) => Engine.AddTo<ItemSlotDisplay>(Engine.AddChild(prefab, "ItemSlot" + n), ("_uiDwarf", (object)slot));
        UIArtifact Artifact(int n) => Engine.AddTo<UIArtifact>(Engine.AddChild(prefab, "Artifact" + n), ("dwarfSlot", (object)slot), ("slotID", (object)n));
        (slot.itemSlot1, slot.itemSlot2, slot.itemSlot3, slot.itemSlot4) = (Equipment(1), Equipment(2), Equipment(3), Equipment(4));
        (slot.artifact1, slot.artifact2) = (Artifact(1), Artifact(2));
        return prefab;
    }

    /// <summary>An item slot as the grids instantiate it: the target area (T) with the item (I) inside.</summary>
    internal static GameObject ItemSlotPrefab<T, I>(string name) where T : Component where I : Component
    {
        var prefab = Engine.CreatePrefab(name);
        Engine.AddTo<T>(prefab);
        Engine.AddTo<I>(Engine.AddChild(prefab, "Item"));
        return prefab;
    }
}
