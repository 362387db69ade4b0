/// <summary>
/// Raid bosses in raid order. The values are the raid numbers MainManager.GetAvailableRaid returns
/// (1 to 10), so None is 0 and stands for no raid.
/// </summary>
public enum RaidTitle
{
    None,
    TrollCave,
    TrollMountain,
    TrollForest,
    SpiderBlack,
    SpiderShadow,
    SpiderTrinity,
    DragonFire,
    DragonIce,
    DragonStorm,
    DemonForge
}
