/*
 * Builds the quick-slot bar as a grid of presets by slots, with one preset of three plain
 * QuickSlots placed under the On/ContainerN objects, and switches between a collapsed Off view and
 * an expanded On view. Every slot's select event is routed to OnSelectSlot. That handler checks
 * the slot in a fixed order before it dispatches a use event and sends the use-item packet. After
 * each map change, every slot reloads its icon.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using BaseUI;
using BaseGame;


using Game.GameBundle.DataModel;
using Game.GameBundle.Controller;
using Game.GameBundle.Scene;
using Game.GameBundle.UI.ChatBox;

namespace Game.GameBundle.UI.Shortcut
{
    class QuickSlotPanel : BaseUIPanel
    {
        /// <summary>
        /// EVENT_USE_ITEM has the value 10, the same as QuickSlot.EVENT_SELECT, so the listener
        /// added in Create receives each slot's select dispatch.
        /// </summary>
        public const int EVENT_USE_ITEM = 10;

        public const int EVENT_QUICKSLOT_ALERT = 11;

        /// <summary>
        /// One preset of three slots; mQuickSlotList holds one list per preset.
        /// </summary>
        private const int PRESET_SIZE = 1;
        private const int SLOT_SIZE = 3;

        [UIPath("Off")]
        private GameObject mOffObject;
        [UIPath("Off/Button")]
        private Button mOffButton;
        [UIPath("Off/BG")]
        private Button mOffBG;

        [UIPath("On")]
        private GameObject mOnObject;
        [UIPath("On/Button")]
        private Button mOnButton;

        public PacketController cPacket;

        private List<GameObject> mPresetContent;
        private List<QuickSlot>[] mQuickSlotList;

        public QuickSlotPanel()
        {

        }

        public override void Create()
        {
            mPresetContent = new List<GameObject>();

            mQuickSlotList = new List<QuickSlot>[PRESET_SIZE];

            for (int i = 0; i < PRESET_SIZE; i++)
            {
                // Containers are looked up as On/Container1, On/Container2 and so on, one per
                // preset.
                mPresetContent.Add(mObject.transform.Find("On/Container" + (i + 1)).gameObject);

                mQuickSlotList[i] = new List<QuickSlot>();
                for (int j = 0; j < SLOT_SIZE; j++)
                {
                    // The slot index passed here is the slot number plus one, so each slot of a
                    // preset has its own index.
                    QuickSlot slot = new QuickSlot(j + 1);
                    slot.Object.transform.SetParent(mPresetContent[i].transform);
                    slot.AddListener(EVENT_USE_ITEM, OnSelectSlot);

                    mQuickSlotList[i].Add(slot);
                }
            }  

        }

        public override void Init(params object[] arguments)
        {
            GetScene<MapScene>().AddListener(MapScene.EVENT_CHANGE_MAP_END, OnChangeMapEnd);

            // The background and the button of the collapsed view both expand the panel and open
            // the default chat; the On button collapses it again.
            mOffBG.onClick.AddListener(() =>
            {
                mOffObject.SetActive(false);
                mOnObject.SetActive(true);
                GetPanel<MiniChatBoxPanel>().OpenDefaultchat();
            });
            mOffButton.onClick.AddListener(() =>
            {
                mOffObject.SetActive(false);
                mOnObject.SetActive(true);

                GetPanel<MiniChatBoxPanel>().OpenDefaultchat();
            });
            mOnButton.onClick.AddListener(() =>
            {
                mOnObject.SetActive(false);
                mOffObject.SetActive(true);
            });
        }

        public override void Destroy()
        {
            foreach (var list in mQuickSlotList)
            {
                foreach (var slot in list)
                {
                    slot.Destroy();
                }
            }

            base.Destroy();
        }

        private void OnChangeMapEnd(int evt, params object[] arguments)
        {
            // After a map change, every slot reloads its icon for its current item.
            foreach (var list in mQuickSlotList)
            {
                foreach (var slot in list)
                {
                    slot.Reload();
                }
            }
        }

        /// <summary>
        /// Both indices are zero-based list positions, so GetSlot(0, 0) returns the slot whose
        /// Index is 1; an index outside the lists throws.
        /// </summary>
        public QuickSlot GetSlot(int preset, int slotId)
        {
            return mQuickSlotList[preset][slotId];
        }

        private void OnSelectSlot(int evt, params object[] arguments)
        {
            // arguments[0] is the QuickSlot that dispatched its select event.
            QuickSlot slot = (QuickSlot)arguments[0];
            if (slot.Id == 0)
            {
                return;
            }

            // The checks run in order: an empty slot is ignored, a slot on cooldown raises an
            // alert with its remaining time, an empty stack raises an alert, and a blocked item
            // control state stops without an alert.
            if (slot.IsCooldown)
            {
                Dispatch(EVENT_QUICKSLOT_ALERT, "ไอเทมคลูดาวน์", slot.CooldownTime);
                return;
            }

            // Amount is parsed from the displayed text, so a stack shown as "99+" counts as 99
            // here.
            if(slot.Amount == 0)
            {
                Dispatch(EVENT_QUICKSLOT_ALERT, "ไม่มีไอเทม");
                return;
            }

            if ( !GetScene<MapScene>().ControlAvaliable( ControlState.ITEM ) )
            {
                return;
            }

            slot.ScaleFrom();
            // The use event carries the bound shortcut slot, and the packet is sent with the item
            // id; cPacket must be assigned before any slot is selected.
            Dispatch(EVENT_USE_ITEM, slot.GetSlot());
            cPacket.UseItem(slot.Id);
        }

        /// <summary>
        /// Collapses the panel to its Off view, as the On button does.
        /// </summary>
        public void SetOff()
        {
            mOnObject.SetActive(false);
            mOffObject.SetActive(true);
        }
    }
}
