// Engine stand-in: components, behaviours, scripts and scriptable objects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }
        public virtual Transform transform { get { return mGameObject == null ? null : mGameObject.transform; } }
        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
        public override string name { get { return mGameObject != null ? mGameObject.name : base.name; } set { if (mGameObject != null) mGameObject.name = value; else base.name = value; } }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
        public Component GetComponent(string type) { return mGameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return mGameObject.GetComponents(type); }
        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return mGameObject.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
        public bool CompareTag(string t) { return mGameObject.CompareTag(t); }
        public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { mGameObject.SendMessage(methodName, value); }
        public void BroadcastMessage(string methodName, object value = null) { mGameObject.BroadcastMessage(methodName, value); }

        internal override void DestroyNow()
        {
            if (mDestroyed) return;
            // Destroying the Transform destroys the whole object in this stub, unlike Unity, which
            // refuses and logs an error.
            if (this is Transform) { mGameObject.DestroyNow(); return; }
            Behaviour b = this as Behaviour;
            if (b != null && b.mEnabled && mGameObject.activeInHierarchy) b.SendDisable();
            MonoBehaviour mb = this as MonoBehaviour;
            if (mb != null)
            {
                if (mb.mAwoken) Engine.Send(this, "OnDestroy", null);
                mb.StopAllCoroutines();
            }
            mDestroyed = true;
            mGameObject.RemoveComponent(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;
        internal bool mAwoken;
        internal bool mEnabledSent;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                if (mGameObject == null || !mGameObject.activeInHierarchy) return;
                if (value) SendEnable(); else SendDisable();
            }
        }

        public bool isActiveAndEnabled { get { return mEnabled && mGameObject != null && mGameObject.activeInHierarchy; } }

        internal void OnBecameActive()
        {
            if (mDestroyed) return;
            if (!mAwoken)
            {
                mAwoken = true;
                if (this is MonoBehaviour) Engine.Register((MonoBehaviour)this);
                Engine.Send(this, "Awake", null);
            }
            if (mEnabled && !mDestroyed) SendEnable();
        }

        internal void OnBecameInactive()
        {
            if (mEnabled) SendDisable();
            MonoBehaviour mb = this as MonoBehaviour;
            if (mb != null) mb.StopAllCoroutines();
        }

        internal void SendEnable()
        {
            if (mEnabledSent) return;
            mEnabledSent = true;
            Engine.Send(this, "OnEnable", null);
        }

        internal void SendDisable()
        {
            if (!mEnabledSent) return;
            mEnabledSent = false;
            Engine.Send(this, "OnDisable", null);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mStarted;
        internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();

        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Starts even on an inactive object in this stub, unlike Unity, which refuses to start
            // a coroutine there.
            if (routine == null) throw new ArgumentNullException("routine");
            Coroutine co = new Coroutine(this, routine);
            mCoroutines.Add(co);
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = (IEnumerator)Engine.Send(this, methodName, value);
            return StartCoroutine(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in mCoroutines.ToArray())
                if (co.Root == routine) co.Stop();
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in mCoroutines.ToArray())
                if (co.Root != null && co.Root.GetType().Name.Contains("<" + methodName + ">")) co.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in mCoroutines.ToArray()) co.Stop();
        }

        public void Invoke(string methodName, float time)
        {
            // Runs as a coroutine in this stub, so StopAllCoroutines cancels it, unlike Unity,
            // where an Invoke is not a coroutine.
            StartCoroutine(InvokeLater(methodName, time));
        }

        IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Send(this, methodName, null);
        }

        /// <summary>
        /// Stops every coroutine in this stub, unlike Unity, which cancels only pending Invoke
        /// calls.
        /// </summary>
        public void CancelInvoke() { StopAllCoroutines(); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            // Calls neither Awake nor OnEnable on the new object in this stub, unlike Unity, which
            // does.
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
    }
}
