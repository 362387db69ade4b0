// TavernScene, the brawl part: the brawl settings panel with the button that opens it, and the
// button that starts a brawl.
public static partial class Scenes
{
    static void BuildTavernScene_Brawl()
    {
        var settings = Make<BrawlSettings>("BrawlSettings", SceneCanvas);
        settings.gameObject.SetActive(false);
        Make<ButtonBrawlSettingsTavern>("ButtonBrawlSettingsTavern", SceneCanvas, ("brawlSettingsPanel", (object)settings.gameObject));
        Make<ButtonBrawlTavern>("ButtonBrawlTavern", SceneCanvas);
    }
}
