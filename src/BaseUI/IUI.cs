/*
 * Declares two UI contracts, and both are listeners. IUI is a standalone element with a Modal
 * flag, visibility control and the shared update, GUI, timer, HTTP and coroutine hooks. IUIPanel
 * adds a backing GameObject, a link to its owning IScene, panel lookup and readiness queries, and
 * lifecycle steps from Create through Destroy.
 */
using System.Collections;
using System.Collections.Generic;
using BaseGame;
using UnityEngine;
namespace BaseUI
{
    public interface IUI : IListener
    {
        bool Modal { get; set; }

        void AddOnUpdate(UpdateCallback handler);
        void RemoveOnUpdate(UpdateCallback handler);
        void AddOnGUI(GUICallback handler);
        void AddTimer(Timer timer);
        Timer AddTimer(float seconds, TimerCallback callback, params object[] arguments);
        Timer AddTimer(float seconds, bool interval, TimerCallback callback, params object[] arguments);
        void AddHttpRequest(string url, System.Action<WWW> callback, WWWForm form = null, bool modal = false);
        Coroutine StartCoroutine(IEnumerator routine);
        void StopCoroutine(IEnumerator routine);

        /// <summary>
        /// Besides the IsShow query, visibility has four ways in (Show, ShowTop, ShowModal and
        /// Toggle), with Hide as the way out.
        /// </summary>
        bool IsShow();
        void Show();
        void ShowTop();
        void ShowModal();
        void Hide();
        void Toggle();
        void Destroy();
    }

    public interface IUIPanel : IListener
    {
        bool Modal { get; set; }
        GameObject Object { get; set; }

        /// <summary>
        /// SetScene takes the owner as a plain IScene. GetScene&lt;T&gt; returns it as any T
        /// constrained to IScene, so the caller picks the concrete scene type.
        /// </summary>
        void SetScene(IScene scene);
        T GetScene<T>() where T : IScene;
        T GetPanel<T>() where T : IUIPanel;
        T GetPanel<T>(string name) where T : IUIPanel;
        Dictionary<string, IUIPanel> GetPanels();
        bool IsReady<T>() where T : IUIPanel;
        bool IsReady();

        void AddOnUpdate(UpdateCallback handler);
        void RemoveOnUpdate(UpdateCallback handler);
        void AddOnGUI(GUICallback handler);
        void AddTimer(Timer timer);
        Timer AddTimer(float seconds, TimerCallback callback, params object[] arguments);
        Timer AddTimer(float seconds, bool interval, TimerCallback callback, params object[] arguments);
        void AddHttpRequest(string url, System.Action<WWW> callback, WWWForm form = null, bool modal = false);
        Coroutine StartCoroutine(IEnumerator routine);
        void StopCoroutine(IEnumerator routine);

        /// <summary>
        /// Only IUIPanel declares Create, ahead of the Init, Run, ReadyCounter and Ready steps it
        /// shares with IScene; Init receives an object array.
        /// </summary>
        void Create();
        void Init(object[] arguments);
        void Run();
        void ReadyCounter();
        void Ready();
        bool IsShow();
        void Show();
        void ShowTop();
        void ShowModal();
        void Hide();
        void Toggle();
        void Destroy();
    }
}
