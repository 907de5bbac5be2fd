/*
 * Sits at the root of the framework: it owns the event manager, the bundles keyed by simple type
 * name and a shared Hashtable store, and drives start-up and shutdown for everything below it. The
 * constructor hooks Shutdown to BaseGame.Instance's shutdown event, then calls
 * RegisterEventManager before RegisterBundles, so AddBundle works only if a subclass adds its
 * event manager in the first hook. StartUp injects bundle fields, runs the hooks, starts each
 * bundle and then calls Run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace BaseGame
{
    public abstract class BaseGameManager : IGameManager
    {
        protected Dictionary<string, IBundle> mBundles;
        protected IEventManager mEventManager;
        protected Hashtable mStoreData;

        public BaseGameManager()
        {
            mBundles = new Dictionary<string, IBundle>();
            mEventManager = null;
            mStoreData = new Hashtable();
            BaseGame.Instance.OnShutdownHandler += Shutdown;
            RegisterEventManager();
            RegisterBundles();
        }

        public Hashtable GetStoreData()
        {
            return mStoreData;
        }

        public T GetStoreData<T>(string key)
        {
            // A missing key yields null, which casts to null for reference types but throws
            // NullReferenceException when T is a value type.
            return (T)mStoreData[key];
        }

        public T AddEventManager<T>() where T : IEventManager
        {
            T em;
            Type type = typeof(T);
            // Replaces any event manager already set; the type needs a public constructor that
            // takes this game manager as its only argument.
            em = (T)Activator.CreateInstance(type, new object[] { this });
            mEventManager = em;
            return em;
        }

        public T GetEventManager<T>() where T : IEventManager
        {
            return (T)mEventManager;
        }

        public IEventManager GetEventManager()
        {
            return mEventManager;
        }

        public T AddBundle<T>() where T : IBundle
        {
            IBundle bundle;
            Type type = typeof(T);
            if (!mBundles.TryGetValue(type.Name, out bundle))
            {
                bundle = (IBundle)Activator.CreateInstance(type, new object[] { this });
                mBundles.Add(type.Name, bundle);
                // Registers the alias only after the bundle's constructor has finished, and needs
                // mEventManager to be set already.
                mEventManager.AddBundle(type.Name);
            }
            return (T)bundle;
        }

        public T GetBundle<T>() where T : IBundle
        {
            Type type = typeof(T);
            IBundle bundle;
            return mBundles.TryGetValue(type.Name, out bundle) ? (T)bundle : default(T);
        }

        public IBundle GetBundle(string alias)
        {
            IBundle bundle;
            return mBundles.TryGetValue(alias, out bundle) ? bundle : null;
        }

        public Dictionary<string, IBundle> GetBundles()
        {
            return mBundles;
        }

        /// <summary>
        /// Fills instance fields of obj, public or not, by matching the full names of their types.
        /// A controller field's type name is split on dots: for
        /// Game.ShopBundle.Controllers.PriceController, the third part from the end, ShopBundle, is
        /// used as the bundle alias and the last part, PriceController, as the controller alias. A
        /// bundle field gets the bundle registered under the type's simple name, or null if there
        /// is none.
        /// </summary>
        public void Injection(object obj)
        {
            Type pt = obj.GetType();
            FieldInfo[] fis = pt.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            IBundle bundle;
            IController controller;
            for (int i = 0; i < fis.Length; ++i)
            {
                Type type = fis[i].FieldType;
                // IsMatch with a plain word is a substring test, and only direct subclasses of
                // BaseController or BaseBundle match, so a type that derives through an
                // intermediate class is skipped.
                if (Regex.IsMatch(type.FullName, "Bundle") && Regex.IsMatch(type.FullName, "Controller") && type.BaseType == typeof(BaseController))
                {
                    string[] items = type.FullName.Split('.');
                    // The full name needs at least three dot-separated parts and the named bundle
                    // must exist, or this line or the next throws.
                    bundle = GetBundle(items[items.Length - 3]);
                    controller = bundle.GetController(items[items.Length - 1]);
                    fis[i].SetValue(obj, controller);
                }
                else if (Regex.IsMatch(type.FullName, "Bundle") && type.BaseType == typeof(BaseBundle))
                {
                    bundle = GetBundle(type.Name);
                    fis[i].SetValue(obj, bundle);
                }
            }
        }

        /// <summary>
        /// Sets to null every instance field whose type's full name contains Bundle, without the
        /// base-type checks that Injection uses, so it can also clear fields Injection never set.
        /// </summary>
        public void ClearInjection(object obj)
        {
            Type pt = obj.GetType();
            FieldInfo[] fis = pt.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            for (int i = 0; i < fis.Length; ++i)
            {
                Type type = fis[i].FieldType;
                if (Regex.IsMatch(type.FullName, "Bundle") && Regex.IsMatch(type.FullName, "Controller"))
                {
                    fis[i].SetValue(obj, null);
                }
                else if (Regex.IsMatch(type.FullName, "Bundle"))
                {
                    fis[i].SetValue(obj, null);
                }
            }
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
        /// Bundle fields are injected before any listener hook runs, and the manager and bundle
        /// hooks run before each bundle starts its controllers; Run comes last.
        /// </summary>
        public void StartUp()
        {
            foreach (KeyValuePair<string, IBundle> pair in mBundles)
            {
                Injection(pair.Value);
            }
            OnListener();
            foreach (KeyValuePair<string, IBundle> pair in mBundles)
            {
                pair.Value.OnListener();
            }
            OnInit();
            foreach (KeyValuePair<string, IBundle> pair in mBundles)
            {
                pair.Value.OnInit();
            }
            foreach (KeyValuePair<string, IBundle> pair in mBundles)
            {
                ((BaseBundle)pair.Value).StartUp();
            }
            Run();
        }

        /// <summary>
        /// Runs from BaseGame.Instance's shutdown event. Each bundle shuts down its controllers
        /// before its own injected fields are cleared, and the event manager is destroyed last,
        /// once no bundle is left.
        /// </summary>
        private void Shutdown()
        {
            OnDestroy();
            BaseBundle bundle;
            foreach (KeyValuePair<string, IBundle> pair in mBundles)
            {
                bundle = (BaseBundle)pair.Value;
                bundle.Shutdown();
                ClearInjection(bundle);
            }
            mBundles.Clear();
            mEventManager.Destroy();
            mEventManager = null;
        }

        /// <summary>
        /// Override to call AddEventManager; it runs before RegisterBundles.
        /// </summary>
        protected virtual void RegisterEventManager() { }

        /// <summary>
        /// Override to call AddBundle for each bundle.
        /// </summary>
        protected virtual void RegisterBundles() { }

        protected virtual void OnListener() { }

        protected virtual void OnInit() { }

        protected virtual void OnDestroy() { }

        protected virtual void Run() { }
    }
}
