/*
 * Battle tests that drive the game mostly through its own buttons and managers: starting battles
 * from cards, the outcome of a win, a loss or a retreat, the speed and charge controls, debuffs,
 * ultimates, battle runes, view options, raids, tavern brawls and eternal waves. Setup writes
 * straight into the MainManager and SaveDataManager singletons: Train raises stats, GoToWar fills
 * MainManager.enemyOrcs and calls StartBattle, and Unbeatable is passed to it to shape each orc.
 * AtWar, AtTheRaids and InTheTavern build the starting state that several tests share. Most tests
 * wait on scene loads or counts through Until, then check the singletons' fields and end with
 * NoExceptions.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class BattleTests : GameTest
{
    /// <summary>Every clan dwarf's main stats raised by the given amount.</summary>
    static void Train(int by)
    {
        // The keys are copied with ToList before the loop, so values are rewritten while a
        // separate list is enumerated rather than the live key collection. For example, Train(200)
        // turns a stat of 10 into 210 for every player dwarf.
        foreach (var d in MainManager.Instance.playerDwarfs)
            foreach (var k in d.stats.Keys.ToList()) d.stats[k] += by;
    }

    /// <summary>A battle chosen as ButtonCreator.ButtonClick chooses it (n orcs of the given level, shaped if asked), then started.</summary>
    static void GoToWar(int orcs, int level, System.Action<Dwarf> shape = null)
    {
        var m = MainManager.Instance;
        // Earlier enemies are cleared first; otherwise the new orcs would be added to them, and
        // tests that count kills or alive orcs would see more than `orcs`.
        m.ClearAllEnemies();
        for (int i = 0; i < orcs; i++)
        {
            var orc = EnemyDatabase.Instance.GetNormalOrcForLevel(level, EnemyDatabase.NormalOrc.SpearOrc);
            // The loop index serves as both slot and id, so n orcs get positions and ids 0 to n-1.
            orc.Position = i; orc.id = i;
            // The shape runs after the database builds the orc and before it joins the enemy list,
            // so its stat changes are in place when the battle spawns it.
            shape?.Invoke(orc);
            m.enemyOrcs.Add(orc);
        }
        // StartBattle clears this flag again once the battle begins, which the first test asserts.
        m.battleChosen = true;
        m.battleType = MainManager.BattleType.Orc;
        SceneControlManager.Instance.StartBattle();
    }

    /// <summary>An orc that neither dies nor harms: the battle goes on until the player ends it.</summary>
    static void Unbeatable(Dwarf orc)
    {
        foreach (var k in orc.stats.Keys.ToList()) orc.stats[k] = 1;
        // This line must follow the loop: the loop first sets Stamina to 1 along with every other
        // stat, and this line then raises it alone.
        orc.stats[MainStat.Stamina] = 1000000;
    }

    /// <summary>
    /// First throws when no TeamManager of that side exists, so call this only once the Battlefield
    /// is loaded.
    /// </summary>
    static TeamManager Side(bool player) => Object.FindObjectsOfType<TeamManager>().First(t => t.isPlayer == player);

    /// <summary>A trained clan against one unbeatable orc, until every dwarf fights.</summary>
    void AtWar()
    {
        NewClan();
        Train(200);
        GoToWar(1, 1, Unbeatable);
        Until(() => SceneLoaded("Battlefield"));
        // Waiting until every clan dwarf counts as alive means the whole player team has spawned
        // before the test acts.
        Until(() => Side(true).GetNumMembersAlive() == MainManager.Instance.playerDwarfs.Count);
    }

    [Fact]
    public void ABattleCardIsChosenAndTheBattleStartsFromTheInventoryAfterItsPreparation()
    {
        NewClan();
        var ui = Find<UIManagerEventScene>();
        OpenBattleDeck(ui);
        Dealt(ui);
        // Treasure cards are skipped; the test needs a battle card, whose click should load the
        // Inventory with enemyOrcs filled.
        var card = new[] { ui.cardDeckBattles.card1, ui.cardDeckBattles.card2, ui.cardDeckBattles.card3 }
            .Select(c => c.GetComponent<ButtonCreator>()).First(c => c.specialCard != ButtonCreator.SpecialCard.Treasure);
        Click(card);
        Until(() => SceneLoaded("Inventory"));
        Assert.True(MainManager.Instance.battleChosen);
        int orcs = MainManager.Instance.enemyOrcs.Count;
        Assert.True(orcs > 0);
        Click(Find<ButtonToWarInventory>());
        Until(() => SceneLoaded("Battlefield"));
        // The 2 is the size of a new clan, which the brawl test also asserts through
        // playerDwarfs.Count.
        Until(() => Side(false).GetNumMembersAlive() == orcs && Side(true).GetNumMembersAlive() == 2);
        // The flag set by the card click is cleared once the battle has started.
        Assert.False(MainManager.Instance.battleChosen);
        NoExceptions();
    }

    [Fact]
    public void AStrongClanBeatsWeakOrcsAndIsPaidTheBounty()
    {
        NewClan();
        Train(200);
        double gold = MainManager.Instance.GetCurrentGold();
        GoToWar(3, 1);
        // The 600-second limit covers the whole battle, since it ends on its own.
        Until(() => SceneLoaded("ResultScene"), 600f);
        Assert.True(MainManager.Instance.GetCurrentGold() > gold);
        Assert.True(MainManager.Instance.totalBattleStats["exp"] > 0);
        // One kill per orc sent by GoToWar(3, 1).
        Assert.Equal(3.0, MainManager.Instance.totalBattleStats["kills"]);
        Assert.False(MainManager.Instance.isGameOver());
        NoExceptions();
    }

    [Fact]
    public void AWeakClanLosesToStrongOrcsAndGetsNothing()
    {
        NewClan();
        double gold = MainManager.Instance.GetCurrentGold();
        // Five level-60 orcs against the untrained new clan.
        GoToWar(5, 60);
        Until(() => SceneLoaded("ResultScene"), 600f);
        Assert.Equal(gold, MainManager.Instance.GetCurrentGold());
        Assert.Equal(0, MainManager.Instance.totalBattleStats["exp"]);
        Assert.True(MainManager.Instance.isGameOver());
        Assert.Empty(MainManager.Instance.loot);
        NoExceptions();
    }

    [Fact]
    public void SpeedIsCappedAndPauseStopsTheBattleClock()
    {
        AtWar();
        // Six clicks go past the cap, so 4 is the highest speed. The six clicks down likewise
        // reach the 0.5 floor.
        for (int i = 0; i < 6; i++) Click(Find<ButtonSpeedUp>());
        Assert.Equal(4f, Time.timeScale);
        for (int i = 0; i < 6; i++) Click(Find<ButtonSpeedDown>());
        Assert.Equal(0.5f, Time.timeScale);
        Click(Find<ButtonTime>());
        // The frames between the two pause clicks show that the clock stays at 0 while paused, not
        // only right after the click.
        Frames(30);
        Assert.Equal(0f, Time.timeScale);
        Click(Find<ButtonTime>());
        // Unpausing brings back the last chosen speed, 0.5, not 1.
        Assert.Equal(0.5f, Time.timeScale);
        NoExceptions();
    }

    [Fact]
    public void AChargeAfterAMinuteSendsTheClanIntoSuddenDeath()
    {
        AtWar();
        var charge = Find<ButtonCharge>();
        // The charge button stays hidden for up to the first two minutes of battle time, so the
        // wait is bounded at 120 seconds.
        Until(() => charge.gameObject.activeSelf, 120f);
        Click(charge);
        Assert.False(charge.gameObject.activeSelf);
        Assert.True(BattleManager.Instance.isSuddenDeath(true));
        // Sudden death is checked both on the player side and on each combat dwarf.
        Assert.All(Side(true).teamMembersCombat, d => Assert.True(d.suddenDeath));
        NoExceptions();
    }

    [Fact]
    public void ARetreatEndsTheBattleWithoutLootOrLosses()
    {
        AtWar();
        double gold = MainManager.Instance.GetCurrentGold();
        Click(Find<ButtonRetreat>());
        Until(() => SceneLoaded("ResultScene"), 30f);
        Assert.Equal(gold, MainManager.Instance.GetCurrentGold());
        Assert.Equal(0, MainManager.Instance.totalBattleStats["exp"]);
        Assert.Empty(MainManager.Instance.loot);
        Assert.False(MainManager.Instance.isGameOver());
        NoExceptions();
    }

    [Fact]
    public void ABleedOrFearAppliedAgainKeepsTicking()
    {
        NewClan();
        Train(200);
        // The first dwarf's spear makes its bleeds and fears deal damage over time; the other's does not.
        var spear = MainManager.Instance.playerDwarfs[0].items["WeaponOffhand"];
        // Only the first dwarf's offhand spear gets the damage-over-time stats, so only that
        // dwarf's debuffs deal damage.
        spear.specialStats["bleedDoT"] = 100; spear.specialStats["fearDoT"] = 100;
        GoToWar(1, 1, Unbeatable);
        Until(() => SceneLoaded("Battlefield") && Side(true).GetNumMembersAlive() == MainManager.Instance.playerDwarfs.Count);
        // The strong dwarf is found by the id of its clan data. In a two-dwarf clan, the weak one
        // is simply the other dwarf.
        var strong = Side(true).teamMembersCombat.Single(c => c.dwarfStats.id == MainManager.Instance.playerDwarfs[0].id);
        var weak = Side(true).teamMembersCombat.First(c => c != strong);
        var orc = Side(false).teamMembersCombat.Single();
        // These are the strong dwarf's damage totals, keyed by debuff name. A key appears only
        // after that debuff has dealt damage.
        var dealt = strong.combatStats.battleStats.additionalDamageSources;
        foreach (var (debuff, name) in new[] { (StatusHandler.Debuff.Bleeding, "Bleeding"), (StatusHandler.Debuff.Feared, "Feared") })
        {
            // Five applications (fear hurts from its fifth stack), then the weak dwarf's re-applies it:
            // the strong damage keeps ticking.
            for (int i = 0; i < 5; i++) orc.statusHandler.ApplyDebuff(debuff, 30f, strong);
            orc.statusHandler.ApplyDebuff(debuff, 30f, weak);
            Until(() => dealt.ContainsKey(name), what: $"{name} never ticked");
            // The first total is taken after ticking starts. The next wait then needs growth after
            // the weak dwarf's re-application, which shows that re-application did not end the
            // strong dwarf's damage.
            double first = dealt[name];
            Until(() => dealt[name] > first, what: $"{name} stopped ticking once applied again");
        }
        NoExceptions();
    }

    [Fact]
    public void AChainHealHopsAlongTheHurtAlliesHealingEach()
    {
        NewClan();
        var clan = MainManager.Instance.playerDwarfs;
        // A third dwarf, copied from the first, takes slot 2 so the heal has more than one ally to
        // hop to.
        clan.Add(new Dwarf(clan[0]) { id = 99, Position = 2 });
        var healer = clan[1];
        healer.items["WeaponMainhand"] = null; healer.items["Shield"] = null; healer.items["WeaponOffhand"] = null;
        // All weapons and the shield are removed first. The Oakenrod alone is expected to give
        // this dwarf the Chain Heal ultimate that the caster lookup relies on.
        healer.GiveItem(ItemHelpers.Instance.GetItem("Oakenrod", "normal"));
        Train(50);
        // Only the orcs' Stamina is raised; their other stats are left alone, so they can still
        // hurt the clan and give the heal targets.
        GoToWar(3, 5, orc => orc.stats[MainStat.Stamina] = 1000000);
        Until(() => SceneLoaded("Battlefield"));
        Until(() => Side(true).GetNumMembersAlive() == clan.Count);
        var caster = Object.FindObjectsOfType<DwarfCombat>().First(c => c.isPlayer && c.dwarfStats.ultimate == "Chain Heal");
        Until(() => Object.FindObjectsOfType<ChainHealBehaviour>().Length > 0, 120f, "no chain heal was cast");
        Until(() => caster.combatStats.battleStats.supportHealUltimate > 0, 20f, "the chain heal healed nobody");
        NoExceptions();
    }

    [Fact]
    public void ABoarSetOwnerStartsTheBattleWithOneBoarThatSummonsNoMore()
    {
        NewClan();
        var owner = MainManager.Instance.playerDwarfs[0];
        owner.items["WeaponMainhand"] = null; owner.items["Shield"] = null; owner.items["WeaponOffhand"] = null;
        foreach (var title in DwarfDatabase.ItemSets["Boar Set"]) owner.GiveItem(ItemHelpers.Instance.GetItem(title, "normal"));
        Assert.Equal("Boar Set", DwarfHelpers.Instance.GetItemSet(owner));
        GoToWar(1, 1, Unbeatable);
        Until(() => Object.FindObjectsOfType<BoarCombat>().Length > 0);
        Frames(120);
        // After a boar has appeared, 120 more frames pass with still exactly one boar, so the set
        // summoned no second one.
        Assert.Single(Object.FindObjectsOfType<BoarCombat>());
        NoExceptions();
    }

    [Fact]
    public void TheInfernoRuneShowsForItsThreeUltimatesTogglesItsAutoCastAndLightsAnIndicatorPerCharge()
    {
        NewClan();
        var clan = MainManager.Instance.playerDwarfs;
        clan.Add(new Dwarf(clan[0]) { id = 99, Position = 2 });
        // Zip pairs the three clan dwarfs with the three staves in order.
        foreach (var (d, staff) in clan.Zip(new[] { "Wizard Staff", "Staff of Fire", "Serpent Staff" }))
        {
            d.items["WeaponMainhand"] = null; d.items["Shield"] = null; d.items["WeaponOffhand"] = null;
            d.GiveItem(ItemHelpers.Instance.GetItem(staff, "normal"));
        }
        GoToWar(1, 1, Unbeatable);
        Until(() => SceneLoaded("Battlefield"));
        var inferno = Object.FindObjectsOfType<BattleruneUI>(true).First(u => u.name == "Inferno");
        Until(() => inferno.gameObject.activeInHierarchy);
        Frames(2);
        // Cataclysm must stay hidden, since none of the three staves' ultimates belongs to it.
        Assert.False(Object.FindObjectsOfType<BattleruneUI>(true).Single(u => u.name == "Cataclysm").gameObject.activeSelf);
        var icon = inferno.GetComponentInChildren<IconActivateBattlerune>();
        Click(icon);
        // Two clicks toggle auto-cast on, then off. It is left off so the charges are kept and can
        // be counted.
        Assert.True(SaveDataManager.Instance.playerSettings.battleRuneInfernoAuto);
        Click(icon);
        Assert.False(SaveDataManager.Instance.playerSettings.battleRuneInfernoAuto);
        // Auto-cast is off, so the charges stay; each one lights the next indicator of its ultimate.
        var runes = (System.Collections.Generic.Dictionary<string, BattleruneManager.BattleruneContainer>)typeof(BattleruneManager)
            .GetField("_battlerunes", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Find<BattleruneManager>());
        var charges = runes["Inferno"].count;
        // The dictionary is fetched once, so this wait depends on the container updating that same
        // dictionary.
        Until(() => charges.Values.Sum() >= 3, 120f, "the Inferno rune took fewer than three charges");
        var indicators = new[] { inferno.rune1, inferno.rune2, inferno.rune3, inferno.rune4, inferno.rune5, inferno.rune6, inferno.rune7, inferno.rune8, inferno.rune9 };
        // All nine indicators must be active and direct children of the Inferno rune before their
        // lighting is checked.
        Assert.All(indicators, r => Assert.True(r.gameObject.activeInHierarchy && r.transform.parent == inferno.transform));
        // An indicator counts as lit only when its material is not the base material and its
        // colour is not grey.
        bool Lit(BattleruneIndicator r) => r.GetComponent<UnityEngine.UI.Image>().material != r.runeNormalMaterialBase && r.GetComponent<UnityEngine.UI.Image>().color != Color.grey;
        // Slots 1-3 are Phoenix, 4-6 Eruption, 7-9 Pyromaniac, each lit from its first slot up to its charge count.
        var expected = new[] { "Phoenix", "Eruption", "Pyromaniac" }.SelectMany(u => Enumerable.Range(1, 3).Select(n => n <= charges[u])).ToArray();
        Assert.Equal(expected, indicators.Select(Lit).ToArray());
        NoExceptions();
    }

    [Fact]
    public void TheBattleViewFollowsCameraZoomFocusPortraitAndDpsChoices()
    {
        AtWar();
        var settings = SaveDataManager.Instance.playerSettings;
        Click(Find<ButtonCameraMode>());
        Assert.Equal("manual", settings.cameraMode);
        // The control scheme is set to Mouse so that the scroll delta is read as zoom input.
        MainManager.CurrentControlScheme = Common.EControlScheme.Mouse;
        Input.SetScrollDelta(new Vector2(0f, 5f));
        Frames(1);
        // Scrolling up by 5 must bring the saved zoom below 2.7.
        Assert.True(settings.cameraZoom < 2.7f);
        var portrait = Object.FindObjectsOfType<DwarfPortrait>().First();
        portrait.OnPointerDown(new PointerEventData(EventSystem.current));
        Assert.Same(portrait.dwarfCombat, BattleManager.Instance.GetFocusDwarf());
        string dps = settings.dpsMeterDwarves;
        Click(Find<ButtonShowDPS>());
        Assert.NotEqual(dps, settings.dpsMeterDwarves);
        // The meter's visibility must match the new setting, whichever way the toggle went.
        Assert.Equal(settings.dpsMeterDwarves == "on", BattleManager.Instance.dpsMeterDwarves.gameObject.activeSelf);
        bool overlay = BattleManager.Instance.overlayUI.activeSelf;
        Click(Find<ButtonShowPortraits>());
        Assert.NotEqual(overlay, BattleManager.Instance.overlayUI.activeSelf);
        NoExceptions();
    }

    /// <summary>A clan past its fiftieth battle at the given raid, in the RaidScene.</summary>
    void AtTheRaids(int raidLevel)
    {
        NewClan();
        MainManager.Instance.level = 60;
        // The raid level is set before the hall opens, so the RaidScene is built for that raid.
        MainManager.Instance.raidLevel = raidLevel;
        OpenHall(NavigationOption.Raid, "RaidScene");
    }

    static BossInfo ShownBoss() => Object.FindObjectsOfType<BossInfo>().Single();

    [Fact]
    public void OnlyTheCurrentRaidBossCanBeChallengedAndItDropsItsArtifact()
    {
        AtTheRaids(0);
        var clan = MainManager.Instance.playerDwarfs;
        // The clan grows to eight by copying dwarfs 0 and 1 in turn, with ids 12 to 17 and slots 2
        // to 7.
        for (int i = 2; i < 8; i++) clan.Add(new Dwarf(clan[i % 2]) { id = 10 + i, Position = i });
        Train(1500);
        var panel = Find<BossPanel>();
        panel.NextBoss();
        Assert.Equal(RaidTitle.TrollMountain, ShownBoss().raidTitle);
        Click(panel);
        // A boss past the current raid gives only this message key, and no battle starts.
        Assert.Equal("INFO_MESSAGE_CANNOT_CHALLENGE_RAID", InfoMessageManager.Instance.LastMessageKey);
        panel.PrevBoss();
        Assert.Equal(RaidTitle.TrollCave, ShownBoss().raidTitle);
        // Raid 0's boss, TrollCave, can be challenged, and the strong clan is expected to win it
        // and receive an Artifact.
        Click(panel);
        Until(() => SceneLoaded("Battlefield"));
        Assert.Equal(MainManager.BattleType.RaidTroll, MainManager.Instance.battleType);
        Until(() => SceneLoaded("ResultScene"), 600f);
        Assert.Contains(MainManager.Instance.loot, item => item.type == "Artifact");
        NoExceptions();
    }

    [Fact]
    public void ThePreviousRaidCanBeReplayedInTheFreeBlackMarketMode()
    {
        AtTheRaids(3);
        // In the default black-market mode, the reset icon is hidden.
        Assert.False(Find<IconResetRaid>().gameObject.activeSelf);
        MainManager.Instance.blackMarketMode = MainManager.BlackMarketMode.Free;
        // Leaving the hall and coming back rebuilds the RaidScene, so the icon is shown under the
        // Free mode.
        SceneControlManager.Instance.NavigateScene(NavigationOption.Inventory);
        SceneControlManager.Instance.NavigateScene(NavigationOption.Raid);
        Until(() => SceneLoaded("RaidScene") && Find<IconResetRaid>().gameObject.activeSelf);
        Assert.Equal(RaidTitle.SpiderBlack, ShownBoss().raidTitle);
        Click(Find<IconResetRaid>());
        // The reset moves raid 3 back to raid 2, and the shown boss follows.
        Assert.Equal(2, (int)MainManager.Instance.raidLevel);
        Assert.Equal(RaidTitle.TrollForest, ShownBoss().raidTitle);
        NoExceptions();
    }

    void InTheTavern()
    {
        NewClan();
        OpenHall(NavigationOption.Tavern, "TavernScene");
    }

    [Fact]
    public void BrawlSettingsStayInTheirBoundsAndAreSavedOnClose()
    {
        InTheTavern();
        var panel = Find<BrawlSettings>();
        Click(Find<ButtonBrawlSettingsTavern>());
        Assert.True(panel.gameObject.activeSelf);
        panel.DecreaseTargets();
        panel.IncreaseDwarves();
        for (int i = 0; i < 3; i++) panel.IncreaseTargets();
        panel.DecreaseDwarves();
        panel.IncreaseWeight10();
        Click(Find<ButtonBrawlSettingsTavern>());
        Assert.False(panel.gameObject.activeSelf);
        // The check comes after Boot, so the values must have been saved when the panel closed.
        Boot();
        var settings = SaveDataManager.Instance.playerSettings;
        Assert.Equal((3, 9), (settings.brawlTargets, settings.brawlDwarves));
        Assert.True(settings.brawlWeight > 100);
        NoExceptions();
    }

    [Fact]
    public void ABrawlAgainstTrainingDummiesCostsNothing()
    {
        InTheTavern();
        // Setting three targets before the click makes the brawl use three training dummies.
        SaveDataManager.Instance.playerSettings.brawlTargets = 3;
        double gold = MainManager.Instance.GetCurrentGold();
        Click(Find<ButtonBrawlTavern>());
        Until(() => SceneLoaded("Battlefield"));
        Assert.Equal(MainManager.BattleType.Brawl, MainManager.Instance.battleType);
        Until(() => Object.FindObjectsOfType<TrainingDummyStats>().Length == 3 && Side(true).GetNumMembersAlive() == 2);
        Click(Find<ButtonRetreat>());
        Until(() => SceneLoaded("ResultScene"));
        Assert.Equal(gold, MainManager.Instance.GetCurrentGold());
        // The brawl neither charges gold nor costs the clan a dwarf.
        Assert.Equal(2, MainManager.Instance.playerDwarfs.Count);
        NoExceptions();
    }

    [Fact]
    public void ABrawlAgainstTheTavernDwarvesNeedsThemAndEndsByItself()
    {
        InTheTavern();
        Click(Find<ButtonBrawlTavern>());
        // With no tavern dwarfs, the first click must not load the Battlefield even after ten
        // frames.
        Frames(10);
        Assert.False(SceneLoaded("Battlefield"));
        var tavern = MainManager.Instance.tavernDwarfs;
        // One tavern dwarf is added, copied from the clan's first dwarf under id 50.
        tavern.Add(new Dwarf(MainManager.Instance.playerDwarfs[0]) { id = 50, Position = 0 });
        Train(200);
        Click(Find<ButtonBrawlTavern>());
        Until(() => SceneLoaded("Battlefield"));
        // No retreat is clicked here; the brawl ends on its own after its one kill.
        Until(() => SceneLoaded("ResultScene"), 600f);
        Assert.Equal(1.0, MainManager.Instance.totalBattleStats["kills"]);
        NoExceptions();
    }

    [Fact]
    public void EternalWavesAdvanceTheLevelByHandOrByThemselvesAndPayOnRetreat()
    {
        Boot();
        // The functionality is unlocked before StartClan, so the eternal option is available when
        // the clan starts.
        SaveDataManager.Instance.globalData.unlockedFunctionalities.Add("ETERNAL_MODE");
        StartClan(d => { d.EternalButton(); d.NormalButton(); });
        // Clicking NormalButton after EternalButton leaves the battle mode at Eternal.
        Assert.Equal(MainManager.BattleMode.Eternal, MainManager.Instance.battleMode);
        Train(300);
        int level = MainManager.Instance.level;
        double gold = MainManager.Instance.GetCurrentGold();
        // The battle is chosen directly, without a card, as an Endless battle.
        MainManager.Instance.battleChosen = true;
        MainManager.Instance.battleType = MainManager.BattleType.Endless;
        SceneControlManager.Instance.StartBattle();
        Until(() => SceneLoaded("Battlefield"));
        var eternal = BattleManager.Instance.deployEternal;
        var increase = Find<ButtonIncreaseBattle>();
        Until(() => increase.gameObject.activeSelf, 300f);
        Click(increase);
        // One manual increase raises the wave level by exactly one.
        Assert.Equal(level + 1, eternal.GetCurrentLevel());
        Click(Find<ButtonAutoprogress>());
        Assert.True(BattleManager.Instance.IsAutoprogressionOn());
        // After the manual step, auto-progression must add at least two more levels.
        Until(() => eternal.GetCurrentLevel() >= level + 3, 600f);
        Click(Find<ButtonRetreat>());
        Until(() => SceneLoaded("ResultScene"), 30f);
        // The retreat pays for the three or more levels gained, and the auto-progress choice is
        // saved as "on".
        Assert.True(MainManager.Instance.levelIncreaseFromEndless >= 3);
        Assert.True(MainManager.Instance.GetCurrentGold() > gold);
        Assert.Equal("on", SaveDataManager.Instance.playerSettings.autoprogressBattle);
        NoExceptions();
    }
}
