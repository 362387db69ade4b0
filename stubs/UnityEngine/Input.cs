// Stand-in for the Unity engine's legacy Input: keys, mouse buttons, mouse position and touches are
// state that the host or a test sets for a frame (Press/Release/SetMousePosition/SetTouches); a
// press or release is seen for exactly one frame, a held key until it is released.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
        Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6,
        JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13,
        JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static Touch[] s_Touches = new Touch[0];
        static string s_InputString = "";

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }
        /// <summary>
        /// This is fixed at false, unlike Unity, which reports whether the device supports touch;
        /// touches set through SetTouches are still counted and returned.
        /// </summary>
        public static bool touchSupported => false;
        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index) => s_Touches[index];
        /// <summary>
        /// Nothing here fills this string, so it stays empty, unlike Unity, which gives the
        /// characters typed during the frame.
        /// </summary>
        public static string inputString => s_InputString;
        public static bool anyKeyDown => s_Down.Count > 0;

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        // ---- set by the host or a test ----
        /// <summary>The key (or mouse button, KeyCode.Mouse0..6) goes down: seen by GetKeyDown this frame, GetKey until released.</summary>
        public static void Press(KeyCode key) { if (s_Held.Add(key)) s_Down.Add(key); }
        /// <summary>The key goes up: seen by GetKeyUp this frame.</summary>
        public static void Release(KeyCode key) { if (s_Held.Remove(key)) s_Up.Add(key); }
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        public static void SetScrollDelta(Vector2 delta) => mouseScrollDelta = delta;
        public static void SetTouches(params Touch[] touches) => s_Touches = touches ?? new Touch[0];

        internal static void EndFrame()
        {
            s_Down.Clear(); s_Up.Clear();
            mouseScrollDelta = Vector2.zero;
            s_InputString = "";
        }
        internal static void Reset()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear();
            s_Touches = new Touch[0]; mousePosition = Vector3.zero; mouseScrollDelta = Vector2.zero; s_InputString = "";
        }
    }
}
