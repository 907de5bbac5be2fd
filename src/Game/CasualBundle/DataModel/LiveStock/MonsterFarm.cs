/*
 * Movable farm monster unit. It builds its spine, animation, status and a status bar that follows
 * the spine skeleton, faces direction 2 by default, and binds status Name, HP and MaxHP to the
 * bar. Loading an appearance reloads the spine direction before the caller's callback. Destroy
 * clears the bindings, destroys the spine and then the base unit.
 */
using System;
using UnityEngine;

using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Helper;
using Game.GameBundle.Map;
using Game.CasualBundle.DataModel.LiveStock.Monster;
using Game.CasualBundle.Helper;
using Game.GameBundle.UI.Statusbar;

namespace Game.CasualBundle.DataModel.LiveStock
{
	[MapWorldUnitRegister(UnitType.MONSTERFARM)]
	[MapWorldUnitSortOrder(true)]
	public class MonsterFarm : BaseUnitMove
    {
		private MonfarmSpine mSpine;
		private MonfarmAnimation mAnimation;
		private MonfarmStatus mStatus;

		private BaseGame.DataBindingBinder mBinder;

		private UnitStatusBar mInfo;

		private Gender mGender;

		public int MobId
		{
			get{
				return mMobId;
			}
		}

    	private int mMobId;
        public MonsterFarm(int id, int mobId) : base("MONSTER", UnitType.MONSTERFARM, id)
		{
            mMobId = mobId;
			mGender = Gender.None;
			mSpine = new MonfarmSpine(this);

			// This must follow the creation of mSpine, because MonfarmAnimation subscribes to
			// Spine.AppearanceChanged in its constructor.
			mAnimation = new MonfarmAnimation(this);

			mStatus = new MonfarmStatus();

			mInfo = new UnitStatusBar(this);
			mInfo.BoneFollow.SkeletonRenderer = mSpine.Animation;
			mInfo.Transform.SetParent(mObject.transform);
	

			mObjectRenderer = mObject.GetComponent<UnityEngine.Renderer>();
			mObject.layer = LayerMask.NameToLayer("Unit");

			

			// This goes through the setter, so the spine gets direction 2 before any appearance
			// exists; SetAppearance later calls ReloadDirection.
			Direction = 2;

			mStatus.HP = 1;
			mStatus.MaxHP = 1;

			mBinder = new BaseGame.DataBindingBinder();
			mBinder.Add(()=>mStatus.Name, () => mInfo.Name, BaseGame.DataBindingFlag.ONE);
			mBinder.Add(()=>mStatus.Name, () => mInfo.Name, BaseGame.DataBindingFlag.ONE);
			// Both HP and MaxHP target InfoHP, whose setter ignores the incoming value and
			// recomputes HP / MaxHP. For example, HP 30 and MaxHP 120 give 0.25; the starting 1
			// and 1 give 1.
			mBinder.Add(()=>mStatus.HP, () => InfoHP, BaseGame.DataBindingFlag.ONE);
			mBinder.Add(()=>mStatus.MaxHP, () => InfoHP, BaseGame.DataBindingFlag.ONE);

		}

		private int InfoHP
		{
			get{
				return mStatus.HP;
			}
			set{
				mInfo.HPPercent = (float)mStatus.HP / mStatus.MaxHP;
			}
		}

		public override int Direction 
		{
			get {
				return mDirection;
			}
			set {
				mSpine.SetDirection(value);

				mDirection = value;
			}
		}

		
		public Gender Gender
		{
			get{
				return mGender;
			}  
			set{
				mGender = value;
			}
		}

		public void SetAppearance(Action callback = null) 
		{
			SetAppearance(mMobId, callback);
		}

		public void SetAppearance(int id, Action callback = null)
		{
			mSpine.SetAppearance(id, delegate() {

				mSpine.ReloadDirection();
				if (callback != null)
				{
					callback();
				}
			});
		}

        public MonfarmSpine Spine
        {
            get
            {
                return mSpine;
            }
        }

        public MonfarmAnimation Animation
        {
			get
			{
                return mAnimation;    
            }
        }

		public MonfarmStatus Status
		{
			get{
				return mStatus;
			}
			set{
				mStatus = value;
			}
		}

		public override void Destroy ()
		{
			// The bindings are cleared first so that status changes during teardown no longer
			// reach the status bar.
			mBinder.Clear();

			mSpine.Destory();
			mSpine = null;
			mAnimation = null;

			base.Destroy ();
		}

		public void Death()
		{
			mAnimation.Death();
		}

		~MonsterFarm()
		{
			Debug.Log("~MonsterFarm");
		}
    }
}
