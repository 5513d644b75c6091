// Stand-in for Unity's UnityEngine.Input/Touch (the engine is not available here): keys, touches, mouse and axes as
// fed by EngineHost (PressKey, SetTouches, Tap, Drag, Pinch, SetMouse...); each queued item is seen in the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
        public TouchType type { get; set; }
        public Touch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition = default, int tapCount = 1) : this()
        { this.fingerId = fingerId; this.position = position; rawPosition = position; this.phase = phase; this.deltaPosition = deltaPosition; this.tapCount = tapCount; pressure = 1f; }
    }

    public static class Input
    {
        static HashSet<KeyCode> s_queued = new HashSet<KeyCode>(), s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        static readonly Queue<Touch[]> s_touchFrames = new Queue<Touch[]>();
        static Touch[] s_touches = new Touch[0];
        static Vector2 s_rawMouse, s_mouse, s_mouseDelta; static bool s_rawMouseDown;
        static readonly bool[] s_btn = new bool[3], s_prevBtn = new bool[3];
        internal static float s_queuedScroll; static float s_scroll;

        internal static void QueueKey(KeyCode k) { lock (s_queued) s_queued.Add(k); }
        internal static void QueueTouches(Touch[] t) { lock (s_touchFrames) s_touchFrames.Enqueue((Touch[])t.Clone()); }
        internal static void QueueTap(Vector2 p, int tapCount)
        {
            QueueTouches(new[] { new Touch(0, p, TouchPhase.Began, default, tapCount) });
            QueueTouches(new[] { new Touch(0, p, TouchPhase.Ended, default, tapCount) });
        }
        internal static void QueueDrag(Vector2 from, Vector2 to, int frames)
        {
            frames = Math.Max(1, frames); QueueTouches(new[] { new Touch(0, from, TouchPhase.Began) });
            var prev = from;
            for (int i = 1; i <= frames; i++) { var p = Vector2.Lerp(from, to, (float)i / frames); QueueTouches(new[] { new Touch(0, p, TouchPhase.Moved, p - prev) }); prev = p; }
            QueueTouches(new[] { new Touch(0, to, TouchPhase.Ended) });
        }
        internal static void QueuePinch(Vector2 c, float d0, float d1, int frames)
        {
            frames = Math.Max(1, frames); var h = new Vector2(d0 / 2f, 0f);
            QueueTouches(new[] { new Touch(0, c - h, TouchPhase.Began), new Touch(1, c + h, TouchPhase.Began) });
            for (int i = 1; i <= frames; i++)
            {
                var nh = new Vector2(Mathf.Lerp(d0, d1, (float)i / frames) / 2f, 0f); var dd = nh - h;
                QueueTouches(new[] { new Touch(0, c - nh, TouchPhase.Moved, -dd), new Touch(1, c + nh, TouchPhase.Moved, dd) }); h = nh;
            }
            QueueTouches(new[] { new Touch(0, c - h, TouchPhase.Ended), new Touch(1, c + h, TouchPhase.Ended) });
        }
        internal static void SetMouse(Vector2 p, bool down) { s_rawMouse = p; s_rawMouseDown = down; }

        internal static void BeginFrame()
        {
            lock (s_queued) { s_up = s_held; s_down = s_queued; s_held = new HashSet<KeyCode>(s_queued); s_queued = new HashSet<KeyCode>(); }
            foreach (var k in s_down) s_up.Remove(k);
            lock (s_touchFrames) s_touches = s_touchFrames.Count > 0 ? s_touchFrames.Dequeue() : new Touch[0];
            for (int i = 0; i < s_touches.Length; i++) s_touches[i] = new Touch(s_touches[i].fingerId, s_touches[i].position, s_touches[i].phase, s_touches[i].deltaPosition, s_touches[i].tapCount == 0 ? 1 : s_touches[i].tapCount) { deltaTime = Time.deltaTime };
            Array.Copy(s_btn, s_prevBtn, 3);
            var old = s_mouse;
            if (s_touches.Length > 0)
            {
                var t0 = s_touches[0]; s_rawMouse = s_mouse = t0.position;
                s_btn[0] = t0.phase != TouchPhase.Ended && t0.phase != TouchPhase.Canceled;
                if (t0.phase == TouchPhase.Began) s_prevBtn[0] = false;
                if (!s_btn[0]) s_prevBtn[0] = true;
                s_rawMouseDown = false;
            }
            else { s_mouse = s_rawMouse; s_btn[0] = s_rawMouseDown; }
            s_mouseDelta = s_mouse - old;
            s_scroll = s_queuedScroll; s_queuedScroll = 0f;
        }
        internal static void ResetAll()
        {
            lock (s_queued) { s_queued.Clear(); s_held.Clear(); s_down.Clear(); s_up.Clear(); }
            lock (s_touchFrames) s_touchFrames.Clear();
            s_touches = new Touch[0]; s_rawMouse = s_mouse = s_mouseDelta = Vector2.zero; s_rawMouseDown = false;
            Array.Clear(s_btn, 0, 3); Array.Clear(s_prevBtn, 0, 3); s_scroll = s_queuedScroll = 0f;
        }

        static int MouseKey(KeyCode k) => k >= KeyCode.Mouse0 && k <= KeyCode.Mouse2 ? k - KeyCode.Mouse0 : -1;
        public static bool GetKey(KeyCode key) { int m = MouseKey(key); return m >= 0 ? GetMouseButton(m) : s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { int m = MouseKey(key); return m >= 0 ? GetMouseButtonDown(m) : s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { int m = MouseKey(key); return m >= 0 ? GetMouseButtonUp(m) : s_up.Contains(key); }
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse ScrollWheel": return s_scroll;
                case "Mouse X": return s_mouseDelta.x * 0.1f;
                case "Mouse Y": return s_mouseDelta.y * 0.1f;
                case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                default: return 0f;
            }
        }

        public static int touchCount => s_touches.Length;
        public static Touch GetTouch(int index) => s_touches[index];
        public static Touch[] touches => (Touch[])s_touches.Clone();
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => new Vector3(s_mouse.x, s_mouse.y, 0f);
        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && s_btn[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && s_btn[button] && !s_prevBtn[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && !s_btn[button] && s_prevBtn[button];
    }
}
