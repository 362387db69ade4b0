/*
 * Chooses the sprite shown for an input action. It resolves a controller from the current control
 * scheme and derives a hardware GUID. It then picks the first GlyphSet in the serialized array
 * that matches keyboard mode or lists that GUID, falling back to a default gamepad set. That set
 * is asked for the sprite of the element bound to the action.
 */
using System.Linq;
using OPS.AntiCheat;
using Rewired;
using TMPro;
using UnityEngine;

namespace Common
{
    public class GlyphManager : PersistentSingleton<GlyphManager>
    {
        [SerializeField] private GlyphSet[] _glyphSets;

        protected override void Awake()
        {
            // DontDestroyOnLoad is applied only when Exists reports false at this point; base
            // Awake runs in both cases.
            if (!PersistentSingleton<GlyphManager>.Exists)
            {
                DontDestroyOnLoad(gameObject);
            }

            base.Awake();
        }

        public TMP_SpriteAsset GetGlyphSpriteAsset()
        {
            var activeController = GetActiveController(out var useKeyboardGlyphs);
            if (activeController == null)
                return null;

            var joystickGuid = GetJoystickGuid(activeController);
            // Array order decides priority: in keyboard mode either a keyboard set or a gamepad
            // set listing the GUID can match, whichever comes first.
            var glyphSet = _glyphSets.FirstOrDefault(g => (useKeyboardGlyphs && g.IsKeyboard) || (!g.IsKeyboard && g.ControllerGUIDs.Contains(joystickGuid)));
            if (glyphSet == null)
            {
                // Reached only when nothing matched, so it yields the first non-keyboard set
                // flagged IsDefault, in keyboard mode too.
                glyphSet = _glyphSets.FirstOrDefault(g => (useKeyboardGlyphs && g.IsKeyboard) || (!g.IsKeyboard && g.IsDefault));
            }

            return glyphSet != null ? glyphSet.TmpSpriteAsset : null;
        }
        
        public Sprite GetButtonGlyph(int action, bool alwaysShowGlyph = false)
        {
            var activeController = GetActiveController(out var useKeyboardGlyphs);
            if (activeController == null)
                return null;

            var joystickGuid = GetJoystickGuid(activeController);
            // Actions 31 and 32 skip the map lookup and use fixed element ids 1001 and 1000 with
            // the full axis range.
            switch (action)
            {
                case 31:
                    return GetGlyph(useKeyboardGlyphs, alwaysShowGlyph, joystickGuid, 1001, AxisRange.Full);
                case 32:
                    return GetGlyph(useKeyboardGlyphs, alwaysShowGlyph, joystickGuid, 1000, AxisRange.Full);
            }
            
            var player = ReInput.players.GetPlayer(0);
            if (player == null) 
                return null;
            // Otherwise the element comes from player 0's first element map on the active
            // controller that is bound to the action; with no player or no binding the result is
            // null.
            var elementMap = player.controllers.maps.GetFirstElementMapWithAction(activeController, action, true);
            if (elementMap == null) 
                return null;
            return GetGlyph(useKeyboardGlyphs, alwaysShowGlyph, joystickGuid, elementMap.elementIdentifierId, elementMap.axisRange);
        }

        private Controller GetActiveController(out bool useKeyboardGlyphs)
        {
            useKeyboardGlyphs = false;
            if (ReInput.controllers == null)
                return null;

            var controller = ReInput.controllers.GetLastActiveController();
            // With the Gamepad scheme and a last active controller that is not a joystick,
            // joystick 0 is used instead. With the Gamepad scheme but no last active controller,
            // neither branch matches and null is returned.
            if (controller != null && MainManager.CurrentControlScheme is EControlScheme.Gamepad)
            {
                if (controller.type != ControllerType.Joystick)
                    controller = ReInput.controllers.GetJoystick(0);
            }
            else if (MainManager.CurrentControlScheme is EControlScheme.None or EControlScheme.Keyboard)
            {
                controller = ReInput.controllers.Keyboard;
                useKeyboardGlyphs = true;
            }
            else
                return null;

            return controller;
        }

        private string GetJoystickGuid(Controller controller)
        {
            var guid = controller.hardwareTypeGuid.ToString();
            // When PlatformHandler.RunsOnSteamdeck() is true and at most one joystick is
            // connected, a fixed GUID string replaces the reported one, so set lookup no longer
            // depends on the hardware GUID.
            if (MainManager.PlatformHandler.RunsOnSteamdeck() && ReInput.controllers.joystickCount <= 1)
                guid = "2694f4b9-9d84-4f55-9ee8-78fbba744b7d";
            return guid;
        }
        private Sprite GetGlyph(bool keyboard, bool alwaysShowGlyph, string joystickGuid, int elementIdentifierId, AxisRange axisRange)
        {
            // Keyboard glyphs are suppressed by default: keyboard true with alwaysShowGlyph false
            // returns null before any set is searched.
            if (!alwaysShowGlyph & keyboard)
                return null;
            
            var glyphSet = _glyphSets.FirstOrDefault(g => (keyboard && g.IsKeyboard) || (!g.IsKeyboard && g.ControllerGUIDs.Contains(joystickGuid)));
            if (glyphSet == null)
            {
                glyphSet = _glyphSets.FirstOrDefault(g => (keyboard && g.IsKeyboard) || (!g.IsKeyboard && g.IsDefault));
            }

            if (glyphSet != null)
                return glyphSet.GetGlyph(elementIdentifierId, axisRange);
            
            Debug.Log(elementIdentifierId);
            return null;
        }
    }
}
