/*
 * Lifecycle hooks a controller shares with IBundle: listeners, init, destroy.
 */
using UnityEngine;

namespace BaseGame
{
    public interface IController
    {
        void OnListener();

        void OnInit();

        void OnDestroy();
    }
}
