/*
 * Shows the details of the quest picked in the quest bar and offers accept, hand-in and abandon
 * actions for it. It listens for selection events from QuestBarMissionPanel and QuestBarPanel.
 * OnSelect first resets the layout through OnNonQuest. It then fills the panel through OnShow for
 * quests in the NONE or AVAILABLE state, read from QuestBarPanel's list, or through OnAcceptQuest
 * for every other state, read from MapScene. Both fill paths record the shown quest's ID in
 * questKeySelect. The button handlers read it back to find the matching list entry and send
 * packets through cPacket.
 */
using System;
using System.Collections.Generic;
using BaseGame;
using BaseUI;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.Quest;
using Game.GameBundle.Scene;
using Game.GameBundle.UI;
using Service;
using UnityEngine;
using UnityEngine.UI;

namespace Game.OtherBundle.UI.QuestBar {
	class QuestBarDetailPanel : BaseUI.BaseUIPanel {
		private const int TYPE_NON_ACCEPT = 0;
		private const int TYPE_ABANDON = 1;
		private const int TYPE_ACCEPT = 2;
		private const int EVENT_SELECT_QUESTBAR = 3;
		public const int EVENT_QUEST_ADD = 0;
		/// <summary>
		/// Packet sender used by all three buttons. It must be assigned from outside before any
		/// button is clicked, because nothing in this class sets it.
		/// </summary>
		public PacketController cPacket;
		[UIPath("Info")] Transform mTFinfo;
		[UIPath("Info/Header")] GameObject mHeader;
		[UIPath("Info/QuestName")] Text mTitle;
		[UIPath("Info/Detail/Layout/Description/Detail")] Text mDesciption;
		[UIPath("Info/Detail/Layout/Objective/Continers")] Transform mTFObjectiveInfo;
        [UIPath("Info/Detail/Layout/Objective")] Transform mTFObjective;
		/// <summary>
		/// Objective rows are reused between quests. OnShow and OnAcceptQuest grow or shrink this
		/// list to match the quest's behavior count, rather than rebuilding it.
		/// </summary>
		List<ObjectiveInfo> mObjectiveList;
        [UIPath("Info/Buttons/AcceptButton")] Button mAccept;
        [UIPath("Info/Buttons/NonAcceptButton")] Button mNonAccept;
        [UIPath("Info/Buttons/ConfirmButton")] Button mConfirm;
        [UIPath("Info/Buttons/NonConfirmButton")] Button mNonConfirm;
        [UIPath("Info/Buttons/AbandonedButton")] Button mAbandons;
        [UIPath("Info/Buttons/NonAbandonedButton")] Button mNonAbandons;
		[UIPath("Info/Scrollbar")] Scrollbar mScrollbar;
		[UIPath("Info/Scrollbar/Sliding Area/Handle")] GameObject mHandle;
        [UIPath("Info/Detail/Layout/Rewards/Title")] Text mTFRewardTitle;
		[UIPath("Info/Detail/Layout/Rewards/LayoutSlot")] Transform mTFRewardSlot;
		[UIPath("NoQuestText")] Text mNoQuest;
		int mIndexCurrent = 0;
		/// <summary>
		/// ID of the quest currently shown, or null between a reset and a successful lookup. The
		/// button handlers use it to find the entry in QuestBarPanel.GetQuestList().
		/// </summary>
		string questKeySelect;
		QuestBarInfoPanel mQuestinfo;
		DataBindingBinder mDataBinder;
        List<SlotItem> mSlotItemList;

		Quest mQuestSelect;
		/// <summary>
		/// Set only by OnAcceptQuest, from the quest's type. The confirm button only appears
		/// through that path, so the value is filled in whenever confirm can be clicked.
		/// </summary>
		int questTypeSelect;

		MapScene mMap;

		public QuestBarDetailPanel() {
			
		}

		/// <summary>
		/// Allocates the lists and the binder that every handler and Destroy dereference.
		/// </summary>
		public override void Create() {
			mDataBinder = new DataBindingBinder();
			mObjectiveList = new List<ObjectiveInfo>();
            mSlotItemList = new List<SlotItem>();
			mQuestSelect = null;
		}

		public override void Init(object[] arguments) {
			mMap = GetScene<MapScene>();
			// Primes the scrollbar with the shared pointer event data from Settings.
			mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);
			var questMission = GetPanel<QuestBarMissionPanel>();
			questMission.AddListener(QuestBarMissionPanel.EVENT_SELECT_QUESTBAR, OnSelect);
			questMission.AddListener(QuestBarMissionPanel.EVENT_DESELECT_QUESTBAR, OnDeSelect);
			var questPanel = GetPanel<QuestBarPanel>();
			// QuestBarPanel.EVENT_NON_SELECT_QUESTBAR carries an int type in arguments[0]. Its
			// handler, OnNonQuest, compares that value with TYPE_NON_ACCEPT and TYPE_ABANDON.
			questPanel.AddListener(QuestBarPanel.EVENT_NON_SELECT_QUESTBAR, OnNonQuest);
			questPanel.AddListener(QuestBarPanel.EVENT_DESELECT_QUESTBAR, OnDeSelect);

            // Accept asks for confirmation first. The quest is looked up before the alert opens,
            // so the alert text can show its title.
            mAccept.onClick.AddListener(() => {
				var qList = questPanel.GetQuestList().Find(key => key.ID == questKeySelect);
				mMap.OnSoundActive(1009);
                AlertPanel.AlertShow(AlertType.BUTTON_2, "ยืนยันรายการ", "คุณต้องการรับเควส [" + qList.Title + "] ใช่หรือไม่", (pevt, pargs) => {
                    AlertPanel.AlertHide();
                    // pargs[1] carries the alert's yes or no result as a bool; false cancels
                    // without sending anything.
                    if(!(bool)pargs[1]) {
						mMap.OnSoundActive(1001);
                        return;
                    }
					mMap.OnSoundActive(1004);
					cPacket.QuestBarAdd(qList.ID);
					// After the add packet is sent, the entry is removed from QuestBarPanel's
					// list.
					questPanel.OnRemoveQuestBarInfo(qList.ID);
                }, true, 3);
            });

            mConfirm.onClick.AddListener(() => {
				mMap.OnSoundActive(1009);
				var qList = questPanel.GetQuestList().Find(key => key.ID == questKeySelect);
				cPacket.QuestBarComplete(qList.ID);
				// Reselects the quest bar using the type of the quest just completed, then hides
				// this panel and its confirm button.
				GetPanel<QuestBarPanel>().OnSelect(questTypeSelect);
				Hide();
				mConfirm.gameObject.SetActive(false);
            });

            mAbandons.onClick.AddListener(() => {
				mMap.OnSoundActive(1009);
                var qList = questPanel.GetQuestList().Find(key => key.ID == questKeySelect);
                AlertPanel.AlertShow(AlertType.BUTTON_2, "ยืนยันรายการ", "คุณต้องการยกเลิกเควสใช่หรือไม่", (pevt, pargs) => {
                    AlertPanel.AlertHide();
                    if(!(bool)pargs[1]) {
						mMap.OnSoundActive(1001);
                        return;
                    }
					mMap.OnSoundActive(1004);
	                // After the delete packet is sent, the entry is set back to AVAILABLE, which
	                // also restyles the row. OnShow then redraws this panel, and for that state it
	                // shows the Accept button.
	                cPacket.QuestDelete(qList.ID);
	                qList.SetQuestState(QuestState.AVAILABLE);
	                OnShow(qList);
                }, true, 3);
            });
		}

		public override void Run() {
			// The detail block starts hidden and is only shown once OnNonQuest, OnShow or
			// OnAcceptQuest runs.
			mTFinfo.gameObject.SetActive(false);
		}

		/// <summary>
		/// Switches between the detail layout and the "no quest" text. Type 1 (TYPE_ABANDON) shows
		/// the detail sections and hides the text, while type 0 (TYPE_NON_ACCEPT) does the reverse.
		/// Any other value hides both. All six buttons are always hidden here, and reward slots are
		/// hidden but not destroyed.
		/// </summary>
		void OnNonQuest(int evt, object[] arguments) {
			var type = (int)arguments[0];
			var questDetail = (type == TYPE_NON_ACCEPT) ? true : false;
			var checkNonQuest = (type == TYPE_ABANDON) ? true : false;
			if (!mTFinfo.gameObject.activeSelf) {
				mTFinfo.gameObject.SetActive(true);
			}
			for (var i = 0; i < mSlotItemList.Count; i++) {
				mSlotItemList[i].Hide();
			}
			mHeader.gameObject.SetActive(checkNonQuest);
			mTitle.gameObject.SetActive(checkNonQuest);
			mDesciption.gameObject.SetActive(checkNonQuest);
			mTFObjectiveInfo.gameObject.SetActive(checkNonQuest);
			mTFObjective.gameObject.SetActive(checkNonQuest);
			mHandle.gameObject.SetActive(checkNonQuest);
			mAccept.gameObject.SetActive(false);
			mNonAccept.gameObject.SetActive(false);
			mConfirm.gameObject.SetActive(false);
			mNonConfirm.gameObject.SetActive(false);
			mAbandons.gameObject.SetActive(false);
			mNonAbandons.gameObject.SetActive(false);
			mTFRewardTitle.gameObject.SetActive(checkNonQuest);
			mTFRewardSlot.gameObject.SetActive(checkNonQuest);
			mNoQuest.gameObject.SetActive(questDetail);
		}
		
		public void OnSelect(int evt, object[] arguments) {
			if (!IsShow()) {
				Show();
			}
            // The reset passes TYPE_ABANDON so that the detail sections become visible and every
            // button starts hidden. The call that follows then turns on only the buttons the state
            // needs.
            var type = new object[] { TYPE_ABANDON };
			OnNonQuest(evt, type);
            var qbInfo = (QuestBarInfoPanel)arguments[0];
			if (qbInfo.getQuestState() == QuestState.NONE || qbInfo.getQuestState() == QuestState.AVAILABLE) {
				OnShow(qbInfo);
            }
			else {
				OnAcceptQuest(qbInfo);
			}
		}
		
		void OnDeSelect(int evt, object[] arguments) {
			Hide();
		}

		/// <summary>
		/// Fills the panel for a quest that has already been taken, reading it from MapScene by the
		/// entry's ID. The old reward slots are destroyed and the bindings are cleared first, so
		/// nothing from the previous quest is kept alongside the new one.
		/// </summary>
		public void OnAcceptQuest(QuestBarInfoPanel q) {
			if(!mTFinfo.gameObject.activeSelf) {
				mTFinfo.gameObject.SetActive(true);
			}
			for(var i = 0; i < mSlotItemList.Count; ++i) {
                mSlotItemList[i].Destroy();
            }
			mSlotItemList.Clear();
			mDataBinder.Clear();
			mTFObjective.gameObject.SetActive(true);
			questKeySelect = null;
			mQuestinfo = q;
			var quest = GetScene<MapScene>().GetQuest(q.ID);
			questKeySelect = quest.Id;
			mTitle.text = quest.Name;
			mDesciption.text = quest.Description;
			questTypeSelect = (int)quest.Type;
			GetPanel<QuestBarPanel>().SaveSelectQuestId(quest.Id, quest.Type);
			if(quest.Behaviors != null) {
				if(mObjectiveList != null) {
					// Resizes the reused rows to the behavior count. For example, with 5 rows and
					// 3 behaviors, the shrink loop runs for i = 5 and 4, destroying rows 4 and 3
					// and leaving 3.
					if(quest.Behaviors.Length > mObjectiveList.Count) {
						for(int i = mObjectiveList.Count, count = quest.Behaviors.Length; i < count; ++i) {
							var info = new ObjectiveInfo();
							mObjectiveList.Add(info);
							mObjectiveList[i].Object.transform.SetParent(mTFObjectiveInfo);
						}
					}
					else if(quest.Behaviors.Length < mObjectiveList.Count) {
						for(int i = mObjectiveList.Count, count = quest.Behaviors.Length; i > count; i--) {
							mObjectiveList[i - 1].Destroy();
							mObjectiveList.Remove(mObjectiveList[i - 1]);
						}
					}
				}
				// Each row i is bound to behavior i, Detail to Detail and Success to
				// QuestComplete. After the resize, the counts match, so every index is valid.
				for(int i = 0, count = mObjectiveList.Count; i < count; ++i) {
					var bh = quest.Behaviors[i];
					var objective = mObjectiveList[i];
					mDataBinder.Add(() => bh.Detail, () => objective.Detail, DataBindingFlag.ONE);
					mDataBinder.Add(() => bh.Success, () => objective.QuestComplete, DataBindingFlag.ONE);
				}
			}
			// One new slot is created for each reward pair of ID and amount. IDs -1, -3 and -2 use
			// the gold, exp and crystal interface sprites, and any other ID loads an item icon
			// asynchronously. mIndexCurrent ends equal to the number of rewards, for example 3 for
			// three pairs.
			if(quest.Rewards != null) {
				mIndexCurrent = 0;
				foreach(KeyValuePair<int, int> rewards in quest.Rewards) {
					int ID = rewards.Key;
					int amout = rewards.Value;
					SlotItem slotItem = new SlotItem();
					slotItem.Object.transform.SetParent(mTFRewardSlot);
					mSlotItemList.Add(slotItem);
					if (ID == -1) {
						var sprite = UIResource.Instance.GetInterfaceSprite("icon_gold");
						SetItemInSlotActive(slotItem, sprite, amout);
					} else if (ID == -3) {
						var sprite = UIResource.Instance.GetInterfaceSprite("icon_exp");
						SetItemInSlotActive(slotItem, sprite, amout);
					} else if (ID == -2) {
						var sprite = UIResource.Instance.GetInterfaceSprite("icon_crystal");
						SetItemInSlotActive(slotItem, sprite, amout);
					} else {
                    	// The slot is captured by the callback, so it receives its icon and count
                    	// only when the load completes. Until then it shows whatever a fresh
                    	// SlotItem starts with.
                    	ItemResource.Instance.LoadItemAsync(ID, delegate(ItemData item) {
                        	SetItemInSlotActive(slotItem, item.Icon, amout);
                    	});
					}
					mIndexCurrent++;
				}
			}
			// SCENARIO quests show the disabled abandon button instead of the live one.
			if(quest.Type == QuestType.SCENARIO) {
				mNonAbandons.gameObject.SetActive(true);
			}
			else {
				mNonAbandons.gameObject.SetActive(false);
			}
			// Only SUCCEED offers hand-in. Every other state shows the disabled confirm button and
			// the abandon button, which SCENARIO quests do not get.
			if(q.getQuestState() == QuestState.SUCCEED) {
				mAccept.gameObject.SetActive(false);
                mNonAccept.gameObject.SetActive(false);
				mAbandons.gameObject.SetActive(false);
                mNonConfirm.gameObject.SetActive(false);
				mConfirm.gameObject.SetActive(true);
			}
            else {
                mAccept.gameObject.SetActive(false);
                mNonAccept.gameObject.SetActive(false);
				mConfirm.gameObject.SetActive(false);
                mNonConfirm.gameObject.SetActive(true);
				mAbandons.gameObject.SetActive(quest.Type != QuestType.SCENARIO);
			}
		}
		/// <summary>
		/// Fills the panel for a quest that has not been taken yet, reading it from QuestBarPanel's
		/// quest-bar collection keyed by the entry's ID. Slot and binder cleanup, row resizing,
		/// bindings and reward slots work the same way as in OnAcceptQuest.
		/// </summary>
		public void OnShow(QuestBarInfoPanel q) {
			if(!mTFinfo.gameObject.activeSelf) {
				mTFinfo.gameObject.SetActive(true);
			}
			for(var i = 0; i < mSlotItemList.Count; ++i) {
                mSlotItemList[i].Destroy();
            }
			mSlotItemList.Clear();
			mDataBinder.Clear();
			mTFObjective.gameObject.SetActive(true);
			questKeySelect = null;
			mQuestinfo = q;
			var questDic = GetPanel<QuestBarPanel>().GetQuesBarList();
			if(q.ID == questDic[q.ID].Id) {
				var quest = questDic[q.ID];
				questKeySelect = quest.Id;
				mTitle.text = quest.Name;
				mDesciption.text = quest.Description;
				GetPanel<QuestBarPanel>().SaveSelectQuestId(quest.Id, quest.Type);
				if(quest.Behaviors != null) {
					if(mObjectiveList != null) {
						if(quest.Behaviors.Length > mObjectiveList.Count) {
							for(int i = mObjectiveList.Count, count = quest.Behaviors.Length; i < count; ++i) {
								var info = new ObjectiveInfo();
								mObjectiveList.Add(info);
								mObjectiveList[i].Object.transform.SetParent(mTFObjectiveInfo);
							}
						}
						else if(quest.Behaviors.Length < mObjectiveList.Count) {
							for(int i = mObjectiveList.Count, count = quest.Behaviors.Length; i > count; i--) {
								mObjectiveList[i - 1].Destroy();
								mObjectiveList.Remove(mObjectiveList[i - 1]);
							}
						}
					}
					for(int i = 0, count = mObjectiveList.Count; i < count; ++i) {
						var bh = quest.Behaviors[i];
						var objective = mObjectiveList[i];
						mDataBinder.Add(() => bh.Detail, () => objective.Detail, DataBindingFlag.ONE);
						mDataBinder.Add(() => bh.Success, () => objective.QuestComplete, DataBindingFlag.ONE);
					}
				}
				if(quest.Rewards != null) {
					mIndexCurrent = 0;
					foreach(KeyValuePair<int, int> rewards in quest.Rewards) {
						int ID = rewards.Key;
						int amout = rewards.Value;
						SlotItem slotItem = new SlotItem();
						slotItem.Object.transform.SetParent(mTFRewardSlot);
						mSlotItemList.Add(slotItem);
						if (ID == -1) {
							var sprite = UIResource.Instance.GetInterfaceSprite("icon_gold");
							SetItemInSlotActive(slotItem, sprite, amout);
						} else if (ID == -3) {
							var sprite = UIResource.Instance.GetInterfaceSprite("icon_exp");
							SetItemInSlotActive(slotItem, sprite, amout);
						} else if (ID == -2) {
							var sprite = UIResource.Instance.GetInterfaceSprite("icon_crystal");
							SetItemInSlotActive(slotItem, sprite, amout);
						} else {
	                    	ItemResource.Instance.LoadItemAsync(ID, delegate(ItemData item) {
	                        	SetItemInSlotActive(slotItem, item.Icon, amout);
	                    	});
						}
						mIndexCurrent++;
					}
				}
				if(quest.Type == QuestType.SCENARIO) {
					mNonAbandons.gameObject.SetActive(true);
				}
				else {
					mNonAbandons.gameObject.SetActive(false);
				}
			}
			// NONE shows only the disabled accept button. Any other state except UNFINISHED, such
			// as AVAILABLE, shows the live Accept button. UNFINISHED shows the disabled confirm
			// button with the abandon button.
			if(q.getQuestState() != QuestState.UNFINISHED) {
				if(q.getQuestState() == QuestState.NONE) {
					mConfirm.gameObject.SetActive(false);
					mAccept.gameObject.SetActive(false);
                	mNonConfirm.gameObject.SetActive(false);
					mAbandons.gameObject.SetActive(false);
					mNonAccept.gameObject.SetActive(true);
				}
				else {
					mConfirm.gameObject.SetActive(false);
                	mNonAccept.gameObject.SetActive(false);
                	mNonConfirm.gameObject.SetActive(false);
					mAbandons.gameObject.SetActive(false);
					mAccept.gameObject.SetActive(true);
				}
			}
            else {
                mAccept.gameObject.SetActive(false);
                mNonAccept.gameObject.SetActive(false);
                mConfirm.gameObject.SetActive(false);
                mNonConfirm.gameObject.SetActive(true);
				mAbandons.gameObject.SetActive(true);
			}
		}

        /// <summary>
        /// Fills a reward slot with its icon and with the amount written as decimal text.
        /// </summary>
        private void SetItemInSlotActive (SlotItem item, Sprite Sprite, int amout) {
            item.Image.sprite = Sprite;
			item.CountItem = amout.ToString();
        }

		public override void Destroy() {
			mScene.RemoveListener(QuestBarMissionPanel.EVENT_SELECT_QUESTBAR, OnSelect);
			mScene.RemoveListener(QuestBarMissionPanel.EVENT_DESELECT_QUESTBAR, OnDeSelect);
			mScene.RemoveListener(QuestBarMissionPanel.EVENT_SELECT_QUESTBAR, OnSelect);
			mScene.RemoveListener(QuestBarMissionPanel.EVENT_DESELECT_QUESTBAR, OnDeSelect);
			// Empties the objective list and the binder before the base teardown runs.
			mObjectiveList.Clear();
			mDataBinder.Clear();
			base.Destroy();
		}
	}
}
