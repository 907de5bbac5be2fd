/*
 * Represents a player unit on the map, registered for UnitType.PLAYER. The constructor builds
 * helpers that receive the player (spine, spine effect, view, environment, animation,
 * interaction), a status record, a status bar, a hidden shadow image and a damage canvas. It also
 * adds bindings that push the status name and HP into the status bar. Callers drive balloon text,
 * the rigidbody, buffs, weapon, range and facing through this class, and OnUpdate keeps the
 * balloon on the status bar. Destroy clears the bindings and tears down helpers before the base
 * unit.
 */
using UnityEngine;
using System;
using System.Linq.Expressions;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.UI.Statusbar;
using UnityEngine.UI;
using Game.GameBundle.UI.Unit;
using Game.GameBundle.Map;

namespace Game.GameBundle.DataModel.Player
{
	[MapWorldUnitRegister(UnitType.PLAYER)]
	[MapWorldUnitSortOrder(true)]
	public class Player : BaseUnitMove
	{
		private PlayerSpine			mSpine;
		private PlayerSpineEffect		mSpineEffect;
		private PlayerView			mView;
		private PlayerAnimation			mAniamtion;
		private PlayerStatus			mStatus;
		private System.Collections.Generic.List<BuffData> mBuffDataList;
		private PlayerEnvironment		mEnvironment;
		private System.Collections.Generic.List<int>	mCheckpoints;

		private UnitStatusBar			mInfo;
		private UnitBalloonText			mBalloon;
		private BaseGame.DataBindingBinder		mBinder;
		private UnityEngine.Rigidbody2D mRigibody;
		private UnityEngine.GameObject imgShadow;

		private PlayerInteraction mPlayerInteract;

		private JobID	mJob					= JobID.NONE;
		private Gender	mGender					= Gender.NONE;
		private WeaponType mWeapon				= WeaponType.MAX;

		private GameObject	mUIDamage;
		private float		mAnglePly;
		private bool		mIsShadow;

		public Player(int id) : base("PLAYER", UnitType.PLAYER, id)
		{
			mSpine	= new PlayerSpine(this);
			mSpineEffect	= new PlayerSpineEffect(this);
			mView	= new PlayerView(this);
			mEnvironment = new PlayerEnvironment(this);
			mStatus	= new PlayerStatus();
			// PlayerAnimation reads Spine.Animation and SpineEffect in its constructor, so mSpine
			// and mSpineEffect must already be assigned here.
			mAniamtion	= new PlayerAnimation(this);
			mBuffDataList = new System.Collections.Generic.List<BuffData>();
			
			mObjectRenderer = mObject.GetComponent<Renderer>();
			mObject.layer = 8;

			mCheckpoints = new System.Collections.Generic.List<int>();
			mDirection = 2;
			mAnglePly = 180.0f;

			Height = 6;
			SortingLayerName	= "unit";

			mInfo	= new UnitStatusBar(this);
			// The status bar follows a bone of the spine skeleton, so it moves with the animated
			// body.
			mInfo.BoneFollow.SkeletonRenderer = mSpine.Animation;
			mInfo.Transform.SetParent(mObject.transform, false);

			//그림자
			imgShadow = new GameObject("ImageShadow");
			UnityEngine.UI.Image image = imgShadow.gameObject.AddComponent<Image>();
			image.sprite = UnityEngine.Resources.Load<UnityEngine.Sprite>("bundles/game_bundle/interface/player_shadow_01");
			imgShadow.GetComponent<RectTransform>().sizeDelta = new Vector2(60.0f, 40.0f);
			// The shadow sits 120 units below the status bar's origin and stays hidden until
			// SetShadow(true); the IsShadow property only stores a flag and does not toggle this
			// image.
			imgShadow.transform.SetParent(mInfo.Transform);
			imgShadow.transform.localPosition = new Vector2(0.0f, -120.0f);
			imgShadow.SetActive(false);

			//데미지 커스텀 캔버스 생성
			mUIDamage = new GameObject("UIDamage");
			// Layer 5 is Unity's built-in UI layer.
			mUIDamage.layer = 5;
			Canvas canvasDamage = mUIDamage.AddComponent<Canvas>();
			canvasDamage.sortingLayerName = "damage";
			CanvasScaler canvasScalerDamage = mUIDamage.AddComponent<CanvasScaler>();
			mUIDamage.transform.SetParent(Object.transform);

			mPlayerInteract = new PlayerInteraction(this);

			mBalloon	= null;
			mBinder		= new BaseGame.DataBindingBinder();

			mBinder.Add(() => mStatus.Name,	() => mInfo.Name, BaseGame.DataBindingFlag.ONE);
			// HP and MaxHP both target InfoHP, whose setter ignores the pushed value and
			// recomputes the percentage from status. For example, HP 30 and MaxHP 120 give 0.25. A
			// MaxHP of 0 makes the float division produce infinity or NaN rather than throw.
			mBinder.Add(() => mStatus.MaxHP,	() => InfoHP, BaseGame.DataBindingFlag.ONE);
			mBinder.Add(() => mStatus.HP,	() => InfoHP, BaseGame.DataBindingFlag.ONE);
			AddCollide();
		}

		public void SetShadow(bool onOff)
		{
			imgShadow.SetActive(onOff);
		}

		/*------------------------------------------------------------------------------------------------------
		// 말풍선 처리
		------------------------------------------------------------------------------------------------------*/
		public void SetBalloonText(string message, Color color)
		{
			// The balloon is reused while it exists, so rapid messages replace the text instead of
			// stacking balloons.
			if (mBalloon == null) {
				mBalloon = new UnitBalloonText(message, color, mInfo);
				// UnitBalloonText.EVENT_FADE_COMPLETE clears the reference, so the next message
				// builds a new balloon.
				mBalloon.AddListener(UnitBalloonText.EVENT_FADE_COMPLETE, OnFadeComplete);
			}
			else {
				mBalloon.SetText(message, color);
			}
		}

		private void	OnFadeComplete(int evt, object[] arguments)
		{
			mBalloon = null;
		}

		public void	StopBalloonText()
		{
			// The reference is dropped here as well as on fade, so the next SetBalloonText creates
			// a new balloon.
			if (mBalloon != null) {
				mBalloon.StopText();
				mBalloon = null;
			}
		}
		
		public void OnUpdate()
		{
			// 문자 위치를 수정한다.
			if (mBalloon != null)
			{
				mBalloon.Object.transform.position = mInfo.Transform.position;
			}
		}

		/// <summary>
		/// 리짓바디 생성
		/// </summary>
		public void createRigid()
		{
			// Every other rigidbody member reads mRigibody, so stopMove and getRigid depend on
			// this method having run first. Until then getRigid returns null and stopMove throws.
			mObject.AddComponent<UnityEngine.Rigidbody2D>();
			mRigibody = mObject.GetComponent<UnityEngine.Rigidbody2D>();
			mRigibody.gravityScale = 0; //중력 사용안함
			mRigibody.angularDrag = 0; //회전값 없음
			//리짓바디의 각 축의 움직임을 지정한다 설정이 안될시 물체가 쓰러집니다.
			mRigibody.constraints = UnityEngine.RigidbodyConstraints2D.FreezeRotation | UnityEngine.RigidbodyConstraints2D.FreezePositionX | UnityEngine.RigidbodyConstraints2D.FreezePositionY;
		}

		/// <summary>
		/// 리짓바디 이동 멈춤
		/// </summary>
		public void stopMove()
		{
			mRigibody.velocity = new UnityEngine.Vector2(0, 0);
		}

		/*
		 *	NPC interaction function
		 */
		public void ShowInteraction(bool value)
		{
			mPlayerInteract.SetInteraction(value);
		}

		public UnityEngine.Rigidbody2D getRigid
		{
			get
			{
				return mRigibody;
			}
		}

		public PlayerView View { get { return mView; } }
		public PlayerSpine Spine { get { return mSpine; } }
		public PlayerSpineEffect SpineEffect { get { return mSpineEffect; } }
		public PlayerAnimation Animation { get { return mAniamtion; } }
		public PlayerStatus Status { get { return mStatus; } set { mStatus = value; } }
		public UnitStatusBar Info { get { return mInfo; } }
		public UnitBalloonText BalloonText { get { return mBalloon; } }
		public BaseGame.DataBindingBinder StatusBinder { get { return mBinder; } }
		private int InfoHP { get { return mStatus.HP; } set { mInfo.HPPercent = (float)mStatus.HP / (float)mStatus.MaxHP; } }

		public override int Direction
		{
			get
			{
				return mDirection;
			}

			set
			{
				// Spine and effect receive the direction on every set, even an unchanged one. The
				// base update and the EVENT_UPDATE_DIRECTION dispatch happen only when the value
				// differs.
				if (mSpine != null)
				{
					mSpine.SetDirection(value);
				}

				mSpineEffect.SetDirection(value);

				if (mDirection != value)
				{
					base.Direction = value;

					Dispatch(EVENT_UPDATE_DIRECTION, new object[0]);
				}
			}
		}

		public float AnglePly { get { return mAnglePly; } }

		public Gender Gender { 
			get { return mGender; } 
			set {
				if (mGender != value) {
					mGender = value;
				}
			}
		}

		public bool IsShadow {
			get{ return mIsShadow; }
			set {
				if (mIsShadow != value) {
					mIsShadow = value;
				}
			}
		}

		public WeaponType	Weapon		{
			get { return mWeapon; }
			set {
				// mWeapon starts at WeaponType.MAX, so the first assignment of any other value
				// reaches both animators. Repeated values are skipped.
				if (mWeapon != value) {
					mWeapon = value;
					mAniamtion.GetAnimator ().SetInteger ("WeaponType", (int)value);
					mAniamtion.GetEffectAnimator ().SetInteger ("WeaponType", (int)value);
				}
			}
		}

		public RangeType Range { 
			set {
				// Values outside these four cases leave the effect range as it was.
				switch (value) {
				case RangeType.NONE:
					mSpineEffect.SetRange ("default");
					break;
				case RangeType.SHORT:
					mSpineEffect.SetRange ("fx_distance_short");
					break;
				case RangeType.MIDDLE:
					mSpineEffect.SetRange ("fx_distance_mid");
					break;
				case RangeType.LONG:
					mSpineEffect.SetRange ("fx_distance_long");
					break;
				}
			}
		}
			
		/// <summary>
		/// Any gender other than MALE, including NONE, yields "Female".
		/// </summary>
		public string GenderName { get { return mGender == Gender.MALE ? "Male" : "Female"; } }

		public void AddBuff(int buffId)
		{
			bool check = false;
			// A linear scan by Id makes the list hold at most one entry per buff id; a duplicate
			// add is ignored.
			if (mBuffDataList.Count > 0) {//버프 리스트에 값이 있다면
				foreach (BuffData data in mBuffDataList) {
					if (data.Id == buffId) {
						check = true;
						break;
					}
				}
			}

			if (!check) {
				BuffData buffData = new BuffData ();
				// The entry stored is whatever MMOResource returns for the id.
				buffData = Service.MMOResource.Instance.GetBuff (buffId);
				mBuffDataList.Add (buffData);
			}
		}

		public void RemoveBuff(int index)
		{
			// The argument is a list position, not a buff id. Positions at or past Count are
			// ignored, while a negative index still reaches RemoveAt and throws.
			if (mBuffDataList.Count > index) {
				mBuffDataList.RemoveAt (index);
			}
		}


		public void HideFrontObject(MapWorld mMap)
		{
			mEnvironment.ChangeBehindObject(mMap);
		}

		/*------------------------------------------------------------------------------------------------------
		// 해제 함수
		------------------------------------------------------------------------------------------------------*/
		public override void Destroy()
		{
			// The bound getters read mStatus and mInfo, so bindings are cleared before those are
			// released.
			mBinder.Clear();

			mView.Destory();
			mView = null;

			mSpine.Destory();
			mSpine = null;

			mAniamtion = null;
			mStatus = null;

			mInfo.CastEnd();
			mInfo.Destroy();

			if (mBalloon != null)
			{
				mBalloon.Destroy();
			}

			mBuffDataList.Clear();
			mBuffDataList = null;

			// The base unit is destroyed last, after every helper that refers to the player is
			// gone.
			base.Destroy();
		}

		~Player()
		{
			// This logs when the garbage collector finalizes the instance.
			UnityEngine.Debug.Log("~Player");
		}
	}
}
