/*
 * A checkpoint unit built from two Spine skeletons: the checkpoint itself, and a status skeleton
 * on a child object 90 units above it. The constructor picks an idle or an inactive animation from
 * the activation flag. Active plays a transform animation, queues idle, and after a 1.5-second
 * timer dispatches EVENT_ACTIVATED and calls the caller's callback. SetTalk and SetSkin switch the
 * status child on and off.
 */
using UnityEngine;

using System;

using BaseGame;

using Timer = BaseGame.Timer;

using Game.GameBundle.Map;
using Game.GameBundle.DataModel.Unit;
using Spine.Unity;
using Service;

namespace Game.GameBundle.DataModel.Warp
{
    [MapWorldUnitRegister(UnitType.CHECKPOINT)]
    [MapWorldUnitSortOrder(true)]
    public class Checkpoint : BaseUnit
    {
        /// <summary>
        /// Uses 100 so it stays clear of the event ids in BaseUnit and BaseUnitMove.
        /// </summary>
        public const int EVENT_ACTIVATED = 100;

        private const string IDLE = "Idle";
        private const string TRANSFORM = "Tranfrom";
        private const string NONE_ACTIVE = "No_Active";

        private GameObject mStatusObject;
        /// <summary>
        /// FlipX for directions 0 to 3: 0 and 1 flip, 2 and 3 do not.
        /// </summary>
        private bool[] FlipXValueDirection = { true, true, false, false };
        private SkeletonAnimation mSkelAnimation;
        public bool IsActivated;

        private SkeletonAnimation mAnimation;

        private bool isTalk = false;

        public Checkpoint(int id, bool isActivated)
            : base("CHECKPOINT", UnitType.CHECKPOINT, id)
        {
            // Height 12 also sets the collider and sort height that other code reads from Height.
            Height = 12;

            mSkelAnimation = mObject.AddComponent<SkeletonAnimation>();
            mSkelAnimation.skeletonDataAsset = SpineResource.Instance.GetCheckpointAsset();
            mSkelAnimation.DataModel = this;

            mSkelAnimation.initialSkinName = "City";

            mSkelAnimation.Initialize(true);

            // The renderer is fetched after the skeleton is set up, then put on the "unit" layer
            // so SortingLayerName and Select work.
            mObjectRenderer = mObject.GetComponent<Renderer>();
            mObjectRenderer.sortingLayerName = "unit";

            mStatusObject = new GameObject("Status");
            mStatusObject.transform.SetParent(mObject.transform);
            mStatusObject.transform.localPosition = Vector2.up * 90f;

            mAnimation = mStatusObject.AddComponent<SkeletonAnimation>();
            mAnimation.skeletonDataAsset = SpineResource.Instance.GetNPCStatusAsset();

            Renderer statusRenderer = mStatusObject.GetComponent<Renderer>();
            // The status skeleton draws on the "frontEffect" layer, above the checkpoint.
            statusRenderer.sortingLayerName = "frontEffect";

            IsActivated = isActivated;

            if (isActivated)
            {
                Idle();
            }
            else
            {
                NoneActivatedIdle();
            }
        }

        /// <summary>
        /// Shows or hides only the status child, not the checkpoint.
        /// </summary>
        public bool isOn { get { return mStatusObject.activeSelf; } set { mStatusObject.SetActive(value); } }

        public void Idle()
        {
            mSkelAnimation.state.SetAnimation(0, IDLE, true);
        }

        public void NoneActivatedIdle()
        {
            mSkelAnimation.state.SetAnimation(0, NONE_ACTIVE, true);
        }

        /// <summary>
        /// Reads the animation now on track 0, which the constructor always sets. If it is already
        /// Idle, the callback runs at once without EVENT_ACTIVATED. If a transform is playing, the
        /// call returns and this callback is never called.
        /// </summary>
        public void Active(Action callback)
        {
            string Anim = mSkelAnimation.state.GetCurrent(0).Animation.Name;
            if (Anim == IDLE)
            {
                callback();
                return;
            }
            if (Anim == TRANSFORM)
            {
                return;
            }

            mSkelAnimation.state.SetAnimation(0, TRANSFORM, false);
            mSkelAnimation.state.AddAnimation(0, IDLE, true, 0f);

            // After 1.5 seconds the callback destroys its own timer first, then dispatches
            // EVENT_ACTIVATED, then calls the caller's callback.
            BaseGame.BaseGame.Instance.AddTimer(1.5f, (Timer t, object[] a) =>
            {
                t.Destory();

                Dispatch(EVENT_ACTIVATED);

                callback();
            }); 
        }

        public override int Direction
        {
            get { return mDirection; }
            // Overrides the base setter, so no EVENT_UPDATE_DIRECTION is raised. Directions above
            // 3 use the entry for 3.
            set
            {
                mDirection = value;
                mSkelAnimation.skeleton.FlipX = FlipXValueDirection[mDirection > 3 ? 3 : mDirection];
            }
        }

        /// <summary>
        /// Shows the status child and rebuilds its skeleton with the given skin before looping its
        /// "animation" track.
        /// </summary>
        public void SetSkin(string skin)
        {
            isOn = true;
            
            mAnimation.initialSkinName = skin;
            mAnimation.Initialize(true);

            mAnimation.state.SetAnimation(0, "animation", true);
        }

        /// <summary>
        /// Does nothing when the state is unchanged. True shows the "Silent" status skin, and false
        /// hides the status child.
        /// </summary>
        public void SetTalk(bool value)
        {
            if (isTalk == value)
            {
                return;
            }

            isTalk = value;

            if (value)
            {
                SetSkin("Silent");
            }
            else
            {
                if (isTalk)
                {
                    return;
                }

                isOn = false;
            }
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        /// <summary>
        /// Runs when the garbage collector finalizes the object, not when Destroy is called.
        /// </summary>
        ~Checkpoint()
        {
            Debug.Log("~CheckPoint");
        }
    }
}
