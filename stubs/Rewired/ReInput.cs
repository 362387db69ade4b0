// Stand-in for the Rewired input library's entry point (ReInput): one keyboard/mouse player (id 0)
// and the system player, the keyboard, the mouse and the joysticks a host or test connects, and
// which controller was used last. Action and button state are set by the host or a test and are
// seen from the next frame on (see Track); nothing needs clearing per frame.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        internal const int SystemPlayerId = 9999999;
        internal static readonly Dictionary<string, int> s_ActionIds = new Dictionary<string, int>();

        public static PlayerHelper players { get; private set; }
        public static ControllerHelper controllers { get; private set; }

        static ReInput() => Reset();

        [ModuleInitializer]
        internal static void Register()
        {
            Engine.OnReset(Reset);
            Engine.OnFrame(() => controllers.Sample());
        }

        internal static void Reset()
        {
            s_ActionIds.Clear();
            controllers = new ControllerHelper();
            players = new PlayerHelper();
        }

        // ---- set by the host or a test ----

        public sealed class PlayerHelper
        {
            readonly Player m_Player = new Player(true);
            readonly Player m_System = new Player(false);

            internal PlayerHelper() { }

            public Player GetPlayer(int playerId) => playerId == 0 ? m_Player : playerId == SystemPlayerId ? m_System : null;
        }

        public sealed class ControllerHelper
        {
            internal readonly List<Joystick> m_Joysticks = new List<Joystick>();
            readonly Mouse m_Mouse = new Mouse();
            int m_SampledFrame = -1;
            long m_Seq;
            Vector3 m_MousePosition;

            internal ControllerHelper()
            {
                Keyboard = new Keyboard();
                MarkActive(Keyboard, 0);
                m_MousePosition = Input.mousePosition;
            }

            public Keyboard Keyboard { get; }
            public int joystickCount => m_Joysticks.Count;

            public Joystick GetJoystick(int joystickId) => m_Joysticks.Find(j => j.m_Id == joystickId);

            /// <summary>The controller with the latest input seen so far (the keyboard until another one is used).</summary>
            public Controller GetLastActiveController()
            {
                Sample();
                int now = Time.frameCount;
                Controller last = null;
                foreach (var c in Controllers())
                {
                    if (c.m_ActiveFrame > now) continue;
                    if (last == null || c.m_ActiveFrame > last.m_ActiveFrame || (c.m_ActiveFrame == last.m_ActiveFrame && c.m_ActiveSeq > last.m_ActiveSeq)) last = c;
                }
                return last ?? Keyboard;
            }

            // ---- set by the host or a test ----

            internal void MarkActive(Controller c, int frame)
            {
                if (frame < 0) return;
                c.m_ActiveFrame = frame;
                c.m_ActiveSeq = ++m_Seq;
            }

            IEnumerable<Controller> Controllers()
            {
                yield return Keyboard;
                yield return m_Mouse;
                foreach (var j in m_Joysticks) yield return j;
            }

            // Keyboard and mouse use is read from the engine's Input once per frame.
            internal void Sample()
            {
                int now = Time.frameCount;
                if (m_SampledFrame == now) return;
                m_SampledFrame = now;
                if (Keyboard.GetAnyButtonDown()) MarkActive(Keyboard, now);
                if (m_Mouse.GetAnyButtonDown() || Input.mousePosition != m_MousePosition || Input.mouseScrollDelta != Vector2.zero) MarkActive(m_Mouse, now);
                m_MousePosition = Input.mousePosition;
            }
        }
    }

    // The values one action (or button) takes over frames: a change set during frame N, or between
    // frames N and N+1, is seen from frame N+1 on; changes made before an earlier one is seen queue
    // behind it one frame each, so a press and a release set together make a one-frame press.
    internal sealed class Track
    {
        readonly List<(int frame, float value)> m_Changes = new List<(int, float)>();

        internal float Value(int frame)
        {
            float v = 0f;
            foreach (var c in m_Changes) { if (c.frame > frame) break; v = c.value; }
            return v;
        }
        internal bool Down(int frame) => Value(frame) != 0f && Value(frame - 1) == 0f;
        internal bool Up(int frame) => Value(frame) == 0f && Value(frame - 1) != 0f;

        /// <summary>Queues the value; returns the frame from which it is seen, or -1 if nothing changes.</summary>
        internal int Set(float value)
        {
            int now = Time.frameCount;
            while (m_Changes.Count > 1 && m_Changes[1].frame < now) m_Changes.RemoveAt(0);
            float last = m_Changes.Count > 0 ? m_Changes[m_Changes.Count - 1].value : 0f;
            if (last == value) return -1;
            int at = now + 1;
            if (m_Changes.Count > 0 && m_Changes[m_Changes.Count - 1].frame >= at) at = m_Changes[m_Changes.Count - 1].frame + 1;
            m_Changes.Add((at, value));
            return at;
        }
    }
}
