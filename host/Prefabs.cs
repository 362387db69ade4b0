// The prefab assets are not here either: the prefabs the scenes reference are built here with the
// structure the game's scripts index (for a character, one animator and renderer per body part);
// everything else on them is a blank placeholder, as the engine stand-in answers it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Prefabs
{
    /// <summary>
    /// Engine.PrefabHook: shapes a prefab that Resources.Load makes for a path through the method of
    /// this class named after the path ('/' as '_', e.g. Prefabs_QuitPopout), one per prefab, in the
    /// file of the area that needs it.
    /// </summary>
    public static void Shape(string path, GameObject prefab)
        => typeof(Prefabs).GetMethod(path.Replace('/', '_'), BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)?.Invoke(null, new object[] { prefab });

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
}
