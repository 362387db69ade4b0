// EventScene: the playtest market console (shut until Ctrl+T in a playtest build) with its item
// panel and its own item tooltip; each entry is a loot-item prefab whose click buys the item.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void BuildEventScene_CheatConsole()
    {
        var entryPrefab = Engine.CreatePrefab("CheatConsoleItem");
        var entry = Engine.AddChild(entryPrefab, "LootItem");
        var flyingImage = Engine.CreatePrefab("ImageItem");
        Engine.AddTo<UILootItem>(entry, ("spriteImage", (object)Part<Image>(entry, "Sprite")),
            ("imageItemPrefab", (object)Engine.AddTo<ImageItem>(flyingImage, ("spriteImage", (object)Part<Image>(flyingImage, "Sprite")))));
        var console = Make<CheatConsole>("CheatConsole", SceneCanvas, ("itemPrefab", (object)entryPrefab));
        Engine.AddTo<ObjectFadeInOutAnimations>(console.gameObject);
        console.itemPanel = Group("ItemPanel", console);
        console.tooltip = Make<TooltipItem>("TooltipItem", console, ("_addAsFindable", (object)false));
        console.gameObject.SetActive(false);
        Make<CheatConsoleControl>("CheatConsoleControl", SceneCanvas, ("cheatConsole", (object)console.gameObject));
    }
}
