namespace Platforms
{
    /// <summary>
    /// The downloadable content a platform handler can be asked about (PlatformHandler.IsDlcInstalled).
    /// </summary>
    public enum EDlcType
    {
        SupporterPack
    }
}
