using Game.GameBundle.DataModel.Unit;
using Spine;
using Spine.Unity;

namespace Game.GameBundle.DataModelHelper
{
    /// <summary>
    /// A skeleton that faces front or back as well as left or right: slots named "f_*" are drawn
    /// only from the front, "b_*" only from the back, every other slot in both. The eight
    /// directions are those of the unit (0 to 7), as in PlayerSpineEffect.
    /// </summary>
    public class SpineDirectionHelper : SpineHelper
    {
        /// <summary>
        /// Pairs per direction: index direction*2 is the draw order and direction*2+1 the slot
        /// list; null keeps the current order.
        /// </summary>
        protected ExposedList<Slot>[] mDrawDirection;
        /// <summary>
        /// 0 front, 1 back.
        /// </summary>
        protected byte mPrefix;
        /// <summary>
        /// Index into FlipXValueDirection: 0 means unflipped, 1 means flipped.
        /// </summary>
        protected byte mFilpX;

        /// <summary>
        /// Per direction: 0 means not flipped, 1 flipped, 2 keep the current flip.
        /// </summary>
        protected static byte[] FlipXKeyDirection = { 1, 2, 0, 0, 0, 2, 1, 1 };
        protected static bool[] FlipXValueDirection = { false, true };

        /// <summary>
        /// Per direction: 0 front, 1 back, 2 keep the current facing.
        /// </summary>
        protected static byte[] PrefixKeyDirection = { 0, 0, 0, 2, 1, 1, 1, 2 };

        public SpineDirectionHelper(BaseUnit unit, SkeletonDataAsset skeletonDataAsset)
            : base(unit, skeletonDataAsset)
        {
            var frontDrawOrder = new ExposedList<Slot>();
            var frontSlotOrder = new ExposedList<Slot>();
            var backDrawOrder = new ExposedList<Slot>();
            var backSlotOrder = new ExposedList<Slot>();

            mDrawDirection = new ExposedList<Slot>[16]
            {
                frontDrawOrder, frontSlotOrder,
                frontDrawOrder, frontSlotOrder,
                frontDrawOrder, frontSlotOrder,
                null, null,
                backDrawOrder, backSlotOrder,
                backDrawOrder, backSlotOrder,
                backDrawOrder, backSlotOrder,
                null, null,
            };

            if (mSkelAnimator.skeleton != null)
            {
                // The slot lists stay index-aligned with the skeleton's slots; a slot of the other
                // facing is a null entry.
                foreach (var those in mSkelAnimator.skeleton.Slots)
                {
                    var name = those.Data.Name;
                    if (name.Length > 1 && name[0] == 'f' && name[1] == '_')
                    {
                        frontDrawOrder.Add(those);
                        frontSlotOrder.Add(those);
                        backSlotOrder.Add(null);
                    }
                    else if (name.Length > 1 && name[0] == 'b' && name[1] == '_')
                    {
                        backDrawOrder.Add(those);
                        frontSlotOrder.Add(null);
                        backSlotOrder.Add(those);
                    }
                    else
                    {
                        frontDrawOrder.Add(those);
                        frontSlotOrder.Add(those);
                        backDrawOrder.Add(those);
                        backSlotOrder.Add(those);
                    }
                }

                mSkelAnimator.skeleton.DrawOrder = frontDrawOrder;
                mSkelAnimator.skeleton.DrawSlot = frontSlotOrder;
            }

            mPrefix = 0;
            mFilpX = 0;
        }

        /// <summary>
        /// Direction must be 0 to 7. The draw order, the animator's "Back" flag and the flip are
        /// each changed only when the direction gives a new value.
        /// </summary>
        public void SetDirection(int direction)
        {
            var drawDirection = mDrawDirection[direction * 2];
            var prefixKey = PrefixKeyDirection[direction];
            var filpXKey = FlipXKeyDirection[direction];

            if (mSkelAnimator.skeleton == null)
            {
                return;
            }

            if (drawDirection != null && drawDirection != mSkelAnimator.skeleton.DrawOrder)
            {
                mSkelAnimator.skeleton.DrawOrder = drawDirection;
                mSkelAnimator.skeleton.DrawSlot = mDrawDirection[direction * 2 + 1];
            }

            if (prefixKey != 2 && prefixKey != mPrefix)
            {
                mPrefix = prefixKey;
                mSkelAnimator.GetAnimator().SetBool("Back", prefixKey == 1);
            }

            if (filpXKey != 2 && filpXKey != mFilpX)
            {
                mFilpX = filpXKey;
                mSkelAnimator.skeleton.FlipX = FlipXValueDirection[mFilpX];
            }
        }
    }
}
