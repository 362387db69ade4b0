// Stand-in for the Unity engine's object model: UnityEngine.Object with the engine's null semantics
// (a destroyed object compares equal to null and converts to false), Instantiate, Destroy, Find*.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Instance IDs come from a static counter and double as hash codes; Instantiate hands off to
    /// Cloner, the Destroy methods to World, and the Find methods walk World's scene objects for
    /// components, interfaces and GameObjects, or its assets for other types.
    /// </summary>
    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }

    public partial class Object
    {
        static int s_NextId;
        readonly int m_InstanceID = ++s_NextId;
        internal bool m_Destroyed;
        internal string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }
        public int GetInstanceID() => m_InstanceID;
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => m_InstanceID;

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, true, position, rotation);

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) World.ScheduleDestroy(obj, Time.time + t);
            else World.QueueDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// This stub ignores allowDestroyingAssets and destroys an asset anyway, unlike Unity,
        /// which refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            World.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
        }

        // ---- Find ----
        internal static IEnumerable<Object> AllOfType(Type type, bool includeInactive)
        {
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
            {
                foreach (var go in World.SceneObjects())
                {
                    if (!includeInactive && !go.activeInHierarchy) continue;
                    foreach (var c in go.m_Components)
                        if (!IsNull(c) && type.IsInstanceOfType(c)) yield return c;
                }
            }
            else if (type == typeof(GameObject))
            {
                foreach (var go in World.SceneObjects())
                    if (includeInactive || go.activeInHierarchy) yield return go;
            }
            else
            {
                foreach (var o in World.Assets().Where(type.IsInstanceOfType)) yield return o;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => (T)AllOfType(typeof(T), false).FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)AllOfType(typeof(T), includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => AllOfType(typeof(T), false).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => AllOfType(typeof(T), includeInactive).Cast<T>().ToArray();
        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static T FindAnyObjectByType<T>(FindObjectsInactive inactive) where T : Object => FindObjectOfType<T>(inactive == FindObjectsInactive.Include);
        /// <summary>
        /// This stub ignores sortMode, unlike Unity, which sorts the results by instance ID when
        /// asked.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode sortMode) where T : Object => FindObjectsOfType<T>(inactive == FindObjectsInactive.Include);
    }
}
