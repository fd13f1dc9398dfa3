// Stand-in for Unity's Input: the touches and keys the host gives through Engine.Fingers and Engine.Keys; no mouse, no tilt.
using System;
using System.Collections.Generic;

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

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static Touch[] _touches = new Touch[0];
        private static KeyCode[] _keys = new KeyCode[0];
        private static KeyCode[] _keysDown = new KeyCode[0];

        public static Touch[] touches => (Touch[])_touches.Clone();
        public static int touchCount => _touches.Length;
        public static Vector3 acceleration => Vector3.zero;
        public static Vector3 mousePosition => Vector3.zero;
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetKeyDown(KeyCode key) => Array.IndexOf(_keysDown, key) >= 0;
        public static bool GetKey(KeyCode key) => Array.IndexOf(_keys, key) >= 0;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;

        // At the start of each frame, finger i of the host's list is the touch with fingerId i: Began on its first frame,
        // then Moved or Stationary; a finger gone from the list is Ended for one frame at its last point, then gone.
        internal static void Advance(Vector2[] fingers, KeyCode[] keys)
        {
            var next = new List<Touch>();
            for (int i = 0; i < fingers.Length; i++)
            {
                int last = Array.FindIndex(_touches, t => t.fingerId == i && t.phase != TouchPhase.Ended);
                TouchPhase phase = last < 0 ? TouchPhase.Began : _touches[last].position == fingers[i] ? TouchPhase.Stationary : TouchPhase.Moved;
                next.Add(new Touch { fingerId = i, position = fingers[i], phase = phase });
            }
            foreach (Touch t in _touches)
            {
                if (t.fingerId >= fingers.Length && t.phase != TouchPhase.Ended)
                {
                    next.Add(new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Ended });
                }
            }
            _touches = next.ToArray();
            _keysDown = Array.FindAll(keys, k => Array.IndexOf(_keys, k) < 0);
            _keys = keys;
        }

        internal static void Clear()
        {
            _touches = new Touch[0];
            _keys = _keysDown = new KeyCode[0];
        }
    }
}
