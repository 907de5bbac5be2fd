/*
 * Declares a system extension contract that mirrors the scene API. It covers game manager access,
 * lifecycle hooks, panel add, lookup and removal by type or name, readiness checks and visibility,
 * plus update, GUI, timer, HTTP and coroutine hooks. Unlike IScene, it does not extend IListener.
 */
using System.Collections;
using BaseGame;
using UnityEngine;

namespace BaseUI
{
    public interface ISystemExtension
    {
        IGameManager GetGameManager();
        void Panel();
        /// <summary>
        /// Init takes no arguments here, whereas IScene.Init receives an object array.
        /// </summary>
        void Init();
        void Run();
        void ReadyCounter();
        void Ready();
        void Destroy();
        /// <summary>
        /// No overload takes a panel that is already built. Each add is keyed by type T, with
        /// optional bundle and name strings.
        /// </summary>
        T AddPanel<T>(GameObject parent = null) where T : IUIPanel;
        T AddPanel<T>(string bundle, GameObject parent = null) where T : IUIPanel;
        T AddPanel<T>(string bundle, string name, GameObject parent = null) where T : IUIPanel;
        T GetPanel<T>() where T : IUIPanel;
        T GetPanel<T>(string name) where T : IUIPanel;
        /// <summary>
        /// global defaults to false, so GetPanels() is the same call as GetPanels(false);
        /// IScene.GetPanels has no such parameter.
        /// </summary>
        System.Collections.Generic.Dictionary<string, IUIPanel> GetPanels(bool global = false);
        void RemovePanel<T>() where T : IUIPanel;
        void RemovePanel(string name);
        bool IsReady<T>() where T : IUIPanel;
        bool IsReady(string name);
        void Show();
        void Hide();

        void AddOnUpdate(UpdateCallback handler);
        void RemoveOnUpdate(UpdateCallback handler);
        void AddOnGUI(GUICallback handler);
        void AddTimer(Timer timer);
        Timer AddTimer(float seconds, TimerCallback callback, params object[] arguments);
        Timer AddTimer(float seconds, bool interval, TimerCallback callback, params object[] arguments);
        void AddHttpRequest(string url, System.Action<WWW> callback, WWWForm form = null, bool modal = false);
        Coroutine StartCoroutine(IEnumerator routine);
        void StopCoroutine(IEnumerator routine);
    }
}
