// Stand-in for UnityEngine: Input and KeyCode over keys the start or the tests feed in
// (Input.Press: down for the next frame, up the frame after; Hold/Release for longer presses; SetAxis, SetMousePosition, MoveMouse).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
        Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334, JoystickButton5 = 335,
        JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339, JoystickButton10 = 340, JoystickButton11 = 341,
        JoystickButton12 = 342, JoystickButton13 = 343, JoystickButton14 = 344, JoystickButton15 = 345, JoystickButton16 = 346, JoystickButton17 = 347,
        JoystickButton18 = 348, JoystickButton19 = 349
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PressQueue = new HashSet<KeyCode>(), s_ReleaseNext = new HashSet<KeyCode>(), s_HoldQueue = new HashSet<KeyCode>(), s_ReleaseQueue = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Vector3 s_MousePosition;
        static Vector2 s_Scroll, s_ScrollNext, s_MouseDelta, s_MouseDeltaNext;
        static string s_InputString = "", s_TypedNext = "";

        // Default buttons of the engine's input manager.
        static readonly Dictionary<string, KeyCode[]> s_Buttons = new Dictionary<string, KeyCode[]>
        {
            ["Fire1"] = new[] { KeyCode.LeftControl, KeyCode.Mouse0 }, ["Fire2"] = new[] { KeyCode.LeftAlt, KeyCode.Mouse1 }, ["Fire3"] = new[] { KeyCode.LeftShift, KeyCode.Mouse2 },
            ["Jump"] = new[] { KeyCode.Space }, ["Submit"] = new[] { KeyCode.Return, KeyCode.KeypadEnter }, ["Cancel"] = new[] { KeyCode.Escape },
        };

        // ---- stand-in hooks ----
        /// <summary>Presses the key for the next frame: GetKeyDown and GetKey true then, GetKeyUp true the frame after.</summary>
        public static void Press(KeyCode key) { s_PressQueue.Add(key); }
        /// <summary>Holds the key down from the next frame until Release.</summary>
        public static void Hold(KeyCode key) { s_HoldQueue.Add(key); }
        public static void Release(KeyCode key) { s_ReleaseQueue.Add(key); }
        public static void SetMousePosition(Vector3 position) { s_MousePosition = position; }
        public static void SetMouseScrollDelta(Vector2 delta) { s_ScrollNext = delta; }
        /// <summary>Moves the mouse by delta in the next frame: the Mouse X and Mouse Y axes answer it for that frame.</summary>
        public static void MoveMouse(Vector2 delta) { s_MouseDeltaNext += delta; }
        /// <summary>Sets a virtual axis (GetAxis/GetAxisRaw answer it until set again); 0 clears it.</summary>
        public static void SetAxis(string axisName, float value) { if (value == 0f) s_Axes.Remove(axisName); else s_Axes[axisName] = value; }
        /// <summary>Text typed for the next frame's inputString.</summary>
        public static void Type(string text) { s_TypedNext += text; }

        internal static void BeginFrame()
        {
            s_Down.Clear(); s_Up.Clear();
            foreach (KeyCode k in s_ReleaseNext) if (s_Held.Remove(k)) s_Up.Add(k);
            s_ReleaseNext.Clear();
            foreach (KeyCode k in s_ReleaseQueue) if (s_Held.Remove(k)) s_Up.Add(k);
            s_ReleaseQueue.Clear();
            foreach (KeyCode k in s_HoldQueue) if (s_Held.Add(k)) s_Down.Add(k);
            s_HoldQueue.Clear();
            foreach (KeyCode k in s_PressQueue) { if (s_Held.Add(k)) s_Down.Add(k); s_ReleaseNext.Add(k); }
            s_PressQueue.Clear();
            s_Scroll = s_ScrollNext; s_ScrollNext = Vector2.zero;
            s_MouseDelta = s_MouseDeltaNext; s_MouseDeltaNext = Vector2.zero; s_MousePosition += (Vector3)s_MouseDelta;
            s_InputString = s_TypedNext; s_TypedNext = "";
        }
        internal static void Reset()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_PressQueue.Clear(); s_ReleaseNext.Clear(); s_HoldQueue.Clear(); s_ReleaseQueue.Clear();
            s_Axes.Clear(); s_MousePosition = Vector3.zero; s_Scroll = s_ScrollNext = s_MouseDelta = s_MouseDeltaNext = Vector2.zero; s_InputString = s_TypedNext = "";
        }

        // ---- the engine's API ----
        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        static KeyCode[] Button(string name) => s_Buttons.TryGetValue(name, out KeyCode[] keys) ? keys : Array.Empty<KeyCode>();
        /// <summary>
        /// A name missing from s_Buttons gives false here, and in GetButtonDown and GetButtonUp
        /// too. Unity throws an ArgumentException for a button that is not set up. A nonzero
        /// SetAxis value under the button's name also makes GetButton true, though not the Down or
        /// Up forms.
        /// </summary>
        public static bool GetButton(string buttonName) => Button(buttonName).Any(GetKey) || s_Axes.TryGetValue(buttonName, out float v) && v != 0f;
        public static bool GetButtonDown(string buttonName) => Button(buttonName).Any(GetKeyDown);
        public static bool GetButtonUp(string buttonName) => Button(buttonName).Any(GetKeyUp);
        /// <summary>
        /// There is no smoothing: GetAxis answers exactly what GetAxisRaw does. Unity's GetAxis
        /// eases keyboard axes toward the raw value over several frames by the axis's sensitivity
        /// and gravity.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static float GetAxisRaw(string axisName)
        {
            if (s_Axes.TryGetValue(axisName, out float v)) return v;
            switch (axisName)
            {
                case "Horizontal": return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f);
                case "Mouse X": return s_MouseDelta.x;
                case "Mouse Y": return s_MouseDelta.y;
                case "Mouse ScrollWheel": return s_Scroll.y;
                // An axis name that is neither set through SetAxis nor listed above gives 0 here.
                // Unity throws an ArgumentException for an axis that is not set up.
                default: return 0f;
            }
        }
        /// <summary>
        /// Held keys and SetAxis values stay cleared until they are fed again through Hold, Press
        /// or SetAxis. Unity zeroes input for one frame only. Queued presses, holds, releases,
        /// mouse movement and scroll are not cleared here, so they still take effect at the next
        /// BeginFrame.
        /// </summary>
        public static void ResetInputAxes() { s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Axes.Clear(); }
        public static Vector3 mousePosition => s_MousePosition;
        public static Vector2 mouseScrollDelta => s_Scroll;
        /// <summary>
        /// This is fixed at true, whatever the machine. Unity reports whether a mouse is actually
        /// present.
        /// </summary>
        public static bool mousePresent => true;
        public static bool anyKey => s_Held.Count > 0;
        public static bool anyKeyDown => s_Down.Count > 0;
        public static string inputString => s_InputString;
        /// <summary>
        /// There is no touch input here: touchCount is fixed at 0 and touchSupported at false.
        /// Unity reports the device's real touches and support.
        /// </summary>
        public static int touchCount => 0;
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; }
        public static bool simulateMouseWithTouches { get; set; } = true;
        /// <summary>
        /// This is always an empty array. Unity lists the names of the connected joysticks.
        /// </summary>
        public static string[] GetJoystickNames() => Array.Empty<string>();

        static KeyCode KeyFromName(string name)
        {
            string n = (name ?? "").Trim().ToLowerInvariant();
            if (n.Length == 1)
            {
                char c = n[0];
                if (c >= 'a' && c <= 'z') return KeyCode.A + (c - 'a');
                if (c >= '0' && c <= '9') return KeyCode.Alpha0 + (c - '0');
                if (c < 128 && Enum.IsDefined(typeof(KeyCode), (int)c)) return (KeyCode)c;
            }
            if (n.StartsWith("[") && n.EndsWith("]") && n.Length == 3 && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            if (n.StartsWith("f") && int.TryParse(n.Substring(1), out int f) && f >= 1 && f <= 15) return KeyCode.F1 + (f - 1);
            if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int mb) && mb >= 0 && mb <= 6) return KeyCode.Mouse0 + mb;
            switch (n)
            {
                case "space": return KeyCode.Space; case "return": case "enter": return KeyCode.Return; case "escape": return KeyCode.Escape;
                case "tab": return KeyCode.Tab; case "backspace": return KeyCode.Backspace; case "delete": return KeyCode.Delete; case "insert": return KeyCode.Insert;
                case "home": return KeyCode.Home; case "end": return KeyCode.End; case "page up": return KeyCode.PageUp; case "page down": return KeyCode.PageDown;
                case "up": return KeyCode.UpArrow; case "down": return KeyCode.DownArrow; case "left": return KeyCode.LeftArrow; case "right": return KeyCode.RightArrow;
                case "left shift": return KeyCode.LeftShift; case "right shift": return KeyCode.RightShift; case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl; case "left alt": return KeyCode.LeftAlt; case "right alt": return KeyCode.RightAlt;
                case "left cmd": return KeyCode.LeftCommand; case "right cmd": return KeyCode.RightCommand; case "caps lock": return KeyCode.CapsLock;
            }
            if (Enum.TryParse(name, true, out KeyCode k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}
