/*
 * A ScriptableObject asset that pairs a set of platforms with the default player settings for
 * them.
 */
namespace Platforms.Settings
{
    [UnityEngine.CreateAssetMenu(fileName = "Platform Setting", menuName = "Dwarves/New PlatformSetting")]
    public class PlatformSetting : UnityEngine.ScriptableObject
    {
        public EPlatform[] Platforms;

        public SaveDataManager.PlayerSettings DefaultSetting = new SaveDataManager.PlayerSettings();
    }
}
