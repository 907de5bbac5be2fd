// Engine stand-in: the scene's roots, the frame loop, script messages and the destroy queue.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Engine
    {
        static readonly List<GameObject> sRoots = new List<GameObject>();
        static readonly List<MonoBehaviour> sScripts = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> sDestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();
        internal static readonly List<Coroutine> EndOfFrame = new List<Coroutine>();

        public static List<GameObject> Roots() { return new List<GameObject>(sRoots); }

        public static void AddRoot(GameObject go) { if (!sRoots.Contains(go)) sRoots.Add(go); }
        public static void RemoveRoot(GameObject go) { sRoots.Remove(go); }

        public static void Register(MonoBehaviour mb) { sScripts.Add(mb); }

        public static void QueueDestroy(Object obj, float when) { sDestroyQueue.Add(new KeyValuePair<Object, float>(obj, when)); }

        static MethodInfo Find(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (sMethods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1 && !candidate.IsGenericMethod) { m = candidate; break; }
            }
            sMethods[key] = m;
            return m;
        }

        /// <summary>Calls a script's message method by name, as the engine does; exceptions are logged and the frame goes on.</summary>
        public static object Send(object target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static bool Runs(MonoBehaviour mb) { return !mb.mDestroyed && mb.mEnabled && mb.gameObject != null && mb.gameObject.activeInHierarchy; }

        /// <summary>
        /// No FixedUpdate runs in this stub's frame, unlike Unity, which calls it on a fixed
        /// timestep.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            sScripts.RemoveAll(s => s.mDestroyed);
            MonoBehaviour[] scripts = sScripts.ToArray();
            foreach (MonoBehaviour mb in scripts)
                if (!mb.mStarted && Runs(mb)) { mb.mStarted = true; Send(mb, "Start", null); }
            foreach (MonoBehaviour mb in scripts)
                if (mb.mStarted && Runs(mb)) Send(mb, "Update", null);
            foreach (MonoBehaviour mb in sScripts.ToArray())
                foreach (Coroutine co in mb.mCoroutines.ToArray())
                    if (Runs(mb)) co.Tick();
            foreach (MonoBehaviour mb in scripts)
                if (mb.mStarted && Runs(mb)) Send(mb, "LateUpdate", null);
            GUIDrawn.Begin();
            foreach (MonoBehaviour mb in scripts)
                if (mb.mStarted && Runs(mb)) Send(mb, "OnGUI", null);
            GUIDrawn.End();
            foreach (Coroutine co in EndOfFrame.ToArray())
            {
                EndOfFrame.Remove(co);
                co.Resume();
            }
            foreach (KeyValuePair<Object, float> pair in sDestroyQueue.ToArray())
            {
                if (pair.Value > Time.time) continue;
                sDestroyQueue.Remove(pair);
                if (pair.Key) pair.Key.DestroyNow();
            }
            Input.EndFrame();
        }

        public static void Quit()
        {
            foreach (MonoBehaviour mb in sScripts.ToArray())
                if (!mb.mDestroyed) Send(mb, "OnApplicationQuit", null);
        }

        /// <summary>Destroys every object of the scene and starts the clock again (for tests).</summary>
        public static void Clear()
        {
            foreach (GameObject root in Roots()) root.DestroyNow();
            sRoots.Clear();
            sScripts.Clear();
            sDestroyQueue.Clear();
            EndOfFrame.Clear();
            Time.Restart();
            Input.ResetAll();
        }
    }
}
