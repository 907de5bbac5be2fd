using Game.GameBundle.Scene;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Quest
{
    // คลาสของหน้าแสดง Quest ภารกิจ
    public class QuestMissionPanel : BaseUI.BaseUIPanel
    {
        /// <summary>
        /// These values match QuestDetailPanel's EVENT_QUEST_UPDATE and EVENT_CLOSE_QUEST, which is
        /// how the detail panel receives this panel's events.
        /// </summary>
        public const int EVENT_SELECT = 10;  //event เมื่อเลือก Quest
        public const int EVENT_DESELECT = 11; //event เมื่อยกเลิกการเลือก Quest

        [BaseUI.UIPath("Info/List")]
        private Transform mTFTranform;

        [BaseUI.UIPath("Info/Scrollbar")]
        private Scrollbar mScrollbar;

        [BaseUI.UIPath("NoQuestText")]
        private Text mNoQuest;

        [BaseUI.UIPath("Loading")]
        private GameObject mLoading;

        [BaseUI.UIPath("UpButton")]
        private Button mUpButton;

        [BaseUI.UIPath("DownButton")]
        private Button mDownButton;

        private MapScene mMap;

        public QuestMissionPanel() : base()
        {
        }

        public override void Init(object[] arguments)
        {
            mMap = GetScene<Scene.MapScene>(); // เรียกใช้ GetScene เพื่อเก็บฉากแผนที่
            mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);

            QuestPanel q = GetPanel<QuestPanel>();
            q.AddListener(EVENT_SELECT, OnSelect);
            // QuestPanel.EVENT_COUNT carries the number of quests, and a count of 0 shows the
            // no-quest notice.
            q.AddListener(QuestPanel.EVENT_COUNT, OnNonQuest);

            // The notice starts hidden until the first count arrives.
            mNoQuest.gameObject.SetActive(false);

            // เพิ่ม onClick ให้ปุ่ม mUpButton
            mUpButton.onClick.AddListener(() =>
            {
                // ถ้า mScrollbar.value น้อยกว่า 0.9 จะเท่ากับ value ที่ +0.1 เข้าไป ไม่เช่นนั้นเป็น 1
                if (mScrollbar.value  < 0.9f)
                    mScrollbar.value += 0.1f;
                else
                    mScrollbar.value = 1f;
            });

            // เพิ่ม onClick ให้ปุ่ม mDownButton
            mDownButton.onClick.AddListener(() =>
            {
                // ถ้า mScrollbar.value มากกว่า 0.1 จะเท่ากับ value ที่ -0.1 ออกไป ไม่เช่นนั้นเป็น 0
                if (mScrollbar.value > 0.1f)
                    mScrollbar.value -= 0.1f;
                else
                    mScrollbar.value = 0f;
            });
        }

        // ฟังก์ชั่นที่ใช้เรียกใช้ เพื่อแสดงข้อความเมื่อไม่มี Quest
        private void OnNonQuest(int evt, object[] arguments)
        {
            var count = (int)arguments[0];
            mNoQuest.gameObject.SetActive(count == 0);
        }

        // ฟังก์ชั่นที่ใช้เรียกใช้ เมื่อกดหรือกำหนดตัวเลือก
        private void OnSelect(int evt, object[] arguments)
        {
            // The select sound plays, then the same QuestInfoPanel is passed on under
            // EVENT_SELECT.
            mMap.OnSoundActive(1005);
            var quest = (QuestInfoPanel)arguments[0];
            Dispatch(EVENT_SELECT, quest);
        }

        // ฟังก์ชั่นที่ใช้เรียกใช้ เพื่อแสดงข้อความระบบช่องสถานะการ load
        public void SetShowLoading(bool flag)
        {
            mLoading.SetActive(flag);
        }

        // ฟังก์ชั่นที่ใช้เรียกใช้ เพื่อเปิดหรือปิดการกดปุ่มเลื่อนขึ้นลง
        public void SetButtonUpDown(bool flag)
        {
            mUpButton.interactable = flag;
            mDownButton.interactable = flag;
        }

        // คืนค่า Transform ของรายการ Quest
        public Transform GetTranform { get { return mTFTranform; } }

        // ฟังก์ชั่นที่ใช้เรียกใช้ ไว้ตอนซ่อนหน้า
        public override void Hide()
        {
            base.Hide();
        }

        // ฟังก์ชั่นที่ใช้เรียกใช้ ตอนทำลาย
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
