// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (coroutines, Invoke, enabled).
using System;
using System.Collections;
using System.Collections.Generic;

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
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public Component GetComponent(string type) => m_GameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public bool TryGetComponent(Type type, out Component component) => m_GameObject.TryGetComponent(type, out component);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public Component[] GetComponents(Type type) => m_GameObject.GetComponents(type);
        public void GetComponents<T>(List<T> results) => m_GameObject.GetComponents(results);
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => m_GameObject.GetComponentInChildren(type);
        public Component GetComponentInChildren(Type type, bool includeInactive) => m_GameObject.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => m_GameObject.GetComponentsInChildren(type, includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => m_GameObject.GetComponentsInChildren(results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_GameObject.GetComponentsInChildren(includeInactive, results);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => m_GameObject.GetComponentInParent<T>(includeInactive);
        public Component GetComponentInParent(Type type) => m_GameObject.GetComponentInParent(type);
        public T[] GetComponentsInParent<T>() => m_GameObject.GetComponentsInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive) => m_GameObject.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_GameObject.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_GameObject.BroadcastMessage(methodName, parameter, options);
    }

    public partial class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set
            {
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
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            var co = StartCoroutine(routine);
            if (co != null) co.m_MethodName = methodName;
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(routine); }
        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var c in m_Coroutines.ToArray()) if (c.m_Routine == routine) Coroutines.Stop(c);
        }
        public void StopCoroutine(string methodName)
        {
            foreach (var c in m_Coroutines.ToArray()) if (c.m_MethodName == methodName) Coroutines.Stop(c);
        }
        public void StopAllCoroutines()
        {
            foreach (var c in m_Coroutines.ToArray()) Coroutines.Stop(c);
        }

        public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time, -1f);
        public bool IsInvoking() => Invokes.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Invokes.IsInvoking(this, methodName);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    internal static class RequiredComponents
    {
        static readonly Dictionary<Type, Type[]> s_Cache = new Dictionary<Type, Type[]>();
        internal static Type[] Required(Type t)
        {
            if (!s_Cache.TryGetValue(t, out var r))
            {
                var list = new List<Type>();
                foreach (RequireComponent a in t.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var x in new[] { a.m_Type0, a.m_Type1, a.m_Type2 }) if (x != null) list.Add(x);
                s_Cache[t] = r = list.ToArray();
            }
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
