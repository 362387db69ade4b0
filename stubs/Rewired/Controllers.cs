// Stand-in for the Rewired input library's controllers: the keyboard and the mouse read the
// engine's Input; a joystick's buttons and vibration motors are state the host or a test sets.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2 }

    public abstract class Controller
    {
        internal int m_ActiveFrame = -1;
        internal long m_ActiveSeq;

        internal Controller(ControllerType type, Guid hardwareTypeGuid)
        {
            this.type = type;
            this.hardwareTypeGuid = hardwareTypeGuid;
        }

        public ControllerType type { get; }
        public Guid hardwareTypeGuid { get; }

        public bool GetAnyButtonDown() => AnyButton(true);
        public bool GetAnyButtonUp() => AnyButton(false);

        internal abstract bool AnyButton(bool down);
    }

    public sealed class Keyboard : Controller
    {
        static readonly KeyCode[] s_Keys = Enum.GetValues<KeyCode>().Where(k => k > KeyCode.None && k < KeyCode.Mouse0).ToArray();

        internal Keyboard() : base(ControllerType.Keyboard, Guid.Empty) { }

        /// <summary>A keyboard element's id is its KeyCode's value.</summary>
        public KeyCode GetKeyCodeById(int elementIdentifierId) =>
            elementIdentifierId > 0 && elementIdentifierId < (int)KeyCode.Mouse0 && Enum.IsDefined(typeof(KeyCode), elementIdentifierId) ? (KeyCode)elementIdentifierId : KeyCode.None;

        internal override bool AnyButton(bool down) => s_Keys.Any(k => down ? Input.GetKeyDown(k) : Input.GetKeyUp(k));
    }

    internal sealed class Mouse : Controller
    {
        internal Mouse() : base(ControllerType.Mouse, Guid.Empty) { }

        internal override bool AnyButton(bool down)
        {
            for (int b = 0; b <= 6; b++)
                if (down ? Input.GetMouseButtonDown(b) : Input.GetMouseButtonUp(b)) return true;
            return false;
        }
    }

    public sealed class Joystick : Controller
    {
        internal readonly int m_Id;
        readonly Dictionary<int, Track> m_Buttons = new Dictionary<int, Track>();
        readonly float[] m_Levels;
        readonly float[] m_Until;

        internal Joystick(int id, Guid hardwareTypeGuid, int vibrationMotorCount) : base(ControllerType.Joystick, hardwareTypeGuid)
        {
            m_Id = id;
            m_Levels = new float[Math.Max(0, vibrationMotorCount)];
            m_Until = new float[m_Levels.Length];
        }

        public bool supportsVibration => m_Levels.Length > 0;
        public int vibrationMotorCount => m_Levels.Length;

        /// <summary>Runs the motor at the level (0..1) for duration seconds of unscaled time; 0 or less runs it until stopped.</summary>
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            if (motorIndex < 0 || motorIndex >= m_Levels.Length) return;
            m_Levels[motorIndex] = Mathf.Clamp01(motorLevel);
            m_Until[motorIndex] = duration > 0f ? Time.unscaledTime + duration : float.PositiveInfinity;
        }

        internal void StopVibration() => Array.Clear(m_Levels, 0, m_Levels.Length);

        internal override bool AnyButton(bool down)
        {
            int now = Time.frameCount;
            return m_Buttons.Values.Any(t => down ? t.Down(now) : t.Up(now));
        }

        // ---- set by the host or a test ----

        void SetButton(int elementIdentifierId, float value)
        {
            if (!m_Buttons.TryGetValue(elementIdentifierId, out var t)) m_Buttons[elementIdentifierId] = t = new Track();
            ReInput.controllers.MarkActive(this, t.Set(value));
        }
    }
}
