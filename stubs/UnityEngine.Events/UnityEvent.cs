// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
// Listeners added at run time are not serialized, so Instantiate gives a clone an event without them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> m_Calls = new List<Delegate>();

        internal void Add(Delegate call) { if (call != null) m_Calls.Add(call); }
        internal void Remove(Delegate call) => m_Calls.RemoveAll(c => c.Equals(call));
        internal Delegate[] Snapshot() => m_Calls.ToArray();
        public void RemoveAllListeners() => m_Calls.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke()
        {
            foreach (UnityAction call in Snapshot()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Snapshot()) call(arg0);
        }
    }
}
