// Stand-in for the Unity engine's coroutine scheduler, yield instructions, AsyncOperation and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal object m_Wait;
        internal int m_WaitFrame;
        internal float m_ResumeTime;
        internal bool m_Done;
        internal Coroutine m_Parent;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        internal void Complete() => isDone = true;
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static void Reset() => s_All.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, Coroutine parent = null)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_Parent = parent };
            owner.m_Coroutines.Add(co);
            s_All.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Owner.m_Coroutines.Remove(co);
            s_All.Remove(co);
            foreach (var child in s_All.Where(c => c.m_Parent == co).ToArray()) Stop(child);
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            foreach (var c in mb.m_Coroutines.ToArray()) Stop(c);
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            co.m_Owner.m_Coroutines.Remove(co);
            s_All.Remove(co);
        }

        static void Step(Coroutine co)
        {
            while (true)
            {
                if (co.m_Done) return;
                bool more;
                try { more = co.m_Routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.m_Owner); Finish(co); return; }
                if (!more) { Finish(co); return; }
                object y = co.m_Routine.Current;
                co.m_WaitFrame = Time.frameCount;
                switch (y)
                {
                    case WaitForSeconds w: co.m_Wait = w; co.m_ResumeTime = Time.time + w.m_Seconds; return;
                    case IEnumerator nested when !(y is CustomYieldInstruction):
                        {
                            if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy) { Finish(co); return; }
                            var child = Start(co.m_Owner, nested, co);
                            if (child.m_Done) continue;
                            co.m_Wait = child; return;
                        }
                    default: co.m_Wait = y; return;
                }
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.m_Wait)
            {
                case WaitForSeconds _: return Time.time >= co.m_ResumeTime && Time.frameCount > co.m_WaitFrame;
                case Coroutine c: return c.m_Done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return Time.frameCount > co.m_WaitFrame;
            }
        }

        /// <summary>Resumes, after Update, every coroutine whose wait is over.</summary>
        internal static void Tick()
        {
            foreach (var co in s_All.ToArray())
            {
                if (co.m_Done) continue;
                var owner = co.m_Owner;
                if (Object.IsNull(owner) || !owner.gameObject.activeInHierarchy) { Stop(co); continue; }
                if (Ready(co)) Step(co);
            }
        }
    }

    internal static class Invokes
    {
        class Entry { public MonoBehaviour mb; public string method; public float time; }
        static readonly List<Entry> s_Entries = new List<Entry>();
        internal static void Reset() => s_Entries.Clear();

        internal static void Add(MonoBehaviour mb, string method, float delay)
            => s_Entries.Add(new Entry { mb = mb, method = method, time = Time.time + delay });

        /// <summary>Drops the behaviour's pending invokes (it is destroyed).</summary>
        internal static void Cancel(MonoBehaviour mb) => s_Entries.RemoveAll(e => e.mb == (object)mb);

        internal static void Tick()
        {
            foreach (var e in s_Entries.ToArray())
            {
                if (Object.IsNull(e.mb)) { s_Entries.Remove(e); continue; }
                if (e.time > Time.time || !e.mb.gameObject.activeInHierarchy) continue;
                s_Entries.Remove(e);
                var m = Messages.Find(e.mb.GetType(), e.method);
                // When Messages.Find gives null, the entry is dropped without a message, whereas
                // Unity logs an error for an Invoke whose method it cannot find.
                if (m != null) Messages.Call(e.mb, m, null);
            }
        }
    }
}
