/*
 * Runs one player-to-player trade window: five own slots, five slots that mirror the other player,
 * a gold field for each side, ready toggles and a deal button. Items reach own slots through the
 * amount panel, after a drop or a double tap in the mini inventory, and leave by being dragged
 * back. Every change is sent with cPacket, and server packets bound in Init update the other side.
 * mTabs records how much of each inventory slot is offered, so UpdateMiniInventory can show the
 * reduced stock. Init runs before Show, and Show resets all state through Clear before displaying.
 */
using UnityEngine;
using BaseGame;
using Game.GameBundle.Controller;
using Game.GameBundle.Network;
using BaseUI;
using Game.GameBundle.DataModel.Item;
using UnityEngine.UI;
using Libraries;
using Service;
using Game.GameBundle.UI.Inventory;
using System.Collections.Generic;
using System.Linq;
using Game.OtherBundle.DataModel.Trade;
using Game.GameBundle.Scene;
using Game.GameBundle.UI;
using System;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;

namespace Game.OtherBundle.UI.Trade
{
    public class TradePanel : BaseUIPanel
    {
        private PacketController cPacket;
        private PacketBinder mPacketBinder;

        [UIPath("OtherPlayer/Name/Text")]
        UnityEngine.UI.Text mOtherPlayerName;

        [UIPath("MyPlayer/Name/Text")]
        UnityEngine.UI.Text mMyPlayerName;

        [UIPath("OtherPlayer/SlotList")]
        Transform mOtherPlayerSlotList;

        [UIPath("MyPlayer/SlotList")]
        Transform mMyPlayerSlotList;

        [UIPath("OtherPlayer/ReadyToggle")]
        Toggle mOtherPlayerReadyToggle;

        [UIPath("MyPlayer/ReadyToggle")]
        Toggle mMyPlayerReadyToggle;

        [UIPath("TradeState/BeforeReady")]
        Image mBeforeReadyButton;

        [UIPath("TradeState/Ready")]
        Button mReadyButton;

        [UIPath("TradeState/Wait")]
        Image mWaitButton;

        [UIPath("MyPlayer/Money/InputField")]
        InputField mGoldControl;

        [UIPath("OtherPlayer/Money/InputField")]
        InputField mOtherGoldControl;

        /// <summary>
        /// Number of trade slots on each side; InitSlot, mTradeSlots and the slot loops all use it.
        /// </summary>
        public const int SLOT_SIZE = 5;

        /// <summary>
        /// Event id for item-detail dispatches; InitSlot also listens for this id on own slots with
        /// OnDropItem.
        /// </summary>
        public const int EVENT_ITEM_DETAIL = 10;

        /// <summary>
        /// Main inventory size from the map scene's size event; it bounds the mini inventory loop
        /// and sets the column count of mTabs.
        /// </summary>
        int mSize;
        int mFirstSlot;
        ToggleManager mSlotManager;
        ToggleManager mOtherSlotManager;
        List<InventorySlot> mSlotList;
        List<InventorySlot> mOtherSlotList;
        /// <summary>
        /// One entry per own slot, null while that slot is empty; CheckLeftSlot, Deal and OnDragOut
        /// read it.
        /// </summary>
        TradeSlot[] mTradeSlots;
        /// <summary>
        /// Amount offered per tab index and inventory slot index: 12 rows and mSize columns,
        /// rebuilt in Clear.
        /// </summary>
        int[,] mTabs;
        Status mStatus;

        /// <summary>
        /// Placeholder slots added to the mini inventory for stacks that are fully offered;
        /// ClearDummySlot removes them.
        /// </summary>
        List<InventorySlot> mDummySlotList;
        public override void Init(object[] arguments)
        {

            PacketEvent packetEvent = cPacket.GetPacketEvent();

            // The binder routes server events for the other player's slots, confirmations and gold
            // to the handlers below.
            mPacketBinder = cPacket.CreateBinder();
            mPacketBinder.Add<Action<ItemInventory, int>>("TradeUpdateSlot", packetEvent.TradeUpdateSlot, OnUpdateOtherSlot);
            mPacketBinder.Add<Action<bool, bool>>("TradeConfirm", packetEvent.TradeConfirm, OnTradeConfirm);
            mPacketBinder.Add<Action<int>>("TradeUpdateGold", packetEvent.TradeUpdateGold, OnTradeUpdateGold);

            mSlotManager = new ToggleManager(true);
            mSlotManager.OnSelect += (int id) => OnSelectSlot(id);
            mSlotManager.OnDeselect += (int id) => OnDeselectSlot(id);

            mOtherSlotManager = new ToggleManager(true);
            mOtherSlotManager.OnSelect += (int id) => OnSelectOtherSlot(id);
            mOtherSlotManager.OnDeselect += (int id) => OnDeselectOtherSlot(id);

            mSlotList = new List<InventorySlot>();
            mOtherSlotList = new List<InventorySlot>();
            mDummySlotList = new List<InventorySlot>();
            mTradeSlots = new TradeSlot[SLOT_SIZE];


            // Only own slots get the drop listener; the other player's slots just display items.
            InitSlot(mSlotManager, mSlotList, mMyPlayerSlotList, true);
            InitSlot(mOtherSlotManager, mOtherSlotList, mOtherPlayerSlotList, false);

            GetPanel<TradeAmountPanel>().AddListener(TradeAmountPanel.EVENT_OK, OnDragIn);
            GetPanel<MiniInventoryPanel>().AddListener(MiniInventoryPanel.EVENT_SELECT_TAB, OnSelectMiniInventoryTab);
            GetPanel<MiniInventoryPanel>().AddListener(MiniInventoryPanel.EVENT_DOUBLE_TAP, OnDoubleTap);
            GetPanel<MiniInventoryPanel>().AddListener(MiniInventoryPanel.EVENT_INVENTORY_DROP, OnDragOut);
            GetScene<MapScene>().AddListener(MapScene.EVENT_INVENTORY_SIZE, UpdateSize);

            //ready process
            mMyPlayerReadyToggle.onValueChanged.AddListener(delegate (bool confirm)
            {
                // Sends the new state, refreshes the deal buttons and locks the gold field while
                // confirmed, so the offered gold cannot change after confirming.
                cPacket.TradeConfirm(confirm);
                CheckDeal();
                mGoldControl.interactable = !confirm;
            });

            mOtherPlayerReadyToggle.onValueChanged.AddListener(delegate (bool confirm)
            {
                CheckDeal();
            });

            // Pressing deal also locks the own ready toggle, so it cannot be withdrawn once the
            // deal request has gone out.
            mReadyButton.onClick.AddListener(() =>
            {
                mMyPlayerReadyToggle.interactable = false;
                Deal();
            });

            mGoldControl.onValueChanged.AddListener(delegate (string text)
            {
                // Keeps the field from being empty, and cuts any value above the player's gold in
                // mStatus down to that gold: with 500 gold, typing 900 leaves "500".
                if (text == string.Empty)
                    mGoldControl.text = "0";

                if (text != string.Empty)
                {
                    if (int.Parse(text) > mStatus.Gold)
                    {
                        mGoldControl.text = mStatus.Gold.ToString();
                    }
                }
            });



            // Gold is sent only when editing ends, not on every keystroke; empty text is sent as
            // 0.
            mGoldControl.onEndEdit.AddListener(delegate (string text)
            {
                //SAVE PACKET UPDATE
                cPacket.TradeUpdateGold(int.Parse(text == string.Empty ? "0" : text));

            });
        }


        private void OnTradeUpdateGold(int gold)
        {
            mOtherGoldControl.text = gold.ToString();
        }
        void Deal()
        {

            // Switches to the waiting state, then sends each filled slot's inventory index with
            // the amount shown in the matching own slot, plus the typed gold.
            mBeforeReadyButton.gameObject.SetActive(false);
            mReadyButton.gameObject.SetActive(false);
            mWaitButton.gameObject.SetActive(true);
            List<DealSlot> list = new List<DealSlot>();
            for (int i = 0; i < SLOT_SIZE; i++)
            {
                if (mTradeSlots[i] != null)
                    list.Add(new DealSlot(mTradeSlots[i].InventoryIndex, mSlotList[i].ItemAmount));
            }

            cPacket.TradeDeal(list, int.Parse(mGoldControl.text == string.Empty ? "0" : mGoldControl.text));

        }

        void CheckDeal()
        {
            // The deal button appears only when both toggles are on; any other combination shows
            // the before-ready image.
            if (mMyPlayerReadyToggle.isOn && mOtherPlayerReadyToggle.isOn)
            {
                mBeforeReadyButton.gameObject.SetActive(false);
                mReadyButton.gameObject.SetActive(true);
                mWaitButton.gameObject.SetActive(false);

            }
            else
            {
                mBeforeReadyButton.gameObject.SetActive(true);
                mReadyButton.gameObject.SetActive(false);
                mWaitButton.gameObject.SetActive(false);
            }
        }

        void OnTradeConfirm(bool isSelf, bool isConfirm)
        {

            // Setting isOn raises the toggle's onValueChanged when the value changes, so the
            // listeners in Init run CheckDeal; for the own toggle they also send TradeConfirm and
            // set the gold field.
            if (isSelf)
            {
                mMyPlayerReadyToggle.isOn = isConfirm;
            }
            else
            {
                mOtherPlayerReadyToggle.isOn = isConfirm;
            }
        }


        void OnUpdateOtherSlot(ItemInventory item, int index)
        {
            // An item id of 0 means the other player emptied that slot.
            if (item.Id == 0)
            {
                mOtherSlotList[index].ItemId = 0;
                return;
            }

            mOtherSlotList[index].SetItem(item);
        }

        void OnSelectMiniInventoryTab(int evt, object[] arguments)
        {

            // Tab events from the shared mini inventory are ignored while this panel is hidden.
            if (!IsShow())
                return;


            int index = (int)arguments[0];
            UpdateMiniInventory(index);
        }

        void UpdateMiniInventory(int index)
        {
            // Dummy slots from the last pass are removed and the panel is refreshed first, so
            // dummies do not pile up between passes.
            ClearDummySlot();
            MiniInventoryPanel invPanel = GetPanel<MiniInventoryPanel>();
            invPanel.Refresh();
            // Only the first mSize slots that hold a listed item are adjusted, mSize being the main
            // inventory size reported by the map scene; the tab has fewer slots than that.
            for (int i = 0; i < mSize && invPanel.GetInventoryIterator(i) != null; i++)
            {
                //get ram inventory
                InventorySlot slot = invPanel.GetInventorySlot(i);
                if (slot.ItemId == 0)
                    continue;

                //reduce inv
                slot.ItemAmount = slot.ItemAmount - mTabs[index, i];

                //hide
                slot.Object.SetActive(slot.ItemAmount == 0 ? false : true);

                // A stack that is fully offered, for example 5 of 5, is hidden, and a dummy slot
                // with index -i takes its place.
                if (slot.ItemAmount == 0)
                {
                    //add dummy
                    InventorySlot inv = new InventorySlot(i * -1);
                    mDummySlotList.Add(inv);
                    invPanel.AddDummyInventorySlot(inv);
                }
            }
        }

        void ClearDummySlot()
        {
            MiniInventoryPanel invPanel = GetPanel<MiniInventoryPanel>();
            mDummySlotList.ForEach((InventorySlot slot) =>
            {
                invPanel.RemoveDummyInventorySlot(slot);
            });
            mDummySlotList.Clear();
        }

        void UpdateSize(int evt, object[] arguments)
        {
            InventoryType type = (InventoryType)arguments[0];
            // Only the main inventory size is kept; other inventory types are ignored.
            if (type != InventoryType.MAIN)
                return;

            mSize = (int)arguments[1];
        }

        void OnDragIn(int evt, object[] arguments)
        {

            // Raised by the amount panel's OK, carrying the target own slot, the inventory slot
            // the item came from and the chosen amount.
            InventorySlot slot = (InventorySlot)arguments[0];
            InventorySlot selectedSlot = (InventorySlot)arguments[1];
            int amount = (int)arguments[2];

            int tabIndex = GetPanel<MiniInventoryPanel>().CurrentTab;
            // A target slot that already holds an item is left unchanged.
            if (slot.ItemId != 0)
                return;

            int relativeIndex = GetPanel<MiniInventoryPanel>().GetIndex(selectedSlot);
            // This record's InventoryIndex goes into the update and deal packets, and its Index
            // picks the mTabs column that OnDragOut reduces.
            mTradeSlots[slot.Index] = new TradeSlot(relativeIndex, tabIndex, selectedSlot.Index);

            slot.SetItem(selectedSlot.Item);
            slot.ItemAmount = amount;

            // For example, offering 3 from a stack of 10 adds 3 here, and UpdateMiniInventory then
            // shows 7.
            mTabs[tabIndex, selectedSlot.Index] += amount;

            //SENT UPDATE PACKET TO SERVER
            cPacket.TradeUpdateSlot(slot.Index, mTradeSlots[slot.Index].InventoryIndex, slot.ItemAmount);
            UpdateMiniInventory(tabIndex);
        }

        void OnDragOut(int evt, object[] arguments)
        {

            if (!IsShow())
                return;

            // Once own ready is on, items can no longer be taken out.
            if (mMyPlayerReadyToggle.isOn)
                return;

            // arguments[1] is the object dropped on the inventory; only own trade slots match it.
            GameObject selectedObject = (GameObject)arguments[1];
            InventorySlot slot = GetSlot(selectedObject);

            if (slot == null)
                return;

            if (slot.ItemId == 0)
                return;

            // Switches the mini inventory to the tab that holds this item, so CurrentTab below
            // names the row OnDragIn added to.
            GetPanel<MiniInventoryPanel>().AutoSelectTap(InventoryType.MAIN, slot.Item);
            int tabIndex = GetPanel<MiniInventoryPanel>().CurrentTab;
            mTabs[tabIndex, mTradeSlots[slot.Index].Index] -= slot.ItemAmount;

            // The slot is emptied and its record dropped, then index and amount 0 tell the server
            // that the slot is empty.
            slot.ResetItem();
            mTradeSlots[slot.Index] = null;

            //SENT UPDATE PACKET TO SERVER
            cPacket.TradeUpdateSlot(slot.Index, 0, 0);
            UpdateMiniInventory(tabIndex);
        }

        void OnSelectOtherSlot(int id)
        {
            // Deselecting the own grid keeps at most one slot selected across both grids; the bool
            // in the event tells which side the slot is on.
            mSlotManager.Deselect();

            var slot = mOtherSlotList[id];
            if (slot == null)
                return;

            if (slot.ItemId > 0)
            {
                Dispatch(EVENT_ITEM_DETAIL, new object[] { false, slot.Index });
            }

        }

        int CheckLeftSlot()
        {
            // Returns the first empty own slot index, or -1 when all five are in use.
            for (int i = 0; i < SLOT_SIZE; i++)
            {
                if (mTradeSlots[i] == null)
                    return i;
            }
            return -1;
        }
        void OnSelectSlot(int id)
        {
            mOtherSlotManager.Deselect();

            var slot = mSlotList[id];
            if (slot == null)
                return;

            if (slot.ItemId > 0)
            {
                Dispatch(EVENT_ITEM_DETAIL, new object[] { true, slot.Index });
            }
        }

        void OnDeselectOtherSlot(int id)
        {
            GetPanel<DescriptionPanel>().HideDescription();
        }

        void OnDeselectSlot(int id)
        {
            GetPanel<DescriptionPanel>().HideDescription();
        }

        void OnDropItem(int evt, object[] arguments)
        {

            // Own slots accept no drops once ready is on.
            if (mMyPlayerReadyToggle.isOn)
                return;

            InventorySlot slot = (InventorySlot)arguments[0];
            GameObject selectedObject = (GameObject)arguments[1];
            // The dragged object must be a non-empty mini inventory slot.
            InventorySlot selectedSlot = GetPanel<MiniInventoryPanel>().GetInventorySlot(selectedObject);

            if (selectedSlot == null)
                return;

            if (selectedSlot.ItemId == 0)
                return;


            // An occupied target slot shows an alert and keeps its item; otherwise the amount
            // panel opens and OnDragIn finishes the move.
            if (slot.ItemId > 0)
            {
                AlertPanel.AlertShow(2, "คำขอแลกเปลี่ยน", "ช่องไม่ว่าง", true, false);
                return;
            }

            GetPanel<TradeAmountPanel>().Show(slot, selectedSlot);
            return;
        }

        void OnDoubleTap(int evt, object[] arguments)
        {

            if (!IsShow())
                return;

            if (mMyPlayerReadyToggle.isOn)
                return;

            InventorySlot selectedSlot = (InventorySlot)arguments[0];
            // A double tap fills the first empty own slot; with every slot in use it does nothing.
            int emptyLeftSlot = CheckLeftSlot();

            if (emptyLeftSlot == -1)
                return;

            GetPanel<TradeAmountPanel>().Show(mSlotList[emptyLeftSlot], selectedSlot);
        }

        public InventorySlot GetSlot(GameObject obj)
        {
            return mSlotList.FirstOrDefault((InventorySlot i) => i.Object == obj);
        }

        public void Show(string name)
        {
            // The player's status is read on each open, so the gold cap uses the values at that
            // time.
            mFirstSlot = 0;

            mStatus = GetScene<MapScene>().GetPlayerStatus();

            mOtherPlayerName.text = name;
            mMyPlayerName.text = GetScene<MapScene>().GetPlayer().Info.Name;

            // Clear runs before Show so the panel opens empty.
            Clear();
            Show();

        }

        public void Clear()
        {
            ClearDummySlot();
            mGoldControl.interactable = true;
            mMyPlayerReadyToggle.interactable = true;
            mGoldControl.text = "0";
            mOtherGoldControl.text = "0";
            mOtherPlayerReadyToggle.isOn = false;
            mMyPlayerReadyToggle.isOn = false;

            mBeforeReadyButton.gameObject.SetActive(true);
            mReadyButton.gameObject.SetActive(false);
            mWaitButton.gameObject.SetActive(false);


            mSlotList.ForEach((InventorySlot slot) =>
            {
                slot.ResetItem();
            });

            mOtherSlotList.ForEach((InventorySlot slot) =>
            {
                slot.ResetItem();
            });

            mTradeSlots = new TradeSlot[SLOT_SIZE];
            // Sized from mSize as it stands at this call, so the main inventory size event must
            // arrive before it.
            mTabs = new int[12, mSize];

            GetPanel<MiniInventoryPanel>().Refresh();

            // Tabs the mini inventory offers while trading.
            TAB[] tabList = { TAB.POTION, TAB.MATERIAL, TAB.WEAPON, TAB.ARMOR, TAB.SPECIAL, TAB.FURNITURE, TAB.PLAN, TAB.HOUSE, TAB.GARDEN, TAB.PET, TAB.PET_ITEM };
            GetPanel<MiniInventoryPanel>().Show(tabList);


        }

        public void InitSlot(ToggleManager manager, List<InventorySlot> slots, Transform content, bool self)
        {

            // Toggle ids, list positions and slot indexes are equal, so id, mSlotList[id] and
            // mTradeSlots[id] all refer to the same slot.
            for (int i = 0; i < SLOT_SIZE; i++)
            {
                InventorySlot slot = new InventorySlot(i);
                slot.Object.transform.SetParent(content);
                manager.Add(i, slot.Object.GetComponent<Toggle>());
                slots.Add(slot);
                if (self)
                    slot.AddListener(EVENT_ITEM_DETAIL, OnDropItem);
            }

        }
    }
}
