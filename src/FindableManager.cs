/*
 * Persistent registry of IFindable objects grouped by their exact runtime type, so code can look
 * up a registered instance by type, optionally limited to one scene's build index. Objects add and
 * remove themselves in their Awake and OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using OPS.AntiCheat;

[DefaultExecutionOrder(-3)]
public class FindableManager : PersistentSingleton<FindableManager>
{
    protected override void Awake()
    {
        // The object is marked persistent only while no instance exists yet.
        if (!Exists)
        {
            DontDestroyOnLoad(gameObject); 
        }

        base.Awake();
    }

    Dictionary<Type, HashSet<IFindable>> _entries = new();

    /// <summary>
    /// Returns default when nothing of exactly type T was added; entries are keyed by GetType, so a
    /// subclass is stored under its own type and not under T.
    /// </summary>
    public T GetFindable<T>() where T : IFindable
    {
        var type = typeof(T);

        if (!_entries.TryGetValue(type, out var findables))
            return default;

        var last = findables.LastOrDefault();

        return (T)last;
    }

    public T GetFindable<T>(GameObject obj) where T : IFindable
    {
        var scene = obj.scene;

        return GetFindableOfScene<T>(scene);
    }

    public T GetFindableOfScene<T>(Scene scene) where T : IFindable
    {
        var type = typeof(T);

        if (!_entries.TryGetValue(type, out var findables))
            return default;

        // Compares build indices only; when no entry matches, the null default is cast to T.
        return (T)findables.LastOrDefault(x => x.SceneId() == scene.buildIndex);
    }

    public void AddFindable<T>(T findable) where T : IFindable
    {
        var type = findable.GetType();

        if (_entries.ContainsKey(type))
        {
            TryAddEntryToList(_entries[type], findable);
        }
        else
        {
            // The first entry of a type creates its set; adding the same object again has no
            // effect on the HashSet.
            var list = new HashSet<IFindable>() { findable };
            _entries.Add(type, list);
        }
    }

    public void RemoveFindable<T>(T findable) where T : IFindable
    {
        var type = findable.GetType();

        if (_entries.ContainsKey(type))
        {
            // Unknown types and absent entries are ignored, and a set that becomes empty stays in
            // the dictionary.
            TryRemoveEntryToList(_entries[type], findable);
        }
    }

    void TryAddEntryToList(HashSet<IFindable> list, IFindable entry)
    {
        list.Add(entry);
    }

    void TryRemoveEntryToList(HashSet<IFindable> list, IFindable entry)
    {
        if(!list.Contains(entry)) 
            return;

        list.Remove(entry);
    }
} // End of class FindableManager
