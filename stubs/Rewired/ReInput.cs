// Stand-in for the Rewired input library's entry point (ReInput): one keyboard/mouse player (id 0)
// and the system player, the keyboard and the mouse (no joystick is connected here), and which
// controller was used last. Action state is set by the host or a test and is seen from the next
// frame on (see Track); nothing needs clearing per frame.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        internal const int SystemPlayerId = 9999999;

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
            controllers = new ControllerHelper();
            players = new PlayerHelper();
        }

        public sealed class PlayerHelper
        {
            readonly Player m_Player = new Player();
            readonly Player m_System = new Player();

            internal PlayerHelper() { }

            public Player GetPlayer(int playerId) => playerId == 0 ? m_Player : playerId == SystemPlayerId ? m_System : null;
        }

        public sealed class ControllerHelper
        {
            readonly Mouse m_Mouse = new Mouse();
            int m_SampledFrame = -1;
            Controller m_LastActive;
            Vector3 m_MousePosition;

            internal ControllerHelper()
            {
                Keyboard = new Keyboard();
                m_LastActive = Keyboard;
                m_MousePosition = Input.mousePosition;
            }

            public Keyboard Keyboard { get; }
            /// <summary>No joystick is connected.</summary>
            public int joystickCount => 0;
            public Joystick GetJoystick(int joystickId) => null;

            /// <summary>The controller with the latest input seen so far (the keyboard until another one is used).</summary>
            public Controller GetLastActiveController()
            {
                Sample();
                return m_LastActive;
            }

            // Keyboard and mouse use is read from the engine's Input once per frame (the mouse wins a frame both are used in).
            internal void Sample()
            {
                int now = Time.frameCount;
                if (m_SampledFrame == now) return;
                m_SampledFrame = now;
                if (Keyboard.GetAnyButtonDown()) m_LastActive = Keyboard;
                if (m_Mouse.GetAnyButtonDown() || Input.mousePosition != m_MousePosition || Input.mouseScrollDelta != Vector2.zero) m_LastActive = m_Mouse;
                m_MousePosition = Input.mousePosition;
            }
        }
    }

    // The values one action takes over frames: a change set during frame N, or between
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

        /// <summary>Queues the value (unless it is the one already last queued).</summary>
        internal void Set(float value)
        {
            int now = Time.frameCount;
            while (m_Changes.Count > 1 && m_Changes[1].frame < now) m_Changes.RemoveAt(0);
            float last = m_Changes.Count > 0 ? m_Changes[m_Changes.Count - 1].value : 0f;
            if (last == value) return;
            int at = now + 1;
            if (m_Changes.Count > 0 && m_Changes[m_Changes.Count - 1].frame >= at) at = m_Changes[m_Changes.Count - 1].frame + 1;
            m_Changes.Add((at, value));
        }
    }
}
