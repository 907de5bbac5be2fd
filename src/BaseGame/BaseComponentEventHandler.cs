/*
 * Holds the callbacks for one component event id. The event starts with an empty delegate, so it
 * stays non-null after every subscriber leaves, and RemoveAll restores that state.
 */
using UnityEngine;

namespace BaseGame
{
    public class BaseComponentEventHandler
    {
        public event ComponentEventCallback Callback = new ComponentEventCallback(delegate(ComponentEvent evt) { });

        public void Call(ComponentEvent evt)
        {
            if (Callback != null)
            {
                Callback(evt);
            }
        }

        public void RemoveAll()
        {
            Callback = new ComponentEventCallback(delegate(ComponentEvent evt) { });
        }

        ~BaseComponentEventHandler()
        {
            Callback = null;
        }
    }
}
