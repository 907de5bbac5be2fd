/*
 * Drives the player's body and effect Animators from unit events. The constructor takes both
 * Animators from the player's spine and spine effect, so the player must already expose them. It
 * subscribes handlers that turn idle, move, run, stop, dash, jump, attack, hit, skill and
 * jump-speed events into Animator parameters. Attacks and skills write the same parameters to both
 * Animators; movement, death, hit, casting and fishing touch only the body Animator. stateDeath
 * decides whether StopMove and Hit act.
 */
using Game.GameBundle.DataModel.Unit;
using UnityEngine;
using System;
using BaseGame;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.UI;
using Game.GameBundle.UI.Statusbar;

namespace Game.GameBundle.DataModel.Player
{
	public class PlayerAnimation
	{
		private Player			mPlayer;

		private Animator			mAnimator;
		private Animator			mEffectAnimator;

		/// <summary>
		/// StartMove writes this value to "Move", and SetMove replaces it; StartRun writes 2
		/// instead, and 0 means stopped.
		/// </summary>
		private int				mMoveId			= 1;
		/// <summary>
		/// Numerator of the MoveSpeed ratio computed in SetMove.
		/// </summary>
		private float			mBaseSpeed			= 160;

		public bool stateDeath;

		public PlayerAnimation(Player player)
		{
			mPlayer		= player;
			mAnimator	= player.Spine.Animation.GetAnimator();
			mEffectAnimator	= player.SpineEffect.GetAnimator ();

			mPlayer.AddListener(BaseUnitMove.EVENT_ANIMATION_IDLE,		(int evt, BaseUnit unit, object[] args) =>
				{
					Idle();
				}); //멈춤 재생

			mPlayer.AddListener(BaseUnitMove.EVENT_MOVE_BEGIN,		(int evt, BaseUnit unit, object[] args) =>
				{
					StartMove();
				}); //이동 재생

			mPlayer.AddListener(BaseUnitMove.EVENT_RUN_BEGIN,		(int evt, BaseUnit unit, object[] args) =>
				{
					StartRun();
				});

			mPlayer.AddListener(BaseUnitMove.EVENT_MOVE_END,	(int evt, BaseUnit unit, object[] args) =>
				{
					StopMove();
				}); //멈춤 재생


			mPlayer.AddListener(BaseUnitMove.EVENT_DASH,		(int evt, BaseUnit unit, object[] args) =>
				{
					Dash();
				}); //Dash 재생

			mPlayer.AddListener(BaseUnitMove.EVENT_JUMP,		(int evt, BaseUnit unit, object[] args) =>
				{
					Jump();
				}); //Jump 재생

			mPlayer.AddListener(BaseUnitMove.EVENT_ATTACK,	(int evt, BaseUnit unit, object[] args) => 
				{
					// EVENT_ATTACK carries the combo index as int and the attack speed as float, in
					// that order.
					AttackCombo ((int)args [0], (float)args [1]);
				}); //공격 재생

			mPlayer.AddListener (BaseUnitMove.EVENT_HIT, (int evt, BaseUnit unit, object[] args) => 
				{
					Hit((bool)args[0]);
				});

			mPlayer.AddListener(BaseUnitMove.EVENT_SKILL,	(int evt, BaseUnit unit, object[] args) => 
				{
					// EVENT_SKILL carries the skill id as int and the combo flag as bool, in that
					// order.
					this.Skill ((int)args [0], (bool)args [1]);
				}); //스킬 재생

			mPlayer.AddListener(BaseUnitMove.EVENT_JUMP_SPEED,	(int evt, BaseUnit unit, object[] args) =>
				{
					mAnimator.SetFloat("JumpAnimationSpeed", (float)args[0]);
				});
		}

		public Animator GetAnimator()
		{
			return mAnimator;
		}

		public Animator GetEffectAnimator()
		{
			return mEffectAnimator;
		}

		/*------------------------------------------------------------------------------------------------------
		// 애니메이션 재생
		------------------------------------------------------------------------------------------------------*/
		
		public void Idle()
		{
			mAnimator.SetTrigger ("Idle");
		
		}

		public void Move(int id)
		{
			mAnimator.SetInteger ("Move", id);
		}

		public void SetMove(int id, float moveSpeed)
		{
			mMoveId = id;
			// The ratio is inverse to the unit speed: moveSpeed 80 gives 160 / 80 = 2.0, and 320
			// gives 0.5. A moveSpeed of 0 yields infinity.
			var calculatedSpeed = mBaseSpeed / moveSpeed;
			mAnimator.SetFloat ("MoveSpeed", calculatedSpeed);

			// The new move id is applied at once only while "Move" is nonzero, so changing speed
			// while standing does not start walking.
			if (mAnimator.GetInteger ("Move") != 0) {
				StartMove ();
			}
		}

		public void StartMove()
		{
			mAnimator.SetInteger ("Move", mMoveId);
		}

		public void StartRun()
		{
			mAnimator.SetInteger ("Move", 2);
		}

		public void StopMove()
		{
			// While dead, "Move" is left untouched and a set "Raise" trigger is reset instead.
			if (!mPlayer.Animation.stateDeath) {
				mAnimator.SetInteger ("Move", 0);
			} else {
				if (mAnimator.GetBool ("Raise")) {
					mAnimator.ResetTrigger ("Raise");
				}
			}
		}

		public void Prepare(bool state)
		{
			mAnimator.SetBool ("Prepare", state);
		}

		public void Prepare()
		{
			// Toggles the current "Prepare" value.
			mAnimator.SetBool ("Prepare", !mAnimator.GetBool ("Prepare"));
		}

		public void DeathImmediate()
		{
			mAnimator.SetTrigger ("DeathImmediate");
		}

		public void Death()
		{
			stateDeath = true;
			mAnimator.SetTrigger ("Death");
		}

		public void Attack()
		{
			mAnimator.SetTrigger ("Atk");
			mEffectAnimator.SetTrigger ("Atk");
		}

		public void AttackCombo(int combo, float speed)
		{
			// Speed is written before the triggers, so the transitions they start already use the
			// new speed.
			mAnimator.SetFloat ("AtkSpeed", speed);
			mEffectAnimator.SetFloat ("AtkSpeed", speed);

			mAnimator.SetInteger ("AtkCombo", combo);
			mAnimator.SetTrigger ("Atk");
			mEffectAnimator.SetInteger ("AtkCombo", combo);
			mEffectAnimator.SetTrigger ("Atk");
		}

		public void AttackSpecial()
		{
			mAnimator.SetTrigger ("AtkSpecial");
			mAnimator.SetTrigger ("Atk");
			mEffectAnimator.SetTrigger ("AtkSpecial");
			mEffectAnimator.SetTrigger ("Atk");
		}

		public void Hit(bool isForce)
		{
			// Nothing happens while dead. Hits are ignored during the three front and back combo
			// states. A forced hit, or any idle, prepare, "SkillFront 11" or "SkillBack 11" state,
			// plays Hit. The plain skill states play Hit only when SkillId is 3.
			if (!mPlayer.Animation.stateDeath) {
				AnimatorStateInfo stateInfo = mAnimator.GetCurrentAnimatorStateInfo (0);
				if (stateInfo.IsName ("FrontCombo 1") || stateInfo.IsName ("FrontCombo 2") || stateInfo.IsName ("FrontCombo 3") ||
				    stateInfo.IsName ("BackCombo 1") || stateInfo.IsName ("BackCombo 2") || stateInfo.IsName ("BackCombo 3")) {

				} else if (isForce || stateInfo.IsName ("FrontIdle") || stateInfo.IsName ("BackIdle") ||
					stateInfo.IsName ("FrontPrepare") || stateInfo.IsName ("BackPrepare") ||
					stateInfo.IsName ("SkillFront 11") || stateInfo.IsName ("SkillBack 11")) {
					mAnimator.SetTrigger ("Hit");
				} else if ((stateInfo.IsName ("SkillFront") || stateInfo.IsName ("SkillBack")) && mAnimator.GetInteger ("SkillId") == 3) {
					mAnimator.SetTrigger ("Hit");
				}
			}
		}

		public void Skill(int id, bool combo)
		{
			// "SkillBonus" is set before "Skill" when combo is true, so both triggers are pending
			// together.
			if (combo) {
				mAnimator.SetTrigger ("SkillBonus");
				mEffectAnimator.SetTrigger ("SkillBonus");
			}
			mAnimator.SetInteger ("SkillId", id);
			mAnimator.SetTrigger ("Skill");
			mEffectAnimator.SetInteger ("SkillId", id);
			mEffectAnimator.SetTrigger ("Skill");
		}

		public void Cast(int castID)
		{
			// Casting affects only the body Animator.
			mAnimator.SetInteger ("CastId", castID);
			mAnimator.SetTrigger ("Cast");
		}

		public void Dash()
		{
			mAnimator.SetTrigger ("Dash");
		}

		public void Jump()
		{
			mAnimator.SetTrigger ("Jump");
		}

		public void Raise()
		{
			// stateDeath is cleared before the trigger, so StopMove and Hit respond again.
			stateDeath = false;
			mAnimator.SetTrigger ("Raise");
		}

		/*------------------------------------------------------------------------------------------------------
		// 낚시 관련 연출
		------------------------------------------------------------------------------------------------------*/
		public void FishingStart(Action callback = null)
		{
			mAnimator.SetTrigger ("FishingStart");
			// The callback runs after a one-second timer, and the timer is destroyed inside its
			// own handler first.
			BaseGame.BaseGame.Instance.AddTimer (1f, delegate(BaseGame.Timer t, object[] a) {
				t.Destory();
				if(null != callback)
				{
					callback.Invoke();
				}
			}, new object[] {});
		}

		public void Bait()
		{
			mAnimator.SetTrigger ("FishingBait");
		}

		public void Fishing()
		{
			mAnimator.SetTrigger ("FishingIdle");
		}

		public void Pull()
		{
			mAnimator.SetTrigger ("FishingPull");
		}

		public void Catch(Action callback = null)
		{
			mAnimator.SetTrigger ("FishingCatch");
			// Same pattern as FishingStart, with a 1.5-second delay before the callback.
			BaseGame.BaseGame.Instance.AddTimer (1.5f, delegate(BaseGame.Timer t, object[] a) {
				t.Destory();
				if(null != callback)
				{
					callback.Invoke();
				}
			}, new object[] {});
		}
	}

}
