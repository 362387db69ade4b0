// Prefabs of the title: the marching title character and the gem chest it drops.
using UnityEngine;

public static partial class Prefabs
{
    /// <summary>The marching title character: a player unit that walks as a fighter, with the title's
    /// own controller (jump, gem chest). The host built all its scripts: a click that asks it for a
    /// gem chest finds none.</summary>
    public static GameObject TitleDwarf()
    {
        var prefab = Unit<DwarfCombat, DwarfStats, DwarfOutfitter, BodyAnimation>("TitleDwarf", true, new Vector2(0.3f, 0.5f));
        Engine.AddTo<DwarfControllerTitle>(prefab);
        Engine.MarkScriptsComplete(prefab);
        return prefab;
    }

    /// <summary>The gem chest (Prefabs/IdleGemChest): a falling body that a click finds, with its gem
    /// label as a child; it touches no character and holds no other script.</summary>
    static void GemChest(GameObject prefab)
    {
        prefab.layer = LayerMask.NameToLayer("IgnoreCollision");
        prefab.AddComponent<Rigidbody2D>();
        prefab.AddComponent<BoxCollider2D>();
        Part<TMPro.TextMeshPro>(prefab, "GemText");
        Engine.AddTo<IdleGemChest>(prefab);
        Engine.MarkScriptsComplete(prefab);
    }
}
