namespace Platforms.Mobile
{
    /// <summary>
    /// Difficulty of a saved run, named like the leaderboards: Easy is the Loot mode, Normal Glory,
    /// Hard Death, and Eternal any mode in Eternal battle mode. NOT_ACTIVE marks a slot without a run.
    /// </summary>
    public enum ESoloModeDifficulty
    {
        NOT_ACTIVE,
        Easy,
        Normal,
        Hard,
        Eternal
    }
}
