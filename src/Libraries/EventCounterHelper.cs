/*
 * Calls a callback once a given number of Next calls has been counted; with a predicate, a call
 * counts only when the predicate accepts the current count.
 */
using System;

namespace Libraries
{
    public class EventCounterHelper
    {
        System.Action mCallback;
        Func<int, bool> mExpression;
        int mCount;
        int mFinish;
        Action mNext;
        public EventCounterHelper(System.Action callback, int max)
        {
            Setup(callback, max, null);
        }

        public EventCounterHelper(System.Action callback, int max, Func<int, bool> expression)
        {
            Setup(callback, max, expression);
        }

        void Setup(System.Action callback, int max, Func<int, bool> expression)
        {
            mCallback = callback;
            mCount = 0;
            mFinish = max;
            mExpression = expression;


            if (expression == null)
            {
                mNext = NextCount;
            }
            else
            {
                mNext = NextExpressionCount;
            }
        }

        public void Next()
        {
            mNext();
        }

        void NextCount()
        {
            // With max 3, the third call fires the callback; later calls pass 3, so it never fires
            // again.
            if (++mCount == mFinish)
                mCallback();
        }

        void NextExpressionCount()
        {
            // When the predicate rejects the current count, the call is ignored and the count
            // stays the same.
            if (mExpression(mCount))
                mCount++;
            else
                return;

            // The callback runs only when a call increases the count to max.
            if (mCount == mFinish)
                mCallback();
        }
    }
}
