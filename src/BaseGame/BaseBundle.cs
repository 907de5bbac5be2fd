/*
 * Groups a set of controllers under one alias, the class's simple type name. It gives bundle code
 * short paths to the game manager, other bundles, its own controllers, the shared event manager
 * and the update, GUI, timer, HTTP and coroutine services on BaseGame.Instance. The game manager
 * builds each bundle with itself as the only constructor argument, and the constructor then lets
 * the subclass add controllers through RegisterControllers. StartUp must run before the
 * controllers are used: it fills their bundle and controller fields by reflection, then runs the
 * listener and init hooks, the bundle's before the controllers'. Shutdown runs the destroy hooks,
 * clears those fields and drops the game manager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace BaseGame
{
    public abstract class BaseBundle  : IBundle
    {
        /// <summary>
        /// Key under which this bundle's listeners and dispatches are filed in the event manager;
        /// it matches the key the game manager registers, since both are the type's simple name.
        /// </summary>
        protected string mAlias;
        protected IGameManager mGameManager;
        protected IEventManager mEventManager;
        protected Dictionary<string, IController> mControllers;

        public BaseBundle(IGameManager gm)
        {
            mAlias = GetType().Name;
            mGameManager = gm;
            // Fetched once here, so the game manager must already hold its event manager when
            // bundles are built; BaseGameManager ensures this by calling RegisterEventManager
            // before RegisterBundles.
            mEventManager = gm.GetEventManager();
            mControllers = new Dictionary<string, IController>();
            // Runs from the base constructor, so a subclass's own constructor body has not run
            // yet. With BaseEventManager, calling AddListener here throws KeyNotFoundException,
            // because the game manager registers this alias with the event manager only after this
            // constructor returns.
            RegisterControllers();
        }

        public string GetAlias()
        {
            return mAlias;
        }

        public IGameManager GetGameManager()
        {
            return mGameManager;
        }

        public T GetBundle<T>() where T : IBundle
        {
            return mGameManager.GetBundle<T>();
        }

        public IBundle GetBundle(string alias)
        {
            return mGameManager.GetBundle(alias);
        }

        public T AddController<T>() where T : IController
        {
            IController controller;
            Type type = typeof(T);
            // Controllers are keyed by simple type name, so a second call for the same type
            // returns the existing instance, and two types with the same name in different
            // namespaces share one slot.
            if (!mControllers.TryGetValue(type.Name, out controller))
            {
                // The controller type needs a public constructor that accepts this bundle as its
                // only argument.
                controller = (IController)Activator.CreateInstance(type, new object[] { this });
                mControllers.Add(type.Name, controller);
            }
            return (T)controller;
        }

        public T GetController<T>() where T : IController
        {
            Type type = typeof(T);
            IController controller;
            // Returns null when no controller of that name was added; nothing is created here.
            return mControllers.TryGetValue(type.Name, out controller) ? (T)controller : default(T);
        }

        public IController GetController(string alias)
        {
            IController controller;
            return mControllers.TryGetValue(alias, out controller) ? controller : null;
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

        /// <summary>
        /// Listeners are filed under this bundle's alias, so only Dispatch calls made under the
        /// same alias reach them.
        /// </summary>
        public void AddListener(int evt, EventCallback callback)
        {
            mEventManager.AddListener(mAlias, evt, callback);
        }

        public void RemoveListener(int evt)
        {
            mEventManager.RemoveListener(mAlias, evt);
        }

        public void RemoveListener(int evt, EventCallback callback)
        {
            mEventManager.RemoveListener(mAlias, evt, callback);
        }

        public void Dispatch(int evt, params object[] arguments)
        {
            mEventManager.Dispatch(mAlias, evt, arguments);
        }

        /// <summary>
        /// Every controller's injected fields are set before any OnListener runs, and all listener
        /// hooks run before any OnInit, so init code can dispatch events that the other controllers
        /// are already listening for.
        /// </summary>
        public void StartUp()
        {
            foreach (KeyValuePair<string, IController> pair in mControllers)
            {
                mGameManager.Injection(pair.Value);
            }
            OnListener();
            foreach (KeyValuePair<string, IController> pair in mControllers)
            {
                pair.Value.OnListener();
            }
            OnInit();
            foreach (KeyValuePair<string, IController> pair in mControllers)
            {
                pair.Value.OnInit();
            }
        }

        /// <summary>
        /// Afterwards the bundle holds no game manager, so GetBundle throws NullReferenceException.
        /// Every controller must derive from BaseController, or the cast in the loop throws
        /// InvalidCastException.
        /// </summary>
        public void Shutdown()
        {
            OnDestroy();          
            foreach (KeyValuePair<string, IController> pair in mControllers)
            {
                BaseController controller = (BaseController)pair.Value;
                controller.OnDestroy();
                // Needs mGameManager, which is why that field is nulled only after the loop.
                mGameManager.ClearInjection(controller);
            }
            mGameManager = null;
            mControllers.Clear();
        }       

        protected virtual void RegisterControllers() { }

        public virtual void OnListener() { }

        public virtual void OnInit() { }

        public virtual void OnDestroy() { }
    }
}
