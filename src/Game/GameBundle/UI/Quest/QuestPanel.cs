/*
 * Lists the quests of the selected type and tracks which ones the player has opened. Tab toggles
 * are keyed by QuestType. Choosing a tab stores the type and makes OnRefresh rebuild one
 * QuestInfoPanel row per quest, newest first, inside QuestMissionPanel. Each row is registered in
 * mQuestToggle under its list index, so picking a row dispatches EVENT_SELECT with that row. Seen
 * state lives in SystemResource config keys per character and quest. The unseen count is
 * dispatched after refreshes, scene quest events and detail opens. Init must follow Create,
 * because it hooks mQuestToggle, and Destroy unhooks the scene events.
 */
using System.Collections.Generic;
using System.Linq;
using Game.GameBundle.DataModel.Quest;
using Game.GameBundle.Scene;
using Libraries;
using Service;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Quest
{
    // คลาสของหน้ารายการ Quest: แท็บตามประเภท Quest และรายการ QuestInfoPanel ใน QuestMissionPanel
    public class QuestPanel : BaseUI.BaseUIPanel
    {
        public enum Event
        {
            ChangeQuestState = 13,  // int: จำนวน Quest ที่ยังไม่ได้เปิดดู (ตัวเลขบนเมนูหลัก)
        }

        /// <summary>
        /// 10 and 11 are the ids QuestMissionPanel and QuestDetailPanel listen to
        /// (EVENT_SELECT, EVENT_CLOSE_QUEST); 12 carries the number of quests in the tab.
        /// </summary>
        public const int EVENT_SELECT = 10;     //event เมื่อเลือก Quest (QuestInfoPanel)
        public const int EVENT_CLOSE = 11;      //event เมื่อปิดหน้า Quest
        public const int EVENT_COUNT = 12;      //event จำนวน Quest ในแท็บ

        [BaseUI.UIPath("CloseButton")]
        private Button mCloseButton;
        [BaseUI.UIPath("TapList/World")]
        private Toggle mWorldTap;
        [BaseUI.UIPath("TapList/Scenario")]
        private Toggle mScenarioTap;
        [BaseUI.UIPath("TapList/Daily")]
        private Toggle mDailyTap;
        [BaseUI.UIPath("TapList/Side")]
        private Toggle mSideTap;
        [BaseUI.UIPath("TapList/Event")]
        private Toggle mEventTap;

        /// <summary>
        /// Set in Init; the quests and the character id in the config keys are read from it.
        /// </summary>
        private MapScene mMap;
        private ToggleManager mTapToggle;               // id ของแท็บ = ค่า QuestType
        private ToggleManager mQuestToggle;             // id = ตำแหน่งใน mQuestInfoList
        private List<QuestInfoPanel> mQuestInfoList;
        /// <summary>
        /// Tab used until a tab is chosen; SelectCurrentTap opens it.
        /// </summary>
        private QuestType mCurrentType = QuestType.SCENARIO;

        public QuestPanel() : base()
        {
        }

        public override void Create()
        {
            mQuestInfoList = new List<QuestInfoPanel>();
            mQuestToggle = new ToggleManager(false);

            mTapToggle = new ToggleManager(false);
            mTapToggle.Add((int)QuestType.WORLD, mWorldTap);
            mTapToggle.Add((int)QuestType.SCENARIO, mScenarioTap);
            mTapToggle.Add((int)QuestType.DAILY, mDailyTap);
            mTapToggle.Add((int)QuestType.SIDE, mSideTap);
            mTapToggle.Add((int)QuestType.EVENT, mEventTap);
            mTapToggle.OnSelect += OnSelectTap;
        }

        public override void Init(object[] arguments)
        {
            mMap = GetScene<MapScene>();

            // ปิดผ่านเมนูหลัก เพื่อให้ปุ่มเมนูหลักหลุดการเลือกด้วย
            mCloseButton.onClick.AddListener(() => GetPanel<MainMenuPanel>().DeselectToggle());

            // id is the index given to Add in OnRefresh, which matches the row's position because
            // both lists are rebuilt together.
            mQuestToggle.OnSelect += (id) => Dispatch(EVENT_SELECT, mQuestInfoList[id]);

            // Scene events 22 (quest deleted) and 23 (quest updated) carry the quest first.
            mMap.AddListener(MapScene.EVENT_QUEST_DELETE, OnQuestChange);
            mMap.AddListener(MapScene.EVENT_QUEST_UPDATE, OnQuestChange);
        }

        // เปิดแท็บปัจจุบัน พร้อมหน้ารายการ
        public void SelectCurrentTap()
        {
            GetPanel<QuestMissionPanel>().Show();
            // Selecting the tab reaches OnSelectTap through OnSelect, which rebuilds the list.
            mTapToggle.Open((int)mCurrentType);
        }

        private void OnSelectTap(int id)
        {
            // Keeps tab changes made while this panel is hidden silent.
            if (IsShow())
                mMap.OnSoundActive(1013);

            mCurrentType = (QuestType)id;
            OnRefresh();
        }

        // สร้างรายการ Quest ของแท็บปัจจุบันใหม่ทั้งหมด เรียงจาก Quest ใหม่สุด
        private void OnRefresh()
        {
            var mission = GetPanel<QuestMissionPanel>();
            // Loading stays on for the whole rebuild and is turned off once the rows exist.
            mission.SetShowLoading(true);

            for (int i = 0; i < mQuestInfoList.Count; i++)
            {
                // Old rows are destroyed before Clear so their objects do not remain in the
                // mission container.
                mQuestInfoList[i].Destroy();
            }
            mQuestInfoList.Clear();
            // Ids restart at 0 so they match the indices of the new mQuestInfoList.
            mQuestToggle.Clear(false);

            // Quests with times 5, 9 and 7 give rows 9, 7, 5, so index 0 is the newest.
            var quests = mMap.GetQuests().Values.Where(q => q.Type == mCurrentType).OrderByDescending(q => q.Time).ToList();
            for (int i = 0; i < quests.Count; i++)
            {
                var quest = quests[i];
                QuestInfoPanel info = new QuestInfoPanel();
                info.Object.transform.SetParent(mission.GetTranform);
                info.ID = quest.Id;
                info.Title = quest.Name;
                info.Type = "ประเภท : " + GetBehaviorText(quest.BehaviorsType);
                info.Level = "เลเวล    : " + quest.Level.ToString();
                info.ImageType.sprite = UIResource.Instance.GetInterfaceSprite("quest_icon_" + quest.Type.ToString().ToLower());
                // The unseen marker shows while no config key exists for the quest.
                info.SetIcon.gameObject.SetActive(!IsQuestSeen(quest.Id));

                mQuestInfoList.Add(info);
                mQuestToggle.Add(i, info.GetButton);
            }

            mission.SetShowLoading(false);
            // The up and down buttons work only when at least one row exists.
            mission.SetButtonUpDown(quests.Count > 0);
            Dispatch(EVENT_COUNT, quests.Count);
            DispatchQuestState();
        }

        private void OnQuestChange(int evt, object[] arguments)
        {
            var quest = (DataModel.Quest.Quest)arguments[0];
            // Only a removed quest or one not listed yet changes the rows; progress updates do not.
            if (IsShow() && quest.Type == mCurrentType && (evt == MapScene.EVENT_QUEST_DELETE || !mQuestInfoList.Exists(x => x.ID == quest.Id)))
                OnRefresh();
            else
                DispatchQuestState();
        }

        /// <summary>
        /// Called by QuestDetailPanel when a quest is opened: marks it seen
        /// (config CharId + "_quest_" + id) and updates the row and the main menu count.
        /// </summary>
        public void OnQuestDetailSelect(string id)
        {
            // An already seen quest returns early, so the config is not rewritten and the count is
            // not sent again.
            if (IsQuestSeen(id))
                return;

            // Only the key's presence is checked by IsQuestSeen; the stored 0 is never read.
            // SaveConfig persists it.
            SystemResource.Instance.SetConfig(QuestConfigKey(id), (object)0);
            SystemResource.Instance.SaveConfig();

            // The row is missing when the quest belongs to another tab; then only the count is
            // updated.
            var info = mQuestInfoList.Find(x => x.ID == id);
            if (info != null)
                info.SetIcon.gameObject.SetActive(false);

            DispatchQuestState();
        }

        private void DispatchQuestState()
        {
            // Counts unseen quests of every type, not just the current tab.
            int count = mMap.GetQuests().Values.Count(q => !IsQuestSeen(q.Id));
            Dispatch((int)Event.ChangeQuestState, count);
        }

        private bool IsQuestSeen(string id)
        {
            return SystemResource.Instance.HasConfig(QuestConfigKey(id));
        }

        private string QuestConfigKey(string id)
        {
            // The character id keeps seen state separate per character; e.g. character "A1" and
            // quest "q7" give "A1_quest_q7".
            return mMap.GetPlayerStatus().CharId + "_quest_" + id;
        }

        private string GetBehaviorText(QuestBehaviorType type)
        {
            switch (type)
            {
                case QuestBehaviorType.ITEM:
                case QuestBehaviorType.ITEMMULTIPLE:
                    return "ส่งของ";
                case QuestBehaviorType.MONSTER:
                case QuestBehaviorType.MONSTERMULTIPLE:
                    return "ล่ามอน";
                default:
                    return "พูดคุย";
            }
        }

        public List<QuestInfoPanel> GetQuestList()
        {
            // The live list is returned; OnRefresh destroys and replaces its rows, so held
            // references go stale after a refresh.
            return mQuestInfoList;
        }

        // ปิดหน้า Quest พร้อมหน้ารายการและหน้าข้อมูล
        public void OnHidePanel()
        {
            // The early return keeps EVENT_CLOSE to one dispatch per open panel.
            if (!IsShow())
                return;

            Hide();
            Dispatch(EVENT_CLOSE);

            var mission = GetPanel<QuestMissionPanel>();
            if (mission.IsShow())
                mission.Hide();

            // The tab is switched off so the next SelectCurrentTap turns it on and rebuilds the list.
            mTapToggle.Deselect();
            // The row selection is dropped too, so no row appears selected after the next rebuild.
            mQuestToggle.Deselect();
        }

        public override void Destroy()
        {
            // The listeners are removed before the rows are destroyed, so later scene events
            // cannot call OnRefresh on a destroyed panel.
            mMap.RemoveListener(MapScene.EVENT_QUEST_DELETE, OnQuestChange);
            mMap.RemoveListener(MapScene.EVENT_QUEST_UPDATE, OnQuestChange);

            for (int i = 0; i < mQuestInfoList.Count; i++)
            {
                mQuestInfoList[i].Destroy();
            }
            mQuestInfoList.Clear();
            base.Destroy();
        }
    }
}
