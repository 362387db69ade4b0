// Stand-in for the Unity engine's GameObject: components, hierarchy activity, tags, layers, scenes;
// a placeholder for missing content answers what it lacks by the rules in Placeholders.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene;         // scene of a root object; children read their root's
        internal bool m_IsAsset;            // a prefab: not in any scene, gets no messages
        internal bool m_IsPlaceholder;      // missing content: answers lacking components and children (Placeholders)
        internal bool m_ScriptsComplete;    // built by the host with all its game scripts (Placeholders)
        private Transform m_Transform;
        private string m_Tag = "Untagged";
        private int m_Layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            m_Name = name ?? "";
            World.Register(this, World.CurrentTargetScene());
            // Every object here starts with a RectTransform, unlike Unity, where a new GameObject
            // gets a plain Transform and only UI objects carry a RectTransform.
            m_Transform = new RectTransform();
            AttachComponent(m_Transform, false);
            if (components != null) foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, SceneData scene, bool isAsset)
        {
            m_Name = name ?? "";
            m_IsAsset = isAsset;
            World.Register(this, isAsset ? null : scene);
            m_Transform = new RectTransform();
            AttachComponent(m_Transform, false);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !m_Destroyed && !m_IsAsset && m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Any string is stored as the tag, unlike Unity, which throws when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value; }
        /// <summary>
        /// Any int is kept as the layer, unlike Unity, which accepts only layers 0 to 31 and
        /// reports an error for any other value.
        /// </summary>
        public int layer { get => m_Layer; set => m_Layer = value; }
        public Scene scene { get { var root = m_Transform.root.gameObject; return root.m_Scene != null ? new Scene(root.m_Scene) : default; } }
        public bool CompareTag(string tag) => m_Tag == tag;

        internal void MoveToScene(SceneData scene)
        {
            m_Scene = scene;
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || value == m_ActiveSelf) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool nowActive = activeInHierarchy;
            if (wasActive != nowActive) World.OnHierarchyActiveChanged(this, nowActive);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => AddComponent(componentType, null);

        /// <summary>Adds a component; prepare (the placeholder fill, see Placeholders) runs before it is attached and gets its messages.</summary>
        internal Component AddComponent(Type componentType, Action<Component> prepare)
        {
            if (m_Destroyed) return null;
            // An abstract or interface type is swapped for the concrete type that
            // Placeholders.ConcreteTypeFor gives, where Unity cannot add a component of such a
            // type at all.
            if (componentType.IsAbstract || componentType.IsInterface) componentType = Placeholders.ConcreteTypeFor(componentType);
            if (componentType == null) return null;
            if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            prepare?.Invoke(c);
            AttachComponent(c, true);
            return c;
        }

        internal void AttachComponent(Component c, bool sendMessages)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            foreach (var req in RequiredComponents.Required(c.GetType()))
                if (GetComponentDirect(req) == null) AddComponent(req);
            if (sendMessages) World.OnComponentAdded(c);
        }

        internal Component GetComponentDirect(Type type)
        {
            foreach (var c in m_Components) if (!IsNull(c) && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        /// <summary>
        /// When no attached component matches, this falls back to Placeholders.AnswerComponent
        /// instead of giving null as Unity does. TryGetComponent, GetComponent&lt;T&gt; and
        /// GetComponentInChildren take the same fallback.
        /// </summary>
        public Component GetComponent(Type type) => GetComponentDirect(type) ?? Placeholders.AnswerComponent(this, type);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => m_Components.Where(c => !IsNull(c) && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        /// <summary>The object itself is always searched, active or not; its children only when active, unless includeInactive.</summary>
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!m_Destroyed && GetComponentDirect(type) is Component own) return own;
            foreach (var go in Hierarchy(this, includeInactive))
            {
                var c = go.GetComponentDirect(type);
                if (c != null) return c;
            }
            return includeInactive || activeInHierarchy ? Placeholders.AnswerComponent(this, type) : null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Hierarchy(this, includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponentDirect(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var list = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject root, bool includeInactive)
        {
            if (IsNull(root) || (!includeInactive && !root.activeInHierarchy)) yield break;
            yield return root;
            foreach (var child in root.m_Transform.m_Children.ToArray())
                foreach (var g in Hierarchy(child.gameObject, includeInactive)) yield return g;
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains('/'))
            {
                // A path is looked for from the root objects first, then (unless it starts with '/') from any object.
                string[] parts = name.Trim('/').Split('/');
                return FindPath(parts, true) ?? (name.StartsWith("/") ? null : FindPath(parts, false));
            }
            return World.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        static GameObject FindPath(string[] parts, bool fromRoots)
        {
            foreach (var go in World.SceneObjects())
            {
                if (fromRoots && go.m_Transform.parent != null || go.name != parts[0] || !go.activeInHierarchy) continue;
                Transform t = go.m_Transform;
                for (int i = 1; i < parts.Length && t != null; i++) t = t.FindDirect(parts[i]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }
}
