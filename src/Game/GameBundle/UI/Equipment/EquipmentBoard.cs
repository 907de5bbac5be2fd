/*
 * Runs the equipment screen panel. It builds twelve equipment slots laid out around an avatar
 * area, binds each slot's item id to the player's equipment list, binds every stat label to the
 * player's status object, and draws a player image in the avatar area. Equip requests come from
 * the mini inventory panel, the inventory board, or a drop onto the panel; each one resolves an
 * inventory index and sends an equip packet. Unequip requests raised by slots send an unequip
 * packet. Run depends on the binder and toggle manager made in Create, and the stat properties
 * read the status object that Init assigns.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using BaseGame;
using BaseUI;
using Settings;
using UnityEngine.UI;
using Libraries;
using Components;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.Scene;
using Game.GameBundle.Controller;

using Game.GameBundle.UI.Notification;
using Game.GameBundle.UI.Inventory;

namespace Game.GameBundle.UI.Equipment
{
	/// <summary>
	/// A panel that turns slot, drop and inventory events into equip and unequip packets, and
	/// mirrors the player's status values into text labels.
	/// </summary>
	class EquipmentBoard : BaseUIPanel
	{
		/// <summary>
		/// These event ids are shared with other panels. EVENT_SELECT is listened for on the
		/// equipment panel and the mini inventory panel. EVENT_DELETE_ITEM is listened for on slots
		/// and the equipment panel, and this board also dispatches it.
		/// </summary>
		public const int EVENT_SELECT = 10;
		public const int EVENT_DESELECT = 11;
		public const int EVENT_DELETE_ITEM = 12;

		/// <summary>
		/// Parent transform for every slot object; slot positions in mSlotPosition are local to it.
		/// </summary>
		[UIPath("EquipmentSlotList")]
		Transform mTFSlotList;
		/// <summary>
		/// Parent for the player image created in OnUpdateView.
		/// </summary>
		[UIPath("AvatarSlot/Point")]
		GameObject mViewPoint;
		[UIPath("AvatarSlot/Loading")]
		GameObject mAvatarLoading;

		/// <summary>
		/// Each stat label is written only by the setter of the matching int property at the end of
		/// the class.
		/// </summary>
		[UIPath("StatusList/Container/STR/Value")]		Text mStr;
		[UIPath("StatusList/Container/INT/Value")]		Text mInt;
		[UIPath("StatusList/Container/AGI/Value")]		Text mAgi;
		[UIPath("StatusList/Container/DEX/Value")]		Text mDex;
		[UIPath("StatusList/Container/VIT/Value")]		Text mVit;
		[UIPath("StatusList/Container/WIS/Value")]		Text mWis;
		[UIPath("StatusList/Container/HP/Value")]		Text mHP;
		[UIPath("StatusList/Container/MP/Value")]		Text mMP;
		[UIPath("StatusList/Container/HP_Recovery/Value")]		Text mHpRecovery;
		[UIPath("StatusList/Container/MP_Recovery/Value")]		Text mMpRecovery;
		[UIPath("StatusList/Container/HP_Restoration/Value")]		Text mHpRestoration;
		[UIPath("StatusList/Container/MP_Restoration/Value")] 		Text mMpRestoration;
		[UIPath("StatusList/Container/MinAtk/Value")]		Text mMinAtk;
		[UIPath("StatusList/Container/MaxAtk/Value")]		Text mMaxAtk;
		[UIPath("StatusList/Container/MinMatk/Value")]		Text mMinMatk;
		[UIPath("StatusList/Container/MaxMatk/Value")]		Text mMaxMatk;
		[UIPath("StatusList/Container/Def/Value")]		Text mDef;
		[UIPath("StatusList/Container/Mdef/Value")]		Text mMdef;
		[UIPath("StatusList/Container/HitRate/Value")]		Text mHitRate;
		[UIPath("StatusList/Container/DodgeRate/Value")]		Text mDodgeRate;
		[UIPath("StatusList/Container/CriticalRate/Value")]		Text mCriticalRate;
		[UIPath("StatusList/Container/CriticalDamage/Value")]		Text mCriticalDamage;
		[UIPath("StatusList/Container/BlockRate/Value")]		Text mBlockRate;
		[UIPath("StatusList/Container/BlockDamage/Value")]		Text mBlockDamage;
		[UIPath("StatusList/Container/ParryRate/Value")]		Text mParryRate;
		[UIPath("StatusList/Container/ParryDamage/Value")]		Text mParryDamage;
		[UIPath("StatusList/Container/SkillSpeed/Value")]		Text mSkillSpeed;
		[UIPath("StatusList/Container/SpellSpeed/Value")]		Text mSpellSpeed;
		[UIPath("StatusList/Container/CriticalResist/Value")]		Text mCriticalResist;
		[UIPath("StatusList/Container/SmashResist/Value")]		Text mSmashResist;
		[UIPath("StatusList/Container/SlashResist/Value")]		Text mSlashResist;
		[UIPath("StatusList/Container/StabResist/Value")]		Text mStabResist;
		[UIPath("StatusList/Container/ElementResist/Value")]		Text mElementResist;
		[UIPath("StatusList/Container/NaturalResist/Value")]		Text mNaturalResist;
		[UIPath("StatusList/Container/SkillResist/Value")]		Text mSkillResist;
		/// <summary>
		/// Prepared in Init with the shared pointer event before the panel is used.
		/// </summary>
		[UIPath("StatusList/Scrollbar")]		Scrollbar mScrollbar;

		/// <summary>
		/// Public and assigned from outside this class; every equip and unequip request in this
		/// panel goes through it.
		/// </summary>
		public PacketController cPacket;

		MapScene mMap;
		Status mStatus;
		PlayerImage mPlayerImage;

		MiniInventoryPanel mMiniInvPanel;
		EquipmentPanel mEquipmentPanel;

		BaseGame.DataBindingBinder mEquipBinder;
		BaseGame.DataBindingBinder mStatusBinder;

		/// <summary>
		/// Indexed by (int)PlayerEquipmentType, with one entry per type from 0 to 11, filled by
		/// AddEquipmentSlot.
		/// </summary>
		EquipmentSlot[] mSlotList;
		/// <summary>
		/// Toggle ids equal the slot's type value, so OnSelect can index mSlotList directly with
		/// the id it receives.
		/// </summary>
		ToggleManager mSlotManager;
		EquipmentSlot mCurrentEquip;

		/// <summary>
		/// The inventory slot and item type from the most recent equip that passed through OnEquip.
		/// OnSlotChangeItem and OnUpdateInventory dispatch them again.
		/// </summary>
		InventorySlot mItemDelete;
		ItemType mitemTypeDelete;

		/// <summary>
		/// Local positions by slot index. For example, index 0 goes to (120, 40) and index 4 to
		/// (220, -60). Run reads entries 0 through 11, so there must be at least twelve.
		/// </summary>
		Vector3[] mSlotPosition = new Vector3[]
		{
			new Vector3(120, 40),
			new Vector3(60, 40),
			new Vector3(180, 0),
			new Vector3(0, 0),
			new Vector3(220, -60),
			new Vector3(220, -120),
			new Vector3(180, -180),
			new Vector3(-40, -120),
			new Vector3(-40, -60),
			new Vector3(60, -220),
			new Vector3(0, -180),
			new Vector3(120, -220),
		};

		/// <summary>
		/// While false, equips of items in the id range checked in OnEquip are blocked until the
		/// timer started there resets this flag.
		/// </summary>
		bool mChangeWeapon = true;
		/// <summary>
		/// Makes sure the blocked-equip alert is shown only once per timer window.
		/// </summary>
		bool mIsAlertChangeWeapon;
		PlayerEquipmentSet mCurrentEquipSet;
		int mCurrentDetailId;

		/// <summary>
		/// Sets up the slot array, the toggle manager and the equipment binder, and hooks drops
		/// onto the panel root, all before Init and Run use them.
		/// </summary>
		public override void Create()
		{
			mSlotList = new EquipmentSlot[12];
			mSlotManager = new ToggleManager(false);
			mSlotManager.OnSelect += OnSelect;
			mSlotManager.OnDeselect += OnDeselect;

			mEquipBinder = new DataBindingBinder();

			// The dragged object (pointerDrag) is forwarded so OnDropItem can look it up as a mini
			// inventory slot.
			mObject.AddComponent<DropComponent>().OnDropLisenter += (drop, evt) =>
			{
				OnDropItem(evt.pointerDrag);
			};
		}

		/// <summary>
		/// Subscribes to scene and panel events, then binds every stat property to the player
		/// status. Destroy removes each of these listeners again.
		/// </summary>
		public override void Init(object[] arguments)
		{
			mMap = GetScene<MapScene>();
			mMap.AddListener(MapScene.EVENT_PLAYER_UPDATE_VIEW, OnUpdateView);
			mMap.AddListener(MapScene.EVENT_PLAYER_UNSPAWN, OnCharacterUnSpawm);
			mMap.AddListener(MapScene.EVENT_CHANGE_MAP_END, OnChangeMapEnd);

			mEquipmentPanel = GetPanel<EquipmentPanel>();
			mEquipmentPanel.AddListener(EVENT_SELECT, OnOpenPanel);
			mEquipmentPanel.AddListener(EVENT_DELETE_ITEM, OnHidePanel);
			mCurrentEquipSet = PlayerEquipmentSet.MAIN;
			mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);

			mMiniInvPanel.AddListener(EVENT_SELECT, OnEquip);
			GetPanel<InventoryBoard>().AddListener(InventoryBoard.EVENT_EQUIP, OnEquip);

			mStatus = mMap.GetPlayerStatus();
			mStatusBinder = new DataBindingBinder();
			// Each Add pairs a getter on mStatus with a property whose setter writes the matching
			// label, so the binder is what refreshes the displayed text.
			mStatusBinder.Add((() => mStatus.Str), (() => Str), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.Int), (() => Int), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.Agi), (() => Agi), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.Dex), (() => Dex), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.Vit), (() => Vit), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.Wis), (() => Wis), DataBindingFlag.ONE);

			mStatusBinder.Add((() => mStatus.HP), (() => HP), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.MP), (() => MP), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.RecoveryHP), (() => RecoveryHP), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.RecoveryMP), (() => RecoveryMP), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.HealthRestoration), (() => HealthRestoration), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.ManaRestoration), (() => ManaRestoration), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.MinAtk), (() => MinAtk), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.MaxAtk), (() => MaxAtk), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.MinMatk), (() => MinMatk), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.MaxMatk), (() => MaxMatk), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.Def), (() => Def), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.Mdef), (() => Mdef), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.HitRate), (() => HitRate), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.DodgeRate), (() => DodgeRate), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.CriticalRate), (() => CriticalRate), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.CriticalDamage), (() => CriticalDamage), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.BlockRate), (() => BlockRate), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.BlockDamage), (() => BlockDamage), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.ParryRate), (() => ParryRate), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.ParryDamage), (() => ParryDamage), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.SkillSpeed), (() => SkillSpeed), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.SpellSpeed), (() => SpellSpeed), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.CriticalResist), (() => CriticalResist), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.SmashResist), (() => SmashResist), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.SlashResist), (() => SlashResist), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.StabResist), (() => StabResist), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.ElementResist), (() => ElementResist), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.NaturalResist), (() => NaturalResist), DataBindingFlag.ONE);
			mStatusBinder.Add((() => mStatus.SkillResist), (() => SkillResist), DataBindingFlag.ONE);
		}

		/// <summary>
		/// Creates one slot per equipment type and binds the slot's ItemId to the item id in the
		/// scene's equipment list at the same index.
		/// </summary>
		public override void Run()
		{
			var equips = GetScene<MapScene>().GetEquipment();

			for (int i = 0, l = 12; i < l; i++)
			{
				var slot = new EquipmentSlot((PlayerEquipmentType)i);
				var itemEquip = equips[i];

				// slot and itemEquip are declared inside the loop body, so each closure captures
				// its own slot and item, not the last ones.
				mEquipBinder.Add((() => itemEquip.Id), (() => slot.ItemId), DataBindingFlag.ONE);

				AddEquipmentSlot(slot, i);
			}
		}

		/// <summary>
		/// Undoes Init and Run: clears the toggle manager and both binders, removes every listener
		/// added in Init, and destroys the player image and each slot before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			mSlotManager.Clear(false);
			mEquipBinder.Clear();
			mStatusBinder.Clear();

			mMap.RemoveListener(MapScene.EVENT_PLAYER_UPDATE_VIEW, OnUpdateView);
			mMap.RemoveListener(MapScene.EVENT_PLAYER_UNSPAWN, OnCharacterUnSpawm);
			mMap.RemoveListener(MapScene.EVENT_CHANGE_MAP_END, OnChangeMapEnd);

			mEquipmentPanel.RemoveListener(EVENT_SELECT, OnOpenPanel);
			mEquipmentPanel.RemoveListener(EVENT_DELETE_ITEM, OnHidePanel);

			mMiniInvPanel.RemoveListener(EVENT_SELECT, OnEquip);
			GetPanel<InventoryBoard>().RemoveListener(InventoryBoard.EVENT_EQUIP, OnEquip);

			if (mPlayerImage != null)
			{
				mPlayerImage.Destory();
			}

			foreach (var slot in mSlotList)
			{
				slot.Destroy();
			}

			base.Destroy();
		}

		public override void Hide()
		{
			base.Hide();
		}

		/// <summary>
		/// arguments[0] carries the equipment set chosen on the equipment panel; it is stored
		/// before the board is shown.
		/// </summary>
		void OnOpenPanel(int evt, object[] arguments)
		{
			var set = (PlayerEquipmentSet)arguments[0];
			mCurrentEquipSet = set;

			Show();
		}

		/// <summary>
		/// Does nothing when the panel is already hidden. Otherwise it also hides the mini
		/// inventory panel and clears the slot selection before hiding.
		/// </summary>
		public void OnHidePanel()
		{
			if (IsShow())
			{
				GetPanel<MiniInventoryPanel>().OnHidePanel();
				mSlotManager.Deselect();
				Hide();
			}
		}

		/// <summary>
		/// Event variant that always deselects and hides. It has no IsShow check and leaves the
		/// mini inventory panel alone.
		/// </summary>
		void OnHidePanel(int evt, object[] arguments)
		{
			mSlotManager.Deselect();
			Hide();
		}

		/// <summary>
		/// index chooses the screen position, while slot.Type chooses the array entry and the
		/// toggle id. Run passes i for both, so the two stay equal.
		/// </summary>
		void AddEquipmentSlot(EquipmentSlot slot, int index)
		{
			slot.Object.transform.SetParent(mTFSlotList);
			slot.Object.transform.localPosition = mSlotPosition[index];
			slot.AddListener(EquipmentSlot.EVENT_CHANGE_ITEM, OnSlotChangeItem);
			slot.AddListener(EquipmentSlot.EVENT_CHANGE_NAME, OnSlotChangeName);
			slot.AddListener(EquipmentSlot.EVENT_EMPTY_NAME, OnEmptyName);
			slot.AddListener(EVENT_DELETE_ITEM, OnUnequip);

			mSlotManager.Add((int)slot.Type, slot.Toggle);
			mSlotList[(int)slot.Type] = slot;
		}

		/// <summary>
		/// Returns null when no slot owns the given object.
		/// </summary>
		public EquipmentSlot GetEquipmentSlot(GameObject obj)
		{
			return mSlotList.FirstOrDefault((i) => i.Object == obj);
		}

		/// <summary>
		/// Dropping the image makes the next OnUpdateView build a fresh one.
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
		/// The first update builds the image from the player's Spine, parents it to mViewPoint and
		/// scales it by 2.2. Later updates reuse that image.
		/// </summary>
		void OnUpdateView(int evt, object[] arguments)
		{
			var player = (Player)arguments[0];

			if (mPlayerImage == null)
			{
				mPlayerImage = player.Spine.ToImage(true, false);
				mPlayerImage.SetParent(mViewPoint);
				mPlayerImage.SetScale(2.2f, 2.2f);
			}
			else
			{
				mPlayerImage.UpdateView(player);
			}
		}

		/// <summary>
		/// Each slot reloads its icon once a map change has finished.
		/// </summary>
		void OnChangeMapEnd(int evt, object[] arguments)
		{
			foreach (var slot in mSlotList)
			{
				slot.ReloadIcon();
			}
		}

		/// <summary>
		/// Tells the description panel whether the slot holds an item (ItemId &gt; 0). It then
		/// switches off any selected mini inventory slot so that only one selection is active
		/// across the two panels.
		/// </summary>
		void OnSelect(int id)
		{
			var slot = mSlotList[id];
			GetPanel<DescriptionPanel>().ShowEquipmentDetail(slot.ItemId > 0, slot.Type);
			mCurrentEquip = slot;

			var InventorySlot = mMiniInvPanel.CurrentInventorySlot();
			if (InventorySlot != null && InventorySlot.GetToggle().isOn)
			{
				InventorySlot.GetToggle().isOn = false;
			}
		}

		/// <summary>
		/// Cleared so CurrentEquipmentSlot returns null while nothing is selected.
		/// </summary>
		void OnDeselect(int id)
		{
			mCurrentEquip = null;
		}

		/// <summary>
		/// A slot that holds an item is toggled on, but only while the panel object is active. In
		/// every other case a toggled-on slot is switched off.
		/// </summary>
		void OnSlotChangeItem(int evt, object[] arguments)
		{
			EquipmentSlot slot = (EquipmentSlot)arguments[0];

			if (Object.activeSelf && slot.ItemId > 0)
			{
				if (!slot.Toggle.isOn)
				{
					slot.Toggle.isOn = true;
				}
			}
			else if (slot.Toggle.isOn)
			{
				slot.Toggle.isOn = false;
			}

			// This fires after a slot change, using whatever OnEquip stored last. Until an
			// equip has gone through OnEquip, mItemDelete is null and nothing is dispatched.
			if (mItemDelete != null)
				Dispatch(EVENT_DELETE_ITEM, mItemDelete.ItemId, mItemDelete.Index, mitemTypeDelete);
		}

		/// <summary>
		/// Sends the same stored item id, index and type that OnSlotChangeItem dispatches.
		/// </summary>
		public void OnUpdateInventory()
		{
			Dispatch(EVENT_DELETE_ITEM, mItemDelete.ItemId, mItemDelete.Index, mitemTypeDelete);
		}

		/// <summary>
		/// The status board is notified only for a nonzero item id; empty names arrive through
		/// OnEmptyName instead.
		/// </summary>
		void OnSlotChangeName(int evt, object[] arguments)
		{
			EquipmentSlot slot = (EquipmentSlot)arguments[0];

			if (slot.ItemId > 0)
			{
				GetPanel<StatusBoard>().OnEquipmentBoard(slot.Type, slot.ItemId);
			}
		}

		/// <summary>
		/// arguments[0] is the equipment type whose name became empty.
		/// </summary>
		void OnEmptyName(int evt, object[] arguments)
		{
			var type = (PlayerEquipmentType)arguments[0];
			GetPanel<StatusBoard>().OnEquipmentNone(type);
		}

		/// <summary>
		/// Variant taking the target slot and the dragged object. It sends the equip packet without
		/// dispatching EVENT_DELETE_ITEM.
		/// </summary>
		void OnDropItem(int evt, object[] arguments)
		{
			var slot = (EquipmentSlot)arguments[0];
			var invSlot = mMiniInvPanel.GetInventorySlot((GameObject)arguments[1]);

			if (invSlot == null)
				return;

			int index = mMiniInvPanel.GetIndex(invSlot);

			if (index == -1)
				return;

			cPacket.Equip(index);
		}

		/// <summary>
		/// Resolves the dropped mini inventory slot to an index in the MAIN inventory. It
		/// dispatches EVENT_DELETE_ITEM with that slot's id, index and item type before sending the
		/// equip packet. It does not record mItemDelete.
		/// </summary>
		void OnDropItem(GameObject obj)
		{
			var invSlot = mMiniInvPanel.GetInventorySlot(obj);

			if (invSlot == null)
				return;

			int index = mMiniInvPanel.GetIndex(invSlot);

			if (index == -1)
				return;
			var inventoryManager = GetScene<MapScene>().GetInventoryManager();
			var item = inventoryManager.GetItem(InventoryType.MAIN, index);

			Dispatch(EVENT_DELETE_ITEM, invSlot.ItemId, invSlot.Index, item.Type);

			cPacket.Equip(index);
		}

		/// <summary>
		/// Plays sound 1002 before any check, so the sound plays even when the slot is null or the
		/// index is not found.
		/// </summary>
		void OnEquip(int evt, object[] arguments)
		{
			mMap.OnSoundActive(1002);

			var slot = (InventorySlot)arguments[0];

			if (slot == null)
				return;

			int index = mMiniInvPanel.GetIndex(slot);
			// A slot of InventoryBoard (its EVENT_EQUIP) is looked up in that board's own iterator.
			if (evt == InventoryBoard.EVENT_EQUIP)
			{
				var iterator = GetPanel<InventoryBoard>().GetInventoryIterator(slot.Index);
				index = iterator != null ? iterator.Index : -1;
			}

			if (index == -1)
				return;
			var inventoryManager = GetScene<MapScene>().GetInventoryManager();
			var item = inventoryManager.GetItem(InventoryType.MAIN, index);

			// Applies to item ids 1000 to 1999 whose job differs from mStatus.Job. For example,
			// with id 1500 the first call equips and starts a timer of 5. A second call before the
			// timer fires shows the alert once, and further calls do nothing until the timer
			// resets both flags. An id of 2000 takes the else branch.
			if(item.Id > 999  && item.Id <2000 && item.job != mStatus.Job){
				if(mChangeWeapon){
					mChangeWeapon = false;
					mitemTypeDelete = item.Type;
					mItemDelete = slot;
					cPacket.Equip(index);
					AddTimer(5, (t, a) =>
					{
						mChangeWeapon = true;
						mIsAlertChangeWeapon = false;
					});
				}else if(!mIsAlertChangeWeapon){
					GetPanel<NotificationPanel>().NotificationAlert("ยังไม่สามารถ เปลี่ยนอาชีพได้");
					mIsAlertChangeWeapon = true;
				}
			}else{
				mitemTypeDelete = item.Type;
				mItemDelete = slot;
				cPacket.Equip(index);
			}
		}

		/// <summary>
		/// A HAND_RIGHT slot returns before the sound plays. Any other slot plays sound 1006, but
		/// an empty slot (ItemId 0) sends no packet.
		/// </summary>
		void OnUnequip(int evt, object[] arguments)
		{
			var slot = (EquipmentSlot)arguments[0];

			if (slot.Type == PlayerEquipmentType.HAND_RIGHT)
				return;
			
			mMap.OnSoundActive(1006);

			if(slot.ItemId != 0){
				cPacket.UnEquip(slot.Type);
			}
		}

		/// <summary>
		/// The slot selected through the toggle manager, or null after OnDeselect.
		/// </summary>
		public EquipmentSlot CurrentEquipmentSlot()
		{
			return mCurrentEquip;
		}

		/// <summary>
		/// Every stat property follows this pattern: the getter reads mStatus, and the setter only
		/// rewrites the label without changing the status.
		/// </summary>
		public int Str
		{
			get { return mStatus.Str; }
			set { mStr.text = value.ToString(); }
		}

		public int Int
		{
			get { return mStatus.Int; }
			set { mInt.text = value.ToString(); }
		}

		public int Agi
		{
			get { return mStatus.Agi; }
			set { mAgi.text = value.ToString(); }
		}

		public int Dex
		{
			get { return mStatus.Dex; }
			set { mDex.text = value.ToString(); }
		}

		public int Vit
		{
			get { return mStatus.Vit; }
			set { mVit.text = value.ToString(); }
		}

		public int Wis
		{
			get { return mStatus.Wis; }
			set { mWis.text = value.ToString(); }
		}

		public int HP
		{
			get { return mStatus.HP; }
			set { mHP.text = value.ToString(); }
		}

		public int MP
		{
			get { return mStatus.MP; }
			set { mMP.text = value.ToString(); }
		}

		public int RecoveryHP
		{
			get { return mStatus.RecoveryHP; }
			set { mHpRecovery.text = value.ToString(); }
		}

		public int RecoveryMP
		{
			get { return mStatus.RecoveryMP; }
			set { mMpRecovery.text = value.ToString(); }
		}

		public int HealthRestoration
		{
			get { return mStatus.HealthRestoration; }
			set { mHpRestoration.text = value.ToString(); }
		}

		public int ManaRestoration
		{
			get { return mStatus.ManaRestoration; }
			set { mMpRestoration.text = value.ToString(); }
		}

		public int MinAtk
		{
			get { return mStatus.MinAtk; }
			set { mMinAtk.text = value.ToString(); }
		}

		public int MaxAtk
		{
			get { return mStatus.MaxAtk; }
			set { mMaxAtk.text = value.ToString(); }
		}

		public int MinMatk
		{
			get { return mStatus.MinMatk; }
			set { mMinMatk.text = value.ToString(); }
		}

		public int MaxMatk
		{
			get { return mStatus.MaxMatk; }
			set { mMaxMatk.text = value.ToString(); }
		}

		public int Def
		{
			get { return mStatus.Def; }
			set { mDef.text = value.ToString(); }
		}

		public int Mdef
		{
			get { return mStatus.Mdef; }
			set { mMdef.text = value.ToString(); }
		}

		public int HitRate
		{
			get { return mStatus.HitRate; }
			set { mHitRate.text = value.ToString(); }
		}

		public int DodgeRate
		{
			get { return mStatus.DodgeRate; }
			set { mDodgeRate.text = value.ToString(); }
		}

		public int CriticalRate
		{
			get { return mStatus.CriticalRate; }
			set { mCriticalRate.text = value.ToString(); }
		}

		public int CriticalDamage
		{
			get { return mStatus.CriticalDamage; }
			set { mCriticalDamage.text = value.ToString(); }
		}

		public int BlockRate
		{
			get { return mStatus.BlockRate; }
			set { mBlockRate.text = value.ToString(); }
		}

		public int BlockDamage
		{
			get { return mStatus.BlockDamage; }
			set { mBlockDamage.text = value.ToString(); }
		}

		public int ParryRate
		{
			get { return mStatus.ParryRate; }
			set { mParryRate.text = value.ToString(); }
		}

		public int ParryDamage
		{
			get { return mStatus.ParryDamage; }
			set { mParryDamage.text = value.ToString(); }
		}

		public int SkillSpeed
		{
			get { return mStatus.SkillSpeed; }
			set { mSkillSpeed.text = value.ToString(); }
		}

		public int SpellSpeed
		{
			get { return mStatus.SpellSpeed; }
			set { mSpellSpeed.text = value.ToString(); }
		}

		public int CriticalResist
		{
			get { return mStatus.CriticalResist; }
			set { mCriticalResist.text = value.ToString(); }
		}

		public int SmashResist
		{
			get { return mStatus.SmashResist; }
			set { mSmashResist.text = value.ToString(); }
		}

		public int SlashResist
		{
			get { return mStatus.SlashResist; }
			set { mSlashResist.text = value.ToString(); }
		}

		public int StabResist
		{
			get { return mStatus.StabResist; }
			set { mStabResist.text = value.ToString(); }
		}

		public int ElementResist
		{
			get { return mStatus.ElementResist; }
			set { mElementResist.text = value.ToString(); }
		}

		public int NaturalResist
		{
			get { return mStatus.NaturalResist; }
			set { mNaturalResist.text = value.ToString(); }
		}

		public int SkillResist
		{
			get { return mStatus.SkillResist; }
			set { mSkillResist.text = value.ToString(); }
		}
	}
}
