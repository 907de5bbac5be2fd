/*
 * Stacks up to eight short notices for item pick-ups, alerts and whispers at fixed anchor points.
 * Each entry point shows the panel, builds a NotificationSlot in the first free index, fills it
 * and slides it to MovePosition1, then pushes the older slots to MovePosition2 or MovePosition3.
 * The three entry points run the same placement steps and differ only in how the new slot is
 * filled. A slot's fade-out event calls back here, which destroys the slot and frees its index for
 * reuse. Main menu selection moves the panel to the front or back among its siblings.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using BaseUI;
using BaseGame;
using Service;
using Libraries;
using Game.GameBundle.Network;
using Game.GameBundle.Controller;


namespace Game.GameBundle.UI.Notification
{
    public class NotificationPanel : BaseUIPanel
    {
        public PacketController cPacket;
        private PacketBinder mPacketBinder;
		private const int ITEM_SLOT_SIZE = 8;
		[UIPath()]
		private Transform mTFPickUpItem;
        [UIPath("StartPosition")]
        private GameObject mStartPos;
        [UIPath("MovePosition1")]
        private GameObject mMovePos1;
		[UIPath("MovePosition2")]
		private GameObject mMovePos2;
		[UIPath("MovePosition3")]
		private GameObject mMovePos3;
        
        /// <summary>
        /// Index of the slot last sent to MovePosition2 as the leading older notice; -1 when there
        /// is none or when that slot has faded.
        /// </summary>
        private int mFirstIndex;
		private NotificationSlot[] mSlotList;

        public override void Create()
        {
			base.Create();
        }

        public override void Init(object[] arguments)
        {
            mFirstIndex = -1;
            PacketEvent Event = cPacket.GetPacketEvent();
            mPacketBinder = cPacket.CreateBinder();
            mPacketBinder.Add<System.Action<int>>("AnnounmentPickItem", Event.AnnounmentPickItem, OnAnnounmentPickItem);
			mSlotList = new NotificationSlot[ITEM_SLOT_SIZE];

            MainMenuPanel panel = this.GetPanel<MainMenuPanel>();
            panel.AddListener(MainMenuPanel.EVENT_SELECT_MAIN_MENU, OnSelectMainMenu);
            panel.AddListener(MainMenuPanel.EVENT_DESELECT_MAIN_MENU, OnDeSelectMainMenu);
        }

        public override void Destroy()
        {
            MainMenuPanel panel = this.GetPanel<MainMenuPanel>();
            panel.RemoveListener(MainMenuPanel.EVENT_SELECT_MAIN_MENU, OnSelectMainMenu);
            panel.RemoveListener(MainMenuPanel.EVENT_DESELECT_MAIN_MENU, OnDeSelectMainMenu);
            mPacketBinder.Clear();
            base.Destroy();
        }

        private void OnSelectMainMenu(int evt, object[] arguments)
        {
            // The last sibling draws over its UI siblings, keeping notices above the opened main
            // menu; the first sibling puts them behind again.
            Object.transform.SetAsLastSibling();
        }

        private void OnDeSelectMainMenu(int evt, object[] arguments)
        {
            Object.transform.SetAsFirstSibling();
        }

        public void OnAnnounmentPickItem(int itemId)
        {
            if (!IsShow())
                Show();
            int last = 0;
			// If all eight slots are taken, no slot is added and last stays 0, so slot 0 is also
			// left out of the move pass below.
			for(int i=0; i<ITEM_SLOT_SIZE; i++){
				if(mSlotList[i] != null) continue;
                AddItemPickUpSlot(new NotificationSlot(i));
                mSlotList[i].SetItem(itemId, mStartPos.transform.position);
				mSlotList[i].MoveIn(mMovePos1.transform.position);
				last = i;
                break;
			}

            bool move1 = true;
            bool move2 = false;
            // Trace: slot 0 holds a notice and slot 1 is added with mFirstIndex -1, so slot 0 goes
            // to MovePosition2 and becomes mFirstIndex. Adding slot 2 next sends slot 0, now
            // mFirstIndex, to MovePosition3 and slot 1 to MovePosition2.
            for (int i = 0; i < ITEM_SLOT_SIZE; i++)
            {
                if (mSlotList[i] == null || last == i) continue;
                if (move1 && mFirstIndex != i) {
                    mSlotList[i].MoveUp(mMovePos2.transform.position);
                    move1 = false;
                    mFirstIndex = i;
                }else if(!move2) {
                    move2 =true;
                    mSlotList[i].MoveUp(mMovePos3.transform.position);
                } else {
                    mSlotList[i].MoveUp(mMovePos2.transform.position);
                }
            }
        }

		public void NotificationAlert(string text)
		{
			if (!IsShow())
				Show();
			int last = 0;
			for(int i=0; i<ITEM_SLOT_SIZE; i++){
				if(mSlotList[i] != null) continue;
				AddItemPickUpSlot(new NotificationSlot(i));
                mSlotList[i].SetAlert(text, mStartPos.transform.position);
				mSlotList[i].MoveIn(mMovePos1.transform.position);
				last = i;
				break;
			}

			bool move1 = true;
			bool move2 = false;
			for (int i = 0; i < ITEM_SLOT_SIZE; i++)
			{
				if (mSlotList[i] == null || last == i) continue;
				if (move1 && mFirstIndex != i) {
					mSlotList[i].MoveUp(mMovePos2.transform.position);
					move1 = false;
					mFirstIndex = i;
				}else if(!move2) {
					move2 =true;
					mSlotList[i].MoveUp(mMovePos3.transform.position);
				} else {
					mSlotList[i].MoveUp(mMovePos2.transform.position);
				}
			}
		}


		public void NotificationWhisper(string name)
		{
			if (!IsShow())
				Show();
			int last = 0;
			for(int i=0; i<ITEM_SLOT_SIZE; i++){
				if(mSlotList[i] != null) continue;
				AddItemPickUpSlot(new NotificationSlot(i));
				mSlotList[i].SetWhisper(name, mStartPos.transform.position);
				mSlotList[i].MoveIn(mMovePos1.transform.position);
				last = i;
				break;
			}

			bool move1 = true;
			bool move2 = false;
			for (int i = 0; i < ITEM_SLOT_SIZE; i++)
			{
				if (mSlotList[i] == null || last == i) continue;
				if (move1 && mFirstIndex != i) {
					mSlotList[i].MoveUp(mMovePos2.transform.position);
					move1 = false;
					mFirstIndex = i;
				}else if(!move2) {
					move2 =true;
					mSlotList[i].MoveUp(mMovePos3.transform.position);
				} else {
					mSlotList[i].MoveUp(mMovePos2.transform.position);
				}
			}
		}

		public void AddItemPickUpSlot(NotificationSlot slot)
		{
			// The slot's index is its array position, so a new slot must come from a free index or
			// it replaces the slot stored there.
			slot.Object.transform.SetParent(mTFPickUpItem);
			slot.AddListener(NotificationSlot.EVENT_FADE_OUT_COMPLETE, onFadeOutComeplete);
			mSlotList[slot.Index] = slot;
		}

		public void RemoveItemPickUpSlot(int index)
		{
			mSlotList[index].Destroy();
			mSlotList[index] = null;
		}

        private void onFadeOutComeplete(int evt, object[] arguments)
        {
            // arguments[0] is the index the slot dispatched; clearing mFirstIndex stops the move
            // pass from treating a removed slot as the leader.
            int index = (int)arguments[0];
            if (mFirstIndex == index)
                mFirstIndex = -1;
			RemoveItemPickUpSlot(index);
        }
    }
}
