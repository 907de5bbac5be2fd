/*
 * Plays a furniture's Spine skeleton animations by direction 0..3. Directions 0 and 1 use the
 * "front" skin and 2 and 3 use "back"; the clip is the right-hand variant for 0 and 3 and the
 * left-hand one for 1 and 2. Each play method also sets the animator's Speed parameter. The
 * animator is captured from FurnitureSpine.AppearanceChanged, so the play and Select methods need
 * that event to have fired first.
 */
using UnityEngine;

using Spine.Unity;

namespace Game.CasualBundle.DataModel.Furniture
{
    public class FurnitureAnimation
    {
        private SkeletonAnimator mAnimator;

		/// <summary>
		/// Speed used by Active and Drop; both idle variants set Speed to 0 instead.
		/// </summary>
		private float mAnimationSpeed = 0.5f;

        public FurnitureAnimation(FurnitureSpine furnitureSpine)
        {
            // Every later appearance load replaces the captured animator with the spine's current
            // one.
            furnitureSpine.AppearanceChanged += delegate(FurnitureSpine spine) {
                mAnimator = spine.Animation;
            };
        }

        public SkeletonAnimator Animator
        {
            get{
                return mAnimator;
            }
        }
        
        private void SetSkin(int direction)
        {
            // Directions outside 0..3 leave the current skin in place.
            switch (direction)
            {
                case 0:
                case 1:
                    mAnimator.skeleton.SetSkin("front");
                    break;
                case 2:
                case 3:
                    mAnimator.skeleton.SetSkin("back");
                    break;
            }
        }

        public void Active(int direction)
        {
            SetSkin(direction);
			mAnimator.GetAnimator().SetFloat("Speed", mAnimationSpeed);
            // Example: direction 3 selects the "back" skin and the "active_r" clip.
            switch (direction)
            {
                case 0:
                case 3:
                    mAnimator.GetAnimator().Play("active_r");
                    break;
                case 1:
                case 2:
                    mAnimator.GetAnimator().Play("active_l");
                    break;
            }
        }

        public void AlphaIdle (int direction)
        {
			mAnimator.GetAnimator().SetFloat("Speed", 0);
            SetSkin(direction);
            switch (direction)
            {
                case 0:
                case 3:
                    mAnimator.GetAnimator().Play("idle_rA");
                    break;
                case 1:
                case 2:
                    mAnimator.GetAnimator().Play("idle_lA");
                    break;
            }
        }
        public void Idle (int direction)
        {
			mAnimator.GetAnimator().SetFloat("Speed", 0);
            SetSkin(direction);
            switch (direction)
            {
                case 0:
                case 3:
                    mAnimator.GetAnimator().Play("idle_r");
                    break;
                case 1:
                case 2:
                    mAnimator.GetAnimator().Play("idle_l");
                    break;
            }
        }

        public void Drop (int direction)
        {
			mAnimator.GetAnimator().SetFloat("Speed", mAnimationSpeed);
            SetSkin(direction);
            switch (direction)
            {
                case 0:
                case 3:
                    mAnimator.GetAnimator().Play("drop_r");
                    break;
                case 1:
                case 2:
                    mAnimator.GetAnimator().Play("drop_l");
                    break;
            }
        }

		public void Select(bool isSelected)
		{
			// Selected keeps red at 1 and halves green and blue, giving a reddish tint; unselected
			// restores the neutral 1,1,1.
			if(isSelected)
			{
				mAnimator.skeleton.r = 1;
				mAnimator.skeleton.g = 0.5f;
				mAnimator.skeleton.b = 0.5f;
			}
			else
			{
				mAnimator.skeleton.r = 1;
				mAnimator.skeleton.g = 1;
				mAnimator.skeleton.b = 1;
			}
		}
    }
}
