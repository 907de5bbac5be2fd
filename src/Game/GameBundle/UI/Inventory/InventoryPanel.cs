/*
 * Keeps the inventory menu's item counts, the "used/size" amount label, the alert counts for items
 * not marked select and a row of quick slots in step with events from MapScene and the equipment
 * board. Add and delete events move two running tallies. UpdateAmount counts items in the main
 * inventory. UpdateNumberCount counts items whose "<CharId>_inventory_<index>" config entry does
 * not match the item, and feeds the menu slot badges, InventoryBoard and the EVENT_ALERT_COUNT
 * dispatch. Quick slot contents are mirrored into QuickSlotPanel and stored as item ids under
 * "<CharId>_shortcut_<size>_<preset>-<index>" config keys. Create must run before Init and the
 * handlers, because they index mMenuSlotList[0] and [1].
 */
namespace Game.GameBundle.UI.Inventory
{
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;
	using Game.GameBundle.DataModel;
	using Game.GameBundle.DataModel.MMO;
	using Game.GameBundle.Scene;
	using Game.GameBundle.UI.Shortcut;
	using Components;
	using System.Collections.Generic;
	using System.Linq;
	using BaseUI;
	
	class InventoryPanel : BaseUIPanel
	{
		public const int EVENT_OPEN_INVENTORY_BOARD		= 10;
		public const int EVENT_ALERT_COUNT				= 11;
		/// <summary>
		/// Number of quick slot presets. It is also written into every shortcut config key, so
		/// changing it changes which keys LoadShortcut finds.
		/// </summary>
		private const int QUICK_SLOT_PRESET_SIZE 		= 1;
		/// <summary>
		/// Slots per preset. Slot numbers arriving in events are 1-based and are converted with
		/// index-1 into this range.
		/// </summary>
		private const int QUICK_SLOT_SIZE 				= 3;
		
		[UIPath("Header/Amount")]
		private Text mAmountText = null;
		[UIPath("MenuList/Container")]
		private Transform mMenuContainer = null;
		[UIPath("MenuList/Scrollbar")]
		private Scrollbar mScrollbar = null;
		[UIPath("CloseButton")]
		private Button mCloseButton = null;
		[UIPath("QuickSlotPanel/Container")]
		private Transform mQuickSlotContainer = null;
		[UIPath("GoldBar/value")]
		private Text mGold = null;
		[UIPath("CrystalBar/value")]
		private Text mCrystal = null;
		
		private Status mStatus;
		private Account mAccount;
		private BaseGame.DataBindingBinder mBinder;
		/// <summary>
		/// Private and never assigned in this class, so it stays 0, the only preset Create builds.
		/// </summary>
		private int mPresetNumber;
		private InventoryBagType mCurrentBag;
		private List<InventoryMenuSlot> mMenuSlotList;
		private List<QuickSlot>[] mQuickSlotList;
		private InventoryBoard mInventoryBoard;
		private InventoryType 						mInvType;
		private Game.GameBundle.DataModel.Item.ItemType 	mItemtype;
		private int DeleteId;
		private int mIndex;
		private int mIndexdelete;
		
		/// <summary>
		/// Running count of main-inventory items not marked select, sent by SendAlertcount. Unlike
		/// ItemAmount it is not clamped at zero.
		/// </summary>
		private int	mInvAlert;
		private int mItemAmount;
		private int mBagSize;
		private MapScene mMap;
		public InventoryPanel()
		{
		}
		
		
		/// <summary>
		/// Builds the two bag menu slots, MAIN at index 0 and CASUAL at index 1, an order the type
		/// switches below rely on. It then builds one preset of three quick slots parented under
		/// mQuickSlotContainer.
		/// </summary>
		public override void Create()
		{
			
			mMap = GetScene<MapScene>();
			mIndex = 0;
			mIndexdelete = 0;
			DeleteId = 0;
			mMenuSlotList = new List<InventoryMenuSlot>();
			mQuickSlotList = new List<QuickSlot>[QUICK_SLOT_PRESET_SIZE];
			AddMenuSlot(InventoryBagType.MAIN);
			AddMenuSlot(InventoryBagType.CASUAL);
			
			for(int i = 0; i < QUICK_SLOT_PRESET_SIZE; ++i) {
				mQuickSlotList[i] = new List<QuickSlot>();
				
				for(int j = 0; j < QUICK_SLOT_SIZE; ++j) {
					// Quick slots are numbered from 1, matching the index-1 conversions in
					// OnDropItem and OnResetItem.
					QuickSlot slot = new QuickSlot(j+1, true);
					slot.Object.transform.SetParent(mQuickSlotContainer);
					slot.AddListener(QuickSlot.EVENT_DROP_ITEM, OnDropItem);
					// A quick slot raising EVENT_ALERT_COUNT is treated as a request to clear it,
					// and OnResetItem handles that.
					slot.AddListener(EVENT_ALERT_COUNT, OnResetItem);
					mQuickSlotList[i].Add(slot);
				}
			}
		}
		
		/// <summary>
		/// Looks up sibling panels and subscribes to MapScene and EquipmentBoard events. It then
		/// binds the gold and crystal labels one-way from the player status and account through the
		/// Gold and Crystal setters. Tallies start at zero and the label starts empty until events
		/// arrive.
		/// </summary>
		public override void Init(object[] arguments)
		{
			mMap = GetScene<MapScene>();
			mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);
			mInventoryBoard = GetPanel<InventoryBoard>();
			
			mCloseButton.onClick.AddListener(delegate() {
				GetPanel<MainMenuPanel>().DeselectToggle();
			});
			
			MapScene map = GetScene<MapScene>();
			map.AddListener(MapScene.EVENT_LOAD_CONFIG, LoadShortcut);
			map.AddListener(MapScene.EVENT_LOAD_MAP_END, OnLoadMapEnd);
			map.AddListener(MapScene.EVENT_INVENTORY_ADD, OnAddItem);
			map.AddListener(MapScene.EVENT_INVENTORY_DELETE, OnDeleteItem);
			map.AddListener(MapScene.EVENT_INVENTORY_SIZE, OnUpdateSize);
			
			Game.GameBundle.UI.Equipment.EquipmentBoard equipBoard = GetPanel<Game.GameBundle.UI.Equipment.EquipmentBoard>();
			equipBoard.AddListener(Game.GameBundle.UI.Equipment.EquipmentBoard.EVENT_DELETE_ITEM, OnUpdateDelete);
			
			mStatus = GetScene<MapScene>().GetPlayerStatus();
			mAccount = GetScene<MapScene>().GetAccount();
			mBinder = new BaseGame.DataBindingBinder();
			// The source getter feeds the Gold setter, which only formats the label with N0; under
			// an English culture 1234567 shows as 1,234,567.
			mBinder.Add<int, int>(()=>mStatus.Gold, ()=>Gold, BaseGame.DataBindingFlag.ONE);
			mBinder.Add<int, int>(()=>mAccount.Crystal, ()=>Crystal, BaseGame.DataBindingFlag.ONE);
			
			mInvAlert = 0;
			mItemAmount = 0;
			mBagSize = 0;
			mAmountText.text = string.Empty;
		}
		
		/// <summary>
		/// Arguments are inventory type, slot index and the ItemInventory. The item's select flag
		/// is rebuilt from config: it is true only when the slot's entry exists and holds this
		/// item's id. A stale entry for a different id is removed and saved. Every add counts
		/// toward ItemAmount, while only unselected items raise the alert count.
		/// </summary>
		private void OnAddItem(int evt, object[] arguments)
		{
			
			// An amount update of an item already counted (MapScene.OnInventoryUpdateItem).
			if (arguments.Length > 3) return;
			mInvType = (InventoryType)arguments[0];
			mIndex = (int)arguments[1];	
			Game.GameBundle.DataModel.Item.ItemInventory itemInventory = (Game.GameBundle.DataModel.Item.ItemInventory)arguments[2];
			itemInventory.select = false; 
			mItemtype = itemInventory.Type;
			Status status = GetScene<MapScene>().GetPlayerStatus();
			// Example: a CharId of 7 and index 4 give the key "7_inventory_4".
			string conffind = System.String.Concat(status.CharId, "_inventory_", mIndex);
			UpdateAmount(mInvType,mItemtype, 1);
			
			if(Service.SystemResource.Instance.HasConfig(conffind)) {
				int itemid = Service.SystemResource.Instance.GetConfigInt(conffind);
				if(itemid == itemInventory.Id){
					itemInventory.select = true;
				} else {				
					Service.SystemResource.Instance.RemoveConfig(System.String.Concat(status.CharId, "_inventory_", mIndex));
					Service.SystemResource.Instance.SaveConfig();
				}
			} 
			if(!itemInventory.select){				
				UpdateNumberCount(mInvType,itemInventory.Type, 1);
			}
						
		}
		
		/// <summary>
		/// When the item's Amount is above 1, nothing changes. Otherwise the slot index and item id
		/// go to RemoveInventoryConfig. mInvType is set first because RemoveInventoryConfig reads
		/// that field instead of taking a parameter.
		/// </summary>
		private void OnDeleteItem(int evt, object[] arguments)
		{
			mInvType = (InventoryType)arguments[0];
			mIndex = (int)arguments[1];
			Game.GameBundle.DataModel.Item.ItemInventory itemInventory = (Game.GameBundle.DataModel.Item.ItemInventory)arguments[2];
			mItemtype = itemInventory.Type;	
			// 수량이 있으면 지우지 않는다.
			if(itemInventory.Amount > 1){
				return;
			}	
			
			
			RemoveInventoryConfig( mItemtype, mIndex, itemInventory.Id);
			
		}
		
		/// <summary>
		/// Handles deletions reported by EquipmentBoard, whose arguments are item id, slot index
		/// and item type. The inventory type is forced to MAIN so both tallies in
		/// RemoveInventoryConfig are decremented.
		/// </summary>
		private void OnUpdateDelete(int evt, object[] arguments){
			
			this.DeleteId = (int)arguments[0];
			this.mIndexdelete = (int)arguments[1];
			Game.GameBundle.DataModel.Item.ItemType itemtype = (Game.GameBundle.DataModel.Item.ItemType)arguments[2];
			mInvType = InventoryType.MAIN;
			RemoveInventoryConfig( itemtype, mIndexdelete, DeleteId);
		}
		
		/// <summary>
		/// Reverses one add, and ItemAmount drops by one for the main inventory. If the slot has a
		/// config entry, the item was counted as selected, so the entry is removed and saved.
		/// Otherwise it was counted as unselected, so the alert count goes down by one.
		/// </summary>
		public void RemoveInventoryConfig(Game.GameBundle.DataModel.Item.ItemType type, int index, int itemid)
		{
			UpdateAmount(mInvType, type, -1);
			Status status = GetScene<MapScene>().GetPlayerStatus();	
			string conffindremove = status.CharId + "_inventory_" +(index);
			
			if(Service.SystemResource.Instance.HasConfig(conffindremove)) {
				
				Service.SystemResource.Instance.RemoveConfig(status.CharId + "_inventory_" +(index));
				Service.SystemResource.Instance.SaveConfig();
			}
			else
			{
				UpdateNumberCount(mInvType, type, -1);
			}
		}
		
		
		/// <summary>
		/// For non-main inventories, only menu slot 0's badge and InventoryBoard's
		/// EVENT_ALERT_COUNT tally move. For main, mInvAlert changes and is dispatched, and then
		/// the type picks a badge: USABLE through SPECIAL go to slot 0, FURNITURE through PET_ITEM
		/// go to slot 1. Other types move neither badge, though InventoryBoard still gets the type
		/// as key.
		/// </summary>
		public void UpdateNumberCount(InventoryType InvType, Game.GameBundle.DataModel.Item.ItemType type, int value)
		{
			// Main 인벤토리에서만 알림을 따로 주기때문에 인벤토리만 따로 처리.
			
			if(InvType != InventoryType.MAIN){
				mMenuSlotList[0].NumberCount += value;
				GetPanel<InventoryBoard>().AddItemCount(EVENT_ALERT_COUNT, value);
				return;
			}
			
			//아이템 타입과 갯수들.
			mInvAlert += value;
			SendAlertcount();
			
			switch(type)
			{
			case Game.GameBundle.DataModel.Item.ItemType.USABLE:
			case Game.GameBundle.DataModel.Item.ItemType.MATERIAL:
			case Game.GameBundle.DataModel.Item.ItemType.WEAPON:
			case Game.GameBundle.DataModel.Item.ItemType.ARMOR:
			case Game.GameBundle.DataModel.Item.ItemType.SPECIAL:
				mMenuSlotList[0].NumberCount += value;
				break;
			case Game.GameBundle.DataModel.Item.ItemType.FURNITURE:
			case Game.GameBundle.DataModel.Item.ItemType.PLAN:
			case Game.GameBundle.DataModel.Item.ItemType.HOUSE:
			case Game.GameBundle.DataModel.Item.ItemType.GARDEN:
			case Game.GameBundle.DataModel.Item.ItemType.PET:
			case Game.GameBundle.DataModel.Item.ItemType.PET_ITEM:
				mMenuSlotList[1].NumberCount += value;
				break;
			}
		
			GetPanel<InventoryBoard>().AddItemCount((int)type, value);
			
		}
		
		/// <summary>
		/// Uses the same type split as UpdateNumberCount, but for the menu slots' Amount and the
		/// overall ItemAmount. Example: adding a WEAPON with 10 items in a bag of 40 gives
		/// ItemAmount 11, the label " 11/40", and menu slot 0's Amount one higher.
		/// </summary>
		private void UpdateAmount(InventoryType InvType, Game.GameBundle.DataModel.Item.ItemType type, int value)
		{
			
			if(InvType != InventoryType.MAIN){
				return;
			}
			
			ItemAmount += value;
			
			switch(type)
			{
			case Game.GameBundle.DataModel.Item.ItemType.USABLE:
			case Game.GameBundle.DataModel.Item.ItemType.MATERIAL:
			case Game.GameBundle.DataModel.Item.ItemType.WEAPON:
			case Game.GameBundle.DataModel.Item.ItemType.ARMOR:	
			case Game.GameBundle.DataModel.Item.ItemType.SPECIAL:
				mMenuSlotList[0].Amount += value;
				break;
			case Game.GameBundle.DataModel.Item.ItemType.FURNITURE:
			case Game.GameBundle.DataModel.Item.ItemType.PLAN:
			case Game.GameBundle.DataModel.Item.ItemType.HOUSE:
			case Game.GameBundle.DataModel.Item.ItemType.GARDEN:
			case Game.GameBundle.DataModel.Item.ItemType.PET:
			case Game.GameBundle.DataModel.Item.ItemType.PET_ITEM:		
				mMenuSlotList[1].Amount += value;
				break;
			}
		}
		
		/// <summary>
		/// Only the main inventory's size drives the amount label; sizes for other types are
		/// dropped.
		/// </summary>
		private void OnUpdateSize(int evt, object[] arguments)
		{
			InventoryType type = (InventoryType)arguments[0];
			int size = (int)arguments[1];
			if(type == InventoryType.MAIN)
			{
				BagSize = size;
			}
		}
	
		
		/// <summary>
		/// OnOpenPanel runs before base.Show, so the first bag is selected and
		/// EVENT_OPEN_INVENTORY_BOARD is dispatched first.
		/// </summary>
		public override void Show()
		{
			OnOpenPanel();
			base.Show();
		}
		
		public override void Destroy()
		{
			foreach(InventoryMenuSlot slot in mMenuSlotList)
			{
				slot.Destroy();
			}
			mMenuSlotList.Clear();
			
			
			base.Destroy();
		}
		
		/// <summary>
		/// Each menu slot's EVENT_OPEN_INVENTORY_BOARD is routed to OnSelectBag, which switches the
		/// current bag.
		/// </summary>
		private void AddMenuSlot(InventoryBagType type)
		{
			InventoryMenuSlot slot = new InventoryMenuSlot(type);
			slot.Object.transform.SetParent(mMenuContainer);
			slot.AddListener(EVENT_OPEN_INVENTORY_BOARD, OnSelectBag);
			mMenuSlotList.Add(slot);
		}
		
		/// <summary>
		/// Always reopens on the first bag, activating its menu slot and deactivating the others,
		/// then tells listeners which bag to show.
		/// </summary>
		private void OnOpenPanel()
		{
			mMap.OnSoundActive(1013);
			mCurrentBag = mMenuSlotList[0].BagType;
			mMenuSlotList[0].SetActive();
			SetOnOffJobSlot();
			
			Dispatch(EVENT_OPEN_INVENTORY_BOARD, mCurrentBag);
		}
		
		/// <summary>
		/// Resets to MAIN and writes config to disk, which is what saves shortcut changes, because
		/// SetShortcut only sets or removes entries.
		/// </summary>
		private void OnClosePanel()
		{
			foreach(InventoryMenuSlot slot in mMenuSlotList)
			{
				if(slot.IsActive()) {
					slot.SetInactive();
				}
			}
			mCurrentBag = InventoryBagType.MAIN;
			Service.SystemResource.Instance.SaveConfig();
		}
		public override void Hide(){
			
			base.Hide();
		}
		/// <summary>
		/// Does the same reset and save as OnClosePanel, then hides. The overload taking event
		/// arguments skips the Hide.
		/// </summary>
		public void OnHidePanel(){
			foreach(InventoryMenuSlot slot in mMenuSlotList)
			{
				if(slot.IsActive()) {
					slot.SetInactive();
				}
			}
			mCurrentBag = InventoryBagType.MAIN;
			Service.SystemResource.Instance.SaveConfig();
			Hide();
		}
		
		
		private void OnHidePanel(int evt, object[] arguments)
		{
			OnClosePanel();
		}
		
		/// <summary>
		/// Deactivates every active menu slot other than the current bag's; it never activates the
		/// current one itself.
		/// </summary>
		private void SetOnOffJobSlot()
		{
			foreach(InventoryMenuSlot slot in mMenuSlotList) {
				if(slot.BagType != mCurrentBag && slot.IsActive()) {
					slot.SetInactive();
				}
			}
		}
		
		/// <summary>
		/// arguments[0] is the clicked menu slot.
		/// </summary>
		private void OnSelectBag(int evt, object[] arguments)
		{
			InventoryMenuSlot slot = (InventoryMenuSlot)arguments[0];
			mCurrentBag = slot.BagType;
			SetOnOffJobSlot();
			Dispatch(EVENT_OPEN_INVENTORY_BOARD, mCurrentBag);
		}
		
		/// <summary>
		/// Arguments are the 1-based target slot number and the dragged GameObject. The drop is
		/// taken only when that object is an InventoryBoard slot whose item, found by id in the
		/// inventory manager, is USABLE. That usable is then written to the target slot of the
		/// current preset.
		/// </summary>
		private void OnDropItem(int evt, object[] arguments)
		{
			int index = (int)arguments[0];
			GameObject pointer = (GameObject)arguments[1];
			InventorySlot inventorySlotSelected = mInventoryBoard.GetSlotList().FirstOrDefault(i=>i.Object == pointer);
			if(inventorySlotSelected == null) {
				return;
			}
			InventoryIterator findIter = GetScene<MapScene>().GetInventoryManager().Find((Game.GameBundle.DataModel.Item.ItemInventory item)=>(item.Id == inventorySlotSelected.ItemId));
			if(findIter.Item.Type != Game.GameBundle.DataModel.Item.ItemType.USABLE) {
				return;
			}
			Game.GameBundle.DataModel.Item.ItemUsable usable = GetScene<MapScene>().GetInventoryManager().GetItemUseable(inventorySlotSelected.ItemId);
			if(inventorySlotSelected != null) {
				SetShortcut(mPresetNumber, index-1, usable);
			} else {
				QuickSlot selectSlot = mQuickSlotList[mPresetNumber].FirstOrDefault(i=>i.Object == pointer);
				if(mQuickSlotList[mPresetNumber][index-1].Id != 0) {
					int presetIndex = selectSlot.Index;
					Game.GameBundle.DataModel.IShortcutSlot beforeSlot = mQuickSlotList[mPresetNumber][index-1].GetSlot();
					SetShortcut(mPresetNumber, index-1, selectSlot.GetSlot());
					SetShortcut(mPresetNumber, presetIndex-1, beforeSlot);
				} else {
					SetShortcut(mPresetNumber, index-1, selectSlot.GetSlot());
					selectSlot.ResetSlot();
				}
			}
		}
		
		/// <summary>
		/// arguments[1] is the 1-based slot number. A null slot makes SetShortcut clear both views
		/// and remove the config key.
		/// </summary>
		private void OnResetItem(int evt, object[] arguments)
		{
			int index = (int)arguments[1];
			SetShortcut(mPresetNumber, index-1, null);
		}
		
		
		//이놈은 한번만 사용 중복 호출에 사용하면 안됨.
		private void LoadShortcut(int evt, params object[] obj)
		{
			Game.GameBundle.DataModel.InventoryManager inv = GetScene<MapScene>().GetInventoryManager();
			Status status = GetScene<MapScene>().GetPlayerStatus();
			
			if (status.Level == 1)
			{
				Service.SystemResource.Instance.SetConfig(status.CharId + "_" + "shortcut_1_0-0", "31");
				Service.SystemResource.Instance.SetConfig(status.CharId + "_" + "shortcut_1_0-1", "32");
				Service.SystemResource.Instance.SaveConfig();
			}
			
			for(int i = 0; i < QUICK_SLOT_PRESET_SIZE; ++i) {
				for(int j = 0; j < QUICK_SLOT_SIZE; j++) {
					string conffind = status.CharId + "_" + "shortcut_" + QUICK_SLOT_PRESET_SIZE + "_" + i + "-" + j;
					if(Service.SystemResource.Instance.HasConfig(conffind)) {
						string configvalue = Service.SystemResource.Instance.GetConfigString(conffind);
						int itemid = int.Parse(configvalue);
						inv.AddEmptyUseable(itemid);
						SetShortcutFromLoad(i, j, itemid);
					}
				}
			}
		}
		
		
		/// <summary>
		/// After a map load, every quick slot in every preset is told to Reload.
		/// </summary>
		private void OnLoadMapEnd(int evt, object[] arguments)
		{
			foreach(List<QuickSlot> slotList in mQuickSlotList)
			{
				foreach(QuickSlot slot in slotList)
				{
					slot.Reload();
				}
			}
		}
		
		
		/// <summary>
		/// Fills this panel's quick slot and QuickSlotPanel's slot at the same preset and 0-based
		/// index. Unlike SetShortcut it writes no config, since the id came from config. With no
		/// id, both are only reset.
		/// </summary>
		private void SetShortcutFromLoad(int preset, int index, params int[] args)
		{
			QuickSlot trans = mQuickSlotList[preset][index];
			QuickSlot currentSlot = GetPanel<QuickSlotPanel>().GetSlot(preset, index);
			Status status = GetScene<MapScene>().GetPlayerStatus();
			if(args.Length == 0) {
				trans.ResetSlot();
				currentSlot.ResetSlot();
			} else {
				trans.ResetSlot();
				currentSlot.ResetSlot();
				
				int itemid = args[0];
				Game.GameBundle.DataModel.Item.ItemUsable usable = GetScene<MapScene>().GetInventoryManager().GetItemUseable(itemid);
				trans.SetSlot(usable);
				currentSlot.SetSlot(usable);
			}
		}
		
		/// <summary>
		/// Keeps this panel's slot, QuickSlotPanel's matching slot and the config entry in step.
		/// Null clears both views and removes the key; otherwise both views get the slot and the
		/// key stores its Id as text. Nothing is saved here; a later SaveConfig, as in
		/// OnClosePanel, writes it out.
		/// </summary>
		private void SetShortcut(int preset, int index, IShortcutSlot currentSlot)
		{
			QuickSlot trans = mQuickSlotList[preset][index];
			QuickSlot current = GetPanel<QuickSlotPanel>().GetSlot(preset, index);
			Status status = GetScene<MapScene>().GetPlayerStatus();
			
			if(currentSlot == null) {
				trans.ResetSlot();
				current.ResetSlot();
				Service.SystemResource.Instance.RemoveConfig(status.CharId + "_" + "shortcut_" + QUICK_SLOT_PRESET_SIZE + "_" + preset + "-" + index);
			} else {
				trans.ResetSlot();
				current.ResetSlot();
				
				trans.SetSlot(currentSlot);
				current.SetSlot(currentSlot);
				
				Service.SystemResource.Instance.SetConfig(status.CharId + "_" + "shortcut_" + QUICK_SLOT_PRESET_SIZE + "_" + preset + "-" + index, currentSlot.Id.ToString());
			}
		}
		
		/// <summary>
		/// Negative totals clamp to 0, so 0 plus -1 stays 0. Every set refreshes both amount
		/// labels.
		/// </summary>
		private int ItemAmount
		{
			get
			{
				return mItemAmount;
			}
			set
			{
				mItemAmount = (value >= 0) ? value : 0;
				SetAmountText();
			}
		}
		
		/// <summary>
		/// Not clamped. Every set refreshes both amount labels.
		/// </summary>
		public int BagSize
		{
			get
			{
				return mBagSize;
			}
			set
			{
				mBagSize = value;
				SetAmountText();
			}
		}
		
		/// <summary>
		/// The getter reads live status, while the setter only writes the label; it is the binding
		/// target set up in Init.
		/// </summary>
		public int Gold
		{
			get
			{
				return mStatus.Gold;
			}
			set
			{
				mGold.text = value.ToString("N0");
			}
		}
		public int Crystal
		{
			get
			{
				return mAccount.Crystal;
			}
			set
			{
				mCrystal.text = value.ToString("N0");
			}
		}
		/// <summary>
		/// Writes " used/size" with a leading space to InventoryBoard and MiniInventoryPanel, so
		/// both panels are needed whenever ItemAmount or BagSize changes.
		/// </summary>
		private void SetAmountText()
		{
			GetPanel<InventoryBoard>().AmountText.text = " " + mItemAmount.ToString() + "/" + mBagSize.ToString();
			GetPanel<MiniInventoryPanel>().AmountText.text = " " + mItemAmount.ToString() + "/" + mBagSize.ToString();
			
		}
		
		/// <summary>
		/// Listeners receive the whole running total, not the change.
		/// </summary>
		private void SendAlertcount(){
			Dispatch(EVENT_ALERT_COUNT, mInvAlert);
		}
	}
}
