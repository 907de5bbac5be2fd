// Part of the engine stand-in (UnityEngine): keyboard, mouse and touch state; with no device attached nothing is pressed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly object s_Lock = new object();
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Released = new HashSet<KeyCode>();
        private static Vector3 s_MousePosition = Vector3.zero;
        private static Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition
        {
            get
            {
                lock (s_Lock)
                {
                    return s_MousePosition;
                }
            }
        }

        /// <summary>
        /// Always zero here, unlike Unity, which gives the wheel's movement this frame.
        /// </summary>
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }

        public static bool touchSupported { get { return false; } }

        public static bool multiTouchEnabled { get; set; } = true;

        public static Touch[] touches
        {
            get
            {
                lock (s_Lock)
                {
                    return (Touch[])s_Touches.Clone();
                }
            }
        }

        public static int touchCount
        {
            get
            {
                lock (s_Lock)
                {
                    return s_Touches.Length;
                }
            }
        }

        public static Touch GetTouch(int index)
        {
            lock (s_Lock)
            {
                if (index < 0 || index >= s_Touches.Length)
                {
                    throw new ArgumentException("Index out of bounds.");
                }
                return s_Touches[index];
            }
        }

        public static bool anyKey
        {
            get
            {
                lock (s_Lock)
                {
                    return s_Held.Count > 0;
                }
            }
        }

        public static bool anyKeyDown
        {
            get
            {
                lock (s_Lock)
                {
                    return s_Pressed.Count > 0;
                }
            }
        }

        public static bool GetKey(KeyCode key)
        {
            lock (s_Lock)
            {
                return s_Held.Contains(key);
            }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            lock (s_Lock)
            {
                return s_Pressed.Contains(key);
            }
        }

        public static bool GetKeyUp(KeyCode key)
        {
            lock (s_Lock)
            {
                return s_Released.Contains(key);
            }
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(MouseKey(button));
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(MouseKey(button));
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(MouseKey(button));
        }

        private static KeyCode MouseKey(int button)
        {
            if (button < 0 || button > 6)
            {
                throw new ArgumentException("Invalid mouse button index.");
            }
            return KeyCode.Mouse0 + button;
        }

        /// <summary>
        /// Unlike Unity, key state changes only through these calls, and the down and up flags last
        /// until EndFrame rather than for one frame. A press and release before EndFrame leaves
        /// GetKeyDown and GetKeyUp both true and GetKey false. Pressing a key that is already held
        /// sets no new down flag.
        /// </summary>
        internal static void SetKey(KeyCode key, bool down)
        {
            lock (s_Lock)
            {
                if (down)
                {
                    if (s_Held.Add(key))
                    {
                        s_Pressed.Add(key);
                    }
                }
                else if (s_Held.Remove(key))
                {
                    s_Released.Add(key);
                }
            }
        }

        internal static void SetMouseButton(int button, bool down)
        {
            SetKey(MouseKey(button), down);
        }

        internal static void SetMousePosition(Vector3 position)
        {
            lock (s_Lock)
            {
                s_MousePosition = position;
            }
        }

        internal static void SetTouches(Touch[] touches)
        {
            lock (s_Lock)
            {
                s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
            }
        }

        internal static void EndFrame()
        {
            lock (s_Lock)
            {
                s_Pressed.Clear();
                s_Released.Clear();
            }
        }

        internal static void ResetAll()
        {
            lock (s_Lock)
            {
                s_Held.Clear();
                s_Pressed.Clear();
                s_Released.Clear();
                s_MousePosition = Vector3.zero;
                s_Touches = new Touch[0];
            }
        }
    }
}
