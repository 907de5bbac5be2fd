/*
 * Represents one quest row in the quest bar. It holds the quest's ID and exposes its title, type,
 * level and money texts, which read from and write to the displayed Text components directly. The
 * quest state set through SetQuestState decides the row's colors and whether the lock overlay is
 * shown. QuestBarDetailPanel reads that state to choose its buttons.
 */
using System;
using BaseUI;
using Game.GameBundle.DataModel.Quest;
using UnityEngine;
using UnityEngine.UI;

namespace Game.OtherBundle.UI.QuestBar {
	public class QuestBarInfoPanel : BaseUI.BaseUI {
		string Id;
		[UIPath("Detail/Title")] Text mTitle;
        [UIPath("Detail/Image")] Image mImage;
		[UIPath("Detail/Lock")] GameObject mLock;
        [UIPath("Detail/Type")] Text mtype;
        [UIPath("Detail/Level")] Text mLevel;
        [UIPath("Detail/Money")] Text mMoney;
        [UIPath("Detail/Icon")] Image mMoneyIcon;
		[UIPath("Detail/IconNotification")] Image mIcon;
		[UIPath("Detail")] Toggle mButton;

		QuestState questState;
		bool questSelect;

		public string ID {
			get { return Id; }
			set { Id = value; }
		}

		public string Title {
			get { return mTitle.text; }
			set { mTitle.text = value; }
		}

		public Image ImageType {
			get { return mImage; }
			set { mImage = value; }
		}

		public GameObject ImageLock {
			get { return mLock; }
			set { mLock = value; }
		}

		public string Type {
			get { return mtype.text; }
			set { mtype.text = value; }
		}

		public string Level {
			get { return mLevel.text; }
			set { mLevel.text = value; }
		}

		public string Money {
			get { return mMoney.text; }
			set { mMoney.text = value; }
		}

		public Toggle GetButton {
			get { return mButton; }
		}

		public Image SetIcon {
			get { return mIcon; }
			set { mIcon = value; }
		}

		public Image SetMoneyIcon {
			get { return mMoneyIcon; }
			set { mMoneyIcon = value; }
		}

		/// <summary>
		/// A plain flag stored on the row, separate from the toggle's isOn, which IsSelectQuest
		/// uses.
		/// </summary>
		public bool QuestSelect {
			get { return questSelect; }
			set { questSelect = value; }
		}
		
		/// <summary>
		/// Setting this also shows or hides the lock to match the quest state, before the toggle changes.
		/// </summary>
		public bool IsSelectQuest {
			get { return mButton.isOn; }
			set {
				SetOnOffLockButton(questState == QuestState.NONE);
				mButton.isOn = value;
			}
		}

		/// <summary>
		/// NONE greys the title, colors the level red, uses the inactive menu color and shows the
		/// lock. Every other state uses white, grey, the active color and no lock.
		/// </summary>
		public void SetQuestState(QuestState qS) {
			questState = qS;
			if(questState == QuestState.NONE) {
		    	mTitle.color = Color.gray;
		    	mLevel.color = Color.red;
		    	mImage.color = Settings.ColorSettings.MENU_INACTIVE_COLOR;
		    	SetOnOffLockButton(true);
			}
			else {
				mTitle.color = Color.white;
				mLevel.color = Color.gray;
				mImage.color = Settings.ColorSettings.MENU_ACTIVE_COLOR;
				SetOnOffLockButton(false);
			}
		}
		
		public QuestState getQuestState() {
			return questState;
		}
		
		public void SetOnOffLockButton(bool value) {
			mLock.gameObject.SetActive(value);
		}

		public void SetOnoffNotification(Boolean value) {
			mIcon.gameObject.SetActive(value);
		}
	}
}
