// Prefabs of the title and of quitting: the marching title character, the gem chest it drops, and
// the quit confirmation.
using UnityEngine;

public static partial class Prefabs
{
    /// <summary>The marching title character: a character that walks as a fighter, with the body and
    /// collider the title's click finds, and the title's own controller (jump, gem chest).</summary>
    public static GameObject TitleDwarf()
    {
        var prefab = Character<DwarfOutfitter>("TitleDwarf");
        prefab.tag = "Player";
        prefab.layer = LayerMask.NameToLayer("Player");
        var stats = Engine.AddTo<DwarfStats>(prefab);
        Engine.AddTo<Rigidbody2D>(prefab);
        Engine.AddTo<CapsuleCollider2D>(prefab);
        Engine.AddChild(prefab, "AttackAudio").AddComponent<AudioSource>();
        Engine.AddTo<BodyAnimation>(Engine.AddChild(prefab, "Body"));
        Engine.AddTo<ArtifactController>(Engine.AddChild(prefab, "Artifacts"));
        Engine.AddTo<DwarfCombat>(prefab, ("dwarfStats", (object)stats));
        Engine.AddTo<DwarfControllerTitle>(prefab);
        Engine.MarkScriptsComplete(prefab);
        return prefab;
    }

    /// <summary>The gem chest: a falling body that a click finds, with its gem label as a child; it
    /// touches no character.</summary>
    static void Prefabs_IdleGemChest(GameObject prefab)
    {
        prefab.layer = LayerMask.NameToLayer("IgnoreCollision");
        prefab.AddComponent<Rigidbody2D>();
        prefab.AddComponent<BoxCollider2D>();
        Engine.AddChild(prefab, "GemText").AddComponent<TMPro.TextMeshPro>();
        Engine.AddTo<IdleGemChest>(prefab);
        Engine.MarkScriptsComplete(prefab);
    }

    static void Prefabs_QuitPopout(GameObject prefab) => Engine.AddTo<QuitPopout>(prefab);
}
