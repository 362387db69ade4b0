// Quest and clan rules: which event advances which quest, the daily reset, the formations of a clan.
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class QuestClanRulesTests : GameTest
{
    [Fact]
    public void AKillAdvancesTheQuestsItMatchesAndNoOther()
    {
        Boot();
        var q = QuestManager.Instance;
        // Quests are put straight into slots 0 to 2: a hunt for two Fire Mage Orcs, a wanted The
        // Vicious and a vanquish of five by Fire damage.
        var hunt = q.currentQuests[0] = new Quest(Quest.QuestType.Hunt, "QUEST_INFO_HUNT") { targetQuantity = 2, targetName = "Fire Mage Orc" };
        var wanted = q.currentQuests[1] = new Quest(Quest.QuestType.Wanted, "QUEST_INFO_WANTED") { targetName = "The Vicious" };
        var vanquish = q.currentQuests[2] = new Quest(Quest.QuestType.Vanquish, "QUEST_INFO_VANQUISH") { targetQuantity = 5, targetName = "Fire" };
        // As DwarfCombat reports an enemy slain: its name, then the damage type of the blow.
        void Kill(string name, DamageType blow) { q.TrackHuntOrWantedQuest(name); q.TrackQuest(Quest.QuestType.Vanquish, blow.ToString()); }

        Kill("Hammer Orc", DamageType.Ice);
        Kill("Urghat The Defiler", DamageType.Ice);
        // Nothing matches yet: neither name is a target and Ice is not Fire.
        Assert.Equal((0, 0, 0), (hunt.currentQuantity, wanted.currentQuantity, vanquish.currentQuantity));
        Kill("Fire Mage Orc", DamageType.Fire);
        Kill("Urghat The Vicious", DamageType.Fire);
        Kill("Fire Mage Orc", DamageType.Fire);
        Kill("Fire Mage Orc", DamageType.Fire);
        // Trace: three Fire Mage Orc kills stop the hunt at its target of 2. "Urghat The Vicious"
        // contains the wanted name, giving 1. Four Fire blows give the vanquish 4 of 5.
        Assert.Equal((2, 1, 4), (hunt.currentQuantity, wanted.currentQuantity, vanquish.currentQuantity));
        NoExceptions();
    }

    [Fact]
    public void ANewDayBringsNewQuestsAndRestoresTheRerolls()
    {
        Boot();
        // The precondition: yesterday's quests, rerolls used up and progress made.
        var saved = MainManager.PlatformHandler.Load("quests.save", new QuestManager.QuestSaveData());
        saved.lastResetTicks = System.DateTime.UtcNow.AddDays(-1).Ticks;
        saved.dailyRerolls = 0;
        // The file now holds a reset one day old, no rerolls left, and every quest progressed and
        // collected.
        saved.quests.ForEach(quest => { quest.currentQuantity = 1; quest.rewardCollected = true; });
        MainManager.PlatformHandler.Save("quests.save", saved);

        // Booting again loads that file. A day has passed, so the quests and rerolls reset.
        Boot();
        Assert.Equal(QuestManager.DAILY_REROLLS, QuestManager.Instance.dailyRerolls);
        var quests = QuestManager.Instance.currentQuests.Values.ToList();
        // Every slot holds a fresh quest, and no two quests share a target.
        Assert.Equal(QuestManager.QUEST_SLOTS, quests.Count(quest => quest != null && quest.currentQuantity == 0 && !quest.rewardCollected));
        Assert.Equal(quests.Count, quests.Select(quest => quest.targetName).Distinct().Count());
        // The restored rerolls are also written back to quests.save.
        Assert.Equal(QuestManager.DAILY_REROLLS, MainManager.PlatformHandler.Load("quests.save", saved).dailyRerolls);
        NoExceptions();
    }

    [Fact]
    public void ThreeThievesInTheClanAreRecognisedAsAPackOnceTheClanChanges()
    {
        Boot();
        var clan = MainManager.Instance.playerDwarfs;
        // Before the change, the player's formations hold no pack of thieves.
        Assert.False(ClanManager.Instance.GetFormationsPlayer().ContainsKey(ClanHelpers.Formation.PackOfThieves));
        int told = 0;
        ClanManager.Instance.onPlayerClanChanged += (s, e) => told++;

        // As a slot does when a dwarf joins or its weapon changes: the dwarves put in place, then the change reported.
        clan.Add(new Dwarf(clan[0]) { id = 99 });
        foreach (var dwarf in clan) dwarf.GiveItem(ItemHelpers.Instance.GetItem("Assassins Blade", "normal"));
        ClanManager.Instance.PlayerDwarfChanged(false);
        // Once the change is reported, the formation count reads three thieves.
        Assert.Equal(3, ClanManager.Instance.GetFormationsPlayer()[ClanHelpers.Formation.PackOfThieves]);
        Frames(2);
        // Two frames later the clan-changed event has fired exactly once.
        Assert.Equal(1, told);
        NoExceptions();
    }
}
