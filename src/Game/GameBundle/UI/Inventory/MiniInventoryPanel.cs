/*
 * Drives a compact inventory panel: a horizontally sliding row of category tabs sits above a
 * scrollable grid of item slots, and the panel sends drop, equip and double-tap actions to the
 * rest of the scene. Selecting a tab runs Refresh, which asks the inventory manager for the
 * matching items, resizes the slot array to at least 9 entries and fills the slots in order.
 * mIterator keeps the last query result so that slot position i maps back to its real inventory
 * index. Scene events for item add, delete and size change trigger the same refresh path. Tab
 * sliding is animated by one coroutine that all movement requests share through mFinalPosition,
 * mRunTime and mIsRun.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using Service;
using Game.GameBundle.Scene;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.Player;
using Components;
using Game.GameBundle.DataModel;
using Game.GameBundle.UI.Equipment;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Controller;
using Libraries;
using UnityEngine.EventSystems;
using BaseUI;

namespace Game.GameBundle.UI.Inventory
{

	public class MiniInventoryPanel : BaseUI.BaseUIPanel
	{

		public PacketController cPacket;

		/// <summary>
		/// Maps a tab id to the item type that Refresh filters on. The array is indexed directly by
		/// mCurrentTab for every tab except the one whose id equals EVENT_SELL, which reads the key
		/// inventory instead.
		/// </summary>
		private static ItemType[] TAB_TYPE = new ItemType[] { ItemType.USABLE, ItemType.MATERIAL, ItemType.WEAPON, ItemType.ARMOR, ItemType.SPECIAL, ItemType.FURNITURE, ItemType.PLAN, ItemType.HOUSE, ItemType.GARDEN, ItemType.PET, ItemType.PET_ITEM };

		/// <summary>
		/// Time budget added to mRunTime for each slide request; OnMove advances 10 per step, so
		/// one request allows up to 50 steps.
		/// </summary>
		private const int MAX_MOVE_TIME = 500;

		/// <summary>
		/// Event ids this panel dispatches to its listeners; EVENT_SELL also doubles as the id of
		/// the key-inventory tab in Refresh, UpdateItem and SelectTapFromPosition.
		/// </summary>
		public const int EVENT_EQUIP = 10;
		public const int EVENT_SELL = 11;
		public const int EVENT_TAKE_IN_STORAGE = 12;
		public const int EVENT_HOUSE_EQUIP = 13;
		public const int EVENT_HOUSE_PLANT_ITEM = 14;
		public const int EVENT_SELECT_TAB = 15;
		public const int EVENT_INVENTORY_DROP = 16;
		public const int EVENT_DOUBLE_TAP = 17;
		public const int EVENT_END_DRAG = 18;

		/// <summary>
		/// The house editor's names for the slot events: a double tap (InventorySlot) and the end
		/// of a drag (InventorySlot, screen position).
		/// </summary>
		public enum EventType
		{
			SELECT_ITEM_STORE = EVENT_DOUBLE_TAP,
			DRAG_ITEM_STORE = EVENT_END_DRAG,
		}

		/// <summary>
		/// One unread-notification counter per tab, indexed in the same order as mInvTranformList
		/// and mInvCountList.
		/// </summary>
		private const int INVENTORY_ITEM_TYPE_SIZE = 12;
		private int[] mInvCount = new int[INVENTORY_ITEM_TYPE_SIZE];

		[UIPath("TapList")]
		private ScrollRect mTapScrollRect;
		[UIPath("TapList/Container")]
		private RectTransform mTapListContainer;

		[UIPath("TapList/Container/Usable")]
		private Toggle mUsableToggle;
		[UIPath("TapList/Container/Usable/Icon")]
		private Image mUsableImage;
		[UIPath("TapList/Container/Usable/NameText")]
		private Text mUsableNameText;

		[UIPath("TapList/Container/Material")]
		private Toggle mMaterialToggle;
		[UIPath("TapList/Container/Material/Icon")]
		private Image mMaterialImage;
		[UIPath("TapList/Container/Material/NameText")]
		private Text mMaterialNameText;

		[UIPath("TapList/Container/Weapon")]
		private Toggle mWeaponToggle;
		[UIPath("TapList/Container/Weapon/Icon")]
		private Image mWeaponImage;
		[UIPath("TapList/Container/Weapon/NameText")]
		private Text mWeaponNameText;

		[UIPath("TapList/Container/Armor")]
		private Toggle mArmorToggle;
		[UIPath("TapList/Container/Armor/Icon")]
		private Image mArmorImage;
		[UIPath("TapList/Container/Armor/NameText")]
		private Text mArmorNameText;

		[UIPath("TapList/Container/Special")]
		private Toggle mSpecialToggle;
		[UIPath("TapList/Container/Special/Icon")]
		private Image mSpecialImage;
		[UIPath("TapList/Container/Special/NameText")]
		private Text mSpecialNameText;

		[UIPath("TapList/Container/Key")]
		private Toggle mKeyToggle;
		[UIPath("TapList/Container/Key/Icon")]
		private Image mKeyImage;
		[UIPath("TapList/Container/Key/NameText")]
		private Text mKeyNameText;

		[UIPath("TapList/Container/Furniture")]
		private Toggle mFurnitureToggle;
		[UIPath("TapList/Container/Furniture/Icon")]
		private Image mFurnitureImage;
		[UIPath("TapList/Container/Furniture/NameText")]
		private Text mFurnitureNameText;

		[UIPath("TapList/Container/Plan")]
		private Toggle mPlanToggle;
		[UIPath("TapList/Container/Plan/Icon")]
		private Image mPlanImage;
		[UIPath("TapList/Container/Plan/NameText")]
		private Text mPlanNameText;

		[UIPath("TapList/Container/House")]
		private Toggle mHouseToggle;
		[UIPath("TapList/Container/House/Icon")]
		private Image mHouseImage;
		[UIPath("TapList/Container/House/NameText")]
		private Text mHouseNameText;

		[UIPath("TapList/Container/Garden")]
		private Toggle mGardenToggle;
		[UIPath("TapList/Container/Garden/Icon")]
		private Image mGardenImage;
		[UIPath("TapList/Container/Garden/NameText")]
		private Text mGardenNameText;

		[UIPath("TapList/Container/Pet")]
		private Toggle mPetToggle;
		[UIPath("TapList/Container/Pet/Icon")]
		private Image mPetImage;
		[UIPath("TapList/Container/Pet/NameText")]
		private Text mPetNameText;

		[UIPath("TapList/Container/PetItem")]
		private Toggle mPetItemToggle;
		[UIPath("TapList/Container/PetItem/Icon")]
		private Image mPetItemImage;
		[UIPath("TapList/Container/PetItem/NameText")]
		private Text mPetItemNameText;

		[UIPath("SlotList/Container")]
		private Transform mTFSlotList;

		[UIPath("SlotList/Scrollbar")]
		private Scrollbar mScrollbar;

		/// <summary>
		/// Badge objects on each tab, shown by AddItemCount only while that tab's counter is above
		/// zero.
		/// </summary>
		[UIPath("TapList/Container/Usable/Notification")]
		Transform UsableImage;
		[UIPath("TapList/Container/Material/Notification")]
		Transform MaterialImage;
		[UIPath("TapList/Container/Weapon/Notification")]
		Transform WeaponImage;
		[UIPath("TapList/Container/Armor/Notification")]
		Transform ArmorImage;
		[UIPath("TapList/Container/Special/Notification")]
		Transform SpecialImage;
		[UIPath("TapList/Container/Key/Notification")]
		Transform KeyImage;
		[UIPath("TapList/Container/Furniture/Notification")]
		Transform FurnitureImage;
		[UIPath("TapList/Container/Plan/Notification")]
		Transform PlanImage;
		[UIPath("TapList/Container/House/Notification")]
		Transform HouseImage;
		[UIPath("TapList/Container/Garden/Notification")]
		Transform GardenImage;
		[UIPath("TapList/Container/Pet/Notification")]
		Transform PetImage;
		[UIPath("TapList/Container/PetItem/Notification")]
		Transform PetItemImage;

		/// <summary>
		/// Badge number labels; AddItemCount writes the counter into them, capped to the text "99+"
		/// above 99.
		/// </summary>
		[UIPath("TapList/Container/Usable/Notification/Number")]
		Text UsableCount;
		[UIPath("TapList/Container/Material/Notification/Number")]
		Text MaterialCount;
		[UIPath("TapList/Container/Weapon/Notification/Number")]
		Text WeaponCount;
		[UIPath("TapList/Container/Armor/Notification/Number")]
		Text ArmorCount;
		[UIPath("TapList/Container/Special/Notification/Number")]
		Text Specialcount;
		[UIPath("TapList/Container/Key/Notification/Number")]
		Text KeyCount;
		[UIPath("TapList/Container/Furniture/Notification/Number")]
		Text FurnitureCount;
		[UIPath("TapList/Container/Plan/Notification/Number")]
		Text PlanCount;
		[UIPath("TapList/Container/House/Notification/Number")]
		Text HouseCount;
		[UIPath("TapList/Container/Garden/Notification/Number")]
		Text GardenCount;
		[UIPath("TapList/Container/Pet/Notification/Number")]
		Text PetCount;
		[UIPath("TapList/Container/PetItem/Notification/Number")]
		Text PetItemCount;

		[UIPath("LeftButton")]
		private Button mLeftButton;
		[UIPath("RightButton")]
		private Button mRightButton;

		[UIPath("UpButton")]
		private Button mUpButton;
		[UIPath("DownButton")]
		private Button mDownButton;

		[UIPath("Amount/AmountText")]
		public Text AmountText;

		[UIPath("DropButton")]
		private Button mDropButton;

		/// <summary>
		/// mTabManager holds the tab toggles keyed by TAB id; mSlotManager holds the slot toggles
		/// keyed by slot index.
		/// </summary>
		private ToggleManager mTabManager;
		private ToggleManager mSlotManager;

		private InventoryPanel mInventoryPanel;
		private InventoryManager mInventoryManager;

		/// <summary>
		/// Result of the last Refresh query; entry i describes the item shown in slot i and carries
		/// its real inventory index.
		/// </summary>
		private InventoryIterator[] mIterator;

		/// <summary>
		/// Slot views indexed by slot position, never shorter than 9 once UpdateSize has run.
		/// </summary>
		private InventorySlot[] mSlotList;

		private List<Transform> mInvTranformList;
		private List<Text> mInvCountList;

		/// <summary>
		/// Last reported capacity per inventory type, indexed by the InventoryType value, so it
		/// expects only the two types used here.
		/// </summary>
		private int[] mSlotSize;

		public int CurrentTab
		{
			get
			{
				return mCurrentTab;
			}

		}

		/// <summary>
		/// Id of the selected tab, or -1 before any tab is chosen; UpdateItem treats -1 as nothing
		/// to refresh.
		/// </summary>
		private int mCurrentTab;

		private InventorySlot mCurrentSlot;
		private EquipmentBoard mEquipBoardPanel;
		private EquipmentPanel mEquipmentPanel;
		private InventoryBoard mInventoryBoard;
		private PlayerEquipmentSet mCurrentEquipSet;

		/// <summary>
		/// Item that was just added; Refresh uses it once to select and scroll to its slot, and
		/// AutoSelectSlot then clears it.
		/// </summary>
		private ItemInventory mNewItem;

		/// <summary>
		/// Animation state shared by every slide request: mIsRun stops a second coroutine from
		/// starting, mRunTime is the accumulated time budget, and mFinalPosition is the target
		/// offset of the tab row.
		/// </summary>
		private bool mIsRun;
		private int mRunTime;
		private Vector2 mFinalPosition;

		private MapScene mMap;
		/// <summary>
		/// When true, the tab row stays at the fixed offset set by ShowFixTap and selecting a tab
		/// does not slide it.
		/// </summary>
		private bool IsFixTap = false;
		public override void Init(object[] arguments)
		{
			mMap = this.GetScene<MapScene>();

			mIsRun = false;
			mRunTime = 0;
			mFinalPosition = Vector2.zero;

			// -1 marks no tab selected until Run calls First on the tab manager.
			mCurrentTab = -1;
			mTabManager = new ToggleManager(false);
			mTabManager.OnSelect += OnSelectTab;
			// Tab ids are registered in display order; MoveToTab and SelectTapFromPosition rely on
			// this same left-to-right order when they count visible tabs.
			mTabManager.Add((int)TAB.POTION, mUsableToggle);
			mTabManager.Add((int)TAB.MATERIAL, mMaterialToggle);
			mTabManager.Add((int)TAB.WEAPON, mWeaponToggle);
			mTabManager.Add((int)TAB.ARMOR, mArmorToggle);
			mTabManager.Add((int)TAB.SPECIAL, mSpecialToggle);
			mTabManager.Add((int)TAB.FURNITURE, mFurnitureToggle);
			mTabManager.Add((int)TAB.PLAN, mPlanToggle);
			mTabManager.Add((int)TAB.HOUSE, mHouseToggle);
			mTabManager.Add((int)TAB.GARDEN, mGardenToggle);
			mTabManager.Add((int)TAB.PET, mPetToggle);
			mTabManager.Add((int)TAB.PET_ITEM, mPetItemToggle);
			mTabManager.Add((int)TAB.KEY_ITEM, mKeyToggle);

			// The badge and count lists must follow the order of the tab registrations above,
			// because AddItemCount indexes both lists with the same number.
			mInvTranformList = new List<Transform>();
			mInvTranformList.Add(UsableImage);
			mInvTranformList.Add(MaterialImage);
			mInvTranformList.Add(WeaponImage);
			mInvTranformList.Add(ArmorImage);
			mInvTranformList.Add(SpecialImage);
			mInvTranformList.Add(FurnitureImage);
			mInvTranformList.Add(PlanImage);
			mInvTranformList.Add(HouseImage);
			mInvTranformList.Add(GardenImage);
			mInvTranformList.Add(PetImage);
			mInvTranformList.Add(PetItemImage);
			mInvTranformList.Add(KeyImage);

			mInvCountList = new List<Text>();
			mInvCountList.Add(UsableCount);
			mInvCountList.Add(MaterialCount);
			mInvCountList.Add(WeaponCount);
			mInvCountList.Add(ArmorCount);
			mInvCountList.Add(Specialcount);
			mInvCountList.Add(FurnitureCount);
			mInvCountList.Add(PlanCount);
			mInvCountList.Add(HouseCount);
			mInvCountList.Add(GardenCount);
			mInvCountList.Add(PetCount);
			mInvCountList.Add(PetItemCount);
			mInvCountList.Add(KeyCount);

			mLeftButton.onClick.AddListener(OnMoveLeft);
			mRightButton.onClick.AddListener(OnMoveRight);
			// Attaches a drag-end hook to the tab scroll view so that a released drag snaps the
			// row to a whole tab via OnDragEnd.
			ScrollRectComponent com = mTapScrollRect.gameObject.AddComponent<ScrollRectComponent>();
			com.OnEndDragLisenter += new System.Action<ScrollRectComponent, PointerEventData>(OnDragEnd);

			mInventoryManager = this.GetScene<MapScene>().GetInventoryManager();

			mSlotManager = new ToggleManager(false);
			mSlotManager.OnSelect += OnSelectSlot;
			mSlotManager.OnDeselect += OnDeselectSlot;
			// Start with empty arrays so that Refresh and UpdateSize can grow them from length
			// zero.
			mIterator = new InventoryIterator[0];
			mSlotList = new InventorySlot[0];
			mSlotSize = new int[2];

			mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);
			mScene.AddListener(MapScene.EVENT_CHANGE_MAP_END, OnChangeMapEnd);
			mScene.AddListener(MapScene.EVENT_INVENTORY_ADD, OnAddItem);
			mScene.AddListener(MapScene.EVENT_INVENTORY_DELETE, OnDeleteItem);
			mScene.AddListener(MapScene.EVENT_INVENTORY_SIZE, OnUpdateSize);

			mInventoryBoard.AddListener(InventoryBoard.EVENT_UPDATE_ITEM_NOTIFICATION, OnUpdateNotification);
			mDropButton.onClick.AddListener(OnDropButton);
			mDropButton.gameObject.AddComponent<DropComponent>().OnDropLisenter += (drop, evt) =>
			{
				OnDropButton();
			};

			// Each press moves the scrollbar by a tenth, and the else branch clamps the result to
			// 1.0; for example, a value of 0.95 goes straight to 1.0 instead of 1.05.
			mUpButton.onClick.AddListener(() => {
				if(mScrollbar.value < 0.9f)
				{
                    mScrollbar.value += 0.1f;
                }
                else
                {
                    mScrollbar.value = 1.0f;
                }
				
            });

            mDownButton.onClick.AddListener(() => {
                // The mirror of the up button: it steps down by 0.1 and clamps at 0.0, so a value
                // of 0.05 becomes 0.
                if (mScrollbar.value > 0.1f)
				{
                    mScrollbar.value -= 0.1f;
					
                }
                else
                {
                    mScrollbar.value = 0.0f;
                }
            });
		}

		public override void Run()
		{
			// Selecting the first tab fires OnSelectTab through the manager, which performs the
			// first Refresh.
			mTabManager.First();
		}

		public override void Destroy()
		{
			// Clears both toggle managers and removes the scene listeners before each slot is
			// destroyed, so that later scene events do not reach this panel.
			mSlotManager.Clear(true);
			mTabManager.Clear(true);
			mScene.RemoveListener(MapScene.EVENT_CHANGE_MAP_END, OnChangeMapEnd);
			mScene.RemoveListener(MapScene.EVENT_INVENTORY_ADD, OnAddItem);
			mScene.RemoveListener(MapScene.EVENT_INVENTORY_DELETE, OnDeleteItem);
			mScene.RemoveListener(MapScene.EVENT_INVENTORY_SIZE, OnUpdateSize);

			mEquipmentPanel.RemoveListener(BaseUIPanel.EVENT_HIDE, OnHidePanel);
			mInventoryBoard.RemoveListener(InventoryBoard.EVENT_UPDATE_ITEM_NOTIFICATION, OnUpdateNotification);
			for (int i = 0; i < mSlotList.Length; ++i)
			{
				mSlotList[i].Destroy();
			}
			base.Destroy();
		}


		/// <summary>
		/// After a map change, every slot reloads its icon so the images stay valid in the new
		/// scene.
		/// </summary>
		private void OnChangeMapEnd(int evt, object[] arguments)
		{
			foreach(InventorySlot item in mSlotList)
			{
				item.ReloadIcon();
			}
		}

		public override void Show()
		{
			// Shows the panel with every value of the TAB enum visible.
			Show((TAB[])Enum.GetValues(typeof(TAB)).Cast<TAB>().ToArray());
		}

		/// <summary>
		/// Resets the panel before hiding it: it returns to the first tab, clears the slot
		/// selection, ends any drag on the selected slot and leaves fixed-tab mode.
		/// </summary>
		public void OnHidePanel()
		{
			mTabManager.First();
			mSlotManager.Deselect();
			if (mCurrentSlot != null)
			{
				mCurrentSlot.StopDrug();
			}
			IsFixTap = false;
			Hide();
		}

		public override void Hide()
		{
			base.Hide();
		}


		/// <summary>
		/// Hides every tab toggle, then shows only the listed ones and switches on the first match
		/// in the manager's iteration order; the isOn flag makes sure only one toggle is switched
		/// on.
		/// </summary>
		public void Show(TAB[] tabs)
		{
			bool isOn = false;
			mTabManager.Foreach((int id, Toggle toggle) => {
				toggle.gameObject.SetActive(false);

				foreach(TAB tab in tabs)
				{
					if(id == (int) tab)
					{
						toggle.gameObject.SetActive(true);
						if (!isOn)
						{
							toggle.isOn = isOn = true;
						}
					}
				}
			});
			// Updates the arrow buttons for the current slide offset before the panel appears.
			CheckHideButton();
			base.Show();
		}

		/// <summary>
		/// Same tab filtering as Show(TAB[]), but it pins the tab row at a fixed offset and hides
		/// both arrows; IsFixTap then keeps OnSelectTab from sliding the row until OnHidePanel
		/// clears it.
		/// </summary>
		public void ShowFixTap(params TAB[] tabs)
		{
			bool isOn = false;
			mTabManager.Foreach((int id, Toggle toggle) => {
				toggle.gameObject.SetActive(false);

				foreach(TAB tab in tabs)
				{
					if(id == (int) tab)
					{
						toggle.gameObject.SetActive(true);
						if (!isOn)
						{
							toggle.isOn = isOn = true;
						}
					}
				}
			});
			mTapListContainer.anchoredPosition = new Vector2 (-35, 0);
			mLeftButton.gameObject.SetActive(false);
			mRightButton.gameObject.SetActive(false);
			IsFixTap = true;
			base.Show();
		}
			

		/// <summary>
		/// The first argument is the tab index and the second is the amount to add to that tab's
		/// counter, which may be negative.
		/// </summary>
		public void OnUpdateNotification(int evt, object[] arguments)
		{
			int tab = (int)arguments[0];
			int id = (int)arguments[1];

			AddItemCount (tab, id);
		}

		/// <summary>
		/// Adds number to the tab's counter and updates its badge: a positive count shows the badge
		/// with the number, or "99+" above 99, and zero or less hides it. For example, a counter of
		/// 98 plus 3 gives 101, which is shown as "99+".
		/// </summary>
		public void AddItemCount(int index, int number)
		{
			mInvCount [index] += number;
			if (mInvCount [index] > 0) {
				mInvTranformList [index].gameObject.SetActive (true);
				mInvCountList[index].text = mInvCount [index] + "";

				if (mInvCount [index] > 99) {
					mInvCountList[index].text = "99+";
				}
			} else {
				mInvTranformList [index].gameObject.SetActive (false);
			}
		}

		private void OnHidePanel(int evt, object[] arguments)
		{
			Hide();

		}

		/// <summary>
		/// Parents the slot under the grid, subscribes to its events, and registers it both in the
		/// toggle group and in mSlotList at its own index; mSlotList must already be long enough
		/// for that index.
		/// </summary>
		public void AddInventorySlot(InventorySlot slot)
		{
			slot.Object.transform.SetParent(mTFSlotList);
			slot.AddListener(InventorySlot.EVENT_DROP_ITEM, OnDropItem);
			slot.AddListener(InventorySlot.EVENT_DOUBLE_TAP, OnDoubleTap);
			// InventorySlot.EVENT_DRAG_END is re-sent as EVENT_END_DRAG with the slot's first two arguments.
			slot.AddListener(InventorySlot.EVENT_DRAG_END, (evt, args) => Dispatch(EVENT_END_DRAG, new object[] { args[0], args[1] }));
			mSlotManager.Add(slot.Index, slot.GetToggle());
			mSlotList[slot.Index] = slot;
		}

		/// <summary>
		/// Deselects first so that the removed toggle is not left as the current selection, then
		/// destroys the slot and leaves a null entry, which UpdateSize trims away.
		/// </summary>
		public void RemoveInventorySlot(int index)
		{
			mSlotManager.Deselect();
			mSlotManager.Remove(index);
			mSlotList[index].Destroy();
			mSlotList[index] = null;
		}

		/// <summary>
		/// Placeholder slots join the grid and the toggle group but are not stored in mSlotList and
		/// get no event listeners.
		/// </summary>
		public void AddDummyInventorySlot(InventorySlot slot)
		{
			slot.Object.transform.SetParent(mTFSlotList);
			mSlotManager.Add(slot.Index, slot.GetToggle());
		}

		/// <summary>
		/// Removes the placeholder from the toggle group and destroys its GameObject immediately
		/// rather than at the end of the frame.
		/// </summary>
		public void RemoveDummyInventorySlot(InventorySlot slot)
		{
			mSlotManager.Remove(slot.Index);
			UnityEngine.Object.DestroyImmediate(slot.Object);
		}

		/// <summary>
		/// Linear search for the slot whose GameObject is obj; it returns null when there is no
		/// match.
		/// </summary>
		public InventorySlot GetInventorySlot(GameObject obj)
		{
			return mSlotList.FirstOrDefault(i => i.Object == obj);
		}

		/// <summary>
		/// Returns null for an index outside the last query result, for example an empty slot past
		/// the end of the list.
		/// </summary>
		public InventoryIterator GetInventoryIterator(int index)
		{
			if (index < 0 || index >= mIterator.Length)
			{
				return null;
			}
			return mIterator[index];
		}

		public InventorySlot GetInventorySlot(int index)
		{
			return mSlotList[index];
		}

		/// <summary>
		/// Translates a slot position into the real inventory index through mIterator, or -1 when
		/// the slot is beyond the current results.
		/// </summary>
		public int GetIndex(InventorySlot slot)
		{
			if (slot.Index >= mIterator.Length || mIterator.Length == 0)
			{
				return -1;
			}
			return mIterator[slot.Index].Index;
		}

		/// <summary>
		/// The sound call only runs while the panel is visible, so choosing a tab before the panel
		/// is shown stays silent.
		/// </summary>
		private void OnSelectTab(int id)
		{
			if (IsShow()) {
				mMap.OnSoundActive (1013);
			}
			// Setting the scrollbar value to 1.0 before Refresh resets the slot list position for
			// the new tab.
			mScrollbar.value = 1.0f;
			mCurrentTab = id;
			Refresh();
			if (!IsFixTap) {
				MoveToTab (id);
			}
			Dispatch(EVENT_SELECT_TAB, new object[] { id });
		}

		/// <summary>
		/// Recolors the icon and label of the current tab with the active or inactive menu color
		/// from settings.
		/// </summary>
		private void OnChangeColor(bool active)
		{
			Color color;
			if (active)
				color = Settings.ColorSettings.MENU_ACTIVE_COLOR;
			else
				color = Settings.ColorSettings.MENU_INACTIVE_COLOR;

			switch ((TAB)mCurrentTab)
			{
				case TAB.POTION:
					mUsableImage.color = color;
					mUsableNameText.color = color;
					break;
				case TAB.MATERIAL:
					mMaterialImage.color = color;
					mMaterialNameText.color = color;
					break;
				case TAB.WEAPON:
					mWeaponImage.color = color;
					mWeaponNameText.color = color;
					break;
				case TAB.ARMOR:
					mArmorImage.color = color;
					mArmorNameText.color = color;
					break;
				case TAB.SPECIAL:
					mSpecialImage.color = color;
					mSpecialNameText.color = color;
					break;
				case TAB.FURNITURE:
					mFurnitureImage.color = color;
					mFurnitureNameText.color = color;
					break;
				case TAB.PLAN:
					mPlanImage.color = color;
					mPlanNameText.color = color;
					break;
				case TAB.HOUSE:
					mHouseImage.color = color;
					mHouseNameText.color = color;
					break;
				case TAB.GARDEN:
					mGardenImage.color = color;
					mGardenNameText.color = color;
					break;
				case TAB.PET:
					mPetImage.color = color;
					mPetNameText.color = color;
					break;
				case TAB.PET_ITEM:
					mPetItemImage.color = color;
					mPetItemNameText.color = color;
					break;
				case TAB.KEY_ITEM:
					mKeyImage.color = color;
					mKeyNameText.color = color;
					break;
			}
		}

		/// <summary>
		/// Rebuilds the grid for the current tab: it reactivates every slot, queries the inventory,
		/// sizes the slot array to the result count (at least 9), and fills slot i with result i.
		/// </summary>
		public void Refresh()
		{
			for (int i = 0; i < mSlotList.Length; ++i)
			{
				mSlotList[i].Object.SetActive(true);
				
			}

			InventoryIterator[] results;
			// The tab whose id equals EVENT_SELL lists the key inventory; every other tab filters
			// the main inventory by the item type from TAB_TYPE.
			if (mCurrentTab == EVENT_SELL)
			{
				results = mInventoryManager.FindAll(InventoryType.KEY);
				UpdateSize(results.Length);
			}
			else
			{
				ItemType type = TAB_TYPE[mCurrentTab];
				results = mInventoryManager.FindAll(InventoryType.MAIN, (item) => item.Type == type);
				UpdateSize(results.Length);
			}
			mSlotManager.Deselect();
			for (int i = 0; i < results.Length; ++i)
			{
				mSlotList[i].SetItem(results[i].Item);
			}

			// The scroll buttons are only usable when there are more items than the 9 minimum
			// slots. With fewer items, slots from the result count up to 8 are cleared; for
			// example, 4 results leave slots 4 to 8 empty.
			if (results.Length > 9)
			{
				mUpButton.interactable = true;
				mDownButton.interactable = true;
			}
			else
			{
				
				for (int i = results.Length; i < 9; ++i)
				{
					mSlotList[i].ResetItem();
				}

				mUpButton.interactable = false;
				mDownButton.interactable = false;
			}

			// The iterators are stored only after the slots are filled, so GetIndex and
			// GetInventoryIterator follow this newest result.
			mIterator = results;

			if (mNewItem != null)
			{
				AutoSelectSlot();
			}
		}

		/// <summary>
		/// The second argument is the inventory type and the third is the added item. If the
		/// current tab already lists the item, Refresh selects it through mNewItem; otherwise the
		/// panel switches to the item's tab.
		/// </summary>
		private void OnAddItem(int evt, object[] arguments)
		{
			InventoryType type = (InventoryType)arguments[0];
			ItemInventory item = (ItemInventory)arguments[2];

			mNewItem = item;
			if (!UpdateItem(type, item))
			{
				AutoSelectTap(type, item);
			}
		}

		/// <summary>
		/// Deletions with a null item are ignored; other deletions refresh the grid only when the
		/// current tab shows that inventory.
		/// </summary>
		private void OnDeleteItem(int evt, object[] arguments)
		{
			InventoryType type = (InventoryType)arguments[0];
			ItemInventory item = (ItemInventory)arguments[2];
			if (item == null)
			{
				return;
			}
			UpdateItem(type, item);
		}

		/// <summary>
		/// Refreshes the grid and returns true only when the changed item belongs to the visible
		/// tab, meaning key inventory on the key tab, or main inventory whose type matches the
		/// tab's TAB_TYPE entry.
		/// </summary>
		private bool UpdateItem(InventoryType type, ItemInventory item)
		{
			if (mCurrentTab == -1)
			{
				return false;
			}
			if ((type == InventoryType.KEY && mCurrentTab == EVENT_SELL) || (type == InventoryType.MAIN && mCurrentTab != EVENT_SELL && item.Type == TAB_TYPE[mCurrentTab]))
			{
				Refresh();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Records the new capacity for the inventory type. A key-inventory change is ignored
		/// unless the key tab is visible; otherwise the grid is reduced toward the 9-slot minimum
		/// and refilled by Refresh.
		/// </summary>
		private void OnUpdateSize(int evt, object[] arguments)
		{
			InventoryType type = (InventoryType)arguments[0];
			int size = mSlotSize[(int)type] = (int)arguments[1];

			if (type == InventoryType.KEY && mCurrentTab != EVENT_SELL)
			{
				return;
			}
			UpdateSize(9);
			Refresh();
		}

		/// <summary>
		/// Grows or shrinks mSlotList to size, never below 9. Growth resizes the array before
		/// creating slots, because AddInventorySlot writes into mSlotList at each new index.
		/// Shrinking destroys the extra slots before the array is cut. For example, going from 9
		/// slots to 14 creates slots 9 to 13.
		/// </summary>
		private void UpdateSize(int size)
		{
			if (size < 9)
			{
				size = 9;
			}

			if (mSlotList.Length < size)
			{
				int from = mSlotList.Length;
				Array.Resize(ref mSlotList, size);
				for (int i = from; i < size; ++i)
				{
					AddInventorySlot(new InventorySlot(i));
				}
			}
			else if (mSlotList.Length > size)
			{
				for (int i = size; i < mSlotList.Length; ++i)
				{
					RemoveInventorySlot(i);
				}
				Array.Resize(ref mSlotList, size);
			}
		}

		/// <summary>
		/// When the equipment board is open, a drop onto the board's current slot by a non-empty
		/// inventory slot requests equipping that inventory index, and a drop onto any other board
		/// slot requests unequipping that slot. A drop on no equipment slot, or on the right-hand
		/// slot, returns before the drop event is dispatched.
		/// </summary>
		private void OnDropItem(int evt, object[] arguments)
		{
			InventorySlot slot = (InventorySlot)arguments[0];
			GameObject dropTo = (GameObject)arguments[1];

			if (mEquipBoardPanel.IsShow())
			{
				EquipmentSlot equipmentSlot = mEquipBoardPanel.GetEquipmentSlot(dropTo);

				if (equipmentSlot == null)
				{
					return;
				}

				if (equipmentSlot.Type == PlayerEquipmentType.HAND_RIGHT)
				{
					return;
				}

				if (equipmentSlot == mEquipBoardPanel.CurrentEquipmentSlot() && slot.ItemId > 0)
				{
					cPacket.Equip(mIterator[slot.Index].Index);
				}
				else
				{
					cPacket.UnEquip(equipmentSlot.Type);
				}
			}


			Dispatch(EVENT_INVENTORY_DROP, new object[] { slot, dropTo });
		}

		/// <summary>
		/// Empty slots (ItemId 0) ignore double taps; otherwise EVENT_EQUIP is sent first when the
		/// equipment board is open, and EVENT_DOUBLE_TAP is always sent.
		/// </summary>
		private void OnDoubleTap(int evt, object[] arguments)
		{
			InventorySlot slot = (InventorySlot)arguments[0];

			if (slot.ItemId == 0)
			{
				return;
			}

			if (mEquipBoardPanel.IsShow())
			{
				Dispatch(EVENT_EQUIP, new object[] { slot });
			}


			Dispatch(EVENT_DOUBLE_TAP, new object[] { slot });
		}

		/// <summary>
		/// A negative id returns early without changing mCurrentSlot.
		/// </summary>
		private void OnSelectSlot(int id)
		{
			if (id < 0)
			{
				return;
			}

			InventorySlot slot = mSlotList[id];


			InventoryIterator iterator = GetInventoryIterator(slot.Index);
			int index = 0;
			if (iterator != null)
			{
				index = iterator.Index;
			}
			// Switches off the equipment board's selected slot so that only one side shows a
			// selection.
			if (mEquipBoardPanel.IsShow())
			{
				EquipmentSlot equipment = mEquipBoardPanel.CurrentEquipmentSlot();
				if (equipment != null && equipment.Toggle.isOn)
				{
					equipment.Toggle.isOn = false;
				}
			}
			// The cast maps the key tab to inventory type value 1 and every other tab to value 0,
			// matching the split in Refresh.
			InventoryType inventoryType = (InventoryType)(mCurrentTab == EVENT_SELL ? 1 : 0);
			this.GetPanel<DescriptionPanel>().ShowInventoryDetail(slot.ItemId > 0, inventoryType, GetIndex(slot));

			if (slot.ItemId == 0) {
				mCurrentSlot = slot;
				return;
			}

			// The first selection of an inventory position for this character clears its
			// notification. A config entry keyed by character id and inventory index records that
			// it was seen, the tab's badge count is lowered by one, and the config is saved at
			// once.
			Status st = this.GetScene<MapScene>().GetPlayerStatus();
			string key = st.CharId+"_inventory_" + index;
			if (Service.SystemResource.Instance.HasConfig(key) == false) {
				InventoryManager manager = this.GetScene<MapScene>().GetInventoryManager();
				ItemInventory itemInv = manager.GetItem(inventoryType, index);

				this.GetPanel<InventoryPanel>().UpdateNumberCount (inventoryType, itemInv.Type,-1);

				Service.SystemResource.Instance.SetConfig(st.CharId+"_inventory_" + index, slot.ItemId);
				Service.SystemResource.Instance.SaveConfig();
				slot.SetOnoffNotification (false);
				itemInv.select = true;
			}

			mCurrentSlot = slot;
		}

		private void OnDeselectSlot(int id)
		{
			mCurrentSlot = null;
		}

		public InventorySlot CurrentInventorySlot()
		{
			return mCurrentSlot;
		}

		/// <summary>
		/// Switches to the tab that matches a main-inventory item's type, and does nothing while
		/// the panel is hidden. Key-inventory items and types without a case here leave the tab
		/// unchanged.
		/// </summary>
		public void AutoSelectTap(InventoryType type, ItemInventory item)
		{
			if (!IsShow())
			{
				return;
			}

			if (type == InventoryType.MAIN)
			{
				switch (item.Type)
				{
					case ItemType.USABLE: mUsableToggle.isOn = true; break;
					case ItemType.MATERIAL: mMaterialToggle.isOn = true; break;
					case ItemType.WEAPON: mWeaponToggle.isOn = true; break;
					case ItemType.ARMOR: mArmorToggle.isOn = true; break;
					case ItemType.SPECIAL: mSpecialToggle.isOn = true; break;
					case ItemType.FURNITURE: mFurnitureToggle.isOn = true; break;
					case ItemType.PLAN: mPlanToggle.isOn = true; break;
					case ItemType.HOUSE: mHouseToggle.isOn = true; break;
					case ItemType.GARDEN: mGardenToggle.isOn = true; break;
					case ItemType.PET: mPetToggle.isOn = true; break;
					case ItemType.PET_ITEM: mPetItemToggle.isOn = true; break;
				}
			}
		}

		/// <summary>
		/// Selects the slot that holds the new item and scrolls to its row of three. For example,
		/// slot 7 of 15 gives 7/3 = 2 and 15/3 = 5 with integer division, so the value is 1 - 2/5 =
		/// 0.6. mNewItem is cleared even when the panel is hidden or no slot matches.
		/// </summary>
		private void AutoSelectSlot()
		{
			if (IsShow())
			{
				InventorySlot slot = mSlotList.FirstOrDefault(item => item.Item == mNewItem);

				if (slot != null)
				{
					slot.GetToggle().isOn = true;
					mScrollbar.value = 1.0f - ((float)(slot.Index / 3) / (float)(mSlotList.Length / 3));
				}
			}
			mNewItem = null;
		}

		/// <summary>
		/// Computes the row offset that brings tabId to the left edge: each visible tab with a
		/// lower id shifts it by -50. For example, with the usable and material tabs visible, the
		/// weapon tab gives -100.
		/// </summary>
		private void MoveToTab(int tabId)
		{
			if (!IsShow())
			{
				return;
			}

			int width = 0;
			if (tabId > (int)TAB.POTION && mUsableToggle.gameObject.activeSelf)
			{
				width -= 50;
			}
			if (tabId > (int)TAB.MATERIAL && mMaterialToggle.gameObject.activeSelf)
			{
				width -= 50;
			}
			if (tabId > (int)TAB.WEAPON && mWeaponToggle.gameObject.activeSelf)
			{
				width -= 50;
			}
			if (tabId > (int)TAB.ARMOR && mArmorToggle.gameObject.activeSelf)
			{
				width -= 50;
			}
			if (tabId > (int)TAB.SPECIAL && mSpecialToggle.gameObject.activeSelf)
			{
				width -= 50;
			}
			if (tabId > (int)TAB.FURNITURE && mFurnitureToggle.gameObject.activeSelf)
			{
				width -= 50;
			}
			if (tabId > (int)TAB.PLAN && mPlanToggle.gameObject.activeSelf)
			{
				width -= 50;
			}
			if (tabId > (int)TAB.HOUSE && mHouseToggle.gameObject.activeSelf)
			{
				width -= 50;
			}
			if (tabId > (int)TAB.GARDEN && mGardenToggle.gameObject.activeSelf)
			{
				width -= 50;
			}
			if (tabId > (int)TAB.PET && mPetToggle.gameObject.activeSelf)
			{
				width -= 50;
			}
			if (tabId > (int)TAB.PET_ITEM && mPetItemToggle.gameObject.activeSelf)
			{
				width -= 50;
			}

			mFinalPosition.x = width;
			// No animation runs when the row is already at the target.
			if (mTapListContainer.anchoredPosition == mFinalPosition)
			{
				return;
			}

			// Each request adds another 500 to the budget. While a coroutine is running it is not
			// restarted, and the running loop reads the new target and the larger budget.
			mRunTime += MAX_MOVE_TIME;

			if (!mIsRun)
			{
				StartCoroutine(OnMove());
			}
		}

		/// <summary>
		/// Moves the target one tab width (50) toward zero, then selects the tab under the new
		/// offset once the slide ends.
		/// </summary>
		private void OnMoveLeft()
		{
			if (mFinalPosition.x < 0.0f)
			{
				mFinalPosition.x += 50.0f;
				mRunTime += MAX_MOVE_TIME;
				if (!mIsRun)
				{
					StartCoroutine(OnMove(() => SelectTapFromPosition(mFinalPosition)));
				}
			}
		}

		/// <summary>
		/// Moves the target one tab width to the left, stopping once the offset reaches the
		/// container width minus 150.
		/// </summary>
		private void OnMoveRight()
		{
			if (mFinalPosition.x > -(mTapListContainer.rect.width - 150.0f))
			{
				mFinalPosition.x -= 50.0f;
				mRunTime += MAX_MOVE_TIME;
				if (!mIsRun)
				{
					StartCoroutine(OnMove(() => SelectTapFromPosition(mFinalPosition)));
				}
			}
		}

		/// <summary>
		/// Clamps the released offset to the range from 0 down to minus (width - 150), then snaps
		/// it to a multiple of 50 with halves above 25 rounding outward. For example, -130 has a
		/// remainder of 30, so it snaps to -150, while -120 snaps to -100.
		/// </summary>
		private void OnDragEnd(ScrollRectComponent arg1, PointerEventData arg2)
		{
			Vector2 position = mTapListContainer.anchoredPosition;

			if (position.x > 0)
			{
				position.x = 0.0f;
				mFinalPosition.x = 0.0f;
			}
			else if (position.x < -(mTapListContainer.rect.width - 150.0f))
			{
				float maxPosition = -(mTapListContainer.rect.width - 150.0f);
				position.x = maxPosition;
				mFinalPosition.x = maxPosition;
			}

			if (-position.x % 50 > 0)
			{
				int check = (int)position.x / -50;
				if (-position.x % 50 > 25)
				{
					mFinalPosition.x = (check + 1) * -50;
				}
				else
				{
					mFinalPosition.x = check * -50;
				}
			}

			mRunTime += MAX_MOVE_TIME;

			if (!mIsRun)
			{
				StartCoroutine(OnMove(() => SelectTapFromPosition(mFinalPosition)));
			}
		}

		/// <summary>
		/// Eases the row toward mFinalPosition, using time divided by mRunTime as the lerp factor,
		/// with steps of 10 every 0.01 seconds. It stops when the row is within 1 unit of the
		/// target or the budget is spent, then snaps to the exact target, resets the shared state,
		/// updates the arrows and runs the callback.
		/// </summary>
		private IEnumerator OnMove(Action callback = null)
		{
			mIsRun = true;
			float time = 0.0f;
			while (mTapListContainer.anchoredPosition != mFinalPosition && time < mRunTime)
			{
				mTapListContainer.anchoredPosition = Vector2.Lerp(mTapListContainer.anchoredPosition, mFinalPosition, time / mRunTime);

				time += 10;
				if (Vector3.Distance(mTapListContainer.anchoredPosition, mFinalPosition) < 1.0f)
				{
					break;
				}
				yield return new WaitForSeconds(0.01f);
			}
			mTapListContainer.anchoredPosition = mFinalPosition;
			mRunTime = 0;
			mIsRun = false;
			CheckHideButton();
			if (callback != null)
			{
				callback();
			}
			yield return null;
		}

		/// <summary>
		/// Turns an offset into a count of tab widths, rounding above 25 units, then walks the tabs
		/// in display order. Each visible tab uses up one step until the count reaches zero, and
		/// hidden tabs are skipped. For example, -100 with the usable tab hidden passes material
		/// and weapon and opens armor, if visible.
		/// </summary>
		private void SelectTapFromPosition(Vector3 pos)
		{
			int index = 0;
			index = (int)pos.x / -50;
			if (-pos.x % 50 > 25)
			{
				index += 1;
			}

			if (index > 0 && mUsableToggle.gameObject.activeSelf)
			{
				--index;
			}
			else if (index == 0 && mUsableToggle.gameObject.activeSelf)
			{
				if (mCurrentTab != (int)TAB.POTION)
				{
					mTabManager.Open((int)TAB.POTION);
				}
				return;
			}

			if (index > 0 && mMaterialToggle.gameObject.activeSelf)
			{
				--index;
			}
			else if (index == 0 && mMaterialToggle.gameObject.activeSelf)
			{
				if (mCurrentTab != (int)TAB.MATERIAL)
				{
					mTabManager.Open((int)TAB.MATERIAL);
				}
				return;
			}

			if (index > 0 && mWeaponToggle.gameObject.activeSelf)
			{
				--index;
			}
			else if (index == 0 && mWeaponToggle.gameObject.activeSelf)
			{
				if (mCurrentTab != (int)TAB.WEAPON)
				{
					mTabManager.Open((int)TAB.WEAPON);
				}
				return;
			}

			if (index > 0 && mArmorToggle.gameObject.activeSelf)
			{
				--index;
			}
			else if (index == 0 && mArmorToggle.gameObject.activeSelf)
			{
				if (mCurrentTab != (int)TAB.ARMOR)
				{
					mTabManager.Open((int)TAB.ARMOR);
				}
				return;
			}

			if (index > 0 && mSpecialToggle.gameObject.activeSelf)
			{
				--index;
			}
			else if (index == 0 && mSpecialToggle.gameObject.activeSelf)
			{
				if (mCurrentTab != (int)TAB.SPECIAL)
				{
					mTabManager.Open((int)TAB.SPECIAL);
				}
				return;
			}

			if (index > 0 && mFurnitureToggle.gameObject.activeSelf)
			{
				--index;
			}
			else if (index == 0 && mFurnitureToggle.gameObject.activeSelf)
			{
				if (mCurrentTab != (int)TAB.FURNITURE)
				{
					mTabManager.Open((int)TAB.FURNITURE);
				}
				return;
			}

			if (index > 0 && mPlanToggle.gameObject.activeSelf)
			{
				--index;
			}
			else if (index == 0 && mPlanToggle.gameObject.activeSelf)
			{
				if (mCurrentTab != (int)TAB.PLAN)
				{
					mTabManager.Open((int)TAB.PLAN);
				}
				return;
			}

			if (index > 0 && mHouseToggle.gameObject.activeSelf)
			{
				--index;
			}
			else if (index == 0 && mHouseToggle.gameObject.activeSelf)
			{
				if (mCurrentTab != (int)TAB.HOUSE)
				{
					mTabManager.Open((int)TAB.HOUSE);
				}
				return;
			}

			if (index > 0 && mGardenToggle.gameObject.activeSelf)
			{
				--index;
			}
			else if (index == 0 && mGardenToggle.gameObject.activeSelf)
			{
				if (mCurrentTab != (int)TAB.GARDEN)
				{
					mTabManager.Open((int)TAB.GARDEN);
				}
				return;
			}

			if (index > 0 && mPetToggle.gameObject.activeSelf)
			{
				--index;
			}
			else if (index == 0 && mPetToggle.gameObject.activeSelf)
			{
				if (mCurrentTab != (int)TAB.PET)
				{
					mTabManager.Open((int)TAB.PET);
				}
				return;
			}

			if (index > 0 && mPetItemToggle.gameObject.activeSelf)
			{
				--index;
			}
			else if (index == 0 && mPetItemToggle.gameObject.activeSelf)
			{
				if (mCurrentTab != (int)TAB.PET_ITEM)
				{
					mTabManager.Open((int)TAB.PET_ITEM);
				}
				return;
			}

			if (index > 0 && mKeyToggle.gameObject.activeSelf)
			{
				--index;
			}
			else if (index == 0 && mKeyToggle.gameObject.activeSelf)
			{
				// The key tab is opened through the EVENT_SELL id, which Refresh treats as the key
				// inventory.
				if (mCurrentTab != EVENT_SELL)
				{
					mTabManager.Open(EVENT_SELL);
				}
				return;
			}
		}

		/// <summary>
		/// Hides the left arrow at the start offset (0) and the right arrow at the far limit, and
		/// shows both in between.
		/// </summary>
		private void CheckHideButton()
		{
			if (mFinalPosition.x >= 0.0f)
			{
				mLeftButton.gameObject.SetActive(false);
				mRightButton.gameObject.SetActive(true);
			}
			else if (mFinalPosition.x <= -(mTapListContainer.rect.width - 150.0f))
			{
				mLeftButton.gameObject.SetActive(true);
				mRightButton.gameObject.SetActive(false);
			}
			else
			{
				mLeftButton.gameObject.SetActive(true);
				mRightButton.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Asks for confirmation and then requests deletion of the selected item, using its real
		/// inventory index. Stacks larger than 1 first open an amount picker, and the amount chosen
		/// there is sent after a second confirmation.
		/// </summary>
		private void OnDropButton()
		{
			if (mCurrentSlot == null || mCurrentSlot.ItemId == 0)
			{
				return;
			}
			InventoryIterator iterator = GetInventoryIterator(mCurrentSlot.Index);
			int index = 0;
			if (iterator != null)
			{
				index = iterator.Index;
			}

			InventoryType mInvType = (InventoryType)(mCurrentTab == EVENT_SELL ? 1 : 0);
			int mAmount = 1;
			string name = String.Empty;
			// The callback fills name, and each message string reads name at the moment its dialog
			// is built.
			ItemResource.Instance.LoadItemAsync(mCurrentSlot.ItemId, (i) => name = i.Name);


			if (mCurrentSlot.ItemAmount > 1)
			{
				AlertDropItemPanel.AlertShow(2, "ยืนยันรายการ", "จำนวนไอเทมที่ต้องการทิ้ง", mCurrentSlot.ItemAmount, (pevt, pargs) =>
				{
					mAmount = AlertDropItemPanel.Amount;
					AlertDropItemPanel.AlertDropItemHide();
					// The second callback argument is the dialog's confirm flag; when it is false,
					// the flow stops without sending a delete request.
					if (!((bool)pargs[1]))
					{
						return;
					}
					AlertPanel.AlertShow(2, "ยืนยันรายการ", "คุณต้องการทิ้งไอเทม [" + name + "] จำนวน [" + mAmount + "] ใช่หรือไม่", (pevt0, pargs0) =>
					{
						AlertPanel.AlertHide();
						if (!((bool)pargs0[1]))
						{
							return;
						}
						cPacket.InventoryDeleteItem(mInvType, index, mAmount);

					}, true, 3, false);
				}, true, 3, false);
			}
			else
			{
					// A single item skips the amount step, so mAmount stays 1.
					AlertPanel.AlertShow(2, "ยืนยันรายการ", "คุณต้องการทิ้งไอเทม [" + name + "] ใช่หรือไม่", (pevt1, pargs1) =>
					{
						AlertPanel.AlertHide();
						if (!((bool)pargs1[1]))
						{
							return;
						}
						cPacket.InventoryDeleteItem(mInvType, index, mAmount);
					}, true, 3, false);
				
			}

		}
	}
}
