/*
 * Counts down a cooldown in seconds and publishes the remaining time, the remaining fraction and
 * the running state as data-bound properties. Start converts milliseconds to seconds and registers
 * Update with BaseGame's per-frame callbacks. Update advances the timer and unregisters itself
 * when time runs out, while Stop cancels early and zeroes the remaining time.
 */
using BaseGame;
using UnityEngine;

namespace Game.GameBundle.Helper
{
    public class CooldownTimer
    {
        private DataBindingProperty<float> mCooldownTime = new DataBindingProperty<float>();
        private DataBindingProperty<float> mCooldownRate = new DataBindingProperty<float>();
        private DataBindingProperty<bool> mRunning = new DataBindingProperty<bool>();

        private float mTime;
        private float mTimer;

        public CooldownTimer()
        {
        }

        [DataBinding("mCooldownTime")]
        public float CooldownTime
        {
            get { return mCooldownTime.Value; }
            set { mCooldownTime.Value = value; }
        }

        [DataBinding("mCooldownRate")]
        public float CooldownRate
        {
            get { return mCooldownRate.Value; }
            set { mCooldownRate.Value = value; }
        }

        [DataBinding("mRunning")]
        public bool IsRunning
        {
            get { return mRunning.Value; }
            set { mRunning.Value = value; }
        }

        public void Start(int msec)
        {
            var sec = msec / 1000f;

            // A start shorter than the time left is ignored. For example, with 2.5 s left,
            // Start(1000) does nothing but Start(3000) restarts the cooldown.
            if (mCooldownTime.Value > sec)
            {
                return;
            }

            // Restarting while running resets the timer without registering again, and the new
            // remaining time appears on the next Update.
            mTime = sec;
            mTimer = 0;

            if (!IsRunning)
            {
                IsRunning = true;
                mCooldownTime.Value = mTime;

                BaseGame.BaseGame.Instance.AddOnUpdate(Update);
            }
        }

        public void Stop()
        {
            if (IsRunning)
            {
                IsRunning = false;
                mCooldownTime.Value = 0;
                BaseGame.BaseGame.Instance.RemoveOnUpdate(Update);
            }
        }

        private void Update()
        {
            mTimer += Time.deltaTime;

            // The rate falls from 1 to 0. For example, with mTime 2 and mTimer 0.5, the rate is
            // 0.75 and 1.5 s remain.
            mCooldownRate.Value = 1f - mTimer / mTime;
            mCooldownTime.Value = mTime - mTimer;

            if (mTimer >= mTime)
            {
                IsRunning = false;
                BaseGame.BaseGame.Instance.RemoveOnUpdate(Update);
            }
        }
    }
}
