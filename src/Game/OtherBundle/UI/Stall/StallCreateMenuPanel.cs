/*
 * Side menu for setting up a stall, with one toggle slot per StallCreateMenu value; choosing a
 * slot dispatches an event that asks the matching panel to open. InitMenu decides which slots are
 * visible, and Show and OnSelect keep a single slot on. OnClose dispatches
 * EVENT_CANCEL_CREATE_STALL before resetting the slots and hiding. StallAssignNamePanel and
 * StallAssignItemPanel listen to these events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using Service;
using Game.GameBundle.UI;
using Game.GameBundle.Scene;

namespace Game.OtherBundle.UI.Stall
{
    public class StallCreateMenuPanel : BaseUIPanel
    {
        public const int EVENT_OPEN_TICKET_PANEL = 10;
        public const int EVENT_OPEN_ASSIGN_ITEM_PANEL = 11;
        public const int EVENT_OPEN_ASSIGN_NAME_PANEL = 12;
        public const int EVENT_CANCEL_CREATE_STALL = 13;
        public const int EVENT_SELECT_MAIN_MENU = 14;

        public enum StallCreateMenu
        {
            TICKET,
            ITEM,
            DETAIL
        };

        [UIPath("MenuList/Container")]
        private Transform mMenuContainer;
        [UIPath("MenuList/Scrollbar")]
        private Scrollbar mScrollbar;
        [UIPath("StallName/Text")]
        private Text mStallNameText;
        [UIPath("CloseButton")]
        private Button mCloseButton;

        /// <summary>
        /// Filled in enum order, so index 0 is TICKET, 1 is ITEM and 2 is DETAIL; Show and InitMenu
        /// rely on this.
        /// </summary>
        private List<StallCreateMenuSlot> mMenuSlotList;
        private StallCreateMenu mCurrentMenu;

        public override void Create()
        {
            mMenuSlotList = new List<StallCreateMenuSlot>();

            // Enum.GetValues returns values in ascending order, which here matches declaration
            // order.
            foreach (StallCreateMenu item in Enum.GetValues(typeof(StallCreateMenu)))
            {
                StallCreateMenuSlot slot = new StallCreateMenuSlot(item);
                slot.Object.transform.SetParent(mMenuContainer);
                slot.AddListener(StallCreateMenuSlot.EVENT_SELECT, OnSelect);
                mMenuSlotList.Add(slot);
            }
        }

        public override void Init(object[] arguments)
        {
            // scroll view
            mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);
            // main menu event
            MainMenuPanel main = GetPanel<MainMenuPanel>();
            // Choosing any main menu entry cancels stall creation.
            main.AddListener(MainMenuPanel.EVENT_SELECT_MAIN_MENU, (evt, args) =>
            {
                OnClose();
            });
            // close
            mCloseButton.onClick.AddListener(OnClose);
        }

        public override void Show()
        {
            // Turning the TICKET toggle on fires the slot's select event if it was off, which
            // leads through OnSelect to EVENT_OPEN_TICKET_PANEL.
            mMenuSlotList[0].SetActive();
            base.Show();
        }

        public override void Hide()
        {
            base.Hide();
        }

        public void OnHidePanel()
        {
            foreach (StallCreateMenuSlot item in mMenuSlotList)
            {
                if (item.IsActive())
                    item.SetInactive();
            }
            // The remembered menu goes back to TICKET, with every slot toggled off; the menu hides,
            // so its EVENT_HIDE brings the map back.
            mCurrentMenu = StallCreateMenu.TICKET;
            Hide();
        }

        public override void Destroy()
        {
            mCloseButton.onClick.RemoveListener(OnClose);
            foreach (StallCreateMenuSlot item in mMenuSlotList)
            {
                item.Destroy();
            }
            mMenuSlotList.Clear();
            base.Destroy();
        }

        /// <summary>
        /// inital menu
        /// </summary>
        public void InitMenu(bool IsReserve = false)
        {
            // Reserve mode hides the ticket slot, shows item and detail, and selects ITEM, which
            // opens the assign item panel through the same select path. The title becomes a fixed
            // prefix plus the player's name.
            if (IsReserve)
            {
                mMenuSlotList[0].Object.SetActive(false);
                mMenuSlotList[1].Object.SetActive(true);
                mMenuSlotList[2].Object.SetActive(true);
                mMenuSlotList[1].SetActive();
                mStallNameText.text = "ร้านค้าของ " + GetScene<MapScene>().GetPlayer().Status.Name;
            }
            else
            {
                // Otherwise only the ticket slot is visible and selected, and the title is fixed
                // text.
                mMenuSlotList[0].Object.SetActive(true);
                mMenuSlotList[1].Object.SetActive(false);
                mMenuSlotList[2].Object.SetActive(false);
                mMenuSlotList[0].SetActive();
                mStallNameText.text = "พื้นที่ให้เช่า";
            }
        }

        private void OnSelect(int evt, object[] arguments)
        {
            StallCreateMenuSlot menu = (StallCreateMenuSlot)arguments[0];
            // The selection is stored first because SetOnOffMenuSlot keeps the slot that matches
            // mCurrentMenu.
            mCurrentMenu = menu.Menu;

            SetOnOffMenuSlot();
            OpenMenu();
        }

        /// <summary>
        /// turn off other menu slots
        /// </summary>
        private void SetOnOffMenuSlot()
        {
            foreach (StallCreateMenuSlot item in mMenuSlotList)
            {
                // SetInactive turns the toggle off, which the slot ignores, so no further event is
                // dispatched.
                if (item.Menu != mCurrentMenu && item.IsActive())
                    item.SetInactive();
            }
        }

        private void OpenMenu()
        {
            // Each menu value maps to one event with empty arguments.
            switch (mCurrentMenu)
            {
                case StallCreateMenu.TICKET:
                    Dispatch(EVENT_OPEN_TICKET_PANEL, new object[] { });
                    break;
                case StallCreateMenu.ITEM:
                    Dispatch(EVENT_OPEN_ASSIGN_ITEM_PANEL, new object[] { });
                    break;
                case StallCreateMenu.DETAIL:
                    Dispatch(EVENT_OPEN_ASSIGN_NAME_PANEL, new object[] { });
                    break;
            }
        }

        public void OnClose()
        {
            // Listeners hear the cancel before the slots reset and the menu hides.
            Dispatch(EVENT_CANCEL_CREATE_STALL, new object[] { });
            OnHidePanel();
        }
    }
}
