/*
 * Drives the inventory, storage, tavern and rune overlays through simulated clicks, drags, hovers
 * and key presses, then checks the resulting state in MainManager and in the UI. Most tests start
 * a new clan, run a precondition on that state, and then open an overlay through the hall
 * navigation. The static Overlay field holds the scene name that Get and All filter by, so lookups
 * only see the overlay's own components. Held reads the item on the "SelectedItem" cursor object,
 * and LastMessage reads the key of the last info message. Most tests end with NoExceptions.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class InventoryTests : GameTest
{
    /// <summary>
    /// Every assertion reads the game state through this singleton.
    /// </summary>
    static MainManager Main => MainManager.Instance;

    /// <summary>A new clan started from the title by clicks (as in StartTests); then the job's precondition; then the overlay opened as the hub's navigation does.</summary>
    void Open(NavigationOption option, string scene, Action precondition = null)
    {
        NewClan();
        precondition?.Invoke();
        Navigate(option, scene);
    }

    /// <summary>
    /// After the base clan start, lookups point at the hub scene "EventScene" until Navigate
    /// changes Overlay. The hover test relies on this to find UIManagerEventScene.
    /// </summary>
    void NewClan()
    {
        base.NewClan();
        Overlay = "EventScene";
    }

    /// <summary>
    /// Overlay is set before OpenHall, so any Get or All issued for the new hall already targets
    /// its scene.
    /// </summary>
    static void Navigate(NavigationOption option, string scene)
    {
        Overlay = scene;
        OpenHall(option, scene);
    }

    /// <summary>
    /// This is shared static state. NewClan and Navigate write it, and Get and All read it.
    /// </summary>
    static string Overlay;
    /// <summary>The component of the overlay scene (EventScene below it has its own tooltips and popouts).</summary>
    static T Get<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>(true).First(c => c.gameObject.scene.name == Overlay);
    /// <summary>
    /// Unlike Get, this lookup leaves out inactive objects, so only slots that are currently shown
    /// are returned.
    /// </summary>
    static T[] All<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.scene.name == Overlay).ToArray();

    /// <summary>
    /// Returns a rare copy of the named item.
    /// </summary>
    static Item Gear(string title) => ItemHelpers.Instance.GetItem(title, "rare");

    /// <summary>Precondition: items put into the inventory.</summary>
    static void Give(params Item[] items) => Main.playerItems.AddRange(items);

    /// <summary>
    /// Picks the slot whose child pointer receiver targets the given item. First throws if no shown
    /// slot holds it.
    /// </summary>
    static T Slot<T>(Item item) where T : Component
        => All<T>().First(s => s.GetComponentInChildren<Common.ITargetAreaPointerReceiver>().TargetItem() == item);
    static TargetAreaUIItem InventorySlot(Item item) => Slot<TargetAreaUIItem>(item);
    /// <summary>
    /// Any UIDwarf showing the dwarf with a negative id is skipped.
    /// </summary>
    static UIDwarf DwarfSlot(Dwarf dwarf) => All<UIDwarf>().First(u => u.dwarf == dwarf && u.id >= 0);

    /// <summary>
    /// The begin-drag, drop-on-target, end-drag order follows a real drag. The same event data
    /// object is passed to all three calls.
    /// </summary>
    static void Drag(Component from, Component to)
    {
        var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
        ExecuteEvents.Execute(from.gameObject, data, ExecuteEvents.beginDragHandler);
        ExecuteEvents.Execute(to.gameObject, data, ExecuteEvents.dropHandler);
        ExecuteEvents.Execute(from.gameObject, data, ExecuteEvents.endDragHandler);
    }

    /// <summary>
    /// Tests compare message keys, not displayed text.
    /// </summary>
    static string LastMessage => InfoMessageManager.Instance.LastMessageKey;
    /// <summary>
    /// A null item here means the hand is empty.
    /// </summary>
    static UIItem Held => GameObject.Find("SelectedItem").GetComponent<UIItem>();

    [Fact]
    public void GearAndArtifactsAreEquippedAndUnequippedAndAWrongProfessionIsRefused()
    {
        Item helmet = null, quiver = null, log = null;
        // The items are assigned inside the lambda because the precondition runs inside Open. The
        // captured locals are set by the time Open returns.
        Open(NavigationOption.Inventory, "Inventory", () => Give(helmet = Gear("Knight Helmet"), quiver = Gear("Quiver of the Sun Archer"), log = ArtifactDatabase.Instance.GetArtifact("Oaken Log", "normal")));
        var knight = Main.playerDwarfs[0];

        // Picking up the quiver and clicking the dwarf is refused, and the quiver stays in the
        // hand. The helmet, clicked the same way, is equipped and leaves the inventory.
        Click(InventorySlot(quiver));
        Click(DwarfSlot(knight));
        Assert.Equal("INFO_MESSAGE_WRONG_PROFESSION", LastMessage);
        Assert.Same(quiver, Held.item);

        Click(InventorySlot(helmet));
        Click(DwarfSlot(knight));
        Assert.Same(helmet, knight.items["Helmet"]);
        Assert.DoesNotContain(helmet, Main.playerItems);

        Drag(InventorySlot(log), DwarfSlot(knight).artifact1);
        Assert.Same(log, knight.items["Artifact1"]);

        // A left click on the helmet's slot and a right click on the artifact slot each take the
        // item off and return it to the inventory.
        Click(DwarfSlot(knight).itemSlot2);
        Click(DwarfSlot(knight).artifact1, PointerEventData.InputButton.Right);
        Assert.Null(knight.items["Helmet"]);
        Assert.Null(knight.items["Artifact1"]);
        Assert.Equal(Color.clear, DwarfSlot(knight).artifact1.GetComponent<UnityEngine.UI.Image>().color); // the emptied slot shows no icon
        Assert.Contains(helmet, Main.playerItems);
        Assert.Contains(log, Main.playerItems);
        NoExceptions();
    }

    [Fact]
    public void DraggingADwarfOntoAnotherSwapsTheirBattlePositions()
    {
        Open(NavigationOption.Inventory, "Inventory");
        Dwarf first = Main.playerDwarfs[0], second = Main.playerDwarfs[1];
        // The first two dwarves start at battle positions 0 and 1. After the drag they are
        // swapped, and the count of 2 shows that no dwarf was added or removed.
        Assert.Equal((0, 1), (first.Position, second.Position));

        Drag(DwarfSlot(first), DwarfSlot(second));

        Assert.Equal((1, 0), (first.Position, second.Position));
        Assert.Equal(2, Main.playerDwarfs.Count);
        NoExceptions();
    }

    [Fact]
    public void ItemsAreSoldWithTheSellCursorButALockedItemIsRefused()
    {
        Item helmet = null, locked = null;
        // The lock flag is set in the precondition, before the overlay opens.
        Open(NavigationOption.Inventory, "Inventory", () => { Give(helmet = Gear("Knight Helmet"), locked = Gear("Copper Helmet")); locked.locked = true; });
        double gold = Main.GetCurrentGold();

        // After the sell button, item clicks sell. Gold rises by exactly one sell value, that of
        // the helmet, and the locked helmet stays in the inventory.
        Click(Get<SellButton>());
        Click(InventorySlot(helmet));
        Click(InventorySlot(locked));

        Assert.Equal(gold + ItemHelpers.Instance.GetItemSellValue(helmet), Main.GetCurrentGold());
        Assert.DoesNotContain(helmet, Main.playerItems);
        Assert.Contains(locked, Main.playerItems);
        NoExceptions();
    }

    [Fact]
    public void AHeldItemIsDisassembledIntoMythril()
    {
        Item helmet = null;
        Open(NavigationOption.Inventory, "Inventory", () =>
        {
            Give(helmet = Gear("Knight Helmet"));
            SaveDataManager.Instance.globalData.unlockedHalls.Add("forge"); // the button shows once the forge hall is open
        });
        // Mythril is summed over all its kinds, so the drop can land in any of them.
        int mythril = Main.mythrilAmount.Values.Sum();

        Click(InventorySlot(helmet));
        Click(Get<DisassembleButtonInventory>());

        Assert.DoesNotContain(helmet, Main.playerItems);
        Assert.Null(Held.item);
        // The expected gain is the length of the drop list of a fresh rare Knight Helmet, which
        // means one mythril per list entry.
        Assert.Equal(mythril + ItemHelpers.Instance.GetMythrilDropList(Gear("Knight Helmet")).Count, Main.mythrilAmount.Values.Sum());
        NoExceptions();
    }

    [Fact]
    public void TheLockKeyWithAClickLocksAndUnlocksAnItem()
    {
        Item helmet = null;
        Open(NavigationOption.Inventory, "Inventory", () => Give(helmet = Gear("Knight Helmet")));
        // The key is read from the keybindings, so the test follows whatever the setting holds.
        var key = SaveDataManager.Instance.playerSettings.keybindings["LockKey"];

        // While the key is down, each click toggles the lock instead of picking the item up, so
        // the hand is still empty afterwards.
        Input.Press(key);
        Click(InventorySlot(helmet));
        Assert.True(helmet.locked);
        Click(InventorySlot(helmet));
        Assert.False(helmet.locked);
        Input.Release(key);
        Assert.Null(Held.item);
        NoExceptions();
    }

    [Fact]
    public void TheDetailsShowADwarfThatIsRenamedWithEnter()
    {
        Open(NavigationOption.Inventory, "Inventory");
        var dwarf = Main.playerDwarfs[0];
        // Get includes inactive objects, which is needed because the details panel starts hidden.
        var details = Get<DetailsScript>();
        Assert.False(details.gameObject.activeSelf);

        DwarfSlot(dwarf).ShowDetails();
        // Frames lets the panel's update run before its state is checked. The same holds after
        // each key press.
        Frames();
        Assert.True(details.gameObject.activeSelf);
        Assert.Equal(dwarf.name, details.dwarfNameTMP.text);
        // The next-dwarf key moves the details on to the second dwarf, which is the one renamed
        // below.
        Input.Press(SaveDataManager.Instance.playerSettings.keybindings["NextDwarfKey"]);
        Frames();
        Assert.Equal(Main.playerDwarfs[1].name, details.dwarfNameTMP.text);

        // The popout is found while it is still inactive.
        var rename = details.GetComponentInChildren<RenamePopout>(true);
        rename.gameObject.SetActive(true);
        Frames();
        rename.inputFieldRef.text = "Thorin";
        // Return confirms the typed name on the dwarf shown, and also closes the popout.
        Input.Press(KeyCode.Return);
        Frames();
        Assert.Equal("Thorin", Main.playerDwarfs[1].name);
        Assert.False(rename.gameObject.activeSelf);
        NoExceptions();
    }

    /// <summary>The popout's OK button: confirm, then close (no script closes it).</summary>
    static void Accept() { var popout = Get<ConfirmPopout>(); popout.Confirm(); popout.gameObject.SetActive(false); }

    [Fact]
    public void ARetiredDwarfReturnsItsGearAndSharesItsExperienceButTheLastOneStays()
    {
        Open(NavigationOption.Inventory, "Inventory", () => Main.playerDwarfs[1].GainExp(60)); // precondition: a seasoned dwarf
        Dwarf stays = Main.playerDwarfs[0], leaves = Main.playerDwarfs[1];
        // Only the equipped slots are collected, because empty ones hold null.
        var gear = leaves.items.Values.Where(i => i != null).ToList();
        int level = stays.level;

        Click(Get<SellButton>());
        // With the sell cursor, clicking a dwarf asks for confirmation. Accepting retires it,
        // returns its gear to the inventory and raises the remaining dwarf's level.
        Click(DwarfSlot(leaves));
        Accept();
        Assert.Equal(new[] { stays }, Main.playerDwarfs);
        Assert.All(gear, i => Assert.Contains(i, Main.playerItems));
        Assert.True(stays.level > level);

        // Retiring the last dwarf is refused with a message even after confirming, and the clan is
        // left unchanged.
        Click(DwarfSlot(stays));
        Accept();
        Assert.Equal("INFO_MESSAGE_CANNOT_MOVE_LAST_DWARF", LastMessage);
        Assert.Equal(new[] { stays }, Main.playerDwarfs);
        NoExceptions();
    }

    [Fact]
    public void APotionIsGivenOnConfirmationADeclinedOneReturnsToTheHandAndAGivenOneNeverComesBack()
    {
        Item first = null, second = null;
        Open(NavigationOption.Inventory, "Inventory", () => Give(first = ArtifactDatabase.Instance.GetConsumable("Potion of Growth"), second = ArtifactDatabase.Instance.GetConsumable("Potion of Growth")));
        // The popout is fetched once and reused for every prompt below.
        var popout = Get<ConfirmPopout>();
        var dwarf = DwarfSlot(Main.playerDwarfs[0]);

        Click(InventorySlot(first));
        Click(dwarf);
        Assert.True(popout.gameObject.activeSelf);
        // Declining and hiding are done by hand, like in Accept, and the potion goes back to the
        // hand.
        popout.Decline();
        popout.gameObject.SetActive(false);
        Assert.Same(first, Held.item);

        Click(dwarf);
        Accept();
        Assert.Null(Held.item);
        Assert.DoesNotContain(first, Main.playerItems);
        // potionStats counts, by name, the potions the dwarf has taken.
        Assert.Equal(1, Main.playerDwarfs[0].potionStats["Potion of Growth"]);
        // With the sell cursor, a dwarf click goes through the popout again. Declining it leaves
        // the hand empty, and the untouched second potion stays in the inventory.
        Click(Get<SellButton>());
        Click(dwarf);
        popout.Decline();
        Assert.Null(Held.item);
        Assert.Contains(second, Main.playerItems);
        NoExceptions();
    }

    /// <summary>
    /// Sends a pointer-enter or pointer-exit event with default event data.
    /// </summary>
    static void Hover(Component target, bool enter = true)
    {
        var data = new PointerEventData(EventSystem.current);
        if (enter) ExecuteEvents.Execute(target.gameObject, data, ExecuteEvents.pointerEnterHandler);
        else ExecuteEvents.Execute(target.gameObject, data, ExecuteEvents.pointerExitHandler);
    }
    /// <summary>
    /// Matches the child text by object name, including inactive children.
    /// </summary>
    static string Text(Component tooltip, string part) => tooltip.gameObject.GetComponentsInChildren<TMPro.TMP_Text>(true).First(t => t.name == part).text;

    [Fact]
    public void HoveringAnEnemyAnItemADwarfOrARuneShowsItsTooltip()
    {
        // Here the test stays in the hub scene, because the battle deck with the enemies lives
        // there.
        NewClan();
        var ui = Get<UIManagerEventScene>();
        OpenBattleDeck(ui);
        // The wait lasts until a card can be picked and some enemy slot holds a dwarf. The string
        // is the failure message.
        Until(() => ui.rerollButton.CanPickCard() && All<UIEnemy>().Any(e => e.dwarf != null), what: "no battle card was dealt");
        var enemy = All<UIEnemy>().First(e => e.dwarf != null);
        Hover(enemy);
        // Tooltips are taken from FindableManager, not through the Overlay filter.
        var enemyTip = FindableManager.Singleton.GetFindable<TooltipEnemy>();
        Assert.True(enemyTip.gameObject.activeSelf);
        // The expected line is built from the same stat lookup, so it checks the
        // "Stamina:<indent=140>" format and value.
        Assert.Contains("Stamina:<indent=140>" + DwarfHelpers.Instance.GetTotalStats(enemy.dwarf, false, true)[MainStat.Stamina], Text(enemyTip, "TooltipText"));

        Item helmet = Gear("Knight Helmet");
        Give(helmet);
        // The clan from the battle part is reused. The helmet is given before the overlay opens so
        // that it gets a slot.
        Navigate(NavigationOption.Inventory, "Inventory");
        var dwarf = Main.playerDwarfs[0];
        TooltipItem itemTip = FindableManager.Singleton.GetFindable<TooltipItem>();
        TooltipDwarf dwarfTip = FindableManager.Singleton.GetFindable<TooltipDwarf>();

        Hover(InventorySlot(helmet));
        Assert.True(itemTip.gameObject.activeSelf);
        Assert.Contains("Knight Helmet", Text(itemTip, "TooltipTitle"));
        // The sell value appears after ": " in its display form.
        Assert.Contains(": " + UIHelpers.NumberToDisplayString(ItemHelpers.Instance.GetItemSellValue(helmet)), Text(itemTip, "TooltipText"));
        Hover(InventorySlot(helmet), false);
        Assert.False(itemTip.gameObject.activeSelf);

        Hover(DwarfSlot(dwarf));
        Assert.True(dwarfTip.gameObject.activeSelf);
        Assert.Contains(dwarf.name, Text(dwarfTip, "TooltipTitle"));
        Assert.Contains("Stamina:<indent=140>" + DwarfHelpers.Instance.GetTotalStats(dwarf, false, true)[MainStat.Stamina], Text(dwarfTip, "TooltipText"));

        Navigate(NavigationOption.Runes, "RuneCircleScene");
        // Slot id 0 is expected to hold a rune, and its tooltip shows the title and "Tier N -
        // type".
        var slot = All<RuneSlot>().First(r => r.id == 0);
        Hover(slot);
        var runeTip = FindableManager.Singleton.GetFindable<TooltipInfoRunes>();
        Assert.True(runeTip.gameObject.activeSelf);
        Assert.Contains(slot.rune.title, Text(runeTip, "TooltipTitle"));
        Assert.Contains("Tier " + slot.rune.tier + " - " + slot.rune.runeType, Text(runeTip, "TooltipText"));
        NoExceptions();
    }

    static UIStorage Storage => GameObject.Find("StoragePanel").GetComponent<UIStorage>();
    /// <summary>
    /// Indexes the storage slots built for the current page.
    /// </summary>
    static TargetAreaUIStorageSlot StorageSlot(int index) => Storage.InstantiatedSelectables[index];

    [Fact]
    public void ItemsMoveBetweenInventoryAndStorageWhichPagesAndSorts()
    {
        Item plain = null, epic = null;
        // Normal and epic copies are used so that the rarity sort below has something to reorder.
        Open(NavigationOption.Storage, "StorageScene", () => Give(plain = ItemHelpers.Instance.GetItem("Knight Helmet", "normal"), epic = ItemHelpers.Instance.GetItem("Copper Helmet", "epic")));
        var storage = Storage;
        var shift = SaveDataManager.Instance.playerSettings.keybindings["PlaceStorageKey"];

        Click(Slot<TargetAreaUIItemStorage>(plain));
        // Item, then slot 5, places the plain helmet at position 5. Shift with a right click
        // stores the epic one at position 0.
        Click(StorageSlot(5));
        Input.Press(shift);
        Click(Slot<TargetAreaUIItemStorage>(epic), PointerEventData.InputButton.Right);
        Input.Release(shift);
        Assert.Equal(new[] { plain, epic }, Main.storageItems);
        Assert.Empty(Main.playerItems);
        Assert.Equal((5, 0), (plain.InventoryPosition, epic.InventoryPosition));

        // Sorting by rarity moves the epic helmet to 0 and the plain one to 1.
        Click(Get<SortButtonRarityStorage>());
        Assert.Equal((0, 1), (epic.InventoryPosition, plain.InventoryPosition));

        // The second page starts at slot id 20, and all of its slots are empty, because both items
        // sit at 0 and 1.
        storage.NextStoragePage();
        Assert.Equal(20, storage.uIStorageSlots[0].id);
        Assert.All(storage.uIStorageSlots, s => Assert.Null(s.item));
        storage.PrevStoragePage();
        Input.Press(shift);
        // Shift with a right click on slot 1, which holds the plain helmet after the sort, moves
        // it back to the inventory.
        Click(StorageSlot(1), PointerEventData.InputButton.Right);
        Input.Release(shift);
        Assert.Equal(new[] { plain }, Main.playerItems);
        Assert.Equal(new[] { epic }, Main.storageItems);
        NoExceptions();
    }

    [Fact]
    public void ThreeIdenticalStoredItemsCombineIntoOneOfTheNextRarity()
    {
        // Four identical normal helmets: combining uses three of them for one good copy, so a good
        // and a normal helmet remain, which fill two slots.
        Open(NavigationOption.Storage, "StorageScene", () => Main.storageItems.AddRange(Enumerable.Range(0, 4).Select(_ => ItemHelpers.Instance.GetItem("Knight Helmet", "normal")))); // precondition: stored items

        Click(Get<IconCombineStorage>());

        Assert.Equal(new[] { "good", "normal" }, Main.storageItems.Select(i => i.rarity).OrderBy(r => r));
        Assert.All(Main.storageItems, i => Assert.Equal("Knight Helmet", i.title));
        Assert.Equal(2, Storage.uIStorageSlots.Count(s => s.item != null));
        NoExceptions();
    }

    [Fact]
    public void AnItemPutIntoTheInheritanceSlotIsSavedWithTheRuneCircleUpToItsTier()
    {
        Item good = null, rare = null;
        Open(NavigationOption.Storage, "StorageScene", () =>
        {
            Give(good = ItemHelpers.Instance.GetItem("Knight Helmet", "good"), rare = ItemHelpers.Instance.GetItem("Copper Helmet", "rare"));
            var circle = RuneCircleManager.Instance; // precondition: the Inheritance rune in the circle with one point
            // A tier 3 rune is used, together with the one point invested below.
            circle.activeRunes[0] = RuneDatabase.Instance.GetRune("Inheritance", RuneType.Support, 3);
            circle.investedRuneSlotPoints[0] = 1;
            // The clan stats are refreshed so that the rune's effect is active before the scene
            // opens.
            circle.UpdateClanStats();
        });

        Click(Slot<TargetAreaUIItemStorage>(rare));
        Click(StorageSlot(0));
        // Storage slot 0 acts as the inheritance slot here. The rare helmet is refused with a
        // message, and the good one is accepted.
        Assert.Equal("INFO_MESSAGE_CANNOT_INHERIT_ITEM", LastMessage);
        Click(Slot<TargetAreaUIItemStorage>(good));
        Click(StorageSlot(0));

        Assert.Contains(good, Main.storageItems);
        // Reloading rune circle 1 shows that the item was saved with it.
        SaveDataManager.Instance.LoadRuneCircleFromID(1);
        Assert.Equal(("Knight Helmet", "good"), (RuneCircleManager.Instance.inheritanceItem.title, RuneCircleManager.Instance.inheritanceItem.rarity));
        NoExceptions();
    }

    /// <summary>
    /// Slots default to the tavern panel, and "CharacterPanel" gives the clan side.
    /// </summary>
    static UIDwarf TavernSlot(int index, string panel = "TavernPanel") => GameObject.Find(panel).GetComponent<UIInventoryDwarf>().uIDwarfs[index];

    [Fact]
    public void DwarvesMoveBetweenClanAndTavernButTheLastClanDwarfStays()
    {
        Open(NavigationOption.Tavern, "TavernScene");
        Dwarf first = Main.playerDwarfs[0], last = Main.playerDwarfs[1];

        Drag(DwarfSlot(first), TavernSlot(0));
        Assert.Equal(new[] { first }, Main.tavernDwarfs);
        Assert.Equal(new[] { last }, Main.playerDwarfs);

        var slot = DwarfSlot(last);
        // Moving the last clan dwarf is refused, and its slot still shows it.
        Drag(slot, TavernSlot(1));
        Assert.Equal("INFO_MESSAGE_CANNOT_MOVE_LAST_DWARF", LastMessage);
        Assert.Same(last, slot.dwarf);
        Assert.Equal(new[] { last }, Main.playerDwarfs);

        // A tavern dwarf dropped on clan slot 2 joins the clan after the remaining dwarf.
        Drag(TavernSlot(0), TavernSlot(2, "CharacterPanel"));
        Assert.Equal(new[] { last, first }, Main.playerDwarfs);
        Assert.Empty(Main.tavernDwarfs);
        NoExceptions();
    }

    [Fact]
    public void BeerLevelsADwarfUpOneLevelPerClickWhileItLasts()
    {
        Open(NavigationOption.Tavern, "TavernScene", () => Main.beerExp = 7); // precondition: beer earned in battles
        var dwarf = Main.playerDwarfs[0];

        // With 7 beer, one left click raises the dwarf one level to 2 and leaves 2 beer, so that
        // level cost 5. The next click, a right click, is refused.
        Click(GameObject.Find("ButtonExpBeer1").GetComponent<ButtonExpBeerTavern>());
        Click(DwarfSlot(dwarf));
        Assert.Equal(2, (int)dwarf.level);
        Assert.Equal(2, (int)Main.beerExp);

        Click(DwarfSlot(dwarf), PointerEventData.InputButton.Right);
        Assert.Equal("INFO_MESSAGE_NOT_ENOUGH_BEER", LastMessage);
        Assert.Equal(2, (int)dwarf.level);
        NoExceptions();
    }

    [Fact]
    public void ADwarfRetiredInTheTavernTurnsItsExperienceIntoBeer()
    {
        Open(NavigationOption.Tavern, "TavernScene", () => Main.playerDwarfs[1].GainExp(60)); // precondition: a seasoned dwarf
        var leaves = Main.playerDwarfs[1];
        // The expected beer is the current amount plus the dwarf's total experience scaled by
        // RETIREMENT_EXP_PERC.
        int beer = Main.beerExp + DwarfHelpers.Instance.GetTotalExpOfDwarf(leaves, MainManager.RETIREMENT_EXP_PERC);
        var gear = leaves.items.Values.Where(i => i != null).ToList();

        // Retire mode, a dwarf click and confirmation: the dwarf leaves, the beer grows and its
        // gear returns.
        Click(Get<ButtonRetireTavern>());
        Click(DwarfSlot(leaves));
        Accept();

        Assert.DoesNotContain(leaves, Main.playerDwarfs);
        Assert.Equal(beer, (int)Main.beerExp);
        Assert.All(gear, i => Assert.Contains(i, Main.playerItems));
        NoExceptions();
    }
}
