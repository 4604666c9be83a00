// Stand-in for UnityEngine: Input, whose state the host sets for the next frame (Down/Up follow from the previous frame).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        int m_FingerId;
        Vector2 m_Position, m_RawPosition, m_PositionDelta;
        float m_TimeDelta;
        int m_TapCount;
        TouchPhase m_Phase;
        public int fingerId { get { return m_FingerId; } set { m_FingerId = value; } }
        public Vector2 position { get { return m_Position; } set { m_Position = value; } }
        public Vector2 rawPosition { get { return m_RawPosition; } set { m_RawPosition = value; } }
        public Vector2 deltaPosition { get { return m_PositionDelta; } set { m_PositionDelta = value; } }
        public float deltaTime { get { return m_TimeDelta; } set { m_TimeDelta = value; } }
        public int tapCount { get { return m_TapCount; } set { m_TapCount = value; } }
        public TouchPhase phase { get { return m_Phase; } set { m_Phase = value; } }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_NextKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<string> s_NextButtons = new HashSet<string>();
        internal static readonly bool[] s_NextMouse = new bool[7];
        internal static readonly Dictionary<string, float> s_NextAxes = new Dictionary<string, float>();
        static Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        internal static Vector3 s_MousePosition;
        internal static string[] s_Joysticks = new string[0];
        static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_PrevKeys = new HashSet<KeyCode>();
        static HashSet<string> s_Buttons = new HashSet<string>(), s_PrevButtons = new HashSet<string>();
        static bool[] s_Mouse = new bool[7], s_PrevMouse = new bool[7];
        static Vector3 s_CurMousePosition;

        internal static void NextFrame()
        {
            s_PrevKeys = s_Keys; s_Keys = new HashSet<KeyCode>(s_NextKeys);
            s_PrevButtons = s_Buttons; s_Buttons = new HashSet<string>(s_NextButtons);
            s_PrevMouse = s_Mouse; s_Mouse = (bool[])s_NextMouse.Clone();
            s_CurMousePosition = s_MousePosition;
            s_Axes = new Dictionary<string, float>(s_NextAxes);
        }
        internal static void Reset()
        {
            s_NextKeys.Clear(); s_NextButtons.Clear(); Array.Clear(s_NextMouse, 0, s_NextMouse.Length); s_Axes.Clear(); s_NextAxes.Clear();
            s_MousePosition = s_CurMousePosition = Vector3.zero; s_Joysticks = new string[0];
            s_Keys.Clear(); s_PrevKeys.Clear(); s_Buttons.Clear(); s_PrevButtons.Clear();
            s_Mouse = new bool[7]; s_PrevMouse = new bool[7];
        }
        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key) && !s_PrevKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !s_Keys.Contains(key) && s_PrevKeys.Contains(key);
        /// <summary>
        /// A button name that was never set reads as not pressed here, while Unity throws
        /// ArgumentException for a button not set up in its input settings.
        /// </summary>
        public static bool GetButtonDown(string name) => s_Buttons.Contains(name) && !s_PrevButtons.Contains(name);
        public static bool GetButtonUp(string name) => !s_Buttons.Contains(name) && s_PrevButtons.Contains(name);
        /// <summary>
        /// The stored value is returned as is, with 0 for an axis that was never set, while Unity's
        /// GetAxis smooths toward the raw value and throws ArgumentException for an axis that is
        /// not configured.
        /// </summary>
        public static float GetAxis(string name) => s_Axes.TryGetValue(name, out float v) ? v : 0f;
        public static float GetAxisRaw(string name) => s_Axes.TryGetValue(name, out float v) ? v : 0f;
        public static bool GetMouseButton(int button) => s_Mouse[button];
        public static bool GetMouseButtonDown(int button) => s_Mouse[button] && !s_PrevMouse[button];
        public static bool GetMouseButtonUp(int button) => !s_Mouse[button] && s_PrevMouse[button];
        public static Vector3 mousePosition => s_CurMousePosition;
        public static bool anyKeyDown => s_Keys.Except(s_PrevKeys).Any() || s_Buttons.Except(s_PrevButtons).Any() || Enumerable.Range(0, 7).Any(GetMouseButtonDown);
        public static string[] GetJoystickNames() => (string[])s_Joysticks.Clone();
        /// <summary>
        /// Always an empty array here, while Unity returns the touches of the current frame.
        /// </summary>
        public static Touch[] touches => new Touch[0];
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6,
        JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13,
        JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
    }
}
