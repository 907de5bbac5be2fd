/*
 * Passes quest selections on from QuestBarPanel. It plays a sound and dispatches the same
 * QuestBarInfoPanel under its own event 10, which QuestBarDetailPanel listens to. It also shows or
 * hides its "no quest" text when QuestBarPanel reports that no quests are available.
 */
using System.Collections.Generic;
using BaseUI;
using Game.GameBundle.DataModel.Quest;
using Game.GameBundle.Scene;
using UnityEngine;
using UnityEngine.UI;

namespace Game.OtherBundle.UI.QuestBar {
	public class QuestBarMissionPanel : BaseUIPanel {
		public const int EVENT_SELECT_QUESTBAR = 10;
		public const int EVENT_DESELECT_QUESTBAR = 11;
		[UIPath("Info/List")] Transform mTFTranform;
		[UIPath("Info/Scrollbar")] Scrollbar mScrollbar;
		[UIPath("NoQuestText")] Text mNoQuest;
		MapScene mMap;
		public QuestBarMissionPanel() {

		}

		public override void Init(object[] arguments) {
			mMap = GetScene<MapScene>();
			mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);
			var questbar = GetPanel<QuestBarPanel>();
			questbar.AddListener(QuestBarPanel.EVENT_SELECT_QUESTBAR, OnSelect);
			// QuestBarPanel.EVENT_NONE_QUESTBAR carries an int in arguments[0], where 0 shows the
			// "no quest" text and any other value hides it.
			questbar.AddListener(QuestBarPanel.EVENT_NONE_QUESTBAR, OnNonQuest);
			// The "no quest" text starts hidden until OnNonQuest receives a 0.
			mNoQuest.gameObject.SetActive(false);
		}

		void OnNonQuest(int evt, object[] arguments) {
			var type = (int)arguments[0];
			var showOrHide = (type == 0) ? true : false;
			mNoQuest.gameObject.SetActive(showOrHide);
		}

		/// <summary>
		/// Re-dispatches with arguments[0] unchanged, so listeners can cast it back to
		/// QuestBarInfoPanel.
		/// </summary>
		void OnSelect(int evt, object[] arguments) {
			mMap.OnSoundActive(1005);
			var intance = (QuestBarInfoPanel)arguments[0];
			Dispatch(EVENT_SELECT_QUESTBAR, new object[] { intance });
		}

		public Transform GetTranform {
			get { return mTFTranform; }
		}
		public override void Hide() {
			base.Hide();
		}

		public override void Destroy() {
			base.Destroy();
		}
	}
}
