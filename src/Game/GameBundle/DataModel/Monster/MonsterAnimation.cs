/*
 * Drives a monster's Unity Animator from unit events and from direct calls by setting Animator
 * parameters and triggers. The constructor subscribes to the monster's Spine appearance changes to
 * refetch the Animator, and to MOVE and MOVESTOP events to set the Move parameter. The Animator is
 * only assigned when AppearanceChanged fires, so that event must run before any other method here
 * is called.
 */
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.DataModel.Monster;
using UnityEngine;

namespace Game.GameBundle.DataModel.Monster
{
    public class MonsterAnimation
    {
    /// <summary>
    /// Replaced on every appearance change, so calls always target the current Spine model's
    /// Animator.
    /// </summary>
    private Animator mAnimator;
        public MonsterAnimation(Monster monster)
        {
        monster.Spine.AppearanceChanged += (spine) =>
        {
            mAnimator = spine.Animation.GetAnimator();
        };
        monster.AddListener((int)UnitEvent.MOVE, (evt, unit, args) =>
        {
            move();
        });
        monster.AddListener((int)UnitEvent.MOVESTOP, (evt,unit,args) =>
        {
            stopMove();
        });
    }
    /// <summary>
    /// The Move integer encodes gait: 0 stopped, 1 moving, 2 running.
    /// </summary>
    public void move()
    { 
        mAnimator.SetInteger("Move",1);
        return;
    }
    public void Run()
    {
        mAnimator.SetInteger("Move",2);
        return;
    }
    public void stopMove()
    {      
        mAnimator.SetInteger("Move", 0);
        return;
    }
    public void Idle()
    {        
        mAnimator.SetTrigger("Idle");
        return;
    }
    public void Attack()
    {        
        mAnimator.SetTrigger("Atk");
        return;
    }
    public void Death()
    {        
        mAnimator.SetTrigger("Death");
        return;
    }
    public void DeathImmediate()
    {      
        mAnimator.SetTrigger("DeathImmediate");
        return;
    }
    public void Cast(int castID)
    {
        // The id is set before the trigger so the transition that the trigger fires can read it.
        mAnimator.SetInteger("CastId", castID);
        mAnimator.SetTrigger("Cast");
        return;
    }
    public void Skill(int skillId)
    {
        mAnimator.SetInteger("SkillId", skillId);
        mAnimator.SetTrigger("Skill");
        return;
    }

    public void Hit()
    {
        int destState = Animator.StringToHash("Atk");
        AnimatorStateInfo state = mAnimator.GetCurrentAnimatorStateInfo(0);
        mAnimator.SetTrigger("Hit");
    }

    /// <summary>
    /// Returns whichever Animator the latest appearance change supplied.
    /// </summary>
    public Animator returnAnim()
    {
        return mAnimator;
    }

    }
}
