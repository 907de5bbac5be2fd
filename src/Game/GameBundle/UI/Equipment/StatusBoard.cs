/*
 * Shows the local player's character sheet: name, job, level, experience, HP and MP bars, stat
 * lists, crystals, gold, equipped item names and unlocked jobs. Create builds lookup tables from
 * equipment slot and job ID to their widgets. Init subscribes to map and equipment-panel events,
 * registers bindings between the status and account models and this board's properties, and
 * attaches a handler for the JobInfo packet. Each property reads the model in its getter and
 * writes only to widgets in its setter, so the setters are where model values reach the screen.
 * Destroy removes the listeners Init added and clears the bindings.
 */
using System;
using System.Collections.Generic;
using BaseUI;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Equipment
{
	/// <summary>
	/// Every UIPath attribute names the child path of the widget its field is attached to; the
	/// fields below are filled from those paths, not in code.
	/// </summary>
	class StatusBoard : BaseUIPanel
	{
		[UIPath("CharacterName")]
		Text mName;
		[UIPath("Info/Level/Value")]
		Text mLevel;
		[UIPath("Info/JobName")]
		Text mJobName;
		[UIPath("Info/JobIcon")]
		Image mJobIcon;
		[UIPath("Info/Exp/Value")]
		Text mExp;
		[UIPath("Info/NextLevel/Value")]
		Text mNextLevel;
		[UIPath("HpBar/ImageBar")]
		Image mHeathBar;
		[UIPath("HpBar/HP")]
		Text mHeathValue;
		[UIPath("HpBar/MaxHP")]
		Text mMaxHeathValue;
		[UIPath("MpBar/ImageBar")]
		Image mManaBar;
		[UIPath("MpBar/MP")]
		Text mManaValue;
		[UIPath("MpBar/MaxMP")]
		Text mMaxManaValue;

		// --[Main Status]-- //
		[UIPath("MainStatusList/Container/STR/Value")]
		Text mStr;
		[UIPath("MainStatusList/Container/INT/Value")]
		Text mInt;
		[UIPath("MainStatusList/Container/AGI/Value")]
		Text mAgi;
		[UIPath("MainStatusList/Container/DEX/Value")]
		Text mDex;
		[UIPath("MainStatusList/Container/VIT/Value")]
		Text mVit;
		[UIPath("MainStatusList/Container/WIS/Value")]
		Text mWis;
		//---------------------//
		// --[Offensive]-- //
		[UIPath("OffensiveList/Container/MinAtk/Value")]
		Text mMinAtk;
		[UIPath("OffensiveList/Container/MaxAtk/Value")]
		Text mMaxAtk;
		[UIPath("OffensiveList/Container/MinMatk/Value")]
		Text mMinMatk;
		[UIPath("OffensiveList/Container/MaxMatk/Value")]
		Text mMaxMatk;
		[UIPath("OffensiveList/Container/HitRate/Value")]
		Text mHitRate;
		[UIPath("OffensiveList/Container/CriticalRate/Value")]
		Text mCriticalRate;
		[UIPath("OffensiveList/Container/CriticalDamage/Value")]
		Text mCriticalDamage;
		[UIPath("OffensiveList/Container/SkillSpeed/Value")]
		Text mSkillSpeed;
		[UIPath("OffensiveList/Container/SpellSpeed/Value")]
		Text mSpellSpeed;
		//---------------------//
		// --[Defensive]-- //
		[UIPath("DefensiveList/Container/Def/Value")]
		Text mDef;
		[UIPath("DefensiveList/Container/Mdef/Value")]
		Text mMdef;
		[UIPath("DefensiveList/Container/DodgeRate/Value")]
		Text mDodgeRate;
		[UIPath("DefensiveList/Container/BlockRate/Value")]
		Text mBlockRate;
		[UIPath("DefensiveList/Container/BlockDamage/Value")]
		Text mBlockDamage;
		[UIPath("DefensiveList/Container/ParryRate/Value")]
		Text mParryRate;
		[UIPath("DefensiveList/Container/ParryDamage/Value")]
		Text mParryDamage;
		[UIPath("DefensiveList/Container/CriticalResist/Value")]
		Text mCriticalResist;
		[UIPath("DefensiveList/Container/SmashResist/Value")]
		Text mSmashResist;
		[UIPath("DefensiveList/Container/SlashResist/Value")]
		Text mSlashResist;
		[UIPath("DefensiveList/Container/StabResist/Value")]
		Text mStabResist;
		[UIPath("DefensiveList/Container/ElementResist/Value")]
		Text mElementResist;
		[UIPath("DefensiveList/Container/NaturalResist/Value")]
		Text mNaturalResist;
		[UIPath("DefensiveList/Container/SkillResist/Value")]
		Text mSkillResist;
		//---------------------//
		// --[Mental]-- //
		[UIPath("MentalList/Container/HP/Value")]
		Text mHP;
		[UIPath("MentalList/Container/MP/Value")]
		Text mMP;
		[UIPath("MentalList/Container/HP_Recovery/Value")]
		Text mHpRecovery;
		[UIPath("MentalList/Container/MP_Recovery/Value")]
		Text mMpRecovery;
		[UIPath("MentalList/Container/HP_Restoration/Value")]
		Text mHpRestoration;
		[UIPath("MentalList/Container/MP_Restoration/Value")]
		Text mMpRestoration;
		//---------------------//
		// --[Equipment]-- //
		[UIPath("Equipment/Container/HAND_RIGHT/Name")]
		Text mHAND_RIGHT;
		[UIPath("Equipment/Container/HAND_LEFT/Name")]
		Text mHAND_LEFT;
		[UIPath("Equipment/Container/UPPER/Name")]
		Text mUPPER;
		[UIPath("Equipment/Container/LOWER/Name")]
		Text mLOWER;
		[UIPath("Equipment/Container/HAT/Name")]
		Text mHAT;
		[UIPath("Equipment/Container/GLOVE/Name")]
		Text mGLOVE;
		[UIPath("Equipment/Container/SHOES/Name")]
		Text mSHOES;
		[UIPath("Equipment/Container/BACKPACK/Name")]
		Text mBACKPACK;
		[UIPath("Equipment/Container/GLASSES/Name")]
		Text mGLASSES;
		[UIPath("Equipment/Container/HEAD_ACC/Name")]
		Text mHEAD_ACC;
		[UIPath("Equipment/Container/NECKLACE/Name")]
		Text mNECKLACE;
		[UIPath("Equipment/Container/RING/Name")]
		Text mRING;
		//---------------------//

		[UIPath("JobUnlock/Container/traveler")]
		public Toggle mTraveler;
		[UIPath("JobUnlock/Container/vanguard")]
		public Toggle mVanguard;
		[UIPath("JobUnlock/Container/cleric")]
		public Toggle mCleric;
		[UIPath("JobUnlock/Container/themomancer")]
		public Toggle mThemomancer;
		[UIPath("JobUnlock/Container/rogue")]
		public Toggle mRogue;
		[UIPath("JobUnlock/Container/fighter")]
		public Toggle mFighter;

		[UIPath("CrystalValue")]
		Text mCrystalValue;
		/// <summary>
		/// Gold text, written by the Gold setter with thousands grouping.
		/// </summary>
		[UIPath("Money/value")]
		Text mCurrentMoneyText;
		/// <summary>
		/// Parent object for the character image that OnUpdateView builds.
		/// </summary>
		[UIPath("AvatarSlot/Point")]
		GameObject mViewPoint;
		[UIPath("AvatarSlot/Loading")]
		GameObject mAvatarLoading;

		/// <summary>
		/// Holds the JobInfo packet subscription created in Init.
		/// </summary>
		PacketBinder mPacketBinder;
		/// <summary>
		/// Must be assigned before Init runs, since Init calls into it without a null check.
		/// </summary>
		public PacketController cPacket;
		private MapScene mMap;
		/// <summary>
		/// Player status model from the map scene; every getter except CrystalValue reads it, and
		/// several setters read sibling fields from it.
		/// </summary>
		Status mStatus;
		/// <summary>
		/// Account model; only the crystal count is taken from it.
		/// </summary>
		Account mAccount;

		EquipmentPanel mEquipmentPanel;
		/// <summary>
		/// Bindings from model fields to this board's properties, filled in Init and cleared in
		/// Destroy.
		/// </summary>
		BaseGame.DataBindingBinder mStatusBinder;
		/// <summary>
		/// Character image shown at mViewPoint; null until OnUpdateView first runs and again after
		/// the character unspawns.
		/// </summary>
		PlayerImage mPlayerImage;
		/// <summary>
		/// Job ID as int to its unlock toggle; filled in Create and read by OnJobInfo.
		/// </summary>
		Dictionary<int, Toggle> mJobImages;
		/// <summary>
		/// Equipment slot as int to the text showing that slot's item name; filled in Create and
		/// read by the equipment methods.
		/// </summary>
		Dictionary<int, Text> mEquipTypeTexts;
		public StatusBoard()
		{
		}

		/// <summary>
		/// Builds both lookup tables from the UIPath fields. Dictionary.Add throws on a repeated
		/// key, so two slot or job enum members sharing a value would make this fail.
		/// </summary>
		public override void Create()
		{
			mEquipTypeTexts = new Dictionary<int, Text>();
			mEquipTypeTexts.Add((int)PlayerEquipmentType.HAND_RIGHT, mHAND_RIGHT);
			mEquipTypeTexts.Add((int)PlayerEquipmentType.HAND_LEFT, mHAND_LEFT);
			mEquipTypeTexts.Add((int)PlayerEquipmentType.UPPER, mUPPER);
			mEquipTypeTexts.Add((int)PlayerEquipmentType.LOWER, mLOWER);
			mEquipTypeTexts.Add((int)PlayerEquipmentType.HAT, mHAT);
			mEquipTypeTexts.Add((int)PlayerEquipmentType.GLOVE, mGLOVE);
			mEquipTypeTexts.Add((int)PlayerEquipmentType.SHOES, mSHOES);
			mEquipTypeTexts.Add((int)PlayerEquipmentType.BACKPACK, mBACKPACK);
			mEquipTypeTexts.Add((int)PlayerEquipmentType.GLASSES, mGLASSES);
			mEquipTypeTexts.Add((int)PlayerEquipmentType.HEAD_ACC, mHEAD_ACC);
			mEquipTypeTexts.Add((int)PlayerEquipmentType.NECKLACE, mNECKLACE);
			mEquipTypeTexts.Add((int)PlayerEquipmentType.RING, mRING);

			mJobImages = new Dictionary<int, Toggle>();
			mJobImages.Add((int)JobID.TRAVELER, mTraveler);
			mJobImages.Add((int)JobID.VANGUARD, mVanguard);
			mJobImages.Add((int)JobID.CLERIC, mCleric);
			mJobImages.Add((int)JobID.THEMOMANCER, mThemomancer);
			mJobImages.Add((int)JobID.ROGUE, mRogue);
			mJobImages.Add((int)JobID.FIGHTER, mFighter);
		}

		public override void Init(object[] arguments)
		{
			// The unspawn event tears down the character image so a later view update builds a new
			// one.
			mMap = GetScene<MapScene>();
			mMap.AddListener((int)MapScene.Event.CharacterUnSpawn, OnCharacterUnSpawm);

			mEquipmentPanel = GetPanel<EquipmentPanel>();
			// Opening the equipment panel shows this board; both Close and Exit route to the same
			// hide handler.
			mEquipmentPanel.AddListener((int)EquipmentPanel.Event.OpenEvet, OnOpenPanel);
			mEquipmentPanel.AddListener((int)EquipmentPanel.Event.Close, OnHidePanel);
			mEquipmentPanel.AddListener((int)EquipmentPanel.Event.Exit, OnHidePanel);
			// The status and account objects are captured once; bindings and getters read these
			// references from then on.
			mStatus = mMap.GetPlayerStatus();
			mAccount = GetScene<MapScene>().GetAccount();
			mStatusBinder = new BaseGame.DataBindingBinder();
			// Each entry pairs a model field with the board property whose setter updates the
			// matching widgets.
			mStatusBinder.Add<string, string>(() => mStatus.Name, () => Name, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<JobID, JobID>(() => mStatus.Job, () => Job, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.Level, () => Level, BaseGame.DataBindingFlag.ONE);
			// MaxHP and HP are registered separately, but each setter reads the other value from
			// the model, so the bar fill comes out the same whichever fires last.
			mStatusBinder.Add<int, int>(() => mStatus.MaxHP, () => MaxHeath, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.MaxMP, () => MaxMana, BaseGame.DataBindingFlag.ONE);
			// MaxExp and Exp both rewrite the "to next level" text from the model, so either
			// change refreshes it.
			mStatusBinder.Add<int, int>(() => mStatus.MaxExp, () => MaxExp, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.Exp, () => Exp, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.Str, () => Str, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.Int, () => Int, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.Agi, () => Agi, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.Dex, () => Dex, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.Vit, () => Vit, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.Wis, () => Wis, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.HP, () => HP, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.MP, () => MP, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.RecoveryHP, () => RecoveryHP, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.RecoveryMP, () => RecoveryMP, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.HealthRestoration, () => HealthRestoration, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.ManaRestoration, () => ManaRestoration, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.MinAtk, () => MinAtk, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.MaxAtk, () => MaxAtk, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.MinMatk, () => MinMatk, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.MaxMatk, () => MaxMatk, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.Def, () => Def, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.Mdef, () => Mdef, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.HitRate, () => HitRate, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.DodgeRate, () => DodgeRate, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.CriticalRate, () => CriticalRate, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.CriticalDamage, () => CriticalDamage, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.BlockRate, () => BlockRate, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.BlockDamage, () => BlockDamage, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.ParryRate, () => ParryRate, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.ParryDamage, () => ParryDamage, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.SkillSpeed, () => SkillSpeed, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.SpellSpeed, () => SpellSpeed, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.CriticalResist, () => CriticalResist, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.SmashResist, () => SmashResist, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.SlashResist, () => SlashResist, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.StabResist, () => StabResist, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.ElementResist, () => ElementResist, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.NaturalResist, () => NaturalResist, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.SkillResist, () => SkillResist, BaseGame.DataBindingFlag.ONE);
			// Crystals come from the account rather than the player status.
			mStatusBinder.Add<int, int>(() => mAccount.Crystal, () => CrystalValue, BaseGame.DataBindingFlag.ONE);
			mStatusBinder.Add<int, int>(() => mStatus.Gold, () => Gold, BaseGame.DataBindingFlag.ONE);
			// Routes incoming JobInfo packets to OnJobInfo, which ticks the unlocked job toggles.
			PacketEvent packetEvent = cPacket.GetPacketEvent();
			mPacketBinder = cPacket.CreateBinder();
			mPacketBinder.Add<Action<JobID[]>>("JobInfo", packetEvent.JobInfo, OnJobInfo);
		}

		/// <summary>
		/// Looks the scene and panel up again and removes exactly the handlers Init added, then
		/// clears the bindings before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			mMap = GetScene<MapScene>();
			mMap.RemoveListener((int)MapScene.Event.CharacterUnSpawn, OnCharacterUnSpawm);

			mEquipmentPanel = GetPanel<EquipmentPanel>();
			mEquipmentPanel.RemoveListener((int)EquipmentPanel.Event.OpenEvet, OnOpenPanel);
			mEquipmentPanel.RemoveListener((int)EquipmentPanel.Event.Close, OnHidePanel);
			mEquipmentPanel.RemoveListener((int)EquipmentPanel.Event.Exit, OnHidePanel);

			mStatusBinder.Clear();
			base.Destroy();
		}

		/// <summary>
		/// Hides the mini inventory first so it and this board are not shown together.
		/// </summary>
		void OnOpenPanel(int evt, object[] arguments)
		{
			GetPanel<Inventory.MiniInventoryPanel>().OnHidePanel();
			base.Show();
		}

		public override void Hide()
		{
			base.Hide();
		}

		/// <summary>
		/// Public entry for callers outside the event system; it and the event overload below hide
		/// only when the board is shown.
		/// </summary>
		public void OnHidePanel()
		{
			if (IsShow())
				Hide();
		}

		void OnHidePanel(int evt, object[] arguments)
		{
			if (IsShow())
				Hide();
		}

		void OnChangeMapEnd(int evt, object[] arguments)
		{

		}

		/// <summary>
		/// Same pattern as every property below: reading returns the model value, while writing
		/// changes only the widget, so a read right after a write does not return what was written.
		/// </summary>
		public string Name
		{
			get
			{
				return mStatus.Name;
			}
			set
			{
				mName.text = value;
			}
		}

		/// <summary>
		/// Setting max HP writes the max number to both mHP and the bar label and refills the bar
		/// from the model's current HP. Example: HP 30, max 120 gives fill 0.25. A max of 0 gives
		/// fill 0 and label "0", avoiding a float divide that would give infinity or NaN.
		/// </summary>
		public int MaxHeath
		{
			get
			{
				return mStatus.MaxHP;
			}
			set
			{
				mHP.text = value.ToString();
				float heathVal = 0.0f;
				if (value == 0)
				{
					mMaxHeathValue.text = "0";
				}
				else
				{
					// Current HP is read from the model, not from the HP setter, so this stays
					// correct when max HP changes alone.
					heathVal = (float)mStatus.HP / (float)value;
					mMaxHeathValue.text = value.ToString();
				}
				mHeathBar.fillAmount = heathVal;
			}
		}

		/// <summary>
		/// Same as MaxHeath for mana: mMP and the max label get the value, and the fill uses the
		/// model's current MP, with 0 giving fill 0 and label "0".
		/// </summary>
		public int MaxMana
		{
			get
			{
				return mStatus.MaxMP;
			}
			set
			{
				mMP.text = value.ToString();
				float manaVal = 0.0f;
				if (value == 0)
				{
					mMaxManaValue.text = "0";
				}
				else
				{
					manaVal = (float)mStatus.MP / (float)value;
					mMaxManaValue.text = value.ToString();
				}
				mManaBar.fillAmount = manaVal;
			}
		}

		/// <summary>
		/// Shows experience and how much remains to the next level. Example: max 500, exp 320
		/// writes "320" and "180". Nothing clamps, so exp above max shows a negative remainder.
		/// </summary>
		public int Exp
		{
			get
			{
				return mStatus.Exp;
			}
			set
			{
				mExp.text = value.ToString();
				int nextLevel = mStatus.MaxExp - value;
				mNextLevel.text = nextLevel.ToString();
			}
		}

		public int MaxExp
		{
			get
			{
				return mStatus.MaxExp;
			}
			set
			{
				// Recomputes only the remainder from the model's current exp; the exp text itself
				// is left to the Exp setter.
				int nextLevel = value - mStatus.Exp;
				mNextLevel.text = nextLevel.ToString();
			}
		}

		public int Level
		{
			get
			{
				return mStatus.Level;
			}
			set
			{
				mLevel.text = value.ToString();
			}
		}

		/// <summary>
		/// Sets the icon from the UI resource service and shows the enum member name in upper case.
		/// </summary>
		public JobID Job
		{
			get
			{
				return mStatus.Job;
			}
			set
			{
				mJobIcon.sprite = Service.UIResource.Instance.GetJobIcon(value);
				mJobName.text = value.ToString().ToUpper();
			}
		}
		//-- [Main Status] --//
		public int Str
		{
			get
			{
				return mStatus.Str;
			}
			set
			{
				mStr.text = value.ToString();
			}
		}

		public int Int
		{
			get
			{
				return mStatus.Int;
			}
			set
			{
				mInt.text = value.ToString();
			}
		}

		public int Agi
		{
			get
			{
				return mStatus.Agi;
			}
			set
			{
				mAgi.text = value.ToString();
			}
		}
		public int Dex
		{
			get
			{
				return mStatus.Dex;
			}
			set
			{
				mDex.text = value.ToString();
			}
		}

		public int Vit
		{
			get
			{
				return mStatus.Vit;
			}
			set
			{
				mVit.text = value.ToString();
			}
		}

		public int Wis
		{
			get
			{
				return mStatus.Wis;
			}
			set
			{
				mWis.text = value.ToString();
			}
		}
		//--------------------//
		//-- [Mental] --//
		public int HP
		{
			get
			{
				return mStatus.HP;
			}
			set
			{
				float heathVal = 0.0f;
				if (mStatus.MaxHP == 0)
				{
					mHeathValue.text = "0";
				}
				else
				{
					heathVal = (float)value / (float)mStatus.MaxHP;
					mHeathValue.text = value.ToString();
				}
				mHeathBar.fillAmount = heathVal;
			}
		}

		/// <summary>
		/// Mirrors HP for mana: fill is value over the model's max MP, and a max of 0 gives label
		/// "0" and fill 0.
		/// </summary>
		public int MP
		{
			get
			{
				return mStatus.MP;
			}
			set
			{
				float manaVal = 0.0f;
				if (mStatus.MaxMP == 0)
				{
					mManaValue.text = "0";
				}
				else
				{
					manaVal = (float)value / (float)mStatus.MaxMP;
					mManaValue.text = value.ToString();
				}
				mManaBar.fillAmount = manaVal;
			}
		}

		public int RecoveryHP
		{
			get
			{
				return mStatus.RecoveryHP;
			}
			set
			{
				mHpRecovery.text = value.ToString();

			}
		}

		public int RecoveryMP
		{
			get
			{
				return mStatus.RecoveryMP;
			}
			set
			{
				mMpRecovery.text = value.ToString();

			}
		}

		public int HealthRestoration
		{
			get
			{
				return mStatus.HealthRestoration;
			}
			set
			{
				mHpRestoration.text = value.ToString();

			}
		}

		public int ManaRestoration
		{
			get
			{
				return mStatus.ManaRestoration;
			}
			set
			{
				mMpRestoration.text = value.ToString();

			}
		}
		//-------------------//
		public int MinAtk
		{
			get
			{
				return mStatus.MinAtk;
			}
			set
			{
				mMinAtk.text = value.ToString();
			}

		}

		public int MaxAtk
		{
			get
			{
				return mStatus.MaxAtk;
			}
			set
			{
				mMaxAtk.text = value.ToString();
			}
		}

		public int MinMatk
		{
			get
			{
				return mStatus.MinMatk;
			}
			set
			{
				mMinMatk.text = value.ToString();
			}
		}

		public int MaxMatk
		{
			get
			{
				return mStatus.MaxMatk;
			}
			set
			{
				mMaxMatk.text = value.ToString();
			}
		}

		public int Def
		{
			get
			{
				return mStatus.Def;
			}
			set
			{
				mDef.text = value.ToString();
			}
		}

		public int Mdef
		{
			get
			{
				return mStatus.Mdef;
			}
			set
			{
				mMdef.text = value.ToString();
			}
		}

		public int HitRate
		{
			get
			{
				return mStatus.HitRate;
			}
			set
			{
				mHitRate.text = value.ToString();
			}
		}

		public int DodgeRate
		{
			get
			{
				return mStatus.DodgeRate;
			}
			set
			{
				mDodgeRate.text = value.ToString();
			}
		}

		public int CriticalRate
		{
			get
			{
				return mStatus.CriticalRate;
			}
			set
			{
				mCriticalRate.text = value.ToString();
			}
		}

		public int CriticalDamage
		{
			get
			{
				return mStatus.CriticalDamage;
			}
			set
			{
				mCriticalDamage.text = value.ToString();
			}
		}

		public int BlockRate
		{
			get
			{
				return mStatus.BlockRate;
			}
			set
			{
				mBlockRate.text = value.ToString();
			}
		}

		public int BlockDamage
		{
			get
			{
				return mStatus.BlockDamage;
			}
			set
			{
				mBlockDamage.text = value.ToString();
			}
		}

		public int ParryRate
		{
			get
			{
				return mStatus.ParryRate;
			}
			set
			{
				mParryRate.text = value.ToString();
			}
		}

		public int ParryDamage
		{
			get
			{
				return mStatus.ParryDamage;
			}
			set
			{
				mParryDamage.text = value.ToString();
			}
		}

		public int SkillSpeed
		{
			get
			{
				return mStatus.SkillSpeed;
			}
			set
			{
				mSkillSpeed.text = value.ToString();
			}
		}

		public int SpellSpeed
		{
			get
			{
				return mStatus.SpellSpeed;
			}
			set
			{
				mSpellSpeed.text = value.ToString();
			}
		}

		public int CriticalResist
		{
			get
			{
				return mStatus.CriticalResist;
			}
			set
			{
				mCriticalResist.text = value.ToString();
			}
		}

		public int SmashResist
		{
			get
			{
				return mStatus.SmashResist;
			}
			set
			{
				mSmashResist.text = value.ToString();
			}
		}

		public int SlashResist
		{
			get
			{
				return mStatus.SlashResist;
			}
			set
			{
				mSlashResist.text = value.ToString();
			}
		}

		public int StabResist
		{
			get
			{
				return mStatus.StabResist;
			}
			set
			{
				mStabResist.text = value.ToString();
			}
		}

		public int ElementResist
		{
			get
			{
				return mStatus.ElementResist;
			}
			set
			{
				mElementResist.text = value.ToString();
			}
		}

		public int NaturalResist
		{
			get
			{
				return mStatus.NaturalResist;
			}
			set
			{
				mNaturalResist.text = value.ToString();
			}
		}

		public int SkillResist
		{
			get
			{
				return mStatus.SkillResist;
			}
			set
			{
				mSkillResist.text = value.ToString();
			}
		}

		/// <summary>
		/// The first call builds the character image from the player's Spine at three times scale
		/// under mViewPoint; later calls update that image in place. arguments[0] must be a Player
		/// or the cast throws.
		/// </summary>
		void OnUpdateView(int evt, object[] arguments)
		{
			Player player = (Player)arguments[0];
			if (mPlayerImage == null)
			{
				mPlayerImage = player.Spine.ToImage(true, false);
				mPlayerImage.SetParent(mViewPoint);
				mPlayerImage.SetScale(3.0f, 3.0f);
			}
			else
			{
				mPlayerImage.UpdateView(player);
			}
		}

		/// <summary>
		/// The getter reads the account, not the player status.
		/// </summary>
		public int CrystalValue
		{
			get
			{
				return mAccount.Crystal;
			}
			set
			{
				mCrystalValue.text = value.ToString();
			}
		}

		/// <summary>
		/// "N0" formats with group separators and no decimals, for example 1234567 as "1,234,567"
		/// under an English culture; the separator follows the current culture.
		/// </summary>
		public int Gold
		{
			get
			{
				return mStatus.Gold;
			}
			set
			{
				mCurrentMoneyText.text = value.ToString("N0");
			}
		}

		/// <summary>
		/// Destroys the image and nulls the field so the next OnUpdateView builds a fresh one
		/// instead of updating a destroyed one.
		/// </summary>
		void OnCharacterUnSpawm(int evt, object[] arguments)
		{
			if (mPlayerImage != null)
			{
				mPlayerImage.Destory();
				mPlayerImage = null;
			}
		}

		/// <summary>
		/// Turns on the toggle for each job in the list and leaves others as they are. A job ID
		/// outside the six in mJobImages throws KeyNotFoundException, and an empty list changes
		/// nothing.
		/// </summary>
		void OnJobInfo(JobID[] JobList)
		{
			for (int i = 0; i < JobList.Length; i++)
			{
				mJobImages[(int)JobList[i]].isOn = true;
			}
		}

		/// <summary>
		/// Shows the name of the item in the given slot. The item is looked up by ID through the
		/// item service with no callback and its name is read at once. The slot must be one of the
		/// twelve keys added in Create.
		/// </summary>
		public void OnEquipmentBoard(PlayerEquipmentType EquipType, int mItemId)
		{
			Service.ItemData item = Service.ItemResource.Instance.LoadItemAsync(mItemId, null);
			mEquipTypeTexts[(int)EquipType].text = item. Name;
		}

		/// <summary>
		/// Shows the "- - -" placeholder for an empty slot; the slot must be one of the keys in
		/// mEquipTypeTexts.
		/// </summary>
		public void OnEquipmentNone(PlayerEquipmentType EquipType)
		{
			mEquipTypeTexts[(int)EquipType].text = "- - -"; 
		}
	}
}
