/*
 * Shows the materials needed to build one stage of a house and whether that stage can be built
 * now. A stage choice from the stage panel stores the selected and current stage numbers. The next
 * land-info packet then rebuilds the slot list from those numbers and the player's inventory.
 * Build clicks are forwarded as EVENT_BUILD, and toggling a slot opens that item's description.
 */
using System.Collections.Generic;
using BaseUI;
using Game.GameBundle.Controller;
using Game.GameBundle.Network;
using UnityEngine;
using UnityEngine.UI;
using Game.GameBundle.UI;
using Game.CasualBundle.DataModel.Building.House;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel;
using Game.GameBundle.Scene;
using System;
namespace Game.CasualBundle.UI.House
{
    public class HouseConstructionPanel : BaseUIPanel
    {
        public const int EVENT_BUILD = 11;

        public enum EventType
        {
            CLICK_TO_BUILD = EVENT_BUILD,
        }

        private PacketController cPacket;
        private PacketBinder mPacketBinder;

        [UIPath("BuildButton")]
        private Button mBuildButton;
        [UIPath("CantBuildButton")]
        private Button mCantBuildButton;
        [UIPath("CantBuildButton/Text")]
        private Text mButtonText;
        [UIPath("ItemList/Container")]
        private Transform mContainer;
        [UIPath("StageHeader/Text")]
        private Text mHeader;
        public string Header { set { mHeader.text = value; } }

        private Libraries.ToggleManager mSlotManager;
        private List<RequiredItemSlot> mSlotList;
        private int mCurrentStage;
        private int mSelectedStage;
        public override void Init(object[] arguments)
        {
            var packetEvent = cPacket.GetPacketEvent();
            mPacketBinder = cPacket.CreateBinder();
            // The handler is kept in mPacketBinder so Destroy can detach it with one Clear call.
            mPacketBinder.Add<Action<PacketLandInfo[]>>("LandObjectInfo", packetEvent.LandObjectInfo, OnLandObjectInfo);

            mBuildButton.onClick.AddListener(() =>
            {
                Dispatch(EVENT_BUILD);
            });

            mSlotList = new List<RequiredItemSlot>();

            mSlotManager = new Libraries.ToggleManager(true);
            mSlotManager.OnSelect += id =>
            {
                OnSelectSlot(id);
            };

            // OnLandObjectInfo reads the stage numbers stored here, so a stage must be selected
            // before its packet arrives or the default zeros are compared.
            GetPanel<HouseStagePanel>().AddListener(EVENT_BUILD, OnSelectStage);
        }

        private void OnSelectStage(int evt, object[] arguments)
        {
            // Index 0 is skipped: index 1 holds the selected stage and index 2 the stage currently
            // being built.
            var selectStage = (int)arguments[1];
            var currentStage = (int)arguments[2];
            mSelectedStage = selectStage;
            mCurrentStage = currentStage;
            mHeader.text = "ขั้นตอนที่ " + selectStage;
            // This is the only place the blocking button is hidden again. OnLandObjectInfo can
            // only show it.
            mCantBuildButton.gameObject.SetActive(selectStage != currentStage);
        }

        private void OnSelectSlot(int id)
        {
            // The toggle id passed here equals the slot's index in mSlotList, because both are
            // assigned from the same loop counter.
            GetPanel<DescriptionPanel>().ShowItemDescription(mSlotList[id].ItemId);
        }

        private void OnLandObjectInfo(PacketLandInfo[] info)
        {
            var inv = GetScene<MapScene>().GetInventoryManager();

            // Slots from the previous packet are destroyed so each packet fully replaces the list.
            foreach (var i in mSlotList)
            {
                UnityEngine.Object.DestroyImmediate(i.Object);
            }
            mSlotList.Clear();
            mSlotManager.Clear(false);

            for (int i = 0; i < info.Length; ++i)
            {
                RequiredItemSlot requiredItemSlot = new RequiredItemSlot(i, info[i].ItemId, info[i].Amount);
                requiredItemSlot.Object.transform.SetParent(mContainer);

                // One item id can sit in several inventory slots, so their amounts are summed. For
                // example, stacks of 3 and 4 give 7.
                var items = inv.FindAll(item => item.Id == info[i].ItemId);
                var amount = 0;
                foreach (var j in items)
                {
                    amount += j.Item.Amount;
                }
                // แสดงจำนวนวัตถุดิบที่มี
                if (mSelectedStage >= mCurrentStage)
                {
                    requiredItemSlot.SetAmount(amount);
                }
                // แต่หากเลือกสร้างของที่สร้างแล้ว ตีจำนวนเป็นเท่ากันทุกอย่างเพื่อขึ้นกรอบ
                else
                {
                    requiredItemSlot.SetCompleteAmount();
                }
                // Any single short item is enough to show the blocking button with the
                // not-enough-materials text.
                if (!requiredItemSlot.IsEnough)
                {
                    mCantBuildButton.gameObject.SetActive(true);
                    mButtonText.text = "วัตถุดิบไม่พอ";
                }
                mSlotManager.Add(i, requiredItemSlot.GetToggle());
                mSlotList.Add(requiredItemSlot);
            }

            // เปิดปุ่มหากอยู่นอกเหนือขั้นตอน
            // เพราะกลุ่มนี้มีความสำคัญน้อยกว่า วัตถุดิบไม่พอ จึงไม่ใส่ใน else if
            if (mSelectedStage > mCurrentStage)
            {
                mCantBuildButton.gameObject.SetActive(true);
                mButtonText.text = "สร้างไม่ได้";
            }
            else if (mSelectedStage < mCurrentStage)
            {
                mCantBuildButton.gameObject.SetActive(true);
                mButtonText.text = "สำเร็จ";
            }
        }
        public override void Destroy()
        {
            mSlotList.Clear();
            mSlotManager.Clear(false);
            mPacketBinder.Clear();
            base.Destroy();
        }
    }
}
