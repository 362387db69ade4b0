// Stand-in for the Rewired input library's Player: action state by action id (buttons and axes)
// that the host or a test sets (Press/Release/SetAxis). The input manager's data (the actions' names
// and the maps binding actions to controller elements) is an asset that is not here: it is blank, so
// no action is known by name and none is mapped to an element. No joystick is connected here.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum AxisRange { Full = 0, Positive = 1, Negative = 2 }

    public sealed class Player
    {
        readonly Dictionary<int, Track> m_Actions = new Dictionary<int, Track>();

        internal Player() { }

        public ControllerHelper controllers { get; } = new ControllerHelper();

        public bool GetButton(int actionId) => Value(actionId) != 0f;
        public bool GetButtonDown(int actionId) => m_Actions.TryGetValue(actionId, out var t) && t.Down(Time.frameCount);
        public bool GetButtonUp(int actionId) => m_Actions.TryGetValue(actionId, out var t) && t.Up(Time.frameCount);
        /// <summary>No action is known by name (see the header), so none is released.</summary>
        public bool GetButtonUp(string actionName) => false;
        public float GetAxis(int actionId) => Value(actionId);
        public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId) => new Vector2(GetAxis(xAxisActionId), GetAxis(yAxisActionId));

        /// <summary>Stops the motors of the player's joysticks; none is connected.</summary>
        public void StopVibration() { }

        float Value(int actionId) => m_Actions.TryGetValue(actionId, out var t) ? t.Value(Time.frameCount) : 0f;

        // ---- set by the host or a test ----
        /// <summary>The action's button goes down: GetButtonDown on the next frame, GetButton (axis 1) until released.</summary>
        public void Press(int actionId) => SetAxis(actionId, 1f);
        /// <summary>The action's button goes up: GetButtonUp on the next frame (after the press was seen, if still pending).</summary>
        public void Release(int actionId) => SetAxis(actionId, 0f);
        /// <summary>The action's axis takes the value from the next frame on; non-zero counts as the button held.</summary>
        public void SetAxis(int actionId, float value)
        {
            if (!m_Actions.TryGetValue(actionId, out var t)) m_Actions[actionId] = t = new Track();
            t.Set(value);
        }

        public sealed class ControllerHelper
        {
            internal ControllerHelper() { }

            public MapHelper maps { get; } = new MapHelper();
            /// <summary>The joysticks the player owns: none is connected.</summary>
            public IList<Joystick> Joysticks => Array.Empty<Joystick>();

            public sealed class MapHelper
            {
                internal MapHelper() { }

                /// <summary>No action is mapped to an element (see the header).</summary>
                public ActionElementMap GetFirstElementMapWithAction(Controller controller, int actionId, bool skipDisabledMaps) => null;
            }
        }
    }

    /// <summary>A binding of an action to a controller element: the maps are blank (see the header), so there is never an instance; the type has the members the scripts read on one.</summary>
    public abstract class ActionElementMap
    {
        ActionElementMap() { }

        public abstract int elementIdentifierId { get; }
        public abstract AxisRange axisRange { get; }
    }
}
