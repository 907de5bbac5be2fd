// Engine stand-in (UI part): events with a list of listeners, called in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Holds the listeners of an event. Invoking works on a snapshot of the list, so a listener
    /// may add or remove listeners (itself included) while the event is running. An exception in
    /// a listener goes out to the caller of Invoke, as in the engine (the event system logs it).
    /// </summary>
    public abstract class UnityEventBase
    {
        readonly List<Delegate> mListeners = new List<Delegate>();

        protected void AddDelegate(Delegate listener)
        {
            if (listener != null) mListeners.Add(listener);
        }

        protected void RemoveDelegate(Delegate listener)
        {
            if (listener == null) return;
            // Delegates compare by target and method, so a fresh method-group delegate removes
            // the one added earlier from the same method.
            int index = mListeners.LastIndexOf(listener);
            if (index >= 0) mListeners.RemoveAt(index);
        }

        protected Delegate[] Snapshot() { return mListeners.ToArray(); }

        public void RemoveAllListeners() { mListeners.Clear(); }

        /// <summary>Number of listeners added from code (the stand-in has no listeners set in the editor).</summary>
        internal int ListenerCount { get { return mListeners.Count; } }

        public int GetPersistentEventCount() { return 0; }

        public override string ToString() { return GetType().Name + " (" + mListeners.Count + " listeners)"; }
    }

    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }

        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

        public void Invoke()
        {
            foreach (Delegate d in Snapshot())
            {
                UnityAction a = (UnityAction)d;
                a();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }

        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot())
            {
                UnityAction<T0> a = (UnityAction<T0>)d;
                a(arg0);
            }
        }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public UnityEvent() { }

        public void AddListener(UnityAction<T0, T1> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in Snapshot())
            {
                UnityAction<T0, T1> a = (UnityAction<T0, T1>)d;
                a(arg0, arg1);
            }
        }
    }

    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public UnityEvent() { }

        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (Delegate d in Snapshot())
            {
                UnityAction<T0, T1, T2> a = (UnityAction<T0, T1, T2>)d;
                a(arg0, arg1, arg2);
            }
        }
    }

    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public UnityEvent() { }

        public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (Delegate d in Snapshot())
            {
                UnityAction<T0, T1, T2, T3> a = (UnityAction<T0, T1, T2, T3>)d;
                a(arg0, arg1, arg2, arg3);
            }
        }
    }
}
