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
}
