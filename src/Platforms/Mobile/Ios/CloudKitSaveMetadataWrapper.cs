/*
 * Save metadata that carries only the given description; its platform-specific metadata object is
 * always null.
 */
namespace Platforms.Mobile.Ios
{
    public class CloudKitSaveMetadataWrapper : IPlatformSaveGameMetadata
    {
        public string Description { get; }

        public object PlatformSpecificMetadata { get; }

        public CloudKitSaveMetadataWrapper(string description)
        {
            Description = description;

            PlatformSpecificMetadata = null;
        }
    }
}
