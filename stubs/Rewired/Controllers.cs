// Stand-in for the Rewired input library's controllers: the keyboard and the mouse read the
// engine's Input. No joystick is connected here (ReInput reports the keyboard and the mouse).
using System;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2 }

    public abstract class Controller
    {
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

    /// <summary>A gamepad: none is connected here, so there is never an instance; the type has the members the scripts call on one.</summary>
    public abstract class Joystick : Controller
    {
        Joystick() : base(ControllerType.Joystick, Guid.Empty) { }

        public abstract bool supportsVibration { get; }
        public abstract int vibrationMotorCount { get; }
        public abstract void SetVibration(int motorIndex, float motorLevel, float duration);
    }
}
