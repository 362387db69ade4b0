// Stand-in for the Rewired input library's Player: action state by action id (buttons and axes)
// that the host or a test sets (Press/Release/SetAxis), the joysticks it owns and its element maps.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum AxisRange { Full = 0, Positive = 1, Negative = 2 }

    public sealed class Player
    {
        readonly Dictionary<int, Track> m_Actions = new Dictionary<int, Track>();

        internal Player(bool ownsJoysticks) { controllers = new ControllerHelper(ownsJoysticks); }

        public ControllerHelper controllers { get; }

        public bool GetButton(int actionId) => Value(actionId) != 0f;
        public bool GetButtonDown(int actionId) => m_Actions.TryGetValue(actionId, out var t) && t.Down(Time.frameCount);
        public bool GetButtonUp(int actionId) => m_Actions.TryGetValue(actionId, out var t) && t.Up(Time.frameCount);
        public bool GetButtonUp(string actionName) => ReInput.s_ActionIds.TryGetValue(actionName, out int id) && GetButtonUp(id);
        public float GetAxis(int actionId) => Value(actionId);
        public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId) => new Vector2(GetAxis(xAxisActionId), GetAxis(yAxisActionId));

        public void StopVibration()
        {
            foreach (var j in controllers.Joysticks) j.StopVibration();
        }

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
            readonly bool m_OwnsJoysticks;

            internal ControllerHelper(bool ownsJoysticks) { m_OwnsJoysticks = ownsJoysticks; }

            public MapHelper maps { get; } = new MapHelper();
            public IList<Joystick> Joysticks => m_OwnsJoysticks ? ReInput.controllers.m_Joysticks.AsReadOnly() : new List<Joystick>().AsReadOnly();

            public sealed class MapHelper
            {
                readonly List<(Controller controller, ActionElementMap map, bool enabled)> m_Maps = new List<(Controller, ActionElementMap, bool)>();

                internal MapHelper() { }

                public ActionElementMap GetFirstElementMapWithAction(Controller controller, int actionId, bool skipDisabledMaps)
                {
                    foreach (var m in m_Maps)
                        if (m.controller == controller && m.map.m_ActionId == actionId && (m.enabled || !skipDisabledMaps)) return m.map;
                    return null;
                }

                // ---- set by the host or a test ----
            }
        }
    }

    public sealed class ActionElementMap
    {
        internal readonly int m_ActionId;

        internal ActionElementMap(int actionId, int elementIdentifierId, AxisRange axisRange)
        {
            m_ActionId = actionId;
            this.elementIdentifierId = elementIdentifierId;
            this.axisRange = axisRange;
        }

        public int elementIdentifierId { get; }
        public AxisRange axisRange { get; }
    }
}
