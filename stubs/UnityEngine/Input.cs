// Stand-in for the Unity engine: the phone's input (mouse button 0 and one touch, keys, the gyro)
// as the host feeds it frame by frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None, Escape, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Space, Return }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 rotationRate { get { return Vector3.zero; } }
        public Vector3 rotationRateUnbiased { get { return Vector3.zero; } }
    }

    public static class Input
    {
        static bool held, wasHeld, down, up;
        static Vector3 mouse;
        static readonly List<Touch> touches = new List<Touch>();
        static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly Gyroscope gyroscope = new Gyroscope();

        /// <summary>The host's feed for the coming frame: pointer position, whether button 0 (and the
        /// one touch) is held, and the touch's phase and movement since the last frame.</summary>
        public static void SetPointer(Vector3 position, bool pressed, TouchPhase? phase = null, Vector2 delta = default(Vector2))
        {
            mouse = position;
            held = pressed;
            touches.Clear();
            if (phase.HasValue) touches.Add(new Touch { phase = phase.Value, position = position, deltaPosition = delta });
        }

        /// <summary>The key reads as down and held on the coming frame only.</summary>
        public static void PressKey(KeyCode key) { nextKeys.Add(key); }

        internal static void BeginFrame()
        {
            down = held && !wasHeld;
            up = !held && wasHeld;
            keys.Clear();
            keys.UnionWith(nextKeys);
            nextKeys.Clear();
        }

        internal static void EndFrame()
        {
            wasHeld = held;
            if (touches.Count > 0 && (touches[0].phase == TouchPhase.Ended || touches[0].phase == TouchPhase.Canceled)) touches.Clear();
        }

        internal static void Clear()
        {
            held = wasHeld = down = up = false;
            mouse = Vector3.zero;
            touches.Clear(); keys.Clear(); nextKeys.Clear();
        }

        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static float GetAxis(string axisName) { return 0f; }
        public static Gyroscope gyro { get { return gyroscope; } }
    }
}
