/*
 * Drives a livestock farm screen with six drop slots (two for feed, four for either mammals or
 * poultry) and five hidden product icons. Init allocates the slot array and wires the confirm and
 * collect buttons. Run fills the slots from the LiveStockExtention equipment list and binds each
 * slot's item id to its equipment entry. Items dragged from the inventory panel book a slot in
 * OnDropItem. Confirming opens a LiveStockConfirmSlot whose check event validates the feed range,
 * then the stable range, collecting passing slots in mSlotToSever; its cancel event destroys the
 * dialog and empties that list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using BaseGame;
using Libraries;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.UI.Inventory;
using Game.GameBundle.Network;
using Game.CasualBundle.DataModel.LiveStock;
using Game.CasualBundle.DataModel.LiveStock.Monster;
using Game.CasualBundle.SystemExtension;
using Service;



namespace Game.CasualBundle.UI.LiveStock
{
	public class LiveStockPanel : BaseUIPanel
	{
		[UIPath("Food/Container")]
		Transform mTFFood;

		[UIPath("Stables/Container")]
		Transform mTFStables;

		[UIPath("Product/Container")]
		Transform mTFProduct;
		[UIPath("ConfirmButton")]
		Button mConfirm;
		[UIPath("CancleButton")]
		Button mCancle;
		[UIPath("CancleButton")]
		Button mCollectProduct;
		/// <summary>
		/// Icon and amount labels of ProductSlot0 to ProductSlot4; both arrays use the same index
		/// for the same product slot.
		/// </summary>
		Image[] mImageItem;
		Text[] mItemCount;
		public int mFarmID{
			set {istanceFarm = value;}
			get {return istanceFarm;}
		}

		PacketBinder mPacketBinder;
		DataBindingBinder mEquipBinder;

		/// <summary>
		/// Six slots indexed by position: 0-1 feed, 2-5 mammal or poultry; the position is also the
		/// slot's Id and its key in mSlotManager.
		/// </summary>
		ItemtypeSlot[] mSlotList;
		ToggleManager mSlotManager;

		ItemtypeSlot mCurrentEquip;

		private int mCurrentDetailId;
		public override void Create()
		{
			mIndexReward = 0;
			mImageItem = new Image[5];
			mItemCount = new Text[5];
			for (int i = 0; i < mImageItem.Length; i++)
			{
				mImageItem[i] = mObject.transform.Find("Product/Container/ProductSlot" + i .ToString()+ "/ItemIcon").GetComponent<Image>();
				mImageItem[i].enabled = false;
			}
			for (int i = 0; i < mImageItem.Length; i++)
			{
				mItemCount[i] = mObject.transform.Find("Product/Container/ProductSlot" + i .ToString()+ "/ItemAmount").GetComponent<Text>();
				mItemCount[i].enabled = false;
			}
			mSlotManager = new ToggleManager(true);
			mEquipBinder = new DataBindingBinder();
		}
		public override void Init(params object[] arguments)
		{
			mSlotList = new ItemtypeSlot[6];
			mSlotToSever = new List<ItemtypeSlot>();

			mConfirm.onClick.AddListener(OnConfirm);

			mCollectProduct.onClick.AddListener(OnCollectProduct);
		}
		public override void Run()
		{
			var mEquipSlot = GetExtension<LiveStockExtention>().GetEquipment();

			// Slots 0 and 1 hold feed; mEquipSlot needs at least six entries because the stable
			// loop reads indices 2 to 5.
			for (int i = 0, slotFeed = 2; i < slotFeed; i++)
			{
				var slotFood = new ItemtypeSlot(ItemType.PET, LiveStockType.FEED);

				// Copied into a per-iteration local so the binding lambda captures this entry; a
				// lambda reading mEquipSlot[i] would see the single loop variable i at its final
				// value.
				var slotEquip = mEquipSlot[i];

				slotFood.Equip = mEquipSlot[i].Equip;
				// An unequipped entry starts at item 0 with no booking; an equipped entry shows
				// its id and is marked booked.
				slotFood.ItemId = slotFood.Equip ? mEquipSlot[i].Id : 0;
				slotFood.Booking = slotFood.Equip ? true : false;

				slotFood.Object.transform.SetParent(mTFFood);
				mEquipBinder.Add(() => slotEquip.Id, () => slotFood.ItemId,DataBindingFlag.ONE);
				AddEquipmentSlot(slotFood, i);
			}
			var mInventory = GetPanel<LiveStockInventoryPanel>();
			for (int i = 2, slotStable = 6; i < slotStable; i++)
			{
				// The inventory panel's mode decides whether all four stable slots take mammals or
				// poultry in a given Run.
				if (mInventory.mModeSelect == mMiniInvPanel.MAMMAL_MODE)
				{
					var slotStables = new ItemtypeSlot(ItemType.PET, LiveStockType.MAMMAL);
					var slotEquip = mEquipSlot[i];
					slotStables.Equip = mEquipSlot[i].Equip;
					slotStables.ItemId = slotStables.Equip ? mEquipSlot[i].Id : 0;
					slotStables.Booking = slotStables.Equip ? true : false;
					slotStables.Object.transform.SetParent(mTFStables);
					mEquipBinder.Add(() => slotEquip.Id, () => slotStables.ItemId,DataBindingFlag.ONE);
					AddEquipmentSlot(slotStables, i);
				}
				else
				{
					var slotPoultry = new ItemtypeSlot(ItemType.PET, LiveStockType.POULTRY);
					var slotEquip = mEquipSlot[i];
					slotPoultry.Equip = mEquipSlot[i].Equip;
					slotPoultry.ItemId = slotPoultry.Equip ? mEquipSlot[i].Id : 0;
					slotPoultry.Booking = slotPoultry.Equip ? true : false;
					slotPoultry.Object.transform.SetParent(mTFStables);
					mEquipBinder.Add(() => slotEquip.Id, () => slotPoultry.ItemId,DataBindingFlag.ONE);
					AddEquipmentSlot(slotPoultry, i);
				}
			}
		}

		void OnCreateMonStatus()
		{
			var mMonFarmStatus = GetExtension<LiveStockExtention>().GetMonStatus();
			for (int i = 0, length_i = mMonFarmStatus.Length; i < length_i; i++)
			{
				
				var monstatus = new MonStatus();

				var slotMonEquip = mMonFarmStatus[i];
				monstatus.Id = i; 
				monstatus.SetItem(mMonFarmStatus[i]);
				mEquipBinder.Add(() => slotMonEquip.ID, () => monstatus.Id, DataBindingFlag.ONE);
				mEquipBinder.Add(() => slotMonEquip.Name, () => monstatus.NameMon, DataBindingFlag.ONE);

			}

		}

		void OnSetProduct()
		{
		}





		/// <summary>
		/// Returns one slot to its empty state; -1 in InventorySlotID means no inventory slot is
		/// linked. Null input is ignored.
		/// </summary>
		public void OnResetSlot(ItemtypeSlot intype)
		{
			if (intype == null)
				return;
			if (intype.ItemId != 0)
			{
				intype.ItemId = 0;
			}
			intype.Booking = false;
			intype.InventorySlotID = -1;
		}
		/// <summary>
		/// Applies the same reset to all six slots, equipped ones included, with no null check, so
		/// Run must have filled every entry.
		/// </summary>
		void OnResetSlotAll()
		{
			for (int i = 0, length_i = mSlotList.Length; i < length_i; i++)
			{
				mSlotList[i].ItemId = 0;
				mSlotList[i].Booking = false;
				mSlotList[i].InventorySlotID = -1;
			}
		}

		void OnResetReward()
		{
			for (int i = 0, length_i = mImageItem.Length; i < length_i; i++)
			{
				mImageItem[i].enabled = false;
				mItemCount[i].enabled = false;
			}
		}

		/// <summary>
		/// Places the slot at its container's origin and subscribes OnDropItem, then uses index as
		/// the slot Id, the toggle key and the array position.
		/// </summary>
		private void AddEquipmentSlot(ItemtypeSlot slot, int index)
		{

			slot.Object.transform.localPosition = Vector3.zero;
			slot.AddListener((int)ItemtypeSlot.Event.ON_DROP_ITEM,OnDropItem);

			slot.Id = index;
			mSlotManager.Add(index, slot.Button);
			mSlotList[index] = slot;
		}

		/// <summary>
		/// arguments[0] is the target slot and arguments[1] the dragged object. The drop is ignored
		/// when the object is not an inventory slot, its index is -1, its subtype differs from the
		/// target's, or the target holds equipment; otherwise the target takes that inventory slot
		/// and item.
		/// </summary>
		void OnDropItem(int evt, params object[] arguments)
		{
			ItemtypeSlot bing = (ItemtypeSlot)arguments[0];
			var slot = mMiniInvPanel.GetInventorySlot((GameObject)arguments[1]);
			if (slot == null)
				return;
			var index = mMiniInvPanel.GetIndex(slot);

			if (index == -1)
				return;

			int sutype = mMiniInvPanel.GetSubtype(slot);
			if( sutype != (int)bing.SubType)
				return;
			
			if (bing.Equip)
				return;
				
			if(!bing.Booking)
				bing.Booking = true;
			bing.InventorySlotID = slot.Index;
			bing.ItemId = slot.ItemId;
			bing.SetAlpha(true);
		}

		void OnConfirm()
		{
			if (!IsShow() && mFarmConfirmSlot == null) return;

			Core.UnLockUI();
			mFarmConfirmSlot = new LiveStockConfirmSlot();

			mFarmConfirmSlot.AddListener((int)LiveStockConfirmSlot.Event.ON_CLICK_CHECK, OnCheck);
			mFarmConfirmSlot.AddListener((int)LiveStockConfirmSlot.Event.ON_CANCLE, OnFinnish);
		}

		/// <summary>
		/// Checks feed slots 0-1, then stable slots 2-5, appending passing slots to mSlotToSever,
		/// which only OnFinnish empties. If the feed range fails, OnResetSlotAll clears every
		/// booking, so the stable pass adds nothing.
		/// </summary>
		void OnCheck(int evt, params object[] arguments)
		{
			CheckAmout((itemslotType, send) =>
				{
					if(send)
					{mSlotToSever.Add(itemslotType);}
					else
					{
						OnResetSlotAll();
						var itemFound = mSlotToSever.FindAll(itemty => itemty.SubType == LiveStockType.FEED);
						for (int i = 0; i < itemFound.Count; i++)
						{
							mSlotToSever.Remove(itemFound[i]);
						}
					}
				}, 0 , 2);

			CheckAmout((itemslotType, send) =>
				{
					if(send)
					{mSlotToSever.Add(itemslotType);}
					else
					{
						OnResetSlotAll();
						var itemFound = mSlotToSever.FindAll(itemty => itemty.SubType == LiveStockType.MAMMAL || itemty.SubType == LiveStockType.POULTRY);
						for (int i = 0; i < itemFound.Count; i++)
						{
							mSlotToSever.Remove(itemFound[i]);
						}
					}
				}, 2, 6);

			if (mSlotToSever != null)
			{
				foreach (var bing in mSlotToSever)
				{
					UnityEngine.Debug.Log(bing.Id + "//" + bing.ItemId + bing.Equip);
				}
			}

		}
		/// <summary>
		/// For each booked, unequipped slot in [startIndex, endIndex), counts the slots in range
		/// with the same subtype and item id, itself included. Example: slots 0 and 1 both booked
		/// with item 7 give 2; an inventory amount of 1 gives 1 - 2 &lt; 0, so the callback gets
		/// (null, false) and the loop stops.
		/// </summary>
		private void CheckAmout(Action<ItemtypeSlot, bool> callback, int startIndex, int endIndex)
		{
			for (int k = startIndex; k < endIndex; k++)
			{
				mCurrentItemAmout = 0;
				if(mSlotList[k].Booking && !mSlotList[k].Equip)
				{
					for (int j = startIndex; j < endIndex; j++)
						{
							if(mSlotList[k].SubType == mSlotList[j].SubType && mSlotList[k].ItemId == mSlotList[j].ItemId)
							{
								mCurrentItemAmout ++;
							}
						}

					if(mCurrentItemAmout > 1)
					{
						int amout = mMiniInvPanel.GetItemAmout(mSlotList[k].InventorySlotID);
						if(amout - mCurrentItemAmout < 0)
						{
							callback.Invoke(null, false);
							break;
						}
						else
						{
							callback.Invoke(mSlotList[k], true);
						}
					}
					else
					{
						callback.Invoke(mSlotList[k], true);
					}
				}

			}
		}

		/// <summary>
		/// Destroys the dialog and empties the pending list so the next confirm starts from
		/// nothing.
		/// </summary>
		void OnFinnish(int evt, params object[] arguments)
		{
			mFarmConfirmSlot.Destroy();
			mFarmConfirmSlot = null;
			mSlotToSever.Clear();

		}

		void OnCollectProduct()
		{
			if (!IsShow() && mFarmConfirmSlot == null) return;
			
			Core.UnLockUI();
			mFarmConfirmSlot = new LiveStockConfirmSlot();
			
			mFarmConfirmSlot.AddListener((int)LiveStockConfirmSlot.Event.ON_CLICK_COLLECT_PRODUCT, (e, arg)=>{ });
			
			mFarmConfirmSlot.AddListener((int)LiveStockConfirmSlot.Event.ON_CANCLE, (e, arg)=>
				{
					mFarmConfirmSlot.Destroy();
					mFarmConfirmSlot = null;
				});
		}
		public ItemtypeSlot GetItemTypeSlot(GameObject obj)
		{
			if (mSlotList == null)
				return null;
			return mSlotList.FirstOrDefault(i => i.Object == obj);
		}
		LiveStockInventoryPanel mMiniInvPanel;
		LiveStockConfirmSlot mFarmConfirmSlot;
		private static LiveStockType[] SUB_TYPE = 
		{ 
			LiveStockType.MAMMAL, 
			LiveStockType.POULTRY, 
			LiveStockType.FEED
		};

		int istanceFarm;
		int mCurrentItemAmout;
		List<ItemtypeSlot> mSlotToSever;
		int mIndexReward;

		MonfarmStatus mStatus;
	}
}
