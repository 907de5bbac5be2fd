/*
 * Turns one of eight direction indices into a horizontal flip of the Spine skeleton.
 * FlipXKeyDirection maps each index to 0 (no flip), 1 (flip) or 2 (keep the current flip), and
 * FlipXValueDirection turns 0 or 1 into the FlipX flag.
 */
using Game.GameBundle.DataModel.Unit;
using Spine.Unity;

namespace Game.GameBundle.DataModelHelper
{
    public class SpineFrontDirectionHelper : SpineHelper
    {
        protected byte mFilpX;

        public SpineFrontDirectionHelper(BaseUnit unit, SkeletonDataAsset skeletonDataAsset)
            : base(unit, skeletonDataAsset)
        {
            mFilpX = 0;
        }

        protected static byte[] FlipXKeyDirection = { 1, 2, 0, 0, 0, 2, 1, 1 };
        protected static bool[] FlipXValueDirection = { false, true };

        /// <summary>
        /// Applies the stored flip again, for example after the skeleton has been rebuilt.
        /// </summary>
        public void ReloadDirection()
        {
            if (mSkelAnimator.Skeleton != null)
            {
                mSkelAnimator.skeleton.FlipX = FlipXValueDirection[mFilpX];
            }
        }

        public void SetDirection(int direction)
        {
            // For example, direction 0 gives 1 and sets FlipX to true, while direction 1 gives 2
            // and leaves the flip as it is.
            var dir = FlipXKeyDirection[direction];
            if (dir != 2 && dir != mFilpX)
            {
                mFilpX = dir;
                if (mSkelAnimator.Skeleton != null)
                {
                    mSkelAnimator.Skeleton.FlipX = FlipXValueDirection[mFilpX];
                }
            }
        }
    }
}
