/*
 * Defines the scene contract, a listener that owns UI panels keyed by string. It declares the
 * lifecycle methods Panel, Init, Run, ReadyCounter, Ready and Destroy, plus show and hide. It also
 * offers per-frame, GUI, timer, HTTP and coroutine hooks to its callers.
 */
using System.Collections;
using System.Collections.Generic;
using BaseGame;
using UnityEngine;
namespace BaseUI
{
    public interface IScene : IListener
    {
        IGameManager GetGameManager();

        void Panel();
        void Init(object[] arguments);
        void Run();
        void ReadyCounter();
        void Ready();
        void Destroy();
        /// <summary>
        /// Only this overload takes a panel that is already built, under an explicit key. The
        /// generic overloads below are keyed by type T and return the panel; parent defaults to
        /// null when it is left out.
        /// </summary>
        void AddPanel(string name, IUIPanel panel);
        T AddPanel<T>(GameObject parent = null) where T : IUIPanel;
        T AddPanel<T>(string bundle, GameObject parent = null) where T : IUIPanel;
        T AddPanel<T>(string bundle, string name, GameObject parent = null) where T : IUIPanel;
        T GetPanel<T>() where T : IUIPanel;
        T GetPanel<T>(string name) where T : IUIPanel;
        Dictionary<string, IUIPanel> GetPanels();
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
        /// <summary>
        /// Both overloads return the Timer they add. Because arguments is a params array, leaving
        /// it out passes an empty array, not null.
        /// </summary>
        Timer AddTimer(float seconds, TimerCallback callback, params object[] arguments);
        Timer AddTimer(float seconds, bool interval, TimerCallback callback, params object[] arguments);
        /// <summary>
        /// form defaults to null and modal to false, so a call with only a url and a callback uses
        /// both defaults.
        /// </summary>
        void AddHttpRequest(string url, System.Action<WWW> callback, WWWForm form = null, bool modal = false);
        Coroutine StartCoroutine(IEnumerator routine);
        void StopCoroutine(IEnumerator routine);
    }
}
