/*
 * Drives camera effects and UI fades from one component, reachable through the static Instance set
 * by the first Awake. ShakeCamera jitters the main camera's rotation with shrinking intensity, and
 * Move lerps its local position at a fixed speed; both enable Update, which stops itself and runs
 * the stored callback when done. Fades use UI CrossFadeAlpha plus a timer from the base component
 * instead of Update.
 */
using UnityEngine;
using BaseGame;
using System;
using UnityEngine.UI;

namespace Components
{
    public class Tween : BaseComponent
    {
        public static Tween Instance {get;set;}

        /// <summary>
        /// Only one callback is stored, so starting a second effect replaces the first one's
        /// callback.
        /// </summary>
        private Action mCallback;

        public void Awake()
        {
            if(Instance == null)
            Instance = this;

            enabled = false;
        }

        private Vector3 mOriginPosition;
        private Quaternion mOriginRotation;
        private float mShake_intensity;
        private float mShake_decay;

        // Update is called once per frame
        private void Update ()
        {
            // X and y jitter by up to 0.2 of the current intensity; intensity 1 with decay 0.05
            // lasts about 20 frames.
            if(mShake_intensity > 0) {
                Camera.main.transform.localRotation = new Quaternion(
                    mOriginRotation.x + UnityEngine.Random.Range (-mShake_intensity,mShake_intensity) * .2f,
                    mOriginRotation.y + UnityEngine.Random.Range (-mShake_intensity,mShake_intensity) * .2f,
                    mOriginRotation.z,
                    mOriginRotation.w);
                
                mShake_intensity -= mShake_decay;
            }


            // Each frame's result becomes the next frame's start, yet the camera lands on
            // mDestMove once timer reaches 1, e.g. after 2 seconds at speed 2 over a distance of
            // 4.
            if(mSpeedMove > 0f)
            {
                mCurtime += Time.deltaTime;
                float val = mCurtime * mSpeedMove;
                float timer = val / mDistant;

                Camera.main.transform.localPosition = Vector3.Lerp(mOriginPosition, mDestMove, timer);

                mOriginPosition = Camera.main.transform.localPosition;

                // A finished move returns here, skipping the restore block below.
                if(timer >= 1f)
                {
                    this.enabled = false;
                    mSpeedMove = 0f;

                    if(mCallback != null)
                        mCallback();
                    return;
                }
            }

            // Once the shake is over and no move is running, ends all effects, puts the camera
            // back to the saved position and rotation, and runs the callback.
            if(mShake_intensity <= 0 && mSpeedMove <= 0f)
            {
                enabled = false;
                mSpeedMove = 0f;

                Camera.main.transform.localPosition = mOriginPosition;
                Camera.main.transform.localRotation = mOriginRotation;

                if(mCallback != null) mCallback();
            }
        }

        public void Move(GameObject target, float delay)
        {

        }

        private float mCurtime;
        private float mSpeedMove;

        private Vector3 mDestMove;
        private float mDistant;

        public void Move(float speed, Vector3 start, Vector3 dest, Action callback = null)
        {
            mCurtime = 0f;
            mSpeedMove = speed;
            mOriginPosition = start;
            mDestMove = dest;

            mDistant = Vector3.Distance(start, dest);

            this.mCallback = callback;
            this.enabled = true;
        }

        public void ShakeCamera(float shake_intensity, float shake_decay, Action callback = null)
        {
            // Saved so that Update or StopTween can restore the camera when the shake ends.
            mOriginPosition = Camera.main.transform.localPosition;
            mOriginRotation = Camera.main.transform.localRotation;

            mShake_intensity = shake_intensity;
            mShake_decay = shake_decay;

            this.mCallback = callback;

            this.enabled = true;
        }

        public void FadeIn(GameObject target, float time, float delay, TimerCallback callback)
        {
            Fade(target, 0.0f, 1.0f, time, delay, callback);
        }

        public void FadeOut(GameObject target, float time, float delay, TimerCallback callback)
        {
            Fade(target, 1.0f, 0.0f, time, delay, callback);
        }

        /// <summary>
        /// A positive delay reschedules the same fade with delay 0. Only the first component whose
        /// exact type is Image or Text is faded, jumping to startAlpha and then animating to
        /// destAlpha. The callback fires after time seconds even when neither is found.
        /// </summary>
        private void Fade(GameObject target, float startAlpha, float destAlpha, float time, float delay, TimerCallback callback)
        {
            if(delay > 0f)
            {
                AddTimer(delay, (timer, args) => { this.Fade(target, startAlpha, destAlpha, time, 0f, callback); });
            }
            else
            {
                Component[] components = target.GetComponents(typeof(Component));
                for(int i=0; i<components.Length; ++i)
                {
                    if(components[i].GetType() == typeof(Image))
                    {
                        Image img = (Image)components[i];

                        img.CrossFadeAlpha(startAlpha, 0f, true);
                        img.CrossFadeAlpha(destAlpha, time, true);
                        break;
                    }
                    else if(components[i].GetType() == typeof(Text))
                    { 
                        Text text = (Text)components[i];

                        text.CrossFadeAlpha(startAlpha, 0f, true);
                        text.CrossFadeAlpha(destAlpha, time, true);
                        break;
                    }
                }

                AddTimer(time, callback, target);
            }
        }

        /// <summary>
        /// Cancels shake and move without running the callback, restoring the saved transforms.
        /// </summary>
        public void StopTween()
        {
            enabled = false;
            mShake_intensity = 0;
            mSpeedMove = 0f;

            Camera.main.transform.localPosition = mOriginPosition;
            Camera.main.transform.localRotation = mOriginRotation;
        }

        ~Tween()
        {
            Debug.Log ("~EffectControl");
        }
    }
}
