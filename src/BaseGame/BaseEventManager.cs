/*
 * Files event listeners in two levels, bundle alias and then integer event id, so a dispatch
 * reaches only the listeners registered under the same alias. The game manager registers each
 * bundle's alias through AddBundle when it creates the bundle. Every other method indexes that
 * alias directly and throws KeyNotFoundException if it was never registered.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BaseGame
{
    public class BaseEventManager : IEventManager
    {

        protected IGameManager mGameManager;
        protected Dictionary<string, Dictionary<int, BaseEventHandler>> mBundleEvents;

        public BaseEventManager(IGameManager gm)
        {
            mGameManager = gm;
            mBundleEvents = new Dictionary<string, Dictionary<int, BaseEventHandler>>();
        }

        public IGameManager GetGameManager()
        {
            return mGameManager;
        }

        /// <summary>
        /// Can be called again for an alias already present; its existing listeners are kept.
        /// </summary>
        public void AddBundle(string bundle)
        {
            if (!mBundleEvents.ContainsKey(bundle))
            {
                mBundleEvents.Add(bundle, new Dictionary<int, BaseEventHandler>());
            }
        }

        public void AddListener(string bundle, int evt, EventCallback callback)
        {
            Dictionary<int, BaseEventHandler> events = mBundleEvents[bundle];
            BaseEventHandler handler;
            if (!events.TryGetValue(evt, out handler))
            {
                handler = new BaseEventHandler();
                events.Add(evt, handler);
            }
            handler.Callback += callback;
        }

        public void RemoveListener(string bundle, int evt)
        {
            mBundleEvents[bundle].Remove(evt);
        }

        public void RemoveListener(string bundle, int evt, EventCallback callback)
        {
            Dictionary<int, BaseEventHandler> events = mBundleEvents[bundle];
            BaseEventHandler handler;
            if (events.TryGetValue(evt, out handler))
            {
                handler.Callback -= callback;
            }
        }

        public void Dispatch(string bundle, int evt, params object[] arguments)
        {
            Dictionary<int, BaseEventHandler> events = mBundleEvents[bundle];
            BaseEventHandler handler;
            // An event id with no handler is ignored.
            if (events.TryGetValue(evt, out handler))
            {
                handler.Call(evt, arguments);
            }
        }

        /// <summary>
        /// Empties each bundle's listener table but keeps the alias keys, so later calls still find
        /// the bundle and dispatches do nothing.
        /// </summary>
        public void Destroy()
        {
            foreach (KeyValuePair<string, Dictionary<int, BaseEventHandler>> pair in mBundleEvents)
            {
                pair.Value.Clear();
            }
            mGameManager = null;
        }
    }
}
