/*
 * Counts down Ready calls from Count after Start, and raises OnReady when the count reaches zero.
 */
using UnityEngine;
using System;

namespace Libraries
{
	public class ReadyCounter
	{
		public event System.Action	OnReady;

		private int mCurrent;
		private int mCount;
		private bool mRunning;

		public int Count
		{
			get			{ return mCount; }
			set			{ mCount = value; }
		}

		public int Current
		{
			get			{ return mCurrent; }
		}

		public bool IsRunning
		{
			get			{ return mRunning; }
		}

		public ReadyCounter()
		{

		}

		public void Start()
		{
			mCurrent = mCount;
			mRunning = true;
		}

		public void Ready()
		{
			// IsRunning is not checked; calls after zero drive the count negative and never fire
			// OnReady again.
			mCurrent -= 1;

			if (mCurrent == 0)
			{
				if (OnReady != null)
				{
					// IsRunning is cleared only when OnReady has a subscriber.
					mRunning = false;
					OnReady ();
				}
			}
		}
	}
}
