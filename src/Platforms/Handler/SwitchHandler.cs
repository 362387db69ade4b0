namespace Platforms.Handler
{
    /// <summary>
    /// Console handler. The console's own services (its save storage, user account, keyboard) are a
    /// device that is not part of this build, so every hook keeps the base behaviour: saving does
    /// nothing and loading returns the default value.
    /// </summary>
    public class SwitchHandler : PlatformHandler
    {
    }
}
