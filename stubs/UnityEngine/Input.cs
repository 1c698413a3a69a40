// Stands in for UnityEngine.Input: one touch (also seen as the mouse) and key presses, fed by the host through EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public sealed class Input
    {
        static Touch? _touch;
        static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

        public static int touchCount { get { return _touch.HasValue ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (index != 0 || !_touch.HasValue) throw new System.ArgumentException("Index out of bounds.");
            return _touch.Value;
        }

        // the touch is also the left mouse button, as on a phone
        public static bool GetMouseButton(int button) { return button == 0 && _touch.HasValue && _touch.Value.phase != TouchPhase.Ended; }

        public static bool GetKeyDown(KeyCode key) { return _keysDown.Contains(key); }

        internal static void SetTouch(TouchPhase phase, Vector2 position)
        {
            _touch = new Touch { position = position, phase = phase };
        }

        internal static void PressKey(KeyCode key) { _keysDown.Add(key); }

        // after a frame: a began or moved touch stands still, an ended one is gone, pressed keys come up
        internal static void EndFrame()
        {
            if (_touch.HasValue)
            {
                Touch t = _touch.Value;
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) _touch = null;
                else { t.phase = TouchPhase.Stationary; _touch = t; }
            }
            _keysDown.Clear();
        }

        internal static void Reset()
        {
            _touch = null;
            _keysDown.Clear();
        }
    }
}
