/*
 * Shows the local player's name, job icon, level, HP, MP and experience on the map HUD, and slides
 * the panel between two anchor points. Create must run before Init, because Init fills the binder
 * made in Create with one entry per Status value. Each public property's getter reads from the
 * shared Status object, while its setter only writes to widgets. The HP, MP and experience setters
 * each recompute their bar from the new value and the other half of the pair held in Status.
 * Clicking the panel's button dispatches EVENT_PLAYER_STATUS_BAR to listeners.
 */
namespace Game.GameBundle.UI.Statusbar
{
	using BaseGame;
	using BaseUI;
	using Game.GameBundle.DataModel.MMO;
	using Game.GameBundle.Scene;
	using Service;
	using UnityEngine;
	using UnityEngine.UI;

	public class PlayerStatusBarPanel : BaseUIPanel
	{
		[UIPath ("MainPoint/Leader")]
		private GameObject mLeader;

		[UIPath ("MainPoint/JobIcon")]
		private Image mJobIcon;

		[UIPath ("MainPoint/PlayerName")]
		private Text mPlayerName;

		[UIPath ("MainPoint/BGExp/ExpFill")]
		private Image mExpFill;

		[UIPath ("MainPoint/JobIcon/LevelText")]
		private Text mLevel;

		[UIPath ("MainPoint/ImageHpBar/ImageBar")]
		private Image mHeathBar;

		[UIPath ("MainPoint/ImageHpBar/HP")]
		private Text mHeath;

		[UIPath ("MainPoint/ImageHpBar/MaxHP")]
		private Text mMaxHeath;

		[UIPath ("MainPoint/ImageMpBar/ImageBar")]
		private Image mManaBar;

		[UIPath ("MainPoint/ImageMpBar/MP")]
		private Text mMana;

		[UIPath ("MainPoint/ImageMpBar/MaxMP")]
		private Text mMaxMana;

		[UIPath ("MainPoint/Button")]
		private Button mButton;

		[UIPath ("MovePoint")]
		private GameObject mMovePoint;

		[UIPath ("MainPoint")]
		private GameObject mMainPoint;

		[UIPath ("BackPoint")]
		private GameObject mBackPoint;

		/// <summary>
		/// Value dispatched by OnClick; listeners on this panel compare against it.
		/// </summary>
		public const int EVENT_PLAYER_STATUS_BAR = 10;

		/// <summary>
		/// Player status fetched from the MapScene in Init. Every getter reads from it, so it must
		/// be set before any property is read.
		/// </summary>
		private Status mStatus;

		private DataBindingBinder mDataBindingBinder;

		public Color flashColour = new Color(1f, 0.1f, 0.05f, 1f);
		public Color HeartBarColour = new Color(0.5254902f, 0.9607843f, 0.1921569f, 1f);
		public Color ManaBarColour = new Color(0.0627451f, 0.6196079f, 0.9294118f, 1f);

		private string mSpliter = " Lv. ";

		private float mTimeBlink = 0.2f;

		private bool mHeartBarLow;
		private bool mManaBarLow;

		private bool IsHide;

		private float mTime;

		private bool mIsLeader;

		public override void Create ()
		{
			mDataBindingBinder = new DataBindingBinder ();
		}

		public override void Init (params object[] arguments)
		{
			mStatus = GetScene<MapScene> ().GetPlayerStatus ();
			// Each entry pairs a Status getter with the panel property of the same meaning. The
			// panel setters are what change the widgets, so a new stat needs both a binding here
			// and a setter that draws it.
			mDataBindingBinder.Add<string, string> (() => mStatus.Name, () => Name, DataBindingFlag.ONE);
			mDataBindingBinder.Add<JobID, JobID> (()=>mStatus.Job, ()=>Job, DataBindingFlag.ONE);
			mDataBindingBinder.Add<int, int> (() => mStatus.Level, () => Level, DataBindingFlag.ONE);
			mDataBindingBinder.Add<int, int> (() => mStatus.MaxHP, () => MaxHeath, DataBindingFlag.ONE);
			mDataBindingBinder.Add<int, int> (() => mStatus.HP, () => Heath, DataBindingFlag.ONE);
			mDataBindingBinder.Add<int, int> (() => mStatus.MaxMP, () => MaxMana, DataBindingFlag.ONE);
			mDataBindingBinder.Add<int, int> (() => mStatus.MP, () => Mana, DataBindingFlag.ONE);
			mDataBindingBinder.Add<int, int> (() => mStatus.MaxExp, () => MaxExp, DataBindingFlag.ONE);
			mDataBindingBinder.Add<int, int> (() => mStatus.Exp, () => Exp, DataBindingFlag.ONE);

			var scene = GetScene<MapScene> ();
			// Scene event 44 slides the panel to MovePoint and event 45 slides it back to
			// BackPoint. Each slide takes 0.2 seconds with iTween.
			scene.AddListener (44, OnSelectSelf);
			scene.AddListener (45, OnSelectMember);
			mButton.onClick.AddListener (OnClick);
		}

		private void OnSelectSelf (int evt, params object[] arguments)
		{
			iTween.MoveTo (mMainPoint, mMovePoint.transform.position, 0.2f);
		}

		private void OnSelectMember (int evt, params object[] arguments)
		{
			iTween.MoveTo (mMainPoint, mBackPoint.transform.position, 0.2f);
		}

		void OnClick ()
		{
			Dispatch (EVENT_PLAYER_STATUS_BAR);
		}

		/// <summary>
		/// The getter returns the Status value, not the text on screen.
		/// </summary>
		public string Name {
			get { 
				return mStatus.Name;
			}
			set {
				mPlayerName.text = value;
			}
		}

		public int Level {
			get { 
				return mStatus.Level;
			}
			set {
				mLevel.text = value.ToString ();
			}
		}

		public bool Leader {
			get {
				return mIsLeader;
			}
			set {
				// The flag is kept beside the badge, so the getter does not depend on the
				// GameObject's active state.
				mIsLeader = value;
				mLeader.SetActive (value);
			}
		}

		public int Heath {
			get { 
				return mStatus.HP;
			}
			set {
				mHeath.text = value.ToString ();
				// Fill is the new HP over MaxHP from Status; for example, 30 of 120 gives 0.25. A
				// zero maximum leaves the bar empty instead of dividing by zero.
				float heathPercent = 0.0f;
				if (mStatus.MaxHP != 0) {
					heathPercent = (float)value / (float)mStatus.MaxHP;
				}
				mHeathBar.fillAmount = heathPercent;
			}
		}

		public int MaxHeath {
			get { 
				return mStatus.MaxHP;
			}
			set {
				mMaxHeath.text = value.ToString ();
				// Uses the current HP from Status with the new maximum, so the bar matches
				// whichever half of the pair changed last.
				float heathPercent = 0.0f;
				if (value != 0) {
					heathPercent = (float)mStatus.HP / (float)value;
				}
				mHeathBar.fillAmount = heathPercent;
			}
		}

		public int Mana {
			get { 
				return mStatus.MP;
			}
			set {
				mMana.text = value.ToString ();
				// Same ratio rule as the HP bar: MP over MaxMP, and an empty bar when MaxMP is
				// zero.
				float manaPercent = 0.0f;
				if (mStatus.MaxMP != 0) {
					manaPercent = (float)value / (float)mStatus.MaxMP;
				}
				mManaBar.fillAmount = manaPercent;
			}
		}

		public int MaxMana {
			get { 
				return mStatus.MaxMP;
			}
			set {
				mMaxMana.text = value.ToString ();
				float manaPercent = 0.0f;
				if (value != 0) {
					manaPercent = (float)mStatus.MP / (float)value;
				}
				mManaBar.fillAmount = manaPercent;
			}
		}

		public int Exp {
			get { 
				return mStatus.Exp;
			}
			set {
				// Experience shows only as a fill with no number; 450 of 1000 gives 0.45.
				float expPercent = 0.0f;
				if (mStatus.MaxExp != 0) {
					expPercent = (float)value / (float)mStatus.MaxExp;
				}

				mExpFill.fillAmount = expPercent;
			}
		}

		public int MaxExp {
			get { 
				return mStatus.MaxExp;
			}
			set {
				float expPercent = 0.0f;
				if (value != 0) {
					expPercent = (float)mStatus.Exp / (float)value;
				}
				mExpFill.fillAmount = expPercent;
			}
		}

		public JobID Job {
			get {
				return mStatus.Job;
			}
			set {
				// The sprite comes from the UIResource job icon lookup, and the JobID itself is
				// not stored here.
				mJobIcon.sprite = UIResource.Instance.GetJobIcon (value);
			}
		}

		public void OnEndHideScene ()
		{
		}

		public override void Hide ()
		{
			base.Hide ();
		}
	}
}
