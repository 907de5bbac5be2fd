/*
 * Spine backend for furniture. It loads the skeleton asset and animator controller for an item,
 * applies them, and raises AppearanceChanged so FurnitureAnimation can pick up the animator. State
 * changes and rotations become FurnitureAnimation calls that use the furniture's current state and
 * direction.
 */
using System;

using Spine.Unity;
using UnityEngine;

using Service;
using Game.GameBundle.DataModelHelper;

namespace Game.CasualBundle.DataModel.Furniture
{
    public class FurnitureSpine : SpineHelper, IFurnitureRender
    {

        private Furniture mFurniture;

        private FurnitureAnimation mFurnitureAnimation;
        
        public FurnitureSpine(Furniture furniture): base(furniture, null)
        {
            mFurniture = furniture;
            // Spine furniture is placed from its centre, whereas sprite furniture is placed from
            // its pivot.
            mFurniture.mStartPoint = UnitPoint.Center;

            // The animation subscribes to AppearanceChanged in its constructor, so it sees every
            // appearance load made after this point.
            mFurnitureAnimation = new FurnitureAnimation(this);
        }

        public event Action<FurnitureSpine> AppearanceChanged;

        public void SetAppearance(int itemId, Action loadSuccess = null)
        {
            bool isAsync = FurnitureResource.Instance.GetFurnitureAssetAsync(itemId, delegate(FurnitureSkelAsset dataAsset) {

                Animator animator = mSkelAnimator.GetAnimator();

                Apply(dataAsset.SkelDataAsset);

                //GetAnimator will bind the game object that has the render.
                if (animator == null)
                {
                    animator = mSkelAnimator.GetAnimator();
                }

                animator.runtimeAnimatorController = dataAsset.AnimatorController;

                if (AppearanceChanged != null)
                {
                    AppearanceChanged(this);
                }

                if (loadSuccess != null)
                {
                    loadSuccess();   
                }           
            });

            // When the resource reports a non-async load, AppearanceChanged is also raised here
            // after the request returns. loadSuccess is called only inside the callback.
            if (!isAsync)
            {
                if (AppearanceChanged != null)
                {
                    AppearanceChanged(this);
                }
            }
        }

        public void RotateFurniture(int direction)
        {
            // Skipped until an appearance has loaded. Only the Idle and Preview states replay
            // their idle clip for the new direction; other states keep their current clip.
            if (mFurnitureAnimation.Animator != null)
            {
                if (mFurniture.State == UnitState.Idle)
                {
                    mFurnitureAnimation.Idle(direction);
                }
                else if (mFurniture.State == UnitState.Preview)
                {
                    mFurnitureAnimation.AlphaIdle(direction);
                }
            }
        }

        public void ChangeState (UnitState state)
        {
			// The tint is set on every state change, so leaving Select clears the red tint.
			mFurnitureAnimation.Select(state == UnitState.Select);

			switch(state)
			{
			case UnitState.Idle:
			case UnitState.Select:
				// Select plays the same idle clip as Idle and differs only by the tint.
				mFurnitureAnimation.Idle(mFurniture.Direction);
				break;
			case UnitState.Drop:
				mFurnitureAnimation.Drop(mFurniture.Direction);
				break;
			case UnitState.Preview:
				mFurnitureAnimation.AlphaIdle(mFurniture.Direction);
				break;
			case UnitState.Active:
				mFurnitureAnimation.Active(mFurniture.Direction);
				break;

			}
        }

		public void Destroy()
		{
			mFurnitureAnimation = null;
		}

    }
}
