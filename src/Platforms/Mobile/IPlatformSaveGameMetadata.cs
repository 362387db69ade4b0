namespace Platforms.Mobile
{
    /// <summary>
    /// What a platform's cloud-save service keeps beside a save game: a readable description and the
    /// platform's own metadata object, if it has one.
    /// </summary>
    public interface IPlatformSaveGameMetadata
    {
        string Description { get; }

        object PlatformSpecificMetadata { get; }
    }
}
