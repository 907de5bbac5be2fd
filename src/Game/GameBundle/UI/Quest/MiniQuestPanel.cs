/*
 * Shows a compact view of one tracked quest: its name, a type icon, and one ObjectiveBar per quest
 * behavior, each kept in step with that behavior's Detail and Success through a data binder. The
 * quest is chosen on Show: the one set by QuestDetailPanel's QUEST_NEW event, or else the most
 * recent scenario quest. QUEST_DELETE from the map scene clears that choice when the quest is
 * removed. Create must run before Init and Show, since it builds the binder and bar list they use.
 */
using System;
using BaseGame;
using BaseUI;
using UnityEngine;
using UnityEngine.UI;

using Service;
using System.Collections.Generic;
using System.Linq;
using Game.GameBundle.DataModel.Quest;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Scene;
using Game.GameBundle.DataModel.Event;

namespace Game.GameBundle.UI.Quest {
    class MiniQuestPanel : BaseUIPanel {
      [UIPath("BG/QuestName")]
      Text mQuestname;

      [UIPath("BG/IconQuestType")]
      Image mIconQuestType;

      [UIPath("ObjectiveBarArea")]
      Transform mObjectiveBarArea;

      List<ObjectiveBar> mObjectiveList;

      DataModel.Quest.Quest mCurrentQuest;
      DataBindingBinder mDataBinder;
      

        public MiniQuestPanel() {
        }

        public override void Create() {
          mDataBinder = new DataBindingBinder();
          this.mObjectiveList = new List<ObjectiveBar>();
        }
         
        public override void Init(object[] arguments) {
          var scene = GetScene<MapScene>();
          scene.AddListener((int)DataModel.Event.EventId.QUEST_DELETE, OnQuestDelete);
          var questDetailPanel = GetPanel<QuestDetailPanel>();

          questDetailPanel.AddListener((int)UIEvent.QUEST_NEW, OnQuestUpdate); 
        }

        public override void Show() {
          if (mCurrentQuest != null) {
            SetQuest();
          }
          else {
            // Sorting by Time in descending order puts the newest scenario quest first; for
            // example, times 10 and 40 pick the quest at 40.
            DataModel.Quest.Quest[] quests = GetScene<MapScene>().GetQuests().Select(i => i.Value).Where(i => i.Type == QuestType.SCENARIO).OrderByDescending(i => i.Time).ToArray();
            if (quests.Length > 0) {
              mCurrentQuest = quests[0];
              SetQuest();
            }
            else {
              SetNoneQuest();
            }
          }

          //โชว์ Mini Panel 
          base.Show();
        }

        void OnQuestDelete(int evt, object[] arguments) {
          var q = (Game.GameBundle.DataModel.Quest.Quest)arguments[0];
          if (mCurrentQuest != null && mCurrentQuest.Id == q.Id) {
            // Clearing lets the next Show fall back to the newest remaining scenario quest.
            mCurrentQuest = null;
          }
        }

        void OnQuestUpdate(int evt, object[] arguments ) {
          var q = (Game.GameBundle.DataModel.Quest.Quest)arguments[0];
          // Only records the quest; the panel is not redrawn until the next Show.
          mCurrentQuest = q;
        }

        private void SetQuest() {
          mQuestname.text = mCurrentQuest.Name;
          // The sprite name is built from the lowercased type, so SCENARIO looks up
          // "quest_icon_scenario".
          mIconQuestType.sprite = UIResource.Instance.GetInterfaceSprite("quest_icon_" + mCurrentQuest.Type.ToString().ToLower());

          // When Behaviors is null, the bars and bindings from the previous quest are left in
          // place.
          if (mCurrentQuest.Behaviors != null ) {
            if (mObjectiveList.Count > 0) {
              for (int i = 0; i < mObjectiveList.Count; i++) { 
                mObjectiveList[i].Destroy();
              }
              mObjectiveList.Clear();
            }
            // Bindings are cleared along with the destroyed bars so none keep writing into them.
            mDataBinder.Clear();

            for (int i = 0, n = mCurrentQuest.Behaviors.Length; i < n; i++) {
              // sub and objectiveBar are declared inside the loop, so each pair of lambdas
              // captures its own behavior and bar.
              var sub = mCurrentQuest.Behaviors[i];

              var objectiveBar = new ObjectiveBar();
              mObjectiveList.Add(objectiveBar);
              objectiveBar.Object.transform.SetParent(mObjectiveBarArea);

              mDataBinder.Add<string, string>(() => sub.Detail, () => objectiveBar.Detail, DataBindingFlag.ONE);
              mDataBinder.Add<bool, bool>(() => sub.Success, () => objectiveBar.QuestComplete, DataBindingFlag.ONE);

            }
          }
        }

        private void SetNoneQuest() {
          mIconQuestType.sprite = UIResource.Instance.GetInterfaceSprite("empty_slot");
          mQuestname.text = "ไม่มีภารกิจ";
          if (mObjectiveList.Count>0) {
            for (int i = 0; i < mObjectiveList.Count; i++) {
              mObjectiveList[i].Destroy();
            }
            mObjectiveList.Clear();
          }
        }
    }

    class ObjectiveBar : BaseUI.BaseUI {
      [UIPath("BG/DetailText")]
      Text mDetail;

      [UIPath("BG/Box/checkmark")]
      Image mCheckmark;

      public int maxRequire;

      bool success;

        public ObjectiveBar() {
        }

        public string Detail {
            get { return mDetail.text; }
            set { mDetail.text = value; }
        }

        /// <summary>
        /// Setting this both toggles the checkmark and stores the flag that the getter returns.
        /// </summary>
        public bool QuestComplete {
            get { return success; }
            set {
                mCheckmark.gameObject.SetActive(value);
                success = value;
            }
        }

        private void SetTextColorComplete() {
            
        }


    }
}
