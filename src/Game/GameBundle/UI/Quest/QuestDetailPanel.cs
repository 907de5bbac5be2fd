/*
 * Shows one quest's details (title, description, objective rows bound to the quest's live behavior
 * data, and reward slots) and sets which action buttons are visible. The panel is filled by two
 * routes. OnShow runs when the mission list dispatches a selection into OnSelect, or when the map
 * scene reports an update to the quest last shown. OnQuestAccetp runs when the map scene reports a
 * quest added or completed. Both routes first destroy the previous reward slots and bindings, then
 * resize the pooled objective rows to the quest's behavior count. Button handlers send accept,
 * decline, follow, complete or delete requests through cPacket and dispatch EVENT_CLOSE_QUEST to
 * this panel's listeners.
 */
using System;
using System.Collections.Generic;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.Quest;
using Game.OtherBundle.UI.QuestBar;
using Service;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Quest
{
    // คลาสของหน้า UIหน้าข้อมูล Quest 
    class QuestDetailPanel : BaseUI.BaseUIPanel
    {
        /// <summary>
        /// OnShow with this value shows only the accept and cancel buttons.
        /// </summary>
        private const int TYPE_ACCEPT = 0;                      //ประเภทที่ยอมรับ
        /// <summary>
        /// OnShow with this value shows follow, and abandon for non-scenario quests. It also hides
        /// the panel again when QuestPanel is not shown.
        /// </summary>
        private const int TYPE_ABANDON = 1;                     //ประเภทที่ลบที่ยอมรับ
        /// <summary>
        /// Dispatched by OnShow with the looked-up quest. Its value, 10, equals
        /// QuestMissionPanel.EVENT_SELECT, so the listener added in Init receives the mission
        /// list's selection dispatch.
        /// </summary>
        public const int EVENT_QUEST_UPDATE = 10;               //Event Qeust Update เเก้ไข
        /// <summary>
        /// Dispatched after complete, accept, cancel and a confirmed abandon. Its value, 11, equals
        /// QuestMissionPanel.EVENT_DESELECT.
        /// </summary>
        public const int EVENT_CLOSE_QUEST = 11;                //Event Qeust Close ปิด
        /// <summary>
        /// Public and never assigned in this class, so it must be set before any button is clicked.
        /// </summary>
        public PacketController cPacket;                        //ประกาศตัวเเปร ชนิด PacketController เพื่อเรียกใช้ PacketController ใน Package
        [BaseUI.UIPath("Info")]
        private Transform mTFinfo;                              //ประกาศตัวเเปร ชนิด Transform เพือกำหนดที่ตั้งของ UIหน้าข้อมูล     
        [BaseUI.UIPath("Info/Header")]
        private Image mHeader;                                  //ประกาศตัวเเปร ชนิด Image เพือกำหนดที่ตั้งของ UIหัวข้อ Quest                  
        [BaseUI.UIPath("Info/QuestName")]
        private Text mTitle;                                    //ประกาศตัวเเปร ชนิด Text เพือกำหนดที่ตั้งของ UIชื่อ Quest
        [BaseUI.UIPath("Info/Detail/Layout/Description/Detail")]
        private Text mDesciption;                               // ประกาศตัวเเปร ชนิด Text เพือกำหนดที่ตั้งของ UIคำอธิบาย Quest
        [BaseUI.UIPath("Info/Detail/Layout/Objective/Continers")]
        private Transform mTFObjectiveInfo;                     // ประกาศตัวเเปร ชนิด Transform เพื่อตั้งที่ตั้งของ UIภารกิจของ Quest
        [BaseUI.UIPath("Info/Detail/Layout/Objective")]
        private Transform mTFObjective;                         //  ประกาศตัวเเปร ชนิด Transform เพื่อตั้งที่ตั้งของ UIภารกิจของ Quest
        [BaseUI.UIPath("Info/Buttons/ConfirmButton")]
        private Button mAccept;                                 //ประกาศตัวเเปร ชนิด Button เพือกำหนดที่ตั้งของ UIปุ่ม ยอมรับ
        [BaseUI.UIPath("Info/Buttons/CloseButton")]
        private Button mCancle;                                 //ประกาศตัวเเปร ชนิด Button เพือกำหนดที่ตั้งของ UIปุ่ม ยกเลิก
        [BaseUI.UIPath("Info/Buttons/AbandonedButton")]
        private Button mAbandons;                               //ประกาศตัวเเปร ชนิด Button เพือกำหนดที่ตั้งของ UIปุ่ม ละทิ้ง
        [BaseUI.UIPath("Info/Buttons/NonAbandonedButton")]
        private Button mNonAbandons;                            //ประกาศตัวเเปร ชนิด Button เพือกำหนดที่ตั้งของ UIปุ่ม ละทิ้งไม่ได้
        [BaseUI.UIPath("Info/Buttons/CompleteButton")]
        private Button mComplete;                               //ประกาศตัวเเปร ชนิด Button เพือกำหนดที่ตั้งของ UIปุ่ม เสร็จสิ้น
        [BaseUI.UIPath("Info/Buttons/FollowButton")]
        private Button mFollow;                                 //ประกาศตัวเเปร ชนิด Button เพือกำหนดที่ตั้งของ UIปุ่ม ติดตาม
        [BaseUI.UIPath("Info/Scrollbar")]                        
        private Scrollbar mScrollbar;                           //ประกาศตัวเเปร ชนิด Scrollbar เพือกำหนดที่ตั้งของ UI Scrollbar
        [BaseUI.UIPath("Info/Detail/Layout/Rewards/LayoutSlot")]       
        private Transform mTFRewardSlot;                        //ประกาศตัวเเปร ชนิด Transform เพือกำหนดที่ตั้งของ UIช่องรางวัล Quest
        /// <summary>
        /// Pool of objective rows parented under mTFObjectiveInfo. It is reused across quests and
        /// grown or shrunk to the behavior count on each display.
        /// </summary>
        private List<ObjectiveInfo> mObjectiveList;             //ประกาศตัวเเปร ชนิด List เพื่อทำการสร้างlistของ ObjectiveInfo ที่เกี่ยวกับ ภาระกิจของ Quest
        /// <summary>
        /// Counts the reward slots created for the current quest. Rewards with a zero amount are
        /// not counted.
        /// </summary>
        private int mIndexCurrent;
        /// <summary>
        /// Id of the quest last shown through OnShow. The follow and abandon handlers find that
        /// quest in QuestPanel's list by this key.
        /// </summary>
        private string questKeySelect;                          //ประกาศตัวเเปร ชนิด string เพื่อใช้เก็บKeyของ Quest ที่เลือก
        /// <summary>
        /// List entry last passed to OnShow. OnQuestUpdate compares incoming quest ids with it to
        /// decide whether to redraw.
        /// </summary>
        private QuestInfoPanel mQuestinfo;
        /// <summary>
        /// Holds the one-way bindings from quest behaviors to objective rows. It is cleared before
        /// every redraw so a previous quest's bindings stop writing into reused rows.
        /// </summary>
        private BaseGame.DataBindingBinder mDataBinder;
        private List<SlotItem> mSlotItemList;                   // ประกาศตัวเเปร ชนิด List เพื่อสร้างการสร้างlistของ SlotItem ที่เกี่ยวกับ ช่องรางวัล
        /// <summary>
        /// Quest received with the last add event and passed to OnQuestAccetp.
        /// </summary>
        private DataModel.Quest.Quest mQuestSelect;             //ประกาศตัวเเปร ชนิด Quest เพื่อเก็บข้อมูล Quest ที่เลือก
        private Scene.MapScene mMap;

        public QuestDetailPanel() : base()
        {
        }

        // ฟังชั่นเริ่มต้นสร้างข้อมูล
        public override void Create()
        {
            // The collections are created here so the destroy-and-clear steps at the start of both
            // display routes work on the first display.
            mDataBinder = new BaseGame.DataBindingBinder();
            mObjectiveList = new List<ObjectiveInfo>();
            mSlotItemList = new List<SlotItem>();
            mQuestSelect = null;
        }

        // ฟังชั่นเริ่มต้นเมื่อเรียกใช้งาน
        public override void Init(object[] arguments)
        {
            mMap = GetScene<Scene.MapScene>();              //เรียกใช้ GetScene เก็บไว้ใน mMap

            // The map scene's quest events (the Thai notes' numbers are these event ids, not line
            // numbers). Destroy removes all four.
            mScene.AddListener(Scene.MapScene.EVENT_QUEST_UPDATE, OnQuestUpdate);              //เพิ่ม Evenet Qeust Update บรรทัด 23
            mScene.AddListener(Scene.MapScene.EVENT_QUEST_DELETE, OnQuestDelete);              //เพิ่ม Evenet Qeust Delete บรรทัด 22
            mScene.AddListener(Scene.MapScene.EVENT_QUEST_ADD, OnQuestConfirm);             //เพิ่ม Evenet Qeust Accept บรรทัด 21
            mScene.AddListener(Scene.MapScene.EVENT_QUEST_COMPLETE, OnQuestComplete);           //เพิ่ม Evenet Qeust Compelt บรรทัด 29

            mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);

            // Selections from the mission list open this panel for a quest, and close events from
            // either list panel hide it.
            QuestMissionPanel q = GetPanel<QuestMissionPanel>();
            q.AddListener(EVENT_QUEST_UPDATE, OnSelect);
            q.AddListener(EVENT_CLOSE_QUEST, OnDeSelect);

            QuestPanel quest = GetPanel<QuestPanel>();
            quest.AddListener(EVENT_CLOSE_QUEST, OnDeSelect);

            //สร้างสถาณการณ์เสร็จสิ้น Quest
            mComplete.onClick.AddListener(() =>
            {
                // Sends completion with true, hides the panel and the complete button, then
                // notifies listeners that the detail view closed.
                cPacket.QuestComplete(true);
                Hide();
                mComplete.gameObject.SetActive(false);
                Dispatch(EVENT_CLOSE_QUEST);
            });

            //สร้างสถาณการณ์ยอมรับ Quest
            mAccept.onClick.AddListener(() =>
            {
                // Accept and cancel send the same request, QuestAdd, with true or false.
                cPacket.QuestAdd ( true );
                Hide();
                var questList = quest.GetQuestList().Find(key => key.ID == questKeySelect);
                Dispatch ( EVENT_CLOSE_QUEST );
            });

            //สร้างสถาณ ยกเลิก Quest
            mCancle.onClick.AddListener(() =>
            {
                Hide();
                cPacket.QuestAdd(false);
                Dispatch ( EVENT_CLOSE_QUEST );
            });

            // สถาณการณ์ติดตาม Quest
            mFollow.onClick.AddListener(() =>
            {
                // Find returns null when no list entry has questKeySelect as its ID. Following
                // therefore relies on OnShow having set the key for a quest that is still in
                // QuestPanel's list.
                var quests = GetPanel<QuestPanel>();
                var questList = quests.GetQuestList().Find(key => key.ID == questKeySelect);
                cPacket.QuestFollow(questList.ID);
                mMap.OnSoundActive(1004);
                // Uses the QuestPanel captured in Init, which is the same panel just searched.
                quest.OnHidePanel();
            });

            //สร้างสถาณการณ์ ปฏิเสธ Quest
            mAbandons.onClick.AddListener(() =>
            {
                // The quest is looked up before the alert opens so the confirmation text can
                // include its Title. The callback captures that same entry for the delete.
                mMap.OnSoundActive(1009);
                QuestPanel quests = GetPanel<QuestPanel>();
                var questList = quests.GetQuestList().Find(key => key.ID == questKeySelect);
                AlertPanel.AlertShow(2, "ยืนยันรายการ", "คุณต้องการยกเลิกเควส [" + questList.Title + "] ใช่หรือไม่", (pevt, pargs) =>
                {
                    AlertPanel.AlertHide();
                    // pargs[1] carries the user's choice as a bool. On true the quest is deleted
                    // by ID, and only the info area is hidden while the panel itself stays shown.
                    // On false only a sound plays.
                    if((bool)pargs[1])
                    {
                         mMap.OnSoundActive(1004);
                        cPacket.QuestDelete(questList.ID);
                        mTFinfo.gameObject.SetActive(false);
                        Dispatch(EVENT_CLOSE_QUEST);
                    }
                    else
                    {
                        mMap.OnSoundActive(1001);
                    }

                }, true, 3, false);
            });
        }

        // สถาณการ Qeust Complete ปิด
        private void OnQuestComplete(int evt, object[] arguments)
        {
            // Closes both quest list panels. The completed quest, which must arrive as
            // arguments[0], is then shown with only the complete button.
            GetPanel<QuestMissionPanel>().Hide();
            GetPanel<QuestPanel>().OnHidePanel();
            var quest = (DataModel.Quest.Quest)arguments[0];
            OnQuestAccetp(quest, true);
        }

        // ฟังชั่นที่จะเกิดเมื่อเปิดเรียบร้อย
        public override void Run()
        {
            // Starts with the info area hidden. Both display routes reactivate it when a quest is
            // shown.
            mTFinfo.gameObject.SetActive(false);
        }


        // สถานการ รับ Quest
        private void OnQuestAccetp ( DataModel.Quest.Quest quest, bool showCompleteButton )
        {
            // The NPC popup is hidden, if it is open, before the details are filled.
            var panel = GetPanel<Game.OtherBundle.UI.Npc.NPCPopupPanel>();
            if (panel.IsShow())
                panel.Hide();

            // Removes the previous quest's reward slots and bindings. Without this, slots would
            // pile up under mTFRewardSlot and old bindings would keep writing into reused rows.
            for (int i = 0; i < mSlotItemList.Count; i++)
            {
                mSlotItemList[i].Destroy();
            }

            mSlotItemList.Clear();
            mDataBinder.Clear();

            var q = quest;
            if (!mTFinfo.gameObject.activeSelf)
                mTFinfo.gameObject.SetActive ( true );

            mTFObjective.gameObject.SetActive(true);

            mTitle.text = q.Name;
            mDesciption.text = "     " + q.Description;
            // The header width follows the title text. Example: a title with a preferred width of
            // 240 gives a 340 by 60.2 header.
            mHeader.rectTransform.sizeDelta = new Vector2(mTitle.preferredWidth + 100, 60.2f);

            var quest_t = q;
            if (quest_t.Behaviors != null)
            {
                if (mObjectiveList != null)
                {
                    // Resizes the row pool to the behavior count. Example: 2 rows and 4 behaviors
                    // adds rows at indexes 2 and 3. With 4 rows and 1 behavior, rows 3, 2 and 1
                    // are destroyed from the end. The binding loop below depends on this to keep
                    // Behaviors[i] in range.
                    if (quest_t.Behaviors.Length > mObjectiveList.Count)
                    {
                        for (int i = mObjectiveList.Count, j = quest_t.Behaviors.Length; i < j; ++i)
                        {
                            ObjectiveInfo newRewardOb = new ObjectiveInfo();
                            mObjectiveList.Add(newRewardOb);
                            mObjectiveList[i].Object.transform.SetParent(mTFObjectiveInfo);
                        }
                    }

                    else if (quest_t.Behaviors.Length < mObjectiveList.Count)
                    {
                        for (int i = mObjectiveList.Count, j = quest_t.Behaviors.Length; i > j; --i)
                        {
                            mObjectiveList[i - 1].Destroy();
                            mObjectiveList.Remove(mObjectiveList[i - 1]);
                        }
                    }
                }

                // When Behaviors is null this whole block is skipped, so rows from the previous
                // quest keep their last values without any binding.
                for (int i = 0, j = mObjectiveList.Count; i < j; ++i)
                {
                    QuestBehavior bh = quest_t.Behaviors[i];
                    ObjectiveInfo objective = mObjectiveList[i];
                    // bh and objective are declared inside the loop body, so each lambda captures
                    // its own pair and not a shared loop variable.
                    mDataBinder.Add(() => bh.Detail, () => objective.Detail, BaseGame.DataBindingFlag.ONE);
                    mDataBinder.Add(() => bh.Success, () => objective.QuestComplete, BaseGame.DataBindingFlag.ONE);
                }
            }

            if (q.Rewards != null)
            {
                mIndexCurrent = 0;

                // Each entry's key is an item id and its value an amount, taken in enumeration
                // order. Example: entries (-1, 500), (101, 1) and (-3, 0) give two slots. The
                // first gets the gold sprite and "500" at once. The second is filled after item
                // 101 loads. The zero-amount entry is skipped, and mIndexCurrent ends at 2.
                foreach (KeyValuePair<int, int> entry in q.Rewards)
                {
                    int count = mIndexCurrent;
                    int id = entry.Key;
                    int amout = entry.Value;
                    
                    if (amout == 0) 
                        continue;

                    SlotItem slotItem = new SlotItem();
                    slotItem.Object.transform.SetParent(mTFRewardSlot);
                    mSlotItemList.Add(slotItem);
                    
                    if (id == -1)
                    {
                        var iconGold = UIResource.Instance.GetInterfaceSprite("icon_gold");
                        SetItemInSlotActive(slotItem, iconGold, amout);
                    }
                    else if (id == -3)
                    {
                        var iconExp = UIResource.Instance.GetInterfaceSprite("icon_exp");
                        SetItemInSlotActive(slotItem, iconExp, amout);
                    }
                    else if (id == -2)
                    {
                        var iconCrystal = UIResource.Instance.GetInterfaceSprite("icon_crystal");
                        SetItemInSlotActive(slotItem, iconCrystal, amout);
                    }
                    else
                    {
                        // For ordinary item ids, both the icon and the count are written only when
                        // the asynchronous load calls back, so the slot stays empty until then.
                        ItemResource.Instance.LoadItemAsync(id, ( ItemData item ) =>
                        {
                            SetItemInSlotActive(slotItem, item.Icon, amout);
                        });
                    }
                    mIndexCurrent++;
                }
            }

            // Scenario quests show the can't-abandon button in place of the abandon option.
            if (q.Type == QuestType.SCENARIO)
                mNonAbandons.gameObject.SetActive(true);
            else
                mNonAbandons.gameObject.SetActive(false);

            // True, from the completion event, leaves only the complete button among the actions.
            // False, from the add event, shows accept and cancel.
            if(showCompleteButton)
            {
                mComplete.gameObject.SetActive(showCompleteButton);
                mAbandons.gameObject.SetActive(false);
                mAccept.gameObject.SetActive(false);
                mCancle.gameObject.SetActive(false);
                mFollow.gameObject.SetActive(false);
            }
            else
            {
                mAbandons.gameObject.SetActive(false);
                mFollow.gameObject.SetActive(false);
                mAccept.gameObject.SetActive(true);
                mCancle.gameObject.SetActive(true);
            }
            // Show is called only when the panel is hidden, so repeated events do not show it
            // again.
            if (!IsShow())
                Show();
        }


        // สถานการ ยอมรับ Quest
        private void OnQuestConfirm(int evt, object[] arguments)
        {
            // The added quest is stored. The panel, QuestPanel and QuestMissionPanel are closed if
            // they are open, and the main menu is told before the details are redrawn with accept
            // and cancel.
            mQuestSelect = (DataModel.Quest.Quest)arguments[0];
            if (IsShow())
                Hide();
            
            QuestPanel quest = GetPanel<QuestPanel>();
            if (quest.IsShow())
                quest.OnHidePanel();
            
            QuestMissionPanel mission = GetPanel<QuestMissionPanel>();
            if (mission.IsShow())
                mission.Hide();
            
            MainMenuPanel main = GetPanel<MainMenuPanel>();
            main.OnQuestAccept();

            OnQuestAccetp(mQuestSelect, false);
        }

        //สถานการ ลบ Quest
        private void OnQuestDelete(int evt, object[] arguments)
        {
            // Any delete event hides the info area and the panel. The event's arguments are not
            // read, so this happens whichever quest was deleted.
            if (mTFinfo.gameObject.activeSelf)
                mTFinfo.gameObject.SetActive ( false );

            if (IsShow ())
                Hide ();
        }

        /// <summary>
        /// Hides the panel for any close event, whatever its arguments.
        /// </summary>
        private void OnDeSelect(int evt, object[] arguments)
        {
            Hide();
        }

        /// <summary>
        /// Redraws from the map scene's current quest object, looked up by the list entry's ID, and
        /// not from the entry's own text. The teardown, row resizing and reward steps match
        /// OnQuestAccetp.
        /// </summary>
        public void OnShow(int openType, QuestInfoPanel q)
        {

            if (!mTFinfo.gameObject.activeSelf)
                mTFinfo.gameObject.SetActive(true);

            for (int i = 0; i < mSlotItemList.Count; i++)
            {
                mSlotItemList[i].Destroy();
            }

            mSlotItemList.Clear();

            mDataBinder.Clear();

            mTFObjective.gameObject.SetActive(true);

            // The key is cleared first and set again from the looked-up quest below.
            questKeySelect = null;
            mQuestinfo = q;

            var scene = GetScene<Scene.MapScene>();
            var quest = scene.GetQuest(q.ID);

            questKeySelect = quest.Id;

            mTitle.text = quest.Name;
            mDesciption.text = "     " + quest.Description;
            mHeader.rectTransform.sizeDelta = new Vector2(mTitle.preferredWidth + 100, 60.2f);

            if (quest.Behaviors != null)
            {
                if (mObjectiveList != null)
                {
                    if (quest.Behaviors.Length > mObjectiveList.Count)
                    {
                        for (int i = mObjectiveList.Count, j = quest.Behaviors.Length; i < j; ++i)
                        {
                            ObjectiveInfo newRewardOb = new ObjectiveInfo();
                            mObjectiveList.Add(newRewardOb);
                            mObjectiveList[i].Object.transform.SetParent(mTFObjectiveInfo);
                        }
                    }

                    else if (quest.Behaviors.Length < mObjectiveList.Count)
                    {
                        for (int i = mObjectiveList.Count, j = quest.Behaviors.Length; i > j; --i)
                        {
                            mObjectiveList[i - 1].Destroy();
                            mObjectiveList.Remove(mObjectiveList[i - 1]);
                        }
                    }
                }

                for (int i = 0, j = mObjectiveList.Count; i < j; ++i)
                {
                    QuestBehavior bh = quest.Behaviors[i];
                    ObjectiveInfo objective = mObjectiveList[i];
                    mDataBinder.Add(() => bh.Detail, () => objective.Detail, BaseGame.DataBindingFlag.ONE);
                    mDataBinder.Add(() => bh.Success, () => objective.QuestComplete, BaseGame.DataBindingFlag.ONE);
                }
            }

            if (quest.Rewards != null)
            {
                mIndexCurrent = 0;

                foreach (KeyValuePair<int, int> entry in quest.Rewards)
                {
                    int count = mIndexCurrent;
                    int id = entry.Key;
                    int amout = entry.Value;

                    if (amout == 0)
                        continue;

                    SlotItem slotItem = new SlotItem();
                    slotItem.Object.transform.SetParent(mTFRewardSlot);
                    mSlotItemList.Add(slotItem);

                    if (id == -1)
                    {
                        var iconGold = UIResource.Instance.GetInterfaceSprite("icon_gold");
                        SetItemInSlotActive(slotItem, iconGold, amout);
                    }
                    else if (id == -3)
                    {
                        var iconExp = UIResource.Instance.GetInterfaceSprite("icon_exp");
                        SetItemInSlotActive(slotItem, iconExp, amout);
                    }
                    else if (id == -2)
                    {
                        var iconCrystal = UIResource.Instance.GetInterfaceSprite("icon_crystal");
                        SetItemInSlotActive(slotItem, iconCrystal, amout);
                    }
                    else
                    {
                        ItemResource.Instance.LoadItemAsync(id, (ItemData item) =>
                        {
                            SetItemInSlotActive(slotItem, item.Icon, amout);
                        });
                    }
                    mIndexCurrent++;
                }
            }

            if (quest.Type == QuestType.SCENARIO)
                mNonAbandons.gameObject.SetActive(true);
            else
                mNonAbandons.gameObject.SetActive(false);

            // Listeners get the full quest object before the buttons are chosen.
            Dispatch(EVENT_QUEST_UPDATE, quest);

            if (openType == TYPE_ACCEPT)
            {
                mAccept.gameObject.SetActive(true);
                mCancle.gameObject.SetActive(true);
                mAbandons.gameObject.SetActive(false);
                mComplete.gameObject.SetActive(false);
                mFollow.gameObject.SetActive(false);               
            }
            else
            {
                // Abandon is offered only for non-scenario quests, the same condition that hides
                // mNonAbandons.
                mAbandons.gameObject.SetActive(quest.Type != QuestType.SCENARIO);
                mFollow.gameObject.SetActive(true);
                mAccept.gameObject.SetActive(false);
                mCancle.gameObject.SetActive(false);
                mComplete.gameObject.SetActive(false);
            }

            // OnQuestUpdate calls OnShow with TYPE_ABANDON. When QuestPanel is closed, this
            // redraws the content but hides the panel again, so an update does not pop it open.
            if (openType == TYPE_ABANDON && !GetPanel<QuestPanel>().IsShow())
                Hide();
        }

        //Seting ไอเทม
        private void SetItemInSlotActive(SlotItem item, Sprite Sprite, int amout)
        {
            // The amount is shown as plain text. Example: 500 becomes "500".
            item.Image.sprite = Sprite;
            item.CountItem = amout.ToString();
        }

        // ฟังชั่นการ เลือก Quest
        public void OnSelect(int evt, object[] arguments)
        {
            // Shows the panel and tells QuestPanel which entry was selected, then redraws in
            // TYPE_ABANDON mode. arguments[0] must be a QuestInfoPanel.
            if (!IsShow())
                Show();

            var q = (QuestInfoPanel)arguments[0];
            var status = GetScene<Scene.MapScene>().GetPlayerStatus();
            
            GetPanel<QuestPanel>().OnQuestDetailSelect(q.ID);
            OnShow(TYPE_ABANDON, q);
        }

        // สถาณการ Qeust Update แก้ไข
        private void OnQuestUpdate(int evt, object[] arguments)
        {
            // arguments[0] must be a Quest and arguments[1] a boxed int, or the casts throw.
            // Updates arriving before any OnShow are ignored because mQuestinfo is still null.
            var quest_t = (DataModel.Quest.Quest)arguments[0];
            var percent = (int)arguments[1];

            if (mQuestinfo == null)
                return;

            // A redraw happens only when the updated quest's Id matches the entry last shown.
            if (quest_t.Id == mQuestinfo.ID)
                OnShow(TYPE_ABANDON, mQuestinfo);
        }

        // สถาณการ ทำลาย
        public override void Destroy()
        {
            // Removes the scene, mission-panel and quest-panel listeners, then clears the row list
            // and bindings before the base teardown.
            mScene.RemoveListener(EVENT_QUEST_UPDATE, OnSelect);
            mScene.RemoveListener(EVENT_CLOSE_QUEST, OnDeSelect);
            mScene.RemoveListener(Scene.MapScene.EVENT_QUEST_UPDATE, OnQuestUpdate);
            mScene.RemoveListener(Scene.MapScene.EVENT_QUEST_DELETE, OnQuestDelete);
            mScene.RemoveListener(Scene.MapScene.EVENT_QUEST_ADD, OnQuestConfirm);
            mScene.RemoveListener(Scene.MapScene.EVENT_QUEST_COMPLETE, OnQuestComplete);
            QuestMissionPanel q = GetPanel<QuestMissionPanel>();
            q.RemoveListener(EVENT_QUEST_UPDATE, OnSelect);
            q.RemoveListener(EVENT_CLOSE_QUEST, OnDeSelect);
            GetPanel<QuestPanel>().RemoveListener(EVENT_CLOSE_QUEST, OnDeSelect);
            mScene.RemoveListener(EVENT_QUEST_UPDATE, OnSelect);
            mScene.RemoveListener(EVENT_CLOSE_QUEST, OnDeSelect);
            mObjectiveList.Clear();
            mDataBinder.Clear();
            base.Destroy();
        }
    }

    // สถาณการ Quest ข้อมูล
    public class QuestInfoPanel : BaseUI.BaseUI
    {
        /// <summary>
        /// Key the detail panel uses to look the quest up in the map scene and to match update
        /// events.
        /// </summary>
        private string Id;
        [BaseUI.UIPath("Detail/Title")]
        private Text mTitle;
        [BaseUI.UIPath("Detail/Image")]
        private Image mImage;
        [BaseUI.UIPath("Detail/Type")]
        private Text mtype;
        [BaseUI.UIPath("Detail/Level")]
        private Text mLevel;
        [BaseUI.UIPath("Detail/Time")]
        private Text mTime;
        [BaseUI.UIPath("Detail/IconNotification")]
        private Image mIcon;
        [BaseUI.UIPath("Detail")]
        private Toggle mButton;

        public string ID { get { return Id; } set { Id = value; } }
        /// <summary>
        /// Title, Type, Level and Time read and write straight through to their Text components.
        /// </summary>
        public string Title { get { return mTitle.text; } set { mTitle.text = value; } }
        public Image ImageType { get { return mImage; } set { mImage = value; } }
        public string Type { get { return mtype.text; } set { mtype.text = value; } }
        public string Level { get { return mLevel.text; } set { mLevel.text = value; } }
        public string Time { get { return mTime.text; } set { mTime.text = value; } }
        /// <summary>
        /// Exposes the Toggle found at the "Detail" path.
        /// </summary>
        public Toggle GetButton { get { return mButton; } }
        public Image SetIcon { get { return mIcon; } set { mIcon = value; } }
    }
}
