/*
 * Event tables kept per bundle name: listeners are added, removed and dispatched under a bundle's
 * name and an event id, and Destroy ends the manager.
 */
using UnityEngine;

namespace BaseGame
{
    public interface IEventManager
    {
        IGameManager GetGameManager();

        void AddBundle(string bundle);

        void AddListener(string bundle, int evt, EventCallback callback);

        void RemoveListener(string bundle, int evt);

        void RemoveListener(string bundle, int evt, EventCallback callback);

        void Dispatch(string bundle, int evt, params object[] arguments);

        void Destroy();
    }
}
