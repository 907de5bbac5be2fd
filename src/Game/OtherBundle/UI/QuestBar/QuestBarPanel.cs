/*
 * Shows a tabbed quest board with five quest-type tabs, a list of quests for the chosen tab, a
 * gold readout and per-tab count badges. Selecting a tab through OnSelect clears the quest
 * dictionary and sends a request for that tab through the packet controller. OnAddQuestBarInfo
 * then fills the dictionary one quest at a time, and OnQuestBarInfoEndLoad or OnRemoveQuestBarInfo
 * rebuilds the rows through OnRefresh, AddList and OnShow. Which quests the player has already
 * opened is kept per character and quest type in SystemResource config keys. LoadQuestBarSelect
 * reads those keys to light each row's alert, and SaveSelectQuestId writes to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using BaseUI;
using BaseGame;
using Libraries;
using System.Linq.Expressions;
using Service;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Scene;
using Game.GameBundle.Network;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.Quest;
using Game.GameBundle.UI;



namespace Game.OtherBundle.UI.QuestBar
{
	/// <summary>
	/// Panel that owns the tab toggles, the quest rows and the per-character read state, and
	/// reports row selection and closing through Dispatch events.
	/// </summary>
	public class QuestBarPanel : BaseUIPanel
    {

        /// <summary>
        /// Sent with the QuestBarInfoPanel whose toggle was selected, so listeners receive the row
        /// itself rather than its index.
        /// </summary>
        public const int EVENT_SELECT_QUESTBAR = 10;
        public const int EVENT_DESELECT_QUESTBAR = 11;
        /// <summary>
        /// Sent by OnRefresh with 1 when the current tab has quests and 0 when it is empty.
        /// </summary>
        public const int EVENT_NONE_QUESTBAR = 12;
        public const int EVENT_NON_SELECT_QUESTBAR = 13;
        public const int EVENT_QUESTBAR_CLOSE = 14;

        [UIPath("Info/List")]
    private Transform       mTFQuestList;
    [UIPath("Info/Scrollbar")]
        private Scrollbar      mScrollbar;
    [UIPath("ExitButton")]
        private Button          mClose;
	[UIPath("MainQuest")]
        private Toggle          mScenarioQuest;
	[UIPath("DailyQuest")]
        private Toggle          mDailyQuest;
	[UIPath("SideQuest")]
        private Toggle          mSideQuest;
	[UIPath("EventQuest")]
        private Toggle          mEventQuest;
	[UIPath("GobalQuest")]
        private Toggle          mGobalQuest;
	[UIPath("Money")]
        private Image        mCurrentMoney;
    [UIPath("Money/value")]
        private Text mCurrentMoneyText;

	[UIPath("MainQuest/Label")]
        private Text mScenarioQuestText;
	[UIPath("DailyQuest/Label")]
        private Text mDailyQuestText;
	[UIPath("SideQuest/Label")]
        private Text mSideQuestText;
	[UIPath("EventQuest/Label")]
        private Text mEventQuestText;
	[UIPath("GobalQuest/Label")]
        private Text mGobalQuestText;

	[UIPath("MainQuest/Background")]
        private Image mScenarioQuestImage;
	[UIPath("DailyQuest/Background")]
        private Image mDailyQuestImage;
	[UIPath("SideQuest/Background")]
        private Image mSideQuestImage;
	[UIPath("EventQuest/Background")]
        private Image mEventQuestImage;
	[UIPath("GobalQuest/Background")]
        private Image mGobalQuestImage;

    [UIPath("MainQuest/Background/Image")]
        private Transform mScenarioQuestTranformCount;
    [UIPath("DailyQuest/Background/Image")]
        private Transform mDailyQuestTranformCount;
    [UIPath("SideQuest/Background/Image")]
        private Transform mSideQuestTranformCount;
    [UIPath("EventQuest/Background/Image")]
        private Transform mEventQuestTranformCount;
    [UIPath("GobalQuest/Background/Image")]
        private Transform mGobalQuestTranformCount;

	[UIPath("MainQuest/Background/Image/Text")]
        private Text mScenarioQuestCount;
	[UIPath("DailyQuest/Background/Image/Text")]
        private Text mDailyQuestCount;
	[UIPath("SideQuest/Background/Image/Text")]
        private Text mSideQuestCount;
	[UIPath("EventQuest/Background/Image/Text")]
        private Text mEventQuestCount;
	[UIPath("GobalQuest/Background/Image/Text")]
        private Text mGobalQuestCount;


		/// <summary>
		/// Running count of rows added by AddList since the last OnRefresh; each row's toggle id is
		/// this value minus one.
		/// </summary>
		private int mIndexQuestInfo;
        private int mIndexQuesrBarDic;
        /// <summary>
        /// Tab index last chosen in OnSelect (0 global, 1 main, 2 daily, 3 side, 4 event); it
        /// indexes the badge lists and builds the config keys.
        /// </summary>
        private int mIndexTab;
        private int mIndexGotQuest;
        private QuestType mQuestType;

		/// <summary>
		/// Tab toggles registered under ids 0 to 4; its OnSelect handler is this panel's OnSelect.
		/// </summary>
		private Libraries.ToggleManager         mListQuestType;
        /// <summary>
        /// Row toggles keyed by position in mQuestBarInfoList, so the Init handlers can map an id
        /// straight back to a row.
        /// </summary>
        private Libraries.ToggleManager         mListQuestBarDetail;

        /// <summary>
        /// Quests for the current tab keyed by quest id; it is created or emptied in OnSelect and
        /// SelectQuestBarNpcCurrentTap and must exist before OnAddQuestBarInfo is called.
        /// </summary>
        private Dictionary<string, Quest> mQuestBarList;
        private List<QuestBarInfoPanel> mQuestBarInfoList;
        /// <summary>
        /// Snapshot of mQuestBarList values taken in OnRefresh; it is kept parallel to
        /// mQuestBarInfoList, so index i in one matches index i in the other.
        /// </summary>
        private List<Quest> mQuestBarDic;
        /// <summary>
        /// The tab widget lists built in Create all use the toggle order global, main, daily, side,
        /// event, so one tab index addresses the same tab in each list.
        /// </summary>
        private List<Text> mTextTypeQuestList;
        private List<Image> mImageTypeQuestList;
        private List<Text> mQuestCountList;
        private List<Transform> mQuestTranformList;

        private Status mStatus;
		private DataBindingBinder mBinder;

        private PacketController cPacket;
        private PacketBinder    mPacketBinder;

        private QuestBarMissionPanel mQuestBarMission;
		private QuestBarInfoPanel mQuestBarInfo;
		private QuestBarDetailPanel mQuestBarDetail;
        private QuestBehaviorType mCurrentQuestBehaviorType;

        private MainMenuPanel mMainMenuPanel;
        
        private DataBindingBinder mDataBinder;
        private Image mCurrentIcon;
        private Text mCurrentMoneyQuest;

        private string mCurrentTextQuestType;
        private MapScene mMap;
       


    public override void Create()
        {
            // The order added here must match the ids given to mListQuestType below, because
            // OnSelect colours entries by the toggle id.
            mTextTypeQuestList = new List<Text>();
            mTextTypeQuestList.Add(mGobalQuestText);
            mTextTypeQuestList.Add(mScenarioQuestText);
            mTextTypeQuestList.Add(mDailyQuestText);
            mTextTypeQuestList.Add(mSideQuestText);
            mTextTypeQuestList.Add(mEventQuestText);

            mImageTypeQuestList = new List<Image>();
            mImageTypeQuestList.Add(mGobalQuestImage);
            mImageTypeQuestList.Add(mScenarioQuestImage);
            mImageTypeQuestList.Add(mDailyQuestImage);
            mImageTypeQuestList.Add(mSideQuestImage);
            mImageTypeQuestList.Add(mEventQuestImage);

            mQuestCountList = new List<Text>();
            mQuestCountList.Add(mGobalQuestCount);
            mQuestCountList.Add(mScenarioQuestCount);
            mQuestCountList.Add(mDailyQuestCount);
            mQuestCountList.Add(mSideQuestCount);
            mQuestCountList.Add(mEventQuestCount);

            mQuestTranformList = new List<Transform>();
            mQuestTranformList.Add(mGobalQuestTranformCount);
            mQuestTranformList.Add(mScenarioQuestTranformCount);
            mQuestTranformList.Add(mDailyQuestTranformCount);
            mQuestTranformList.Add(mSideQuestTranformCount);
            mQuestTranformList.Add(mEventQuestTranformCount);
            mQuestTranformList.Add(mGobalQuestTranformCount);

            // Hides every count badge at start; badges are shown again only by OnRefresh or
            // AddNumberOnQuest.
            for (int i = 0; i < mQuestTranformList.Count; i++)
            {
                mQuestTranformList[i].gameObject.SetActive(false);
            }

            ResetTextColor();

            mQuestBarInfoList = new List<QuestBarInfoPanel>();

            mListQuestBarDetail = new ToggleManager(false);

            mListQuestType = new ToggleManager(false);

            mListQuestType.Add(0, mGobalQuest);
            mListQuestType.Add(1, mScenarioQuest);
            mListQuestType.Add(2, mDailyQuest);
            mListQuestType.Add(3, mSideQuest);
            mListQuestType.Add(4, mEventQuest);
            mListQuestType.OnSelect += OnSelect;
           
        }

        public override void Init(params object[] arguments)
        {
               // The map scene is resolved once here and used later for click sounds, so Init has
               // to run before the close button or OnSelect is used.
               mMap = GetScene<MapScene>();

            // The close button plays a sound through the map scene and then runs the full close
            // sequence, not just Hide.
            mClose.onClick.AddListener(() => {
                   mMap.OnSoundActive(1012);
                   OnHidePanel();
            });
            
		// The id from the toggle manager is the row's position, as set up in AddList, and is used
		// to look up the row to dispatch.
		mListQuestBarDetail.OnSelect += (id) =>
        {
             Dispatch(EVENT_SELECT_QUESTBAR, mQuestBarInfoList[id]);
        };

		mListQuestBarDetail.OnDeselect += (id) =>
        {
              Dispatch(EVENT_DESELECT_QUESTBAR, mQuestBarInfoList[id]);
        }; 

		

        }


        public void OnAddQuestBarInfo(Quest quest)
        {
            // Dictionary.Add throws on a duplicate quest id. Rows are not rebuilt here; that waits
            // for OnQuestBarInfoEndLoad.
            mQuestBarList.Add(quest.Id, quest);
        }

        public void OnRemoveQuestBarInfo(string Id)
        {
            mQuestBarList.Remove(Id);
            OnRefresh();
        }

        public void OnQuestBarInfoEndLoad() {
            OnRefresh();
        }

        /// <summary>
        /// Marks a quest as opened by appending its id to the per-character, per-type list in
        /// config. For example, with count 2 holding A and B, saving C writes key _2 = C and count
        /// 3, while saving A writes nothing. When the id is new, the matching row's alert is also
        /// switched off.
        /// </summary>
        public void SaveSelectQuestId(string Id, QuestType questType)
        {
            bool isCheck = false;
            int count =0;
            Status status = GetScene<MapScene>().GetPlayerStatus();

            string ConfingString = status.CharId + "_questbar_" + (int)questType + "_count";

            // Scans the stored ids from 0 to count-1 and skips gaps where a key is missing; a
            // match means the quest was already recorded.
            if (SystemResource.Instance.HasConfig(ConfingString))
            {
                count = SystemResource.Instance.GetConfigInt(ConfingString);
                for (int i = 0; i < count; i++)
                {
                    ConfingString = status.CharId + "_questbar_" + (int)questType + "_" + i;
                    if (SystemResource.Instance.HasConfig(ConfingString))
                    {
                        var save = SystemResource.Instance.GetConfigString(ConfingString);
                        if (Id == save)
                        {
                            isCheck=true;
                            break;
                        }
                    }
                }
            }
          
            if (!isCheck)
            {
                // The new id goes at index count, the first free slot, and the count is raised in
                // the same step before the config is saved.
                SystemResource.Instance.SetConfig(status.CharId + "_questbar_" + (int)questType + "_count", count + 1);
                SystemResource.Instance.SetConfig(status.CharId + "_questbar_" + (int)questType + "_" + count, Id);
                SystemResource.Instance.SaveConfig();
                for (int i = 0,max = mQuestBarInfoList.Count; i < max; i++) {
                    if (mQuestBarInfoList[i].ID == Id) {
                        mQuestBarInfoList[i].SetOnoffNotification(false);
                        break;
                    }
                }
            }
        }



		/// <summary>
		/// Counts opened quests on the current tab that are not yet complete: the stored opened
		/// count minus the stored complete count, with either treated as 0 when its key is absent.
		/// For example, 4 opened and 1 complete gives 3.
		/// </summary>
		private int CurrentNumberQuestType() {
			int count = 0;
			Status status = GetScene<MapScene>().GetPlayerStatus();
            string ConfingString = status.CharId + "_questbar_" + mIndexTab + "_count";

			if (SystemResource.Instance.HasConfig (ConfingString)) {

				int size = SystemResource.Instance.GetConfigInt (ConfingString);

				count = size;

			}
            ConfingString = status.CharId + "_questbar_complete_" + mIndexTab + "_count";
            if (SystemResource.Instance.HasConfig(ConfingString))
            {

                int sizecomplete = SystemResource.Instance.GetConfigInt(ConfingString);

                count = count-sizecomplete;

            }
            return count;
		}

		/// <summary>
		/// Handles a tab change. It sets tab colours, creates the gold binding the first time it
		/// runs, empties the quest dictionary and requests the tab's quests. The rows are refreshed
		/// later, once the quests arrive through OnAddQuestBarInfo.
		/// </summary>
		public void OnSelect(int id)
        {
              // The click sound plays only while the panel is visible, so a selection made before
              // Show stays silent.
              if (IsShow()) {
                 mMap.OnSoundActive(1013);
              }

              mIndexQuesrBarDic = 0;

              // Only the chosen tab is white; all the others are greyed.
              for (int i = 0; i < mTextTypeQuestList.Count; i++)
              {
                 if (i != id)
                 {
                    mTextTypeQuestList[i].color = Color.gray;
                    mImageTypeQuestList[i].color = Color.gray;
                 }
                 else 
                 {
                    mTextTypeQuestList[i].color = Color.white;
                    mImageTypeQuestList[i].color = Color.white;
                }
              }

              // The binding is made once and links the player's gold to the Gold property, so the
              // money text follows the status.
              if (mBinder == null)
              {
                    mStatus = GetScene<MapScene>().GetPlayerStatus();

                    mBinder = new DataBindingBinder();

                    mBinder.Add(() => mStatus.Gold, () => Gold, DataBindingFlag.ONE);
                    
              }

              if(mQuestBarList == null)
              {
                    mQuestBarList = new Dictionary<string, Quest>();
              }
              else
              {
                    mQuestBarList.Clear();
              }

              mIndexTab = id;
              // The tab id is cast straight to QuestType, so the toggle ids must line up with the
              // enum values.
              mQuestType = (QuestType)id;

              cPacket.QuestBarInfo(mIndexTab);
        }

        /// <summary>
        /// Sets a tab's badge from outside: 0 hides it and any other value shows it, capped in
        /// text. For example, 150 shows "99+" and 7 shows "7".
        /// </summary>
        public void AddNumberOnQuest(int index,int number) {
		    if (number != 0) {
				mQuestTranformList[index].gameObject.SetActive (true);
				 mQuestCountList[index].text = number.ToString ();
				if (number > 99) {
					 mQuestCountList[index].text = "99+";
				}
			} else {
				mQuestTranformList[index].gameObject.SetActive (false);
			}
				
		}

        /// <summary>
        /// Rebuilds every row from the quest dictionary. Old rows are destroyed and the toggles
        /// cleared first, so ids restart at 0 and match the new list positions.
        /// </summary>
        public void OnRefresh()
        {
            mIndexQuestInfo = 0;
     
            if (mQuestBarInfoList != null)
            {
                for (int i = 0, max = mQuestBarInfoList.Count; i < max; i++)
                {
                    mQuestBarInfoList[i].Destroy();
                }
            }

            mQuestBarInfoList.Clear();

            mListQuestBarDetail.Clear(false);

            // Takes the dictionary values in enumeration order; OnShow relies on the rows being
            // created in this same order.
            mQuestBarDic = (from i in mQuestBarList select i.Value).ToList();




            if (mQuestBarDic.Count > 0)
            {
				// The badge shows quests not yet opened: total quests minus
				// CurrentNumberQuestType. For example, 5 quests with 3 opened and 1 complete gives
				// 5 - (3 - 1) = 3.
				int count  = mQuestBarDic.Count - CurrentNumberQuestType ();

                // When count is above zero the badge is shown with it, otherwise hidden.
                if (count > 0)
                {
                    mQuestTranformList[mIndexTab].gameObject.SetActive(true);
                    mQuestCountList[mIndexTab].text = count.ToString();
                }
                else {
                    mQuestTranformList[mIndexTab].gameObject.SetActive(false);
                }

                Dispatch(EVENT_NONE_QUESTBAR, 1);

                for (int i = 0, max = mQuestBarDic.Count; i < max; i++)
                {
                    QuestBarInfoPanel qDetail = new QuestBarInfoPanel();

                    qDetail.ID = mQuestBarDic[i].Id;

                    AddList(qDetail);
                }

                mIndexGotQuest = mIndexTab;
            }
            else
            {
                mQuestTranformList[mIndexTab].gameObject.SetActive(false);
                Dispatch(EVENT_NONE_QUESTBAR, 0);

                // This is always true here because mQuestBarDic was built from mQuestBarList, so
                // an empty tab resets mIndexGotQuest to 0.
                if (mQuestBarList.Count == 0) {
                    mIndexGotQuest = 0;
                }
            }

            Dispatch(EVENT_NON_SELECT_QUESTBAR, 0);

            // Rows are filled only after all of them exist, because OnShow walks mQuestBarInfoList
            // and mQuestBarDic by the same index.
            OnShow();
        }


     
        /// <summary>
        /// Adds a row under the mission panel's container and registers its button. The counter
        /// goes up first, so the toggle id is the row's 0-based position in mQuestBarInfoList.
        /// </summary>
        private void AddList(QuestBarInfoPanel qDetail)
        {
           
            mIndexQuestInfo++;

			var questbarmissionpanel = GetPanel<QuestBarMissionPanel> ();

			var parent = questbarmissionpanel.GetTranform;

            qDetail.Object.transform.SetParent(parent);

            mQuestBarInfoList.Add(qDetail);

            mListQuestBarDetail.Add(mIndexQuestInfo - 1, qDetail.GetButton);
        }

        /// <summary>
        /// Fills each row from the quest at the same index. The behaviour type label is set into
        /// mCurrentTextQuestType before the Type line reads it.
        /// </summary>
        private void OnShow()
        {
         
            for (int i = 0, max = mQuestBarInfoList.Count; i < max; i++)
            {
                SetQuestTypeActive(mQuestBarDic[i].BehaviorsType);
                mQuestBarInfoList[i].SetQuestState(mQuestBarDic[i].State);
                mQuestBarInfoList[i].Title = mQuestBarDic[i].Name;
                mQuestBarInfoList[i].Type = "ประเภท : "+ mCurrentTextQuestType;
                mQuestBarInfoList[i].Level = "เลเวล    : "+ mQuestBarDic[i].Level.ToString();
                mQuestBarInfoList[i].Money = ": " +mQuestBarDic[i].Gold.ToString();
             
                mQuestBarInfoList[i].SetIcon.sprite = UIResource.Instance.GetInterfaceSprite("notification_alert");

                // The alert is on when the quest id is not found in the stored opened list for its
                // type.
                mQuestBarInfoList[i].SetOnoffNotification(LoadQuestBarSelect(mQuestBarInfoList[i].ID, mQuestBarDic[i].Type));
            }

        }

        /// <summary>
        /// Returns false when the id is among the stored opened ids for that type, and true
        /// otherwise. Missing count or entry keys count as not found.
        /// </summary>
        private bool LoadQuestBarSelect(string Id, QuestType questType)
        {  
            Status status = GetScene<MapScene>().GetPlayerStatus();
            bool result = true;
            int count = 0;
            var str = status.CharId + "_questbar_" + (int)questType+"_count";
            if (SystemResource.Instance.HasConfig(str))
            {
                count = SystemResource.Instance.GetConfigInt(str);

                for (int i = 0; i < count; i++) {
                    str = status.CharId + "_questbar_" + (int)questType + "_" + i;
                    if (SystemResource.Instance.HasConfig(str))
                    {
                        var save = SystemResource.Instance.GetConfigString(str);
                        if (Id == save)
                        { 
                            result = false;
                            break;
                        }

                    }
                }
            }

            return result;
        }

		/// <summary>
		/// Sets the shared label that OnShow reads next; single and multiple variants share one
		/// label. A behaviour type with no case leaves the previous row's label in place.
		/// </summary>
		private void SetQuestTypeActive(QuestBehaviorType questbehaviortype) {
            switch (questbehaviortype){
                case QuestBehaviorType.ITEM:
                    mCurrentTextQuestType= "ส่งของ";
                    break;

                case QuestBehaviorType.ITEMMULTIPLE:
                    mCurrentTextQuestType = "ส่งของ";
                    break;

                case QuestBehaviorType.MONSTER:
                    mCurrentTextQuestType = "ล่ามอน";
                    break;

                case QuestBehaviorType.MONSTERMULTIPLE:
                    mCurrentTextQuestType = "ล่ามอน";
                    break;

                case QuestBehaviorType.NPC:
                    mCurrentTextQuestType = "พูดคุย";
                    break;

                case QuestBehaviorType.NPCMULTIPLE:
                    mCurrentTextQuestType = "พูดคุย";
                    break;
            }
		}

        /// <summary>
        /// Runs only when the panel is visible. It hides this panel, dispatches the close event,
        /// hides the detail and mission panels if they are open, clears the row toggles and greys
        /// the tabs.
        /// </summary>
        private void OnHidePanel()
        {
            if (!IsShow())
            {
                return;
            }

            Hide();

            Dispatch(EVENT_QUESTBAR_CLOSE);

            var questbardetailpanel = GetPanel<QuestBarDetailPanel>();

            if (questbardetailpanel.IsShow()) {
                questbardetailpanel.Hide();
            }

            var questbarmissionpanel = GetPanel<QuestBarMissionPanel>();

            if (questbarmissionpanel.IsShow()) {
                questbarmissionpanel.Hide();
            }

            mListQuestBarDetail.Clear(false);

            ResetTextColor();
      
        }

        public override void Hide()
        {
            base.Hide();
        }
 
        public Dictionary<string, Quest> GetQuesBarList() {
            return mQuestBarList;
        }

        public List<QuestBarInfoPanel> GetQuestList() {
            return mQuestBarInfoList;
        }

		/// <summary>
		/// Shows this panel and both companion panels, then selects tab 3, the side quest toggle,
		/// which requests its quests.
		/// </summary>
		public void SelectQuestBarCurrentTap() {
			Show ();
			GetPanel<QuestBarMissionPanel> ().Show ();
			GetPanel<QuestBarDetailPanel> ().Show ();
			OnSelect (3);
		}
        /// <summary>
        /// Shows the panels with an empty quest dictionary but sends no request, so quests must be
        /// added through OnAddQuestBarInfo by the caller.
        /// </summary>
        public void SelectQuestBarNpcCurrentTap()
        {
            if (mQuestBarList == null)
            {
                mQuestBarList = new Dictionary<string, Quest>();
            }
            else
            {
                mQuestBarList.Clear();
            }

            Show();
            GetPanel<QuestBarMissionPanel>().Show();
            GetPanel<QuestBarDetailPanel>().Show();
        }
        public void ResetTextColor()
        {
            for (int i = 0; i < mImageTypeQuestList.Count; i++)
            {
                mImageTypeQuestList[i].color = Color.gray;
                mTextTypeQuestList[i].color = Color.gray;
            }
        }

        /// <summary>
        /// The getter reads the player's gold from the bound status, while the setter writes only
        /// the on-screen text, with thousands separators.
        /// </summary>
        public int Gold
        {
            get { return mStatus.Gold; }
            set { mCurrentMoneyText.text = value.ToString("N0"); }
        }

        /// <summary>
        /// Clears the widget lists and removes each shown row's quest from the dictionary before
        /// the rows are destroyed.
        /// </summary>
        public override void Destroy()
        {
            mImageTypeQuestList.Clear();
            mTextTypeQuestList.Clear();
            mQuestCountList.Clear();

            for (int i = 0, max = mQuestBarInfoList.Count; i < max; i++)
            {
                mQuestBarList.Remove(mQuestBarInfoList[i].ID);
            }

            for (int i = 0, max = mQuestBarInfoList.Count; i < max; i++)
            {
                mQuestBarInfoList[i].Destroy();
            }

            for (int i = 0, max = mQuestBarInfoList.Count; i < max; i++)
            {
                mQuestBarInfoList[i].Destroy();
            }

            base.Destroy();
        }

        /// <summary>
        /// Shows or hides four tab toggles and the money display together; the global tab toggle is
        /// not changed.
        /// </summary>
        public void QuestBarMode(bool value) {
            mScenarioQuest.gameObject.SetActive(value);
            mDailyQuest.gameObject.SetActive(value);
            mSideQuest.gameObject.SetActive(value);
            mEventQuest.gameObject.SetActive(value);
            mCurrentMoney.gameObject.SetActive(value);
        }
    }
}
