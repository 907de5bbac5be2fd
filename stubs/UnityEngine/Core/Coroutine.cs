// Engine stand-in: coroutines and what they may yield.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly System.Func<bool> mPredicate;
        public WaitUntil(System.Func<bool> predicate) { mPredicate = predicate; }
        public override bool keepWaiting { get { return !mPredicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always true in this stub, unlike Unity, where it turns true only once the operation has
        /// finished; a coroutine waiting on one resumes on its next tick.
        /// </summary>
        public virtual bool isDone { get { return true; } }
        public virtual float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; }
        public int priority { get; set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour mOwner;
        readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal readonly IEnumerator Root;
        object mWait;
        float mWaitUntil;
        bool mDone;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            mOwner = owner;
            Root = routine;
            mStack.Push(routine);
        }

        internal bool Done { get { return mDone; } }

        internal void Stop()
        {
            mDone = true;
            mStack.Clear();
            mOwner.mCoroutines.Remove(this);
            Engine.EndOfFrame.Remove(this);
        }

        /// <summary>Called once a frame after Update: resumes the routine when what it waits for is over.</summary>
        internal void Tick()
        {
            if (mDone || mWait is WaitForEndOfFrame) return;
            if (mWait is WaitForSeconds && Time.time < mWaitUntil) return;
            if (mWait is Coroutine && !((Coroutine)mWait).mDone) return;
            if (mWait is AsyncOperation && !((AsyncOperation)mWait).isDone) return;
            Step();
        }

        internal void Resume() { if (!mDone) Step(); }

        internal void Step()
        {
            mWait = null;
            while (mStack.Count > 0)
            {
                IEnumerator top = mStack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (mDone) return;
                if (!more) { mStack.Pop(); continue; }
                object current = top.Current;
                if (current is IEnumerator) { mStack.Push((IEnumerator)current); continue; }
                mWait = current;
                if (current is WaitForSeconds) mWaitUntil = Time.time + ((WaitForSeconds)current).Seconds;
                else if (current is WaitForEndOfFrame) Engine.EndOfFrame.Add(this);
                return;
            }
            mDone = true;
            mOwner.mCoroutines.Remove(this);
        }
    }
}
