// The prefab assets are not here either: the prefabs the scenes reference are built here with the
// structure the game's scripts index (for a character, one animator and renderer per body part);
// everything else on them is a blank placeholder, as the engine stand-in answers it.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Prefabs
{
    /// <summary>A character prefab carrying outfitter T with an animator/renderer pair for every role.</summary>
    public static GameObject Character<T>(string name) where T : DwarfOutfitter
    {
        var prefab = Engine.CreatePrefab(name);
        var pairs = new List<DwarfOutfitter.AnimatorPair>();
        foreach (DwarfOutfitter.AnimatorRole role in Enum.GetValues(typeof(DwarfOutfitter.AnimatorRole)))
        {
            if (role == DwarfOutfitter.AnimatorRole.None) continue;
            var part = Engine.AddChild(prefab, role.ToString());
            pairs.Add(new DwarfOutfitter.AnimatorPair { role = role, animator = part.AddComponent<Animator>(), spriteRenderer = part.AddComponent<SpriteRenderer>() });
        }
        Engine.AddTo<T>(prefab, ("animatorPairs", (object)pairs));
        return prefab;
    }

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
    public static ImageItem FlyingItem()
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

    /// <summary>A mythril gem of a treasure card (or a mythril panel): the MythrilItem with its image and amount.</summary>
    public static GameObject CardMythril()
    {
        var prefab = Engine.CreatePrefab("MythrilItem");
        Engine.AddTo<MythrilItem>(prefab, ("mythrilImage", (object)Part<UnityEngine.UI.Image>(prefab, "Image")), ("mythrilAmountText", (object)Part<TMPro.TextMeshPro>(prefab, "Amount")));
        return prefab;
    }

    /// <summary>A part of a prefab that its scripts reference (a reference within a prefab points into it).</summary>
    static T Part<T>(GameObject prefab, string name) where T : Component => Engine.AddChild(prefab, name).AddComponent<T>();
}
