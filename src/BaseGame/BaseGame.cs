using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace BaseGame
{
    /// <summary>
    /// The engine's side of the framework: one object that lives for the whole game, runs the
    /// update and GUI handlers, the timers, the http requests and the coroutines of objects that
    /// are not MonoBehaviours, and raises the shutdown when the application quits.
    /// </summary>
    public class BaseGame : MonoBehaviour
    {
        private static BaseGame mInstance;

        private List<Timer> mTimers = new List<Timer>();
        private Dictionary<Timer, float> mElapsed = new Dictionary<Timer, float>();

        public event UpdateCallback OnUpdateHandler;
        public event GUICallback OnGUIHandler;
        public event Action OnShutdownHandler;

        public static BaseGame Instance
        {
            get
            {
                if (mInstance == null)
                {
                    GameObject go = new GameObject("BaseGame");
                    DontDestroyOnLoad(go);
                    mInstance = go.AddComponent<BaseGame>();
                }
                return mInstance;
            }
        }

        public void AddOnUpdate(UpdateCallback handler)
        {
            OnUpdateHandler += handler;
        }

        public void RemoveOnUpdate(UpdateCallback handler)
        {
            OnUpdateHandler -= handler;
        }

        public void AddTimer(Timer timer)
        {
            mTimers.Add(timer);
            mElapsed[timer] = 0;
        }

        public Timer AddTimer(float seconds, TimerCallback callback, params object[] arguments)
        {
            Timer timer = new Timer(seconds, callback, arguments);
            AddTimer(timer);
            return timer;
        }

        public Timer AddTimer(float seconds, bool interval, TimerCallback callback, params object[] arguments)
        {
            Timer timer = new Timer(seconds, interval, callback, arguments);
            AddTimer(timer);
            return timer;
        }

        public void AddHttpRequest(string url, Action<WWW> callback, WWWForm form = null, bool modal = false)
        {
            StartCoroutine(HttpRequest(url, callback, form, modal));
        }

        private IEnumerator HttpRequest(string url, Action<WWW> callback, WWWForm form, bool modal)
        {
            if (modal)
            {
                Core.LockUI();
            }
            WWW request = form == null ? new WWW(url) : new WWW(url, form);
            yield return request;
            if (modal)
            {
                Core.UnLockUI();
            }
            callback(request);
        }

        /// <summary>
        /// Drops every timer; the update and GUI handlers stay.
        /// </summary>
        public void Reset()
        {
            mTimers.Clear();
            mElapsed.Clear();
        }

        void Update()
        {
            if (OnUpdateHandler != null)
            {
                // A handler that an earlier one removed in this frame (a scene switch destroying
                // its panels) is not called any more.
                foreach (Delegate handler in OnUpdateHandler.GetInvocationList())
                    if (OnUpdateHandler != null && Array.IndexOf(OnUpdateHandler.GetInvocationList(), handler) >= 0) ((UpdateCallback)handler)();
            }
            // A callback may add or reset timers, so the list is walked over a copy.
            foreach (Timer timer in mTimers.ToArray())
            {
                float elapsed;
                if (!mElapsed.TryGetValue(timer, out elapsed))
                {
                    continue;
                }
                elapsed += Time.deltaTime;
                if (elapsed < timer.Seconds)
                {
                    mElapsed[timer] = elapsed;
                    continue;
                }
                timer.Call();
                if (timer.Interval && mElapsed.ContainsKey(timer))
                {
                    mElapsed[timer] = 0;
                }
                else
                {
                    mTimers.Remove(timer);
                    mElapsed.Remove(timer);
                }
            }
        }

        void OnGUI()
        {
            if (OnGUIHandler != null)
            {
                OnGUIHandler();
            }
        }

        void OnApplicationQuit()
        {
            if (OnShutdownHandler != null)
            {
                OnShutdownHandler();
            }
        }
    }
}
