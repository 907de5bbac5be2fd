/*
 * Builds the map-world monster unit: the constructor assembles a Spine wrapper, an animation
 * driver, a status record, a damage canvas and a status bar under the unit's GameObject, then
 * binds name and HP into the bar. The skeleton and scale load asynchronously by mob id, through
 * MonsterSpine and the Spine resource service. WarpTo places the unit on a tile with an offset
 * from a table shared by all monsters, then dispatches warp and idle events. Destroy nulls the
 * parts, so the unit cannot be used afterwards.
 */
using UnityEngine;
using Game.GameBundle.Map;
using System.Linq.Expressions;
using Game.GameBundle.DataModel.Unit;
using System.Collections.Generic;
using Game.GameBundle.DataModelHelper;
using System;
using Game.GameBundle.UI.Statusbar;
using Game.GameBundle.DataModel.MMO;

namespace Game.GameBundle.DataModel.Monster
{
    [MapWorldUnitRegister( UnitType.MONSTER )]
    [MapWorldUnitSortOrder( true )]
    public class Monster : BaseUnitMove
    {
        MonsterSpine mSpine;
        MonsterAnimation mAnimation;
        MonsterStatus mStatus;
        List<BuffData> mBuffDataList;
        UnitStatusBar mInfo;
        BaseGame.DataBindingBinder mBinder;
        Rigidbody2D mRigibody;
        private GameObject mUIDamage;

        /// <summary>
        /// Shared by every Monster: each successful WarpTo reads the offset at this index and then
        /// advances it, so spawn positions cycle through the table across all monsters.
        /// </summary>
        private static int monsterPointCounter = 0;
        
        public Monster( int id, int mobId ) : base( "MONSTER", UnitType.MONSTER, id )
        {
            mMobOffsetPoint = Vector2.zero;
            mMobId = mobId;

            mSpine = new MonsterSpine( this );
            mAnimation = new MonsterAnimation( this );
            mStatus = new MonsterStatus();

            mBuffDataList = new List<BuffData>();

            mObjectRenderer = mObject.GetComponent<Renderer>();

            mObject.layer = 8;
            
            // Layer 5 is Unity's built-in UI layer. The canvas draws on the "damage" sorting layer
            // and follows the unit because it is a child of mObject.
            mUIDamage = new GameObject("UIDamage");
            mUIDamage.layer = 5;
            Canvas mCanvas = mUIDamage.AddComponent<Canvas>();
            mCanvas.sortingLayerName = "damage";
            UnityEngine.UI.CanvasScaler _mCanvasScaler = mUIDamage.AddComponent<UnityEngine.UI.CanvasScaler>();

            mUIDamage.transform.SetParent( mObject.transform );

            mInfo = new UnitStatusBar( this );
            mInfo.BoneFollow.SkeletonRenderer = mSpine.Animation;
            mInfo.Transform.SetParent( mObject.transform, false );

            // Starting at 1 of 1 keeps the HP fraction at 1 instead of dividing by a zero MaxHP.
            mStatus.HP = 1;
            mStatus.MaxHP = 1;

            mBinder = new BaseGame.DataBindingBinder();
            mBinder.Add( () => mStatus.Name, () => mInfo.Name, BaseGame.DataBindingFlag.ONE );
            mBinder.Add( () => mStatus.HP, () => InfoHP, BaseGame.DataBindingFlag.ONE );
            mBinder.Add( () => mStatus.MaxHP, () => InfoHP, BaseGame.DataBindingFlag.ONE );

            SetScale();
            Height = 6;
            AddCollide();
            // As a trigger, the collider reports overlaps instead of blocking other bodies.
            mObject.GetComponent<BoxCollider2D>().isTrigger = true;
            mInfo.Hide();
            
        }
        
        /// <summary>
        /// Adds an optional physics body with no gravity and with position and rotation frozen.
        /// stopMove and getRigid depend on it, because mRigibody stays null until this runs.
        /// </summary>
        public void createRigid() {
            mObject.AddComponent( typeof(Rigidbody2D) );
            mRigibody = mObject.GetComponent<Rigidbody2D>();
            mRigibody.gravityScale = 0;
            mRigibody.angularDrag = 0;
            mRigibody.constraints = RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation;
        }

        public void stopMove() {
            mRigibody.velocity = new Vector2(0, 0);
        }

        public Rigidbody2D getRigid {
            get{
                return mRigibody;
            }
        }

        /// <summary>
        /// The callback may run after Destroy, which is why mObject is checked for null. The unit's
        /// scale is multiplied by the asset Size and the bar's scale is divided by it: Size 2 turns
        /// a unit scale of 1 into 2 and a bar scale of 1 into 0.5. Each call multiplies the scale
        /// again.
        /// </summary>
        public void SetScale() {
            Service.SpineResource.Instance.GetMonsterAssetAsync( MobId , delegate( Service.MonsterSkelDataAsset dataAsset )
            {
                if (mObject == null)
                {
                    return;
                }
                Vector3 newScale = mObject.transform.localScale * dataAsset.Size;
                mObject.transform.localScale = newScale;

                if (mInfo != null)
                {
                    Vector3 newSizeInfo = mInfo.Object.transform.localScale / dataAsset.Size;
                    mInfo.Object.transform.localScale = newSizeInfo;
                }
            }

            );
            
        }

        private int mMobId;
        public int MobId
        {
            get
            {
                return mMobId;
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

        int InfoHP
        {
            get
            {
                return mStatus.HP;
            }

            set
            {
                // The assigned value is ignored. The bar percent is computed from mStatus by float
                // division, so HP 30 of 120 gives 0.25.
                mInfo.HPPercent = (float) (mStatus.HP / (float) mStatus.MaxHP);
            }
        }

        public void SetAppearance( Action callback = null )
        {
            SetAppearance( mMobId, callback );
        }

        /// <summary>
        /// The status PhaseName is passed to MonsterSpine as the skin name. The bone follower takes
        /// the skeleton renderer only if it has none yet.
        /// </summary>
        public void SetAppearance( int id, Action callback = null ) 
        {
            mSpine.SetAppearance(id, mStatus.PhaseName, delegate()
            {
                if (callback != null)
                {
                    callback();
                }
            } );
            
            if( mInfo.BoneFollow.skeletonRenderer == null )
            {
                mInfo.BoneFollow.skeletonRenderer = mSpine.Animation.GetComponent<Spine.Unity.SkeletonRenderer>();
            }
        }

        public MonsterSpine Spine
        {
            get
            {
                return mSpine;
            }
        }

        public MonsterAnimation Animation
        {
            get
            {
                return mAnimation;
            }
        }

        public MonsterStatus Status
        {
            get
            {
                return mStatus;
            }

            set
            {
                mStatus = value;
            }
        }

		/// <summary>
		/// A buff whose Id already matches buffId is neither fetched nor added again.
		/// </summary>
		public void AddBuff( int buffId )
		{
			bool  isResult = false; 
			// Chặn add trùng Buff
			if( mBuffDataList.Count > 0 )
			{
				foreach (BuffData iBuffData in mBuffDataList ) 
				{
					if( iBuffData.Id == buffId )
					{
						isResult = true;
						break;
					}
				}
			} 
			
			if( !isResult )
			{
				BuffData iBuffData = new BuffData();
				iBuffData = Service.MMOResource.Instance.GetBuff( buffId );
				mBuffDataList.Add( iBuffData );			
			}

        }
        public void RemoveBuff( int index )
        {
            if ( mBuffDataList.Count > index )
            {
                mBuffDataList.RemoveAt( index );
            }
            
        }
        /// <summary>
        /// An unknown coordinate leaves the unit unchanged. Otherwise the offset is the next shared
        /// table entry plus integer jitter of -10..9 in x and -5..4 in y, because the int form of
        /// Random.Range excludes its max. The counter wraps at the table length, so with 3 entries
        /// successive warps use 0, 1, 2, 0.
        /// </summary>
        public override void WarpTo( int x, int y )
        {
			Tile a = mMap.MapTile.GetTileByCoordinate(x, y);
            if( a != null )
            {			
                Tile = a;
                mMobOffsetPoint = new Vector3( MapSettings.MONSTER_SPAWN_OFFSET_POINT[monsterPointCounter].x + UnityEngine.Random.Range( -10, 10 ), MapSettings.MONSTER_SPAWN_OFFSET_POINT[monsterPointCounter].y + UnityEngine.Random.Range( -5, 5 ) );
                monsterPointCounter++;
                
                if (monsterPointCounter >= MapSettings.MONSTER_SPAWN_OFFSET_POINT.Length)
                {
                    monsterPointCounter = 0;
                }
			    Position = new Vector3( a.Point.x + mMobOffsetPoint.x , a.Point.y + mMobOffsetPoint.y );
                Dispatch(MonsterEvent.WARP_TO);
                Dispatch(MonsterEvent.IDLE);
            }
        }

        public Vector2 mMobOffsetPoint;
        
        /// <summary>
        /// Bindings are cleared before mStatus is nulled, and base.Destroy runs last. Afterwards,
        /// calls that use the nulled members throw NullReferenceException.
        /// </summary>
        public override void Destroy()
        {
            mBinder.Clear();
            mInfo.Destroy();
            mSpine.Destory();
            mSpine = null;
            mAnimation = null;
            mStatus = null;
            mBuffDataList.Clear();
            mBuffDataList = null;
            base.Destroy();
        }

        public void Death()
        {
            mAnimation.Death();
        }

        ~Monster()
		{
		}
    }
}
