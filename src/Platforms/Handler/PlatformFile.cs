/*
 * Base for the handlers' file wrappers, exposing only a file name to callers.
 */
namespace Platforms.Handler
{
    public abstract class PlatformFile
    {
        public abstract string Name { get; }
    }
}
