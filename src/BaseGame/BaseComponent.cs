/*
 * Gives a Unity component its own event table, separate from the bundle-wide event manager, plus
 * the same pass-through helpers for update, GUI, timers and HTTP requests on BaseGame.Instance.
 * Listeners are grouped per integer event id in BaseComponentEventHandler objects that are created
 * on first use. Dispatch wraps its arguments in a ComponentEvent that names this component as the
 * sender.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace BaseGame
{
    public class BaseComponent : MonoBehaviour, IComponent
    {
        /// <summary>
        /// Maps an event id to its handler; a handler stays here after its last callback is
        /// removed, until RemoveListener(evt) or RemoveListeners drops it.
        /// </summary>
        private Dictionary<int, BaseComponentEventHandler> mEvents = new Dictionary<int, BaseComponentEventHandler>();

        public void AddOnUpdate(UpdateCallback handler)
        {
            BaseGame.Instance.OnUpdateHandler += handler;
        }

        public void RemoveOnUpdate(UpdateCallback handler)
        {
            BaseGame.Instance.OnUpdateHandler -= handler;
        }

        public void AddOnGUI(GUICallback handler)
        {
            BaseGame.Instance.OnGUIHandler += handler;
        }

        public void AddTimer(Timer timer)
        {
            BaseGame.Instance.AddTimer(timer);
        }

        public Timer AddTimer(float seconds, TimerCallback callback, params object[] arguments)
        {
            return BaseGame.Instance.AddTimer(seconds, callback, arguments);
        }

        public Timer AddTimer(float seconds, bool interval, TimerCallback callback, params object[] arguments)
        {
            return BaseGame.Instance.AddTimer(seconds, interval, callback, arguments);
        }

        public void AddHttpRequest(string url, Action<WWW> callback, WWWForm form = null, bool modal = false)
        {
            BaseGame.Instance.AddHttpRequest(url, callback, form, modal);
        }

        /// <summary>
        /// Sets the table to null, so any later AddListener, RemoveListener or Dispatch on this
        /// component throws NullReferenceException.
        /// </summary>
        protected void DestroyListener()
        {
            mEvents.Clear();
            mEvents = null;
        }

        public void AddListener(int evt, ComponentEventCallback callback)
        {
            BaseComponentEventHandler handler;
            if (!mEvents.TryGetValue(evt, out handler))
            {
                handler = new BaseComponentEventHandler();
                mEvents.Add(evt, handler);
            }
            // Adding the same callback twice makes it run twice per dispatch.
            handler.Callback += callback;
        }

        public void RemoveListener(int evt)
        {
            mEvents.Remove(evt);
        }

        public void RemoveListeners()
        {
            mEvents.Clear();
        }

        public void RemoveListener(int evt, ComponentEventCallback callback)
        {
            BaseComponentEventHandler handler;
            if (mEvents.TryGetValue(evt, out handler))
            {
                handler.Callback -= callback;
            }
        }

        /// <summary>
        /// An id with no handler is ignored.
        /// </summary>
        public void Dispatch(int evt, params object[] arguments)
        {
            BaseComponentEventHandler handler;
            if (mEvents.TryGetValue(evt, out handler))
            {
                handler.Call(new ComponentEvent(this, evt, arguments));
            }
        }

        /// <summary>
        /// Routes by the event's Type and keeps its sender, so an event received from another
        /// component can be passed on with its original source.
        /// </summary>
        public void Dispatch(ComponentEvent evt)
        {
            BaseComponentEventHandler handler;
            if (mEvents.TryGetValue(evt.Type, out handler))
            {
                handler.Call(evt);
            }
        }
    }
}
