// Stands in for Unity's Input: touches and key presses that the host or a test sets for the next frame
// (SetTouch/AddTouch, PressKey); Engine.Frame clears them at its end. Touches also drive mouse button 0
// (a Began touch is a button down, an Ended one a button up), as on a phone. No key is ever released
// (GetKeyUp is false). Leaves out axes, the accelerometer, held keys and the mouse position.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        X = 120
    }

    public static class Input
    {
        private static readonly List<Touch> _touches = new List<Touch>();
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; }

        public static int touchCount
        {
            get { return _touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return _touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _keysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && _touches.Any(t => t.phase == TouchPhase.Began);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && _touches.Any(t => t.phase == TouchPhase.Ended);
        }

        #region Set by the host and tests, for the next frame

        // The only touch of the next frame.
        public static void SetTouch(Vector2 position, TouchPhase phase = TouchPhase.Began)
        {
            _touches.Clear();
            AddTouch(position, phase);
        }

        public static void AddTouch(Vector2 position, TouchPhase phase = TouchPhase.Began)
        {
            _touches.Add(new Touch { position = position, phase = phase });
        }

        public static void PressKey(KeyCode key)
        {
            _keysDown.Add(key);
        }

        internal static void EndFrame()
        {
            _touches.Clear();
            _keysDown.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            multiTouchEnabled = true;
        }

        #endregion
    }
}
