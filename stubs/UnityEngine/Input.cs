// Stands in for UnityEngine.Input: one touch (also seen as the mouse) and key presses, fed by the host through EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3 }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    // the keys the game reads
    public enum KeyCode
    {
        Escape = 27, Keypad0 = 256, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, Home = 278,
        F2 = 283, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291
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
                if (t.phase == TouchPhase.Ended) _touch = null;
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
