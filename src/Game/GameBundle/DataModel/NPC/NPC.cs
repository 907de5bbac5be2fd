/*
 * Builds the map-world NPC unit and drives its Spine-backed Animator. The constructor creates the
 * skeleton helper, a frozen, gravity-free Rigidbody2D, a status bar with NoStatusBar applied and a
 * trigger collider. It then registers listeners that turn dispatched NPC events into the animator
 * calls below. Movement uses the integer Move parameter (0 for stopped, the id stored by SetMove,
 * or 2 from StartRun) together with a MoveSpeed factor. Attacks, hits, casts, dashes, jumps and
 * deaths set triggers.
 */
using UnityEngine;
using Game.GameBundle.Map;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.DataModelHelper;
using System;
using Game.GameBundle.UI.Statusbar;

namespace Game.GameBundle.DataModel.NPC
{
    [MapWorldUnitRegister( UnitType.NPC )]
    [MapWorldUnitSortOrder( true )]
    public class NPC : BaseUnitMove
    {
        int mNPCViewId;
        string mNPCName;
        NPCSpine mSpine;
        NPCStatus mStatus;
        UnitStatusBar mInfo;
        public Animator mAnimator;
        Rigidbody2D mRigibody;

        public NPC( int id, int npcViewId ) : base( "NPC", UnitType.NPC, id )
        {
            mNPCViewId = npcViewId;
            Height = 6;
            mSpine = new NPCSpine( this );

            mObjectRenderer = mObject.GetComponent<Renderer>();
            mObject.layer = 8;
            mAnimator = mObject.GetComponent<Animator>();
            // The body has no gravity and frozen position and rotation, so physics does not move
            // the NPC; stopMove only zeroes its velocity.
            mObject.AddComponent( typeof(Rigidbody2D) );
            mRigibody = mObject.GetComponent<Rigidbody2D>();
            mRigibody.gravityScale = 0;
            mRigibody.angularDrag = 0;
            mRigibody.constraints = RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation;

            mInfo = new UnitStatusBar( this );
            mInfo.BoneFollow.SkeletonRenderer = mSpine.Animation;
            mInfo.Transform.SetParent( mObject.transform, false );
            // mNPCName has not been assigned yet at this point; later names reach the bar through
            // the NPCName setter.
            mInfo.Name = mNPCName;
            mInfo.NoStatusBar();

            mStatus = new NPCStatus(this);
            AddCollide();
            mObject.GetComponent<BoxCollider2D>().isTrigger = true;
            
            // Each listener ignores the unit argument and maps one event to one of the methods
            // below.
            AddListener( NPCEvent.IDLE, delegate( int evt, BaseUnit unit, object[] args ) { Idle(); } );
            AddListener( NPCEvent.START_MOVE, delegate( int evt, BaseUnit unit, object[] args ) { StartMove(); } );
            AddListener( NPCEvent.STOP_MOVE, delegate( int evt, BaseUnit unit, object[] args ) { StopMove(); } );

			AddListener( NPCEvent.START_RUN, delegate( int evt, BaseUnit unit, object[] args ) { StartRun(); } );

			AddListener( NPCEvent.DASH, delegate( int evt, BaseUnit unit, object[] args ) { Dash(); } );
            AddListener( NPCEvent.JUMP, delegate( int evt, BaseUnit unit, object[] args ) { Jump(); } );

            // Arguments are unboxed by position: COMBO needs an int and then a float, HIT needs a
            // bool, and MODIFY_JUMP_ANIMATION_SPEED needs a float. Any other types throw
            // InvalidCastException.
            AddListener( NPCEvent.COMBO, delegate( int evt, BaseUnit unit, object[] args ) { AttackCombo( ( int ) args[0], ( float ) args[1] ); } );
            AddListener( NPCEvent.HIT, delegate( int evt, BaseUnit unit, object[] args ) { Hit( ( bool ) args[0] ); } );

            AddListener( NPCEvent.MODIFY_JUMP_ANIMATION_SPEED, 
                delegate( int evt, BaseUnit unit, object[] args ) 
                {
                    mAnimator.SetFloat( "JumpAnimationSpeed", ( float )args[0] );
                } 
            );
        }

        public void stopMove() {
            mRigibody.velocity = new Vector2(0, 0);
        }

        public void StartRun()
        {
            // Move 2 is the running value; StartMove uses the stored id, and StopMove uses 0.
            mAnimator.SetInteger("Move", 2);
        }
        public void ShowTalk(bool value)
        {
            mStatus.SetTalk(value);
        }

        public NPCStatus Status {
            get {
                return mStatus;
            }
        }

        public Rigidbody2D getRigid {
            get{
                return mRigibody;
            }
        }

        public Animator getAnimator {
            get {
                return mAnimator;
            }
        }

        public int NPCViewId
        {
            get
            {
                return mNPCViewId;
            }
        }

        public string NPCName
        {
            get
            {
                return mNPCName;
            }

            set
            {
                mNPCName = value;
                mInfo.Name = mNPCName;
            }
        }

        public UnitStatusBar Info
        {
            get
            {
                return mInfo;
            }
        }

        public override int Direction
        {
            get
            {
                return mDirection;
            }

            set
            {
                mSpine.SetDirection( value );
                mDirection = value;
            }
        }

        public NPCSpine Spine
        {
            get
            {
                return mSpine;
            }
        }

        public void SetAppearance( Action callback = null )
        {
            SetAppearance( mNPCViewId, callback );
        }

        /// <summary>
        /// The bone follower takes the skeleton renderer only if none has been set.
        /// </summary>
        public void SetAppearance( int id, Action callback = null )
        {
            mSpine.SetAppearance(id, delegate()
            {
                if (callback != null)
                {
                    callback();
                }
            } );

            if (mInfo.BoneFollow.skeletonRenderer == null)
            {
                mInfo.BoneFollow.skeletonRenderer = mSpine.Animation.GetComponent<Spine.Unity.SkeletonRenderer>();
            }			
        }

        public void Idle()
        {
            mAnimator.SetTrigger( "Idle" );
        }

        public void Move( int id )
        {
            mAnimator.SetInteger( "Move", id );
        }
        
        /// <summary>
        /// The default move id used by StartMove until SetMove changes it. 160 is the speed at
        /// which MoveSpeed equals 1.
        /// </summary>
        int mMoveId = 1;
        float mBaseSpeed = 160;
        /// <summary>
        /// MoveSpeed is 160 divided by the given speed, so 320 gives 0.5 and 80 gives 2; a speed of
        /// 0 gives infinity. A moving NPC switches to the new id at once, while a stopped one keeps
        /// it for the next StartMove.
        /// </summary>
        public void SetMove( int id, float moveSpeed )
        {
            mMoveId = id;
            float moveScale = mBaseSpeed / moveSpeed;
            mAnimator.SetFloat( "MoveSpeed", moveScale );
            if (mAnimator.GetInteger("Move") != 0)
            {
                StartMove();
            }
        }
        public void StartMove()
        {
            mAnimator.SetInteger( "Move", mMoveId );            
        }

        public void StopMove()
        {
            mAnimator.SetInteger( "Move", 0 );
            
        }

        public void Prepare( bool state )
        {
            mAnimator.SetBool( "Prepare", state );
        }

        /// <summary>
        /// Toggles Prepare, unlike the overload that sets it to a given value.
        /// </summary>
        public void Prepare()
        {
            mAnimator.SetBool( "Prepare", !mAnimator.GetBool( "Prepare" ) );
        }

        public void DeathImmediate()
        {
            mAnimator.SetTrigger( "DeathImmediate" );
        }

        public void Death()
        {
            mAnimator.SetTrigger( "Death" );
        }

        public void Attack()
        {
            mAnimator.SetTrigger( "Atk" );
        }

        /// <summary>
        /// Speed and combo are set before the trigger, so the transition that the trigger fires
        /// sees them.
        /// </summary>
        public void AttackCombo( int combo, float speed )
        {
            mAnimator.SetFloat( "AtkSpeed", speed );
            mAnimator.SetInteger( "AtkCombo", combo );
            mAnimator.SetTrigger( "Atk" );
        }

        /// <summary>
        /// A hit interrupts only the idle and prepare states and the two listed skill states on
        /// layer 0, unless isForce is true; otherwise the call does nothing.
        /// </summary>
        public void Hit( bool isForce )
        {
            AnimatorStateInfo info = mAnimator.GetCurrentAnimatorStateInfo( 0 );
            if( isForce || info.IsName( "FrontIdle" ) || info.IsName( "BackIdle" ) || info.IsName( "FrontPrepare" ) 
                || info.IsName( "BackPrepare" ) || info.IsName("SkillFront 11" ) || info.IsName( "SkillBack 11" ) )
            {
                mAnimator.SetTrigger( "Hit" );
            }
        }

        /// <summary>
        /// CastId is set before the Cast trigger, so the triggered transition sees it.
        /// </summary>
        public void Cast( int castID )
        {
            mAnimator.SetInteger( "CastId", castID );
            mAnimator.SetTrigger( "Cast" );
        }

        public void Dash()
        {
            mAnimator.SetTrigger( "Dash" );
        }

        public void Jump()
        {
            mAnimator.SetTrigger( "Jump" );
        }

        /// <summary>
        /// The bar and skeleton are released before base.Destroy runs; mSpine is null afterwards.
        /// </summary>
        public override void Destroy()
        {
            mInfo.Destroy();
            mSpine.Destory();
            mSpine = null;
            base.Destroy();
        }

        ~NPC()
        {
            
        }
    }
}
