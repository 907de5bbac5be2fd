/*
 * The event table a listener offers: callbacks by id, removed singly, per id or all, then
 * dispatched.
 */
using UnityEngine;

namespace BaseGame
{
    public interface IListener
    {
        void AddListener(int evt, ListenerCallback callback);

        void RemoveListener(int evt);

        void RemoveListener(int evt, ListenerCallback callback);

        void RemoveListeners();

        void Dispatch(int evt, params object[] arguments);
    }
}
