/*
 * Drives a farm monster's Unity animator. It captures the animator when the monster's spine raises
 * AppearanceChanged, and sets the "Move" integer to 1 on move begin and 0 on move end. Idle, Death
 * and DeathImmediate fire the matching triggers.
 */
using UnityEngine;

using Game.GameBundle.DataModel.Unit;

namespace Game.CasualBundle.DataModel.LiveStock.Monster
{
    public class MonfarmAnimation
    {
        private Animator mAnimator;

        public MonfarmAnimation(MonsterFarm monster)
        {
            // The listeners and trigger methods all use mAnimator, so this event must fire before
            // any of them runs.
            monster.Spine.AppearanceChanged += delegate(MonfarmSpine spine) 
			{
                mAnimator = spine.Animation.GetAnimator();
            };            

            monster.AddListener((int)BaseUnitMove.EVENT_MOVE_BEGIN, delegate(int evt, global::Game.GameBundle.DataModel.Unit.BaseUnit unit, object[] args) 
            {
                mAnimator.SetInteger("Move", 1);
            });

			monster.AddListener((int)BaseUnitMove.EVENT_MOVE_END, delegate (int evt, global::Game.GameBundle.DataModel.Unit.BaseUnit unit, object[] args) 
			{
				mAnimator.SetInteger("Move", 0);
			});
        }

        public void Idle()
        {
            mAnimator.SetTrigger("Idle");
        }

        public void Death()
        {
            mAnimator.SetTrigger("Death");
        }

        public void DeathImmediate()
        {
            mAnimator.SetTrigger("DeathImmediate");
        }

    }
}
