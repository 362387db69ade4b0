// The prefab assets are not here either: the prefabs the scenes reference are built here with the
// structure the game's scripts index (for a character, one animator and renderer per body part);
// everything else on them is a blank placeholder, as the engine stand-in answers it.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Prefabs
{
    /// <summary>Gives a character prefab outfitter T with an animator/renderer pair for every role.</summary>
    static void Outfit<T>(GameObject prefab) where T : DwarfOutfitter
    {
        var pairs = new List<DwarfOutfitter.AnimatorPair>();
        foreach (DwarfOutfitter.AnimatorRole role in Enum.GetValues(typeof(DwarfOutfitter.AnimatorRole)))
        {
            if (role == DwarfOutfitter.AnimatorRole.None) continue;
            var part = Engine.AddChild(prefab, role.ToString());
            pairs.Add(new DwarfOutfitter.AnimatorPair { role = role, animator = part.AddComponent<Animator>(), spriteRenderer = part.AddComponent<SpriteRenderer>() });
        }
        Engine.AddTo<T>(prefab, ("animatorPairs", (object)pairs));
    }

    /// <summary>
    /// A battle unit as the unit prefabs hold it: on the root its body (Rigidbody2D, a collider with
    /// CombatDummy on its side's tag and layer), stats, combat and outfitter (with an animator pair
    /// per role); as children the body animation with its arm and head points, the artifact
    /// controller and the attack audio source.
    /// </summary>
    public static GameObject Unit<TCombat, TStats, TOutfitter, TBody>(string name, bool player, Vector2 size)
        where TCombat : DwarfCombat where TStats : DwarfStats where TOutfitter : DwarfOutfitter where TBody : BodyAnimation
        => Unit<TCombat, TStats, TOutfitter, TBody>(Engine.CreatePrefab(name), player, size);

    static GameObject Unit<TCombat, TStats, TOutfitter, TBody>(GameObject prefab, bool player, Vector2 size)
        where TCombat : DwarfCombat where TStats : DwarfStats where TOutfitter : DwarfOutfitter where TBody : BodyAnimation
    {
        Outfit<TOutfitter>(prefab);
        prefab.tag = player ? "Player" : "Enemy";
        prefab.layer = LayerMask.NameToLayer(player ? "Player" : "Enemy");
        prefab.AddComponent<Rigidbody2D>().freezeRotation = true;
        prefab.AddComponent<BoxCollider2D>().size = size;
        var stats = Engine.AddTo<TStats>(prefab);
        var combat = Engine.AddTo<TCombat>(prefab, ("dwarfStats", (object)stats));
        var dummy = Engine.AddTo<CombatDummy>(prefab);
        dummy.dwarfCombat = combat; dummy.trollCombat = combat as TrollCombat; dummy.dragonCombat = combat as DragonCombat;
        dummy.spiderCombat = combat as SpiderCombat; dummy.demonCombat = combat as DemonCombat;
        Part<SpriteRenderer>(prefab, "Artifacts").gameObject.AddComponent<ArtifactController>();
        Part<AudioSource>(prefab, "AttackAudio");
        if (typeof(TCombat) == typeof(TrollCombat)) Part<AudioSource>(prefab, "ExtraAudio");
        var body = Engine.AddChild(prefab, "Body");
        GameObject Point(string n, GameObject parent) => Engine.AddChild(parent, n);
        var shoulderPoint = Point("ShoulderPoint", body);
        var offhandPoint = Point("OffhandPoint", body);
        Engine.AddTo<TBody>(body, ("ShoulderPoint", (object)shoulderPoint), ("Mainhand", (object)Point("Mainhand", shoulderPoint)),
            ("Shoulder", (object)Point("Shoulder", shoulderPoint)), ("OffhandPoint", (object)offhandPoint), ("Offhand", (object)Point("Offhand", offhandPoint)),
            ("Helmet", (object)Point("Helmet", body)), ("Head", (object)Point("Head", body)));
        return prefab;
    }

    /// <summary>Gives a prefab that Resources.Load makes for a path the structure its scripts need (Engine.PrefabHook).</summary>
    public static void Shape(string path, GameObject prefab)
    {
        if (path.StartsWith("Combat/Prefabs/") && Projectiles.TryGetValue(path.Substring("Combat/Prefabs/".Length), out var behaviour))
        {
            prefab.layer = LayerMask.NameToLayer("ArrowPlayer");
            foreach (var t in new[] { typeof(SpriteRenderer), typeof(Animator), typeof(AudioSource) }) prefab.AddComponent(t);
            if (!Drops.Contains(behaviour))
            {
                prefab.AddComponent<Rigidbody2D>();
                prefab.AddComponent<CircleCollider2D>().isTrigger = behaviour != typeof(SkullBehaviour);
            }
            Engine.AddTo(prefab, behaviour);
        }
        else if (path == "Combat/Prefabs/Boar") Unit<BoarCombat, DwarfStats, BoarOutfitter, BodyAnimationBoar>(prefab, true, new Vector2(0.3f, 0.3f));
        else if (path == "Prefabs/NumberPopupLeft" || path == "Prefabs/TextPopup") { prefab.AddComponent<TMPro.TextMeshPro>(); Engine.AddTo<NumberPopup>(prefab); }
        else if (path == "Prefabs/IdleGemChest") GemChest(prefab);
        else if (path == "Prefabs/QuitPopout") Engine.AddTo<QuitPopout>(prefab);
    }

    /// <summary>The effects among them that neither fly nor hit: no body, no collider.</summary>
    static readonly Type[] Drops = { typeof(ItemDropBehaviour), typeof(MythrilDropBehaviour), typeof(DisintegrateBehaviour) };

    /// <summary>The projectile and effect prefabs under Combat/Prefabs and the behaviour each carries on its body.</summary>
    static readonly Dictionary<string, Type> Projectiles = new Dictionary<string, Type>
    {
        { "Arrow", typeof(ArrowBehaviour) }, { "Raven", typeof(RavenProjectileBehaviour) }, { "Frostbolt", typeof(FrostboltBehaviour) },
        { "Fireball", typeof(StraightProjectileBehaviour) }, { "Kugelblitz", typeof(KugelblitzBehaviour) }, { "Tornado", typeof(TornadoBehaviour) },
        { "Skull", typeof(SkullBehaviour) }, { "Grenade", typeof(GrenadeBehaviour) }, { "Thunderwave", typeof(ThunderwaveBehaviour) },
        { "ThrowingAxe", typeof(ThrowingAxeBehaviour) }, { "Shuriken", typeof(ShurikenBehaviour) }, { "RimuBerry", typeof(RimuBerryBehaviour) },
        { "PiercingArrow", typeof(PiercingArrowBehaviour) }, { "Phoenix", typeof(PiercingProjectileBehaviour) }, { "MythrilDrop", typeof(MythrilDropBehaviour) },
        { "ItemDrop", typeof(ItemDropBehaviour) }, { "Disintegrate", typeof(DisintegrateBehaviour) }, { "Chakram", typeof(ChakramBehaviour) },
        { "ChainHeal", typeof(ChainHealBehaviour) }, { "Cannonball", typeof(CannonballBehaviour) },
    };

    /// <summary>An item slot as the loot and shop lists instantiate it: a UILootItem (its border image and sprite) with the icon that flies up when it is taken.</summary>
    public static GameObject LootItem()
    {
        var prefab = Engine.CreatePrefab("LootItem");
        var slot = Engine.AddChild(prefab, "Item");
        slot.AddComponent<UnityEngine.UI.Image>();
        Engine.AddTo<UILootItem>(slot, ("spriteImage", (object)Part<UnityEngine.UI.Image>(slot, "Sprite")), ("imageItemPrefab", (object)FlyingItem()));
        return prefab;
    }

    /// <summary>The item icon that fades up where an item was bought or taken.</summary>
    static ImageItem FlyingItem()
    {
        var prefab = Engine.CreatePrefab("ImageItem");
        return Engine.AddTo<ImageItem>(prefab, ("spriteImage", (object)Part<UnityEngine.UI.Image>(prefab, "Sprite")), ("canvasGroup", (object)prefab.AddComponent<CanvasGroup>()));
    }

    /// <summary>An enemy squad on a battle card: the UIEnemy with its counter text and light.</summary>
    public static GameObject CardEnemy()
    {
        var prefab = Engine.CreatePrefab("CardEnemy");
        var enemy = Engine.AddChild(prefab, "Enemy");
        Part<TMPro.TextMeshPro>(enemy, "Count");
        Part<UnityEngine.Rendering.Universal.Light2D>(enemy, "Light");
        Engine.AddTo<UIEnemy>(enemy);
        return prefab;
    }

    /// <summary>A mythril entry (the gems of a treasure card, a row of the forge's mythril panel and drops, of the results' mythril):
    /// the MythrilItem with its image and amount.</summary>
    public static GameObject Mythril()
    {
        var prefab = Engine.CreatePrefab("MythrilItem");
        Engine.AddTo<MythrilItem>(prefab, ("mythrilImage", (object)Part<UnityEngine.UI.Image>(prefab, "Image")), ("mythrilAmountText", (object)Part<TMPro.TextMeshPro>(prefab, "Amount")));
        return prefab;
    }

    /// <summary>A part of a prefab that its scripts reference (a reference within a prefab points into it).</summary>
    internal static T Part<T>(GameObject prefab, string name) where T : Component => Engine.AddChild(prefab, name).AddComponent<T>();
}
