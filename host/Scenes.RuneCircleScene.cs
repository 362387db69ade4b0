// RuneCircleScene: the rune circle (eight arms, 24 rune slots with their upgrade buttons, six
// advanced classes), the rune selection panel, the rune inventory, the loadout window with its
// popouts, the summary, buy and reset popouts, the scene's icon buttons, and the halls map (its key
// is ignored while the title is loaded under the clan selection).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>Slot id → (rune type, tier) of the slot: those of the rune RuneCircle lays into it by default.</summary>
    static readonly (RuneType type, int tier)[] RuneSlots =
    {
        (RuneType.Defensive, 1), (RuneType.Defensive, 2), (RuneType.Ultimate, 3), (RuneType.Support, 1), (RuneType.Ultimate, 2), (RuneType.Defensive, 3),
        (RuneType.Defensive, 3), (RuneType.Offensive, 3), (RuneType.Ultimate, 3), (RuneType.Ultimate, 2), (RuneType.Offensive, 3), (RuneType.Offensive, 3),
        (RuneType.Support, 1), (RuneType.Offensive, 2), (RuneType.Ultimate, 3), (RuneType.Offensive, 1), (RuneType.Support, 2), (RuneType.Offensive, 3),
        (RuneType.Offensive, 1), (RuneType.Support, 3), (RuneType.Defensive, 3), (RuneType.Defensive, 1), (RuneType.Support, 2), (RuneType.Defensive, 3),
    };

    /// <summary>The arm each group of three slots hangs on (slots 3k..3k+2 on arm k).</summary>
    static readonly RuneArmProperty[] RuneArms =
    {
        RuneArmProperty.Stamina, RuneArmProperty.Wisdom, RuneArmProperty.Strength, RuneArmProperty.Intelligence,
        RuneArmProperty.Dexterity, RuneArmProperty.Fortune, RuneArmProperty.Wealth, RuneArmProperty.Experience,
    };

    /// <summary>
    /// Each advanced class needs two arms, which are looked up in the dictionary built from
    /// RuneArms below, so every arm named here must also be listed in RuneArms or the lookup
    /// throws.
    /// </summary>
    static readonly (Profession profession, RuneArmProperty arm1, RuneArmProperty arm2)[] AdvancedClasses =
    {
        (Profession.Paladin, RuneArmProperty.Stamina, RuneArmProperty.Wisdom), (Profession.Warpriest, RuneArmProperty.Strength, RuneArmProperty.Wisdom),
        (Profession.Reaper, RuneArmProperty.Strength, RuneArmProperty.Intelligence), (Profession.Warlock, RuneArmProperty.Intelligence, RuneArmProperty.Dexterity),
        (Profession.Cannoneer, RuneArmProperty.Dexterity, RuneArmProperty.Fortune), (Profession.Beastmaster, RuneArmProperty.Stamina, RuneArmProperty.Strength),
    };

    /// <summary>
    /// Build finds this through reflection from the scene name. Objects are made before anything
    /// that takes them as a reference, because the references are passed when the component is
    /// created.
    /// </summary>
    static void BuildRuneCircleScene()
    {
        var canvas = View();
        Make<TooltipInfoRunes>("TooltipInfoRunes", canvas);
        var close = Make<IconGemClose>("IconGemClose", canvas);
        Make<UIRuneSlot>("SelectedRune", canvas);

        // Popouts, hidden until opened.
        var summary = Popout<SummaryPopout>("SummaryPopout", canvas);
        // Made before the selection panel so that it can be handed to it as buyRunePopout.
        var buyPopout = Popout<BuyRunePopout>("BuyRunePopout", canvas);
        var resetPopout = Popout<CanvasGroup>("ResetPopout", canvas);
        var help = Popout<CanvasGroup>("HelpPopout", canvas);
        // This popout gets no fade animation; it is only hidden here, and the loadout button holds
        // its GameObject.
        var unlockedInfo = Make<UnlockedInfoScript>("UnlockedInfoPopout", canvas);
        unlockedInfo.gameObject.SetActive(false);

        var inventoryPanel = Popout<CanvasGroup>("RunePanel", canvas);
        // The inventory sits inside RunePanel, so it shows and hides with that panel, which
        // ButtonsRunes and RuneInventoryButton toggle.
        var inventory = Make<UIRuneInventory>("UIRuneInventory", inventoryPanel, ("slotPrefab", (object)ItemSlotPrefab<TargetAreaUIRuneSlot, UIRuneSlot>("UIRuneSlot")));
        // Set after Make because the slot group is parented under the inventory itself.
        inventory.slotPanel = Group("Slots", inventory);

        var selection = Make<RuneSelectionPanel>("RuneSelectionPanel", canvas, ("runePrefab", (object)UiPrefab<SelectableRune>("SelectableRune")), ("buyRunePopout", (object)buyPopout));
        selection.runePanel = Group("Runes", selection);
        // The same close gem is shared with the loadout window.
        selection.gameObject.AddComponent<CloseableWindow>().iconGemClose = close;
        // The panel stays hidden until it is opened.
        selection.gameObject.SetActive(false);

        // The loadout button shows once the circle is complete and opens the loadout window: the
        // saved loadouts, the save/export/import buttons and their popouts.
        var loadoutButton = Make<LoadoutVisibility>("LoadoutButton", canvas, ("unlockedInfoPopout", (object)unlockedInfo.gameObject));
        var loadouts = Make<CloseableWindow>("LoadoutWindow", canvas, ("iconGemClose", (object)close));
        loadoutButton.gameObject.AddComponent<Button>().onClick.AddListener(() => loadouts.gameObject.SetActive(true));
        var missing = Popout<MissingRunesPopout>("MissingRunesPopout", canvas);
        var confirm = Popout<ConfirmPopout>("ConfirmPopout", canvas);
        // A loadout entry prefab with its text, background and delete button, from which
        // LoadRuneCirclePanel builds one row per saved loadout.
        var entryPrefab = Engine.CreatePrefab("RuneCircleLoadoutEntry");
        Engine.AddTo<RuneCircleLoadoutEntry>(entryPrefab, ("_entryText", (object)Prefabs.Part<TMPro.TextMeshPro>(entryPrefab, "Text")),
            ("_backgroundImage", (object)entryPrefab.AddComponent<Image>()), ("_deleteButton", (object)Prefabs.Part<Button>(entryPrefab, "DeleteButton")));
        var loadPanel = Make<LoadRuneCirclePanel>("LoadRuneCirclePanel", loadouts, ("runeCircleLoadoutEntryPrefab", (object)entryPrefab),
            ("closeableWindow", (object)loadouts), ("confirmPopoutRef", (object)confirm.gameObject), ("missingRunesPopoutRef", (object)missing));
        // Save and import both report back to the load panel, which is why it is made first.
        var saveName = Popout<SaveNamePopout>("SaveNamePopout", canvas, ("loadRuneCirclePanelRef", (object)loadPanel));
        // The listener makes every edit to the name field go to HandleStringInput.
        saveName.inputFieldRef.onValueChanged.AddListener(saveName.HandleStringInput);
        var export = Popout<ExportDataStringPopout>("ExportDataStringPopout", canvas);
        var import = Popout<ImportDataStringPopout>("ImportDataStringPopout", canvas, ("loadRuneCirclePanelRef", (object)loadPanel));
        // Each name serves as the object name and as the button's buttonName, and each button
        // opens the popout paired with it.
        foreach (var (name, popout) in new (string, Component)[] { ("SAVE_RUNE_CIRCLE_LOADOUT", saveName), ("EXPORT_RUNE_CIRCLE_LOADOUT", export), ("IMPORT_RUNE_CIRCLE_LOADOUT", import) })
            Make<SettingsButton>(name, loadouts, ("buttonName", (object)name), ("popoutWindow", (object)popout.gameObject));
        // The window is hidden only after its children are added, so it starts closed until the
        // loadout button's click opens it.
        loadouts.gameObject.SetActive(false);

        var sell = Make<ButtonSellRunes>("ButtonSellRunes", canvas);
        var circle = Make<RuneCircle>("RuneCircle", canvas, ("uIRuneInventory", (object)inventory), ("sellButton", (object)sell),
            ("runeSelectionPanel", (object)selection), ("loadoutVisibilityButton", (object)loadoutButton));
        // There is one RuneArm per RuneArms entry, keyed by property, so the slots and class
        // buttons can share the same arm objects.
        var arms = new System.Collections.Generic.Dictionary<RuneArmProperty, RuneArm>();
        foreach (var property in RuneArms)
            arms[property] = WithIcon(Make<RuneArm>("RuneArm" + property, circle, ("property", (object)property)));
        // For slot id, the arm is RuneArms[id / 3] and the required points are 5 × (id % 3 + 1),
        // which gives 5, 10 and 15 along each arm. For example, id 7 lies on arm 2 (Strength),
        // needs 10 points and is an Offensive tier 3 slot.
        for (int id = 0; id < RuneSlots.Length; id++)
        {
            var button = Make<RuneUpgradeButton>("RuneUpgradeButton" + id, circle, ("id", (object)id), ("runeType", (object)RuneSlots[id].type),
                ("tier", (object)RuneSlots[id].tier), ("requiredRunePoints", (object)(5 * (id % 3 + 1))), ("runeArm", (object)arms[RuneArms[id / 3]]));
            // Each upgrade button gets a child RuneSlot that shows the rune laid into it.
            button.runeSlot = Make<RuneSlot>("RuneSlot", button);
        }
        foreach (var (profession, arm1, arm2) in AdvancedClasses)
            WithIcon(Make<AdvancedClassButton>("AdvancedClassButton" + profession, circle, ("profession", (object)profession),
                ("runeArmReq1", (object)arms[arm1]), ("runeArmReq2", (object)arms[arm2])));

        // ButtonsRunes gets the GameObjects of the inventory, reset, help and summary panels.
        Make<ButtonsRunes>("ButtonsRunes", canvas, ("runePanel", (object)inventoryPanel.gameObject), ("resetPopout", (object)resetPopout.gameObject),
            ("helpPopout", (object)help.gameObject), ("summaryPopout", (object)summary.gameObject));
        Make<BackButtonRunes>("BackButtonRunes", canvas);
        Make<ButtonSummaryRunes>("ButtonSummaryRunes", canvas, ("popOutWindow", (object)summary.gameObject));
        Make<ButtonResetRunes>("ButtonResetRunes", canvas, ("popOutWindow", (object)resetPopout.gameObject));
        // Confirming inside the reset popout clears the whole circle through RuneCircle.ResetAll.
        Make<Button>("ConfirmReset", resetPopout).onClick.AddListener(circle.ResetAll);
        Make<RewiredConsts.RuneCircleScene.ButtonDowngrade>("ButtonDowngrade", canvas);
        Make<RuneInventoryButton>("RuneInventoryButton", canvas, ("runePanel", (object)inventoryPanel.gameObject));
        Map(canvas);
    }

    /// <summary>The up/downgrade icon the button reads as its first child.</summary>
    static T WithIcon<T>(T button) where T : Component
    {
        // The icon is made under the button and then moved to index 0, so it stays the first child
        // even if the button already has children.
        var icon = Make<Image>("UpgradeIcon", button);
        icon.transform.SetAsFirstSibling();
        // Returning the same button lets the call wrap Make inline.
        return button;
    }
}
