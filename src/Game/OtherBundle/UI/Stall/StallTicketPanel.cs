/*
 * Shows one stall ticket's name, icon and description with a use button, or only a "no ticket"
 * message when the item id is 0. The use button dispatches EVENT_USE. The panel hides itself when
 * the create-menu panel hides, opens its assign-name panel or dispatches event number 11.
 * Show(int) sets the widgets, then starts an async item load that fills in the name, detail and
 * icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using BaseGame;
using Game.GameBundle.Scene;
using Game.GameBundle.UI;
using Game.GameBundle.DataModel;

namespace Game.OtherBundle.UI.Stall
{
	public class StallTicketPanel : BaseUIPanel {
		public const int EVENT_USE = 11;

		#region UI Widget
		[UIPath("UseButton")]
		private Button mUseButton;
		[UIPath("AlreadyUse")]
		private Image mAlreadyUse;
		[UIPath("ItemName")]
		private Image mItemNameImg;
		[UIPath("ItemName/Text")]
		private Text mItemNameText;
		[UIPath("ItemIcon")]
		private Image mItemIconLight;
		[UIPath("ItemIcon/Image")]
		private Image mItemIcon;
		[UIPath("DetailText")]
		private Text mDetailText;

		[UIPath("NonTicketText")]
		private Text mNonTicketText;
		#endregion

		public override void Init (object[] arguments)
		{
			// Both paths of Show(int) also turn this marker off, so it stays hidden unless other
			// code turns it on.
			mAlreadyUse.gameObject.SetActive(false);
			mUseButton.onClick.AddListener(() => {
				Dispatch(EVENT_USE);
			});

			StallCreateMenuPanel panel = GetPanel<StallCreateMenuPanel>();
			panel.AddListener(StallCreateMenuPanel.EVENT_HIDE, (int evt, object[] args) => {
				Hide();
			});
			// Listens on the create-menu panel for that panel's event number 11, which equals this
			// panel's EVENT_USE value.
			panel.AddListener(EVENT_USE, (int evt, object[] args) => {
				Hide();
			});
			panel.AddListener(StallCreateMenuPanel.EVENT_OPEN_ASSIGN_NAME_PANEL, (int evt, object[] args) => {
				Hide();
			});
		}

		/// <summary>
		/// An itemId of 0 shows the "no ticket" text in place of the ticket details.
		/// </summary>
		public void Show (int itemId) {
			// The icon is turned off first so a previous ticket's sprite is not shown before the
			// new load finishes.
			mItemIcon.enabled = false;
			if (itemId == 0) {
				// The zero path turns the object on directly and returns before the Show() call at
				// the end.
				Object.SetActive(true);
				mItemIconLight.gameObject.SetActive(false);
				mAlreadyUse.gameObject.SetActive(false);
				mUseButton.gameObject.SetActive(false);
				mItemIcon.gameObject.SetActive(false);
				mItemNameImg.gameObject.SetActive(false);
				mDetailText.gameObject.SetActive(false);
				mNonTicketText.gameObject.SetActive(true);
				return;
			}

			Object.SetActive(true);
			mAlreadyUse.gameObject.SetActive(false);
			mNonTicketText.gameObject.SetActive(false);
			mItemIconLight.gameObject.SetActive(true);
			mUseButton.gameObject.SetActive(true);
			mItemIcon.gameObject.SetActive(true);
			mItemNameImg.gameObject.SetActive(true);
			mDetailText.gameObject.SetActive(true);
			// The description is read before the async load, and the callback only writes if the
			// loaded id matches.
			string[] description = Service.ItemResource.Instance.GetItemInfo(itemId);
			Service.ItemResource.Instance.LoadItemAsync(itemId, (Service.ItemData item) => {
				if (itemId == item.Id)
				{
					mItemNameText.text = item.Name;
					// A null description shows empty detail text.
					mDetailText.text = description != null ? description[0] : string.Empty;
					mItemIcon.sprite = item.Icon;
					mItemIcon.enabled = true;
				}
			});
			// The name, detail text and icon can fill in after the panel is already showing,
			// because they are set by the load callback.
			Show();
		}
	}
}
