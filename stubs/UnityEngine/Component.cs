// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (coroutines, Invoke, enabled).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public override string name { get => m_GameObject != null ? m_GameObject.name : m_Name; set { if (m_GameObject != null) m_GameObject.name = value; else m_Name = value; } }
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => m_GameObject.GetComponentInParent<T>(includeInactive);
    }

    public partial class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                // Setting enabled on a destroyed behaviour is silently ignored here; Unity throws
                // MissingReferenceException instead.
                if (m_Enabled == value || m_Destroyed) return;
                bool was = isActiveAndEnabled;
                m_Enabled = value;
                World.OnBehaviourEnabledChanged(this, was);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_Dormant;
        internal bool m_EnabledCalled;
        internal int m_Order;
        internal long m_Sequence;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(routine); }
        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type;
        /// <summary>
        /// Only the one-type constructor exists here; Unity's RequireComponent also takes two or
        /// three types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
    }

    internal static class RequiredComponents
    {
        static readonly Dictionary<Type, Type[]> s_Cache = new Dictionary<Type, Type[]>();
        internal static Type[] Required(Type t)
        {
            if (!s_Cache.TryGetValue(t, out var r))
                s_Cache[t] = r = t.GetCustomAttributes(typeof(RequireComponent), true).Select(a => ((RequireComponent)a).m_Type).ToArray();
            return r;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) { this.order = order; }
    }
}
