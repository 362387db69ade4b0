// Raid order: the raid index MainManager keeps names the raid (RaidTitle) a boss panel shows.
using System.Collections.Generic;
using Xunit;

public class RaidTitleTests : GameTest
{
    [Fact]
    public void AboveLevelFiftyTheTenRaidsComeInTheirOrderAndNoneAfterTheLast()
    {
        Boot();
        var mm = MainManager.Instance;
        // At the starting level, no raid is current.
        Assert.Equal(RaidTitle.None, mm.GetCurrentRaidTitle());
        // From level 51, raids come in. Each IncreaseRaidLevel moves on to the next title.
        mm.level = 51;
        var titles = new List<RaidTitle>();
        for (int i = 0; i < 10; i++) { titles.Add(mm.GetCurrentRaidTitle()); mm.IncreaseRaidLevel(); }
        Assert.Equal(new[] { RaidTitle.TrollCave, RaidTitle.TrollMountain, RaidTitle.TrollForest, RaidTitle.SpiderBlack, RaidTitle.SpiderShadow,
            RaidTitle.SpiderTrinity, RaidTitle.DragonFire, RaidTitle.DragonIce, RaidTitle.DragonStorm, RaidTitle.DemonForge }, titles);
        // After the tenth raid, the title is None again.
        Assert.Equal(RaidTitle.None, mm.GetCurrentRaidTitle());
        NoExceptions();
    }
}
