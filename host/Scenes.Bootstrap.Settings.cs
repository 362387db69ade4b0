// Bootstrap, settings part: the hotkey window that a right click on a symbol opens, a prefab of the
// managers' InfoMessageManager.
using System.Reflection;
using TMPro;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The hotkey window prefab InfoMessageManager opens: its text and its reset icon.</summary>
    static void BuildBootstrap_Hotkeys()
    {
        var prefab = Engine.CreatePrefab("HotkeySelectWindow");
        Engine.AddChild(prefab, "Text").AddComponent<TextMeshPro>();
        Engine.AddTo<HotkeyIconReset>(Engine.AddChild(prefab, "HotkeyIconReset"));
        var window = Engine.AddTo<HotkeySelectWindow>(prefab);
        typeof(InfoMessageManager).GetField("_hotkeySelectWindowPrefab", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(Object.FindObjectOfType<InfoMessageManager>(), window);
    }
}
