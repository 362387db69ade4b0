/*
 * Platform handler that adds nothing, so every PlatformHandler default applies unchanged.
 */
namespace Platforms.Handler
{
    public class EmptyHandler : PlatformHandler
    {
    }
}
