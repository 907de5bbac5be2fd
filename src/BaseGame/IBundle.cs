/*
 * Contract of a bundle: an alias, access to the game manager and other bundles, controllers by
 * type or alias, an id-keyed event table, and lifecycle hooks.
 */
using UnityEngine;

namespace BaseGame
{
    public interface IBundle
    {
        string GetAlias();

        IGameManager GetGameManager();

        T GetBundle<T>() where T : IBundle;

        IBundle GetBundle(string alias);

        T AddController<T>() where T : IController;

        T GetController<T>() where T : IController;

        IController GetController(string alias);

        void AddListener(int evt, EventCallback callback);

        void RemoveListener(int evt);

        void RemoveListener(int evt, EventCallback callback);

        void Dispatch(int evt, params object[] arguments);

        void OnListener();

        void OnInit();

        void OnDestroy();
    }
}
