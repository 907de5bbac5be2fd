/*
 * Holds the callbacks for one bundle event id. Call invokes them without a null check and relies
 * on the empty delegate the event starts with, which RemoveAll restores.
 */
using UnityEngine;

namespace BaseGame
{
    public sealed class BaseEventHandler
    {

        public event EventCallback Callback = new EventCallback(delegate(int evt, object[] arguments) { });

        public void Call(int evt, params object[] arguments)
        {
            Callback(evt, arguments);
        }

        public void RemoveAll()
        {
            Callback = new EventCallback(delegate(int evt, object[] arguments) { });
        }

        ~BaseEventHandler()
        {
            Callback = null;
        }
    }
}
