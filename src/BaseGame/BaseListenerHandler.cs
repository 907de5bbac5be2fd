/*
 * Holds callbacks for ListenerCallback the same way BaseEventHandler does: the event starts with
 * an empty delegate, which RemoveAll restores, so Call can invoke it without a null check.
 */
using UnityEngine;

namespace BaseGame
{
    public sealed class BaseListenerHandler
    {

        public event ListenerCallback Callback = new ListenerCallback(delegate(int evt, object[] arguments) { });

        public void Call(int evt, params object[] arguments)
        {
            Callback(evt, arguments);
        }

        public void RemoveAll()
        {
            Callback = new ListenerCallback(delegate(int evt, object[] arguments) { });
        }

        ~BaseListenerHandler()
        {
            Callback = null;
        }
    }
}
