/*
 * A per-object event table for scenes, panels and windows. Callbacks collect under an event id in
 * a BaseListenerHandler that is made on the first AddListener for that id, and Dispatch hands the
 * id and its arguments to that handler. Dispatching an id that nobody added does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BaseGame
{
    /// <summary>
    /// A local event table, keyed by event id; the base of scenes, panels and windows.
    /// </summary>
    public abstract class BaseListener : IListener
    {
        private Dictionary<int, BaseListenerHandler> mEvents = new Dictionary<int, BaseListenerHandler>();

        public void AddListener(int evt, ListenerCallback callback)
        {
            BaseListenerHandler handler;
            if (!mEvents.TryGetValue(evt, out handler))
            {
                handler = new BaseListenerHandler();
                mEvents.Add(evt, handler);
            }
            handler.Callback += callback;
        }

        /// <summary>
        /// Drops the id's whole handler, so every callback added under it goes at once.
        /// </summary>
        public void RemoveListener(int evt)
        {
            mEvents.Remove(evt);
        }

        /// <summary>
        /// Takes off one callback but keeps the id's handler, even when no callback is left; an
        /// unknown id is ignored.
        /// </summary>
        public void RemoveListener(int evt, ListenerCallback callback)
        {
            BaseListenerHandler handler;
            if (mEvents.TryGetValue(evt, out handler))
            {
                handler.Callback -= callback;
            }
        }

        public void RemoveListeners()
        {
            mEvents.Clear();
        }

        public void Dispatch(int evt, params object[] arguments)
        {
            BaseListenerHandler handler;
            if (mEvents.TryGetValue(evt, out handler))
            {
                handler.Call(evt, arguments);
            }
        }
    }
}
