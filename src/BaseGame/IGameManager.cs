/*
 * What a game manager offers: a shared Hashtable store, event managers and bundles fetched by type
 * or alias, Injection into an object and its undoing, and the engine services of update and GUI
 * handlers, timers, http requests and coroutines; StartUp begins the game.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace BaseGame
{
    public interface IGameManager
    {
        Hashtable GetStoreData();

        T GetStoreData<T>(string key);

        T AddEventManager<T>() where T : IEventManager;

        T GetEventManager<T>() where T : IEventManager;

        IEventManager GetEventManager();

        T AddBundle<T>() where T : IBundle;

        T GetBundle<T>() where T : IBundle;

        IBundle GetBundle(string alias);

        Dictionary<string, IBundle> GetBundles();

        void Injection(object obj);

        void ClearInjection(object obj);

        void AddOnUpdate(UpdateCallback handler);

        void RemoveOnUpdate(UpdateCallback handler);

        void AddOnGUI(GUICallback handler);

        void AddTimer(Timer timer);

        Timer AddTimer(float seconds, TimerCallback callback, params object[] arguments);

        Timer AddTimer(float seconds, bool interval, TimerCallback callback, params object[] arguments);

        /// <summary>
        /// Same signature as BaseGame.AddHttpRequest, where modal locks the UI until the response
        /// arrives.
        /// </summary>
        void AddHttpRequest(string url, Action<WWW> callback, WWWForm form = null, bool modal = false);

        Coroutine StartCoroutine(IEnumerator routine);

        void StopCoroutine(IEnumerator routine);

        void StartUp();
    }
}
