// Rune circle (jobs 39–48): opened from the clan selection, driven by clicks on its arms, slots,
// runes and buttons.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class RuneCircleTests : GameTest
{
    /// <summary>A player who has unlocked the runes hall and holds the given gems, with slot 1's clan at the given level, opens the rune circle of a slot's clan from the clan selection.</summary>
    void OpenRuneCircle(int gems, int level = 1, int slot = 1)
    {
        Boot();
        // The level is always set on slot 1's save, whichever slot is opened, so slot 1 stands for
        // a clan under way once level is above 1.
        SaveDataManager.Instance.GetGameData(1).level = level;
        // The hall unlock and gems go into global data before the title button is clicked, so the
        // clan selection and the circle read them when they load.
        SaveDataManager.Instance.globalData.unlockedHalls.Add("runes");
        SaveDataManager.Instance.globalData.gems = gems;
        Click(Find<ButtonStartTitle>());
        OpenRuneCircleOf(slot);
    }

    /// <summary>
    /// Waits for the clan selection, clicks the runes button on the banner of the given slot, and
    /// returns once the circle has replaced the selection.
    /// </summary>
    static void OpenRuneCircleOf(int slot)
    {
        Until(() => SceneLoaded("ClanScene"));
        Frames(2);
        Click(Banner(slot).GetComponentInChildren<ButtonRunesClan>());
        // Both conditions are needed: the circle's scene must be loaded and the clan scene gone,
        // so lookups cannot match objects of either scene while they overlap.
        Until(() => SceneLoaded("RuneCircleScene") && !SceneLoaded("ClanScene"));
        // Two extra frames let the new scene's objects settle before the first lookup.
        Frames(2);
    }

    /// <summary>The one active object of the circle's scene with component T that fits.</summary>
    static T Circle<T>(System.Func<T, bool> which) where T : Component => Object.FindObjectsOfType<T>().Single(which);

    /// <summary>
    /// Each arm is told apart by its property, and Circle's Single throws if no arm or more than
    /// one arm has it.
    /// </summary>
    static RuneArm Arm(RuneArmProperty property) => Circle<RuneArm>(a => a.property == property);

    [Fact]
    public void TheRuneCircleOpensFromTheClanSelectionShowsItsSummaryAndSavesOnClose()
    {
        // With 10 gems and a level-1 clan, one point on Stamina costs one gem, leaving the 9 that
        // is checked after saving.
        OpenRuneCircle(10);
        Assert.Equal("Block", Circle<RuneSlot>(s => s.id == 0).rune.title);
        Click(Arm(RuneArmProperty.Stamina));
        Click(Find<ButtonSummaryRunes>());
        // The popout is checked only after 30 frames.
        Frames(30);
        var summary = Find<SummaryPopout>();
        Assert.True(summary.gameObject.activeSelf);
        Assert.Contains("+1", summary.infoLeftText.text);

        Click(Find<BackButtonRunes>());
        Until(() => SceneLoaded("ClanScene") && !SceneLoaded("RuneCircleScene"));
        // These values are read from the save data after the circle is closed, which is what shows
        // that closing saves them.
        Assert.Equal(9, SaveDataManager.Instance.globalData.gems);
        Assert.Equal(1, SaveDataManager.Instance.GetSlotRuneData(1).runeArmInvestments[RuneArmProperty.Stamina]);
        NoExceptions();
    }

    [Fact]
    public void RunePointsAreSpentOnArmsSlotsAndAdvancedClassesWithGemsCoveringTheShortfall()
    {
        OpenRuneCircle(520);
        // 15 clicks on each of the two arms, plus one slot upgrade and the Paladin class, use up
        // all 520 points bought with the 520 gems, which leaves both gems and available points at
        // 0.
        for (int i = 0; i < 15; i++) { Click(Arm(RuneArmProperty.Stamina)); Click(Arm(RuneArmProperty.Wisdom)); }
        Click(Circle<RuneUpgradeButton>(b => b.id == 0));
        Click(Circle<AdvancedClassButton>(b => b.profession == Profession.Paladin));
        var manager = RuneCircleManager.Instance;
        Assert.Equal((0, 520, 520, 0), (manager.gems, manager.totalRunePoints, manager.investedRunePoints, manager.availableRunePoints));

        Click(Find<BackButtonRunes>());
        Until(() => SceneLoaded("ClanScene"));
        var saved = SaveDataManager.Instance.GetSlotRuneData(1);
        // The saved counts match the clicks: 15 per arm, 1 level on slot 0 and the Paladin class
        // unlocked.
        Assert.Equal((15, 15, 1, true), (saved.runeArmInvestments[RuneArmProperty.Stamina], saved.runeArmInvestments[RuneArmProperty.Wisdom],
            saved.investedRuneSlotPoints[0], saved.professionsUnlocked[Profession.Paladin]));
        NoExceptions();
    }

    [Fact]
    public void ANewClanRefundsPointsByRightClickAndResetsTheCircle()
    {
        OpenRuneCircle(6);
        var stamina = Arm(RuneArmProperty.Stamina);
        for (int i = 0; i < 3; i++) Click(stamina);
        // On a new clan a right click takes a point back out of the arm; the assertion shows the
        // clicks and the refund turning into 2 invested and 3 available points.
        Click(stamina, PointerEventData.InputButton.Right);
        Assert.Equal((2, 3), (stamina.GetInvestedPoints(), RuneCircleManager.Instance.availableRunePoints));
        Click(stamina);
        Assert.Equal((3, 0, 0), (stamina.GetInvestedPoints(), RuneCircleManager.Instance.availableRunePoints, RuneCircleManager.Instance.gems));

        Click(Find<ButtonResetRunes>());
        // Reset asks for confirmation first; it is only the ConfirmReset button that empties the
        // arm and restores all 6 available points.
        Click(Circle<UnityEngine.UI.Button>(b => b.name == "ConfirmReset"));
        Assert.Equal((0, 6), (stamina.GetInvestedPoints(), RuneCircleManager.Instance.availableRunePoints));
        NoExceptions();
    }

    [Fact]
    public void AClanUnderWayGetsNoRefundEvenAfterANewClansCircleAndNoUpgradeItsGemsCannotPay()
    {
        // Slot 2 is a new clan, while slot 1's clan is at level 2 and under way; slot 2's circle
        // is opened first so that state from it could leak into slot 1's circle.
        OpenRuneCircle(1, level: 2, slot: 2);
        Click(Find<BackButtonRunes>());
        OpenRuneCircleOf(1);
        var stamina = Arm(RuneArmProperty.Stamina);
        Click(stamina);
        // With 1 gem the first click buys the point and this second click is refused with the
        // not-enough-gems message.
        Click(stamina);
        Assert.Equal("INFO_MESSAGE_NOT_ENOUGH_GEMS", InfoMessageManager.Instance.LastMessageKey);
        // The right click on a clan under way leaves the point where it is, and the reset button
        // stays hidden.
        Click(stamina, PointerEventData.InputButton.Right);
        Assert.Equal((1, 0, 0), (stamina.GetInvestedPoints(), RuneCircleManager.Instance.availableRunePoints, RuneCircleManager.Instance.gems));
        Assert.False(Find<ButtonResetRunes>().gameObject.activeSelf);
        NoExceptions();
    }

    /// <summary>The icon of the selection panel showing the given rune (of the given profession, where it has variations).</summary>
    static SelectableRune Icon(string title, Profession? profession = null)
    {
        // One frame is waited first, so the selection panel opened by the preceding click is built
        // before its icons are searched.
        Frames(1);
        // With no profession given, a title that has variations matches several icons and Single
        // throws, so those runes are looked up with the profession named.
        return Circle<SelectableRune>(r => r.rune.title == title && (profession == null || r.rune.profession == profession));
    }

    [Fact]
    public void ARuneIsSocketedFromTheSelectionButAPlacedUniqueRuneOrASupportRuneOfAClanUnderWayIsNot()
    {
        OpenRuneCircle(0, level: 2);
        Click(Circle<RuneSlot>(s => s.id == 3));
        // Slot 3 holds a support rune; on a clan under way it cannot be swapped, and it still
        // shows Gold Rush at the end.
        Click(Icon("Plunder"));
        Assert.Equal("INFO_MESSAGE_SUPPORT_RUNE_CANNOT_CHANGE", InfoMessageManager.Instance.LastMessageKey);
        var slot = Circle<RuneSlot>(s => s.id == 6);
        Click(slot);
        Click(Icon("Protection"));
        // Protection is unique and already sits in another slot, so slot 6 keeps Vampiric.
        Assert.Equal("INFO_MESSAGE_UNIQUE_RUNE_ALREADY_PLACED", InfoMessageManager.Instance.LastMessageKey);
        Assert.Equal("Vampiric", slot.rune.title);

        Click(Icon("Solace: Freeze"));
        // The first click on a rune with variations opens its choices, and the second picks the
        // Profession.All one; this is what socketing takes.
        Click(Icon("Solace: Freeze", Profession.All));
        Assert.Equal(("Solace: Freeze", "Gold Rush"), (slot.rune.title, Circle<RuneSlot>(s => s.id == 3).rune.title));
        Click(Find<BackButtonRunes>());
        Until(() => SceneLoaded("ClanScene"));
        Assert.Equal("Solace: Freeze", SaveDataManager.Instance.GetSlotRuneData(1).activeRunes[6].title);
        NoExceptions();
    }

    [Fact]
    public void ARuneIsBoughtWithGemsOnlyWhenTheyCoverItsPrice()
    {
        OpenRuneCircle(39);
        Click(Circle<RuneSlot>(s => s.id == 0));
        // Frostborn is not owned, so choosing it opens the buy popout; confirming takes 30 of the
        // 39 gems and adds the rune to the clan's inventory.
        Click(Icon("Frostborn"));
        Assert.True(Find<BuyRunePopout>().gameObject.activeSelf);
        Find<BuyRunePopout>().ConfirmBuy();
        Assert.Equal(9, RuneCircleManager.Instance.gems);
        Assert.Contains(SaveDataManager.Instance.GetSlotRuneData(1).inventoryRunes, r => r.title == "Frostborn");
        Click(Icon("Iron Blood"));
        // The Knight variant of Iron Blood costs more than the 9 gems that are left, so it is
        // refused and the gems stay as they were.
        Click(Icon("Iron Blood", Profession.Knight));
        Assert.Equal("INFO_MESSAGE_NOT_ENOUGH_GEMS", InfoMessageManager.Instance.LastMessageKey);
        Assert.Equal(9, RuneCircleManager.Instance.gems);
        NoExceptions();
    }

    [Fact]
    public void ARuneFromTheInventoryIsSoldForThreeQuartersOfItsPriceUnlessItIsLocked()
    {
        OpenRuneCircle(30);
        Click(Circle<RuneSlot>(s => s.id == 0));
        Click(Icon("Frostborn"));
        Find<BuyRunePopout>().ConfirmBuy();
        Click(Find<RuneInventoryButton>());
        Frames(2);
        var slot = Find<UIRuneInventory>().uIRuneSlots[0];
        var target = slot.GetComponentInParent<TargetAreaUIRuneSlot>();
        Assert.Equal("Frostborn", slot.rune.title);

        // Clicking with Control held toggles the lock on an inventory rune, and the next click in
        // sell mode is then refused with no gems paid.
        Input.Press(KeyCode.LeftControl);
        Click(target);
        Input.Release(KeyCode.LeftControl);
        Click(Find<ButtonSellRunes>());
        Click(target);
        Assert.Equal((true, 0), (slot.rune.locked, RuneCircleManager.Instance.gems));
        Input.Press(KeyCode.LeftControl);
        Click(target);
        Input.Release(KeyCode.LeftControl);
        // Once unlocked, the rune sells for three quarters of 30, which is 22.5; the assertion
        // shows it rounded down to 22.
        Click(target);
        Assert.Null(slot.rune);
        Assert.Equal(22, RuneCircleManager.Instance.gems);
        Assert.DoesNotContain(RuneCircleManager.Instance.inventoryRunes, r => r.title == "Frostborn");
        NoExceptions();
    }

    /// <summary>Opens the circle of a player with gems for all of it, buys every arm point, slot level and class, and opens the loadout window that this unlocks, or that another clan unlocked before.</summary>
    void OpenLoadoutsOfAFullCircle(bool unlockedBefore = false)
    {
        // Gems equal to MAX_RUNE_POINTS are enough to buy every point.
        OpenRuneCircle(RuneCircleManager.MAX_RUNE_POINTS);
        if (unlockedBefore) SaveDataManager.Instance.globalData.unlockedFunctionalities.Add("loadouts");
        // The loop counts are 15 clicks per arm, 5 per slot upgrade button and one per advanced
        // class, enough to buy the whole circle.
        foreach (var arm in Object.FindObjectsOfType<RuneArm>()) for (int i = 0; i < 15; i++) Click(arm);
        foreach (var button in Object.FindObjectsOfType<RuneUpgradeButton>()) for (int i = 0; i < 5; i++) Click(button);
        foreach (var button in Object.FindObjectsOfType<AdvancedClassButton>()) Click(button);
        // 300 gems are left only when loadouts were not unlocked before, which shows that
        // unlocking them for the first time pays 300 gems.
        Assert.Equal((unlockedBefore ? 0 : 300, RuneCircleManager.MAX_RUNE_POINTS), (RuneCircleManager.Instance.gems, RuneCircleManager.Instance.investedRunePoints));
        Assert.True(Find<LoadoutVisibility>().gameObject.activeSelf);
        Click(Find<LoadoutVisibility>());
        Frames(2);
    }

    static SettingsButton LoadoutButton(string name) => Circle<SettingsButton>(b => b.buttonName == name);

    static RuneCircleLoadoutEntry[] Entries() => Object.FindObjectsOfType<RuneCircleLoadoutEntry>();

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AFullCircleIsSavedAsALoadoutUnderAValidName(bool unlockedByAnotherClan)
    {
        OpenLoadoutsOfAFullCircle(unlockedByAnotherClan);
        Click(LoadoutButton("SAVE_RUNE_CIRCLE_LOADOUT"));
        var popout = Find<SaveNamePopout>();
        // A name containing a slash is refused as a file name, and the popout stays open for
        // another try.
        popout.inputFieldRef.text = "a/b";
        Tap(KeyCode.Return);
        Assert.Equal("INFO_MESSAGE_FILENAME_INVALID", InfoMessageManager.Instance.LastMessageKey);
        popout.inputFieldRef.text = "Full";
        // Return is held down and one frame passes before the checks, by which time the loadout is
        // written as Full.save and shown as the only entry.
        Input.Press(KeyCode.Return);
        Frames(1);
        Assert.False(popout.gameObject.activeSelf);
        Assert.True(File.Exists(Path.Combine(DataFolder, "runeCircleLoadouts", "Full.save")));
        Assert.Equal("Full", Entries().Single().GetComponentInChildren<TMPro.TMP_Text>().text);
        NoExceptions();
    }

    [Fact]
    public void ALoadoutIsLoadedWithAReportOfTheRunesNoLongerOwnedAndIsDeleted()
    {
        OpenLoadoutsOfAFullCircle();
        var slot = Circle<RuneSlot>(s => s.id == 0);
        Click(slot);
        Click(Icon("Frostborn"));
        Find<BuyRunePopout>().ConfirmBuy();
        // Clicking the bought rune a second time sockets it into slot 0 before the loadout is
        // saved.
        Click(Icon("Frostborn"));
        Click(LoadoutButton("SAVE_RUNE_CIRCLE_LOADOUT"));
        Find<SaveNamePopout>().inputFieldRef.text = "A";
        Find<SaveNamePopout>().NewNameOK();
        Click(Find<RuneInventoryButton>());
        Click(Find<ButtonSellRunes>());
        Frames(2);
        // Selling Frostborn from the inventory leaves the copy in slot 0, so only the saved
        // loadout names a rune the clan no longer owns.
        Click(Find<UIRuneInventory>().uIRuneSlots[0].GetComponentInParent<TargetAreaUIRuneSlot>());
        Assert.Equal("Frostborn", slot.rune.title);

        Click(Entries().Single());
        Frames(30);
        // Loading puts the slot back to its Block default, lists Frostborn in the missing-runes
        // popout and closes the panel, while all invested points stay in place.
        Assert.Equal("Block", slot.rune.title);
        Assert.Contains("Frostborn", Find<MissingRunesPopout>().infoText.text);
        Assert.False(Find<LoadRuneCirclePanel>().gameObject.activeInHierarchy);
        Assert.Equal(RuneCircleManager.MAX_RUNE_POINTS, RuneCircleManager.Instance.investedRunePoints);

        Click(Find<LoadoutVisibility>());
        Frames(2);
        // A right click on an entry, confirmed, deletes its file, and the list then shows a single
        // placeholder entry with the localized no-data text.
        Click(Entries().Single(), PointerEventData.InputButton.Right);
        Find<ConfirmPopout>().Confirm();
        Frames(1);
        Assert.False(File.Exists(Path.Combine(DataFolder, "runeCircleLoadouts", "A.save")));
        Assert.Equal(LocalizationManager.Instance.GetLocalizedString("Main Menu", "NO_DATA_FOUND"), Entries().Single().GetComponentInChildren<TMPro.TMP_Text>().text);
        NoExceptions();
    }

    [Fact]
    public void ACircleExportedAsAStringIsImportedBackButAStringThatIsNoCircleIsRefused()
    {
        OpenLoadoutsOfAFullCircle();
        Click(LoadoutButton("EXPORT_RUNE_CIRCLE_LOADOUT"));
        var export = Find<ExportDataStringPopout>();
        export.CopyToClipboard();
        Assert.Equal(export.inputField.text, GUIUtility.systemCopyBuffer);
        // The exported string is Base64 of UTF-8 text that contains the rune titles, so Vampiric
        // from slot 6 can be read back out of it.
        Assert.Contains("Vampiric", System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(GUIUtility.systemCopyBuffer)));
        var slot = Circle<RuneSlot>(s => s.id == 6);
        Click(slot);
        Click(Icon("Solace: Freeze"));
        Click(Icon("Solace: Freeze", Profession.All));
        Assert.Equal("Solace: Freeze", slot.rune.title);

        Click(LoadoutButton("IMPORT_RUNE_CIRCLE_LOADOUT"));
        var import = Find<ImportDataStringPopout>();
        import.PasteFromClipboard();
        import.LoadFromString();
        // Importing the earlier string restores Vampiric both in the scene and in slot 1's save
        // data.
        Assert.Equal("Vampiric", slot.rune.title);
        Assert.Equal("Vampiric", SaveDataManager.Instance.GetSlotRuneData(1).activeRunes[6].title);
        Click(Find<LoadoutVisibility>());
        Frames(2);
        // The popout found earlier is used again after the panel is reopened, and a text that does
        // not decode to a circle is refused with the cannot-do-that message.
        Click(LoadoutButton("IMPORT_RUNE_CIRCLE_LOADOUT"));
        import.transferField.text = "no circle";
        import.LoadFromString();
        Assert.Equal("INFO_MESSAGE_CANNOT_DO_THAT", InfoMessageManager.Instance.LastMessageKey);
        NoExceptions();
    }
}
