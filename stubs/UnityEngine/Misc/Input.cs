// Stand-in for Unity's legacy Input manager: keys pressed by the host (mouse buttons, axes and the mouse position
// stay at rest). As in Unity, what the host does between frames is seen in the next frame (Time.frameCount + 1).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // Frame in which the key went down, and in which it came up again (-1: not yet).
        static readonly Dictionary<KeyCode, (int down, int up)> keys = new Dictionary<KeyCode, (int, int)>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Vector3 mouse;

        static int NextFrame => Time.frameCount + 1;

        // ----- host hooks -----

        /// <summary>Host hook: the key is pressed during the next frame and released in the one after.</summary>
        public static void PressKey(KeyCode key) => keys[key] = (NextFrame, NextFrame + 1);

        /// <summary>Releases every key and button and zeroes every axis (also a host hook for a fresh start).</summary>
        public static void ResetInputAxes()
        {
            keys.Clear();
            axes.Clear();
        }

        // ----- queries -----

        public static bool GetKeyDown(KeyCode key) => keys.TryGetValue(key, out var k) && k.down == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => keys.TryGetValue(key, out var k) && k.up == Time.frameCount;
        public static bool GetKey(KeyCode key)
            => keys.TryGetValue(key, out var k) && Time.frameCount >= k.down && (k.up == -1 || Time.frameCount < k.up);

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        public static Vector3 mousePosition => mouse;
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260,
        Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
    }
}
