// Stand-in for the Unity engine's runtime: the single global world of objects, the MonoBehaviour
// messages (found by reflection, private ones too) and their phases, [DefaultExecutionOrder] and
// end-of-frame destruction (coroutines and Invoke are in Coroutines.cs). The host and the tests drive
// it through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class World
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> s_Assets = new List<Object>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<(Object obj, float time)> s_DelayedDestroy = new List<(Object, float)>();
        static long s_Sequence;
        static int s_DeferDepth;
        static readonly List<MonoBehaviour> s_Deferred = new List<MonoBehaviour>();
        internal static SceneData s_LoadingScene;

        internal static void Reset()
        {
            // The old world ends as the player does on exit: every object is destroyed with its
            // OnDisable and OnDestroy, so scripts let go of static events before the new world starts.
            foreach (var go in s_Objects.Where(g => !g.m_Destroyed && !g.m_IsAsset && g.transform.parent == null).ToArray())
                DestroyNow(go);
            foreach (var go in s_Objects) { go.m_Destroyed = true; foreach (var c in go.m_Components) c.m_Destroyed = true; }
            foreach (var a in s_Assets) a.m_Destroyed = true;
            s_Objects.Clear(); s_Behaviours.Clear(); s_Assets.Clear();
            s_DestroyQueue.Clear(); s_DelayedDestroy.Clear(); s_Deferred.Clear();
            s_DeferDepth = 0; s_LoadingScene = null;
            Coroutines.Reset(); Invokes.Reset();
        }

        internal static SceneData CurrentTargetScene() => s_LoadingScene ?? SceneManager.ActiveSceneData;

        internal static void Register(GameObject go, SceneData scene)
        {
            go.m_Scene = scene;
            s_Objects.Add(go);
        }

        internal static void RegisterAsset(Object o) { if (!s_Assets.Contains(o)) s_Assets.Add(o); }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || go.m_IsAsset) continue;
                var sc = go.transform.root.gameObject.m_Scene;
                if (sc != null && sc.loaded) yield return go;
            }
        }

        internal static IEnumerable<Object> Assets() => s_Assets.Where(a => !a.m_Destroyed);

        // ---- deferred Awake while a scene or a clone is being built ----
        internal static void BeginDefer() => s_DeferDepth++;
        internal static void EndDefer()
        {
            if (--s_DeferDepth > 0) return;
            var batch = s_Deferred.ToList();
            s_Deferred.Clear();
            foreach (var mb in batch.OrderBy(b => b.m_Order).ThenBy(b => b.m_Sequence))
                if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) AwakeAndEnable(mb);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            mb.m_Order = ExecutionOrder(mb.GetType());
            mb.m_Sequence = ++s_Sequence;
            int idx = s_Behaviours.FindLastIndex(b => b.m_Order <= mb.m_Order);
            s_Behaviours.Insert(idx + 1, mb);
            if (mb.gameObject.m_IsAsset) return;
            if (s_DeferDepth > 0) { s_Deferred.Add(mb); return; }
            if (mb.gameObject.activeInHierarchy) AwakeAndEnable(mb);
        }

        static readonly Dictionary<Type, int> s_OrderCache = new Dictionary<Type, int>();
        static int ExecutionOrder(Type t)
        {
            if (!s_OrderCache.TryGetValue(t, out int o))
                s_OrderCache[t] = o = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            return o;
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (Placeholders.IsDormant(mb)) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Send(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_EnabledCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_EnabledCalled = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        internal static void OnHierarchyActiveChanged(GameObject go, bool nowActive)
        {
            var affected = new List<GameObject>();
            Collect(go, affected);
            if (nowActive)
            {
                foreach (var g in affected)
                    foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                    {
                        if (mb.m_Destroyed || !g.activeInHierarchy) continue;
                        if (s_DeferDepth > 0 && !mb.m_Awoken) { if (!s_Deferred.Contains(mb)) s_Deferred.Add(mb); continue; }
                        AwakeAndEnable(mb);
                    }
            }
            else
            {
                foreach (var g in affected)
                    foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                    {
                        Coroutines.StopAll(mb);
                        SendDisable(mb);
                    }
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var c in go.transform.m_Children.ToArray())
                if (c.gameObject.m_ActiveSelf) Collect(c.gameObject, into);
        }

        internal static void OnBehaviourEnabledChanged(Behaviour b, bool wasActiveAndEnabled)
        {
            if (!(b is MonoBehaviour mb)) return;
            if (mb.isActiveAndEnabled && !wasActiveAndEnabled) AwakeAndEnable(mb);
            else if (!mb.isActiveAndEnabled) SendDisable(mb);
        }

        /// <summary>OnDisable, to a live behaviour that had OnEnable.</summary>
        static void SendDisable(MonoBehaviour mb)
        {
            if (!mb.m_EnabledCalled || mb.m_Destroyed) return;
            mb.m_EnabledCalled = false;
            Messages.Send(mb, "OnDisable");
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object o) { if (!s_DestroyQueue.Contains(o)) s_DestroyQueue.Add(o); }
        internal static void ScheduleDestroy(Object o, float time) => s_DelayedDestroy.Add((o, time));

        internal static void ProcessDestroyQueue()
        {
            for (int i = s_DelayedDestroy.Count - 1; i >= 0; i--)
                if (s_DelayedDestroy[i].time <= Time.time) { QueueDestroy(s_DelayedDestroy[i].obj); s_DelayedDestroy.RemoveAt(i); }
            while (s_DestroyQueue.Count > 0)
            {
                var batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (var o in batch) if (!Object.IsNull(o)) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o)) return;
            switch (o)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
                case Component c: DestroyComponent(c); break;
                default: o.m_Destroyed = true; s_Assets.Remove(o); break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = GameObject.Hierarchy(go, true).ToList();
            foreach (var g in all)
                foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToArray()) SendDisable(mb);
            foreach (var g in all)
                foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                    if (mb.m_Awoken && !mb.m_Destroyed) Messages.Send(mb, "OnDestroy");
            foreach (var g in all)
            {
                foreach (var c in g.m_Components.ToArray()) Forget(c);
                g.m_Destroyed = true;
                s_Objects.Remove(g);
            }
            go.transform.m_Parent?.m_Children.Remove(go.transform);
            go.transform.m_Parent = null;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                SendDisable(mb);
                if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
            }
            Forget(c);
            c.gameObject?.m_Components.Remove(c);
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb);
                s_Behaviours.Remove(mb);
            }
        }

        // ---- the player loop's message phases ----
        internal static void RunStarts()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                var pending = s_Behaviours.Where(b => !b.m_Started && b.m_Awoken && b.isActiveAndEnabled).ToArray();
                if (pending.Length == 0) return;
                foreach (var mb in pending)
                {
                    if (mb.m_Started || !mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    var r = Messages.Send(mb, "Start");
                    if (r is IEnumerator e && mb.isActiveAndEnabled) mb.StartCoroutine(e);
                }
            }
        }

        internal static void RunPhase(string message)
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Started && mb.isActiveAndEnabled) Messages.Send(mb, message);
        }

        internal static void Broadcast(string message, object arg)
        {
            foreach (var mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken && !mb.gameObject.m_IsAsset) Messages.Send(mb, message, arg);
        }
    }

    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name, int preferredArgs = 0)
        {
            if (s_Cache.TryGetValue((type, name, preferredArgs), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                var found = t.GetMethods(Flags).Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition).ToArray();
                m = found.FirstOrDefault(x => x.GetParameters().Length == preferredArgs) ?? found.FirstOrDefault();
                if (m != null) break;
            }
            s_Cache[(type, name, preferredArgs)] = m;
            return m;
        }

        internal static object Send(MonoBehaviour mb, string name, object arg = null)
        {
            var m = Find(mb.GetType(), name, arg == null ? 0 : 1);
            if (m == null) return null;
            return Call(mb, m, arg);
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m, object arg)
        {
            try
            {
                var ps = m.GetParameters();
                return m.Invoke(mb, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, mb);
                return null;
            }
        }
    }
}
