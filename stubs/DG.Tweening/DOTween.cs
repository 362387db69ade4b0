// Stand-in for DOTween (DG.Tweening): tweens and sequences run by the engine stand-in's player loop on
// scaled time, with delays, loops, eases and callbacks; a tween whose target is a destroyed object is killed.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo, Incremental }

    public abstract class Tween
    {
        internal object m_Target, m_Id;
        internal float m_Delay, m_Duration, m_Elapsed;
        internal int m_Loops = 1;
        internal LoopType m_LoopType;
        internal Ease m_Ease = Ease.OutQuad;
        internal TweenCallback m_OnUpdate, m_OnComplete;
        internal bool m_Active = true, m_Started, m_Completed;
        internal int m_Loop;

        /// <summary>Delay plus all loops (an endless tween counts one loop, as a part of a sequence).</summary>
        internal float FullLength => m_Delay + m_Duration * Math.Max(1, m_Loops);
        internal bool TargetDestroyed => m_Target is UnityEngine.Object o && UnityEngine.Object.IsNull(o);

        internal abstract void Startup();
        internal abstract void Apply(float eased, int loop);
        /// <summary>Back to the start values, so a looping sequence can play its parts again.</summary>
        internal virtual void Rewind() { m_Completed = false; if (m_Started) Apply(Easing.Evaluate(m_Ease, 0f), 0); }

        /// <summary>Puts the tween where it is `elapsed` seconds after it began (delay included); true once complete.</summary>
        internal bool Goto(float elapsed)
        {
            if (elapsed < m_Delay) return false;
            float t = elapsed - m_Delay;
            if (!m_Started) { m_Started = true; Startup(); }
            bool done = m_Loops > 0 && t >= m_Duration * m_Loops;
            int loop; float frac;
            if (done) { loop = m_Loops - 1; frac = 1f; }
            else if (m_Duration <= 0f) { loop = 0; frac = 1f; }
            else { loop = (int)(t / m_Duration); frac = (t - loop * m_Duration) / m_Duration; }
            if (m_LoopType == LoopType.Yoyo && loop % 2 == 1) frac = 1f - frac;
            m_Loop = loop;
            Apply(Easing.Evaluate(m_Ease, frac), m_LoopType == LoopType.Incremental ? loop : 0);
            m_OnUpdate?.Invoke();
            if (done && !m_Completed) { m_Completed = true; m_OnComplete?.Invoke(); }
            return done;
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(Tween tween, float at)> m_Parts = new List<(Tween, float)>();
        float m_LastAt;
        int m_AppliedLoop;

        internal Sequence() { m_Ease = Ease.Linear; }

        void Add(Tween t, float at)
        {
            DOTween.Detach(t);
            m_Parts.Add((t, at));
            m_LastAt = at;
            m_Duration = Math.Max(m_Duration, at + t.FullLength);
        }

        /// <summary>Adds the tween after everything already in the sequence.</summary>
        public Sequence Append(Tween t) { Add(t, m_Duration); return this; }
        /// <summary>Adds the tween at the start of the last added one, so the two run together.</summary>
        public Sequence Join(Tween t) { Add(t, m_LastAt); return this; }

        internal override void Startup() { }

        internal override void Apply(float eased, int loop)
        {
            if (m_Loop != m_AppliedLoop) { m_AppliedLoop = m_Loop; Rewind(); }
            float pos = eased >= 1f ? float.PositiveInfinity : eased * m_Duration;
            foreach (var (tween, at) in m_Parts)
                if (tween.m_Active && !tween.m_Completed && pos >= at && !tween.TargetDestroyed) tween.Goto(pos - at);
        }

        internal override void Rewind()
        {
            m_Completed = false;
            for (int i = m_Parts.Count - 1; i >= 0; i--) if (!m_Parts[i].tween.TargetDestroyed) m_Parts[i].tween.Rewind();
        }

        internal void KillParts() { foreach (var p in m_Parts) { p.tween.m_Active = false; (p.tween as Sequence)?.KillParts(); } }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Active = new List<Tween>();

#pragma warning disable CA2255 // registers the per-frame work with the engine stand-in when the assembly loads
        [System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
        internal static void Register()
        {
            Engine.OnFrame(Update);
            Engine.OnReset(() => { foreach (var t in s_Active) Deactivate(t); s_Active.Clear(); ShortcutExtensions.s_Random = new System.Random(1); });
        }

        internal static T Add<T>(T t) where T : Tween { s_Active.Add(t); return t; }
        internal static void Detach(Tween t) => s_Active.Remove(t);

        static void Deactivate(Tween t) { t.m_Active = false; (t as Sequence)?.KillParts(); }

        static void Update()
        {
            if (s_Active.Count == 0) return;
            float dt = Time.deltaTime;
            foreach (var t in s_Active.ToArray())
            {
                if (!t.m_Active) continue;
                if (t.TargetDestroyed) { Deactivate(t); s_Active.Remove(t); continue; }
                t.m_Elapsed += dt;
                bool done;
                try { done = t.Goto(t.m_Elapsed); }
                catch (Exception e) { Debug.LogException(e); done = true; }
                if (done) { Deactivate(t); s_Active.Remove(t); }
            }
        }

        internal static int KillWhere(Func<Tween, bool> match, bool complete)
        {
            int n = 0;
            foreach (var t in s_Active.ToArray())
            {
                if (!t.m_Active || !match(t)) continue;
                n++;
                if (complete && t.m_Loops > 0 && !t.TargetDestroyed)
                {
                    try { t.Goto(float.PositiveInfinity); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                Deactivate(t);
                s_Active.Remove(t);
            }
            return n;
        }

        static bool Matches(Tween t, object targetOrId) => targetOrId != null && (Equals(t.m_Target, targetOrId) || Equals(t.m_Id, targetOrId));

        public static Sequence Sequence() => Add(new Sequence());

        public static TweenerCore<float> To(Func<float> getter, Action<float> setter, float endValue, float duration)
            => Add(new TweenerCore<float>(null, getter, setter, endValue, duration, Lerps.Float, Lerps.AddFloat));

        /// <summary>Kills the tweens with this target or id (with complete, they jump to their end first); returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false) => KillWhere(t => Matches(t, targetOrId), complete);
        public static int KillAll(bool complete = false) => KillWhere(t => true, complete);
        public static bool IsTweening(object targetOrId) => s_Active.Exists(t => t.m_Active && Matches(t, targetOrId));

        /// <summary>Reserves room for this many running tweens and sequences.</summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
            => s_Active.Capacity = Math.Max(s_Active.Count, tweenersCapacity + sequencesCapacity);
    }

    public static class TweenExtensions
    {
        /// <summary>Kills this tween (with complete, it jumps to its end first).</summary>
        public static void Kill(this Tween t, bool complete = false) => DOTween.KillWhere(x => x == t, complete);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.m_Id = id; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = Math.Max(0f, delay); return t; }
        /// <summary>-1 loops for ever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.m_Loops = loops < 0 ? -1 : Math.Max(1, loops);
            t.m_LoopType = loopType;
            return t;
        }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.m_OnUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }
        /// <summary>Tweens play from the moment they are made; Play on a playing (or killed) tween changes nothing.</summary>
        public static T Play<T>(this T t) where T : Tween => t;
    }

    /// <summary>How each kind of value moves between two ends (t may pass 0..1 for overshooting eases and incremental loops).</summary>
    internal static class Lerps
    {
        internal static float Float(float a, float b, float t) => a + (b - a) * t;
        internal static float AddFloat(float a, float b) => a + b;
        internal static Vector2 Vec2(Vector2 a, Vector2 b, float t) => Vector2.LerpUnclamped(a, b, t);
        internal static Vector2 AddVec2(Vector2 a, Vector2 b) => a + b;
        internal static Vector3 Vec3(Vector3 a, Vector3 b, float t) => Vector3.LerpUnclamped(a, b, t);
        internal static Vector3 AddVec3(Vector3 a, Vector3 b) => a + b;
        internal static Color Col(Color a, Color b, float t) => a + (b - a) * t;
        internal static Color AddCol(Color a, Color b) => a + b;
        internal static Quaternion Rot(Quaternion a, Quaternion b, float t) => Quaternion.SlerpUnclamped(a, b, t);
        internal static Quaternion AddRot(Quaternion a, Quaternion b) => a * b;
    }
}

namespace DG.Tweening.Core
{
    /// <summary>A tween of one value of type T between a start (read when it starts, or set by From) and an end.</summary>
    public sealed class TweenerCore<T> : Tween
    {
        readonly Func<T> m_Getter;
        readonly Action<T> m_Setter;
        readonly Func<T, T, float, T> m_Evaluate;
        readonly Func<T, T, T> m_Add;
        readonly T m_End;
        T m_Start;
        bool m_HasFrom;

        internal TweenerCore(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> evaluate, Func<T, T, T> add)
        {
            m_Target = target; m_Getter = getter; m_Setter = setter; m_End = end;
            m_Duration = Math.Max(0f, duration); m_Evaluate = evaluate; m_Add = add;
        }

        /// <summary>Starts the tween from fromValue (added to the current value when isRelative) instead of the current value; setImmediately puts the target there now.</summary>
        public TweenerCore<T> From(T fromValue, bool setImmediately = true, bool isRelative = false)
        {
            m_Start = isRelative ? m_Add(m_Getter(), fromValue) : fromValue;
            m_HasFrom = true;
            if (setImmediately) m_Setter(m_Start);
            return this;
        }

        internal override void Startup() { if (!m_HasFrom) m_Start = m_Getter(); }
        internal override void Apply(float eased, int loop) => m_Setter(m_Evaluate(m_Start, m_End, loop + eased));
    }
}
