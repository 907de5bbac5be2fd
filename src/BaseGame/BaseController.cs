/*
 * Base for the controllers a bundle owns. BaseBundle.AddController builds each one with the owning
 * bundle as its only constructor argument. Bundle, controller and game manager lookups are
 * forwarded to that bundle, and service calls go to BaseGame.Instance. The bundle calls OnListener
 * and OnInit during its StartUp, after injecting this object's bundle and controller fields, and
 * calls OnDestroy during its Shutdown, before clearing those fields.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace BaseGame
{
    public abstract class BaseController : IController
    {
        protected string mAlias;
        protected IGameManager mGameManager;
        protected IBundle mBundle;

        public BaseController(IBundle bd)
        {
            mAlias = GetType().Name;
            // Cached at construction; GetGameManager below asks the bundle instead, so it returns
            // null once the bundle has shut down, while this field still holds the manager.
            mGameManager = bd.GetGameManager();
            mBundle = bd;
        }

        public string GetAlias()
        {
            return mAlias;
        }

        public IGameManager GetGameManager()
        {
            return mBundle.GetGameManager();
        }

        public T GetBundle<T>() where T : IBundle
        {
            return mBundle.GetBundle<T>();
        }

        public IBundle GetBundle(string alias)
        {
            return mBundle.GetBundle(alias);
        }

        /// <summary>
        /// Searches only the owning bundle, so it returns null even when another bundle has a
        /// controller of that type.
        /// </summary>
        public T GetController<T>() where T : IController
        {
            return mBundle.GetController<T>();
        }

        public IController GetController(string alias)
        {
            return mBundle.GetController(alias);
        }

        public void AddOnUpdate(UpdateCallback handler)
        {
            BaseGame.Instance.OnUpdateHandler += handler;
        }

        public void RemoveOnUpdate(UpdateCallback handler)
        {
            BaseGame.Instance.OnUpdateHandler -= handler;
        }

        public void AddOnGUI(GUICallback handler)
        {
            BaseGame.Instance.OnGUIHandler += handler;
        }

        public void AddTimer(Timer timer)
        {
            BaseGame.Instance.AddTimer(timer);
        }

        public Timer AddTimer(float seconds, TimerCallback callback, params object[] arguments)
        {
            return BaseGame.Instance.AddTimer(seconds, callback, arguments);
        }

        public Timer AddTimer(float seconds, bool interval, TimerCallback callback, params object[] arguments)
        {
            return BaseGame.Instance.AddTimer(seconds, interval, callback, arguments);
        }

        public void AddHttpRequest(string url, Action<WWW> callback, WWWForm form = null, bool modal = false)
        {
            BaseGame.Instance.AddHttpRequest(url, callback, form, modal);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return BaseGame.Instance.StartCoroutine(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            BaseGame.Instance.StopCoroutine(routine);
        }

        public virtual void OnListener() { }

        public virtual void OnInit() { }

        public virtual void OnDestroy() { }
    }
}
