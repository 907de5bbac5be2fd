/*
 * Lists ticket slots, which AddTicket registers in a ToggleManager by their Id. Selecting one
 * stores it as CurrentSlot, dispatches EVENT_SELECT with its item id and shows that inventory
 * item's detail. Deselecting hides the description. StallCreateMenuPanel events drive when the
 * panel shows and hides.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using BaseGame;
using Libraries;
using Game.GameBundle.UI;
using Game.GameBundle.DataModel;

namespace Game.OtherBundle.UI.Stall
{
	public class StallTicketListPanel : BaseUIPanel {
		public const int EVENT_SELECT = 11;

		[UIPath("TicketList/Container")]
		private Transform mContainer;

		private ToggleManager mChoiceManager;

		private List<StallTicketSlot> mSlotList;

		private StallTicketSlot mSlot;

		public StallTicketSlot CurrentSlot {
			get {
				return mSlot;
			}
		}

		public override void Init (object[] arguments)
		{
			mChoiceManager = new ToggleManager(false);
			mSlotList = new List<StallTicketSlot>();
			mChoiceManager.OnSelect += (int id) => { OnSelectSlot(id); };
			mChoiceManager.OnDeselect += (int id) => { OnDeselectSlot(id); };

			StallCreateMenuPanel panel = GetPanel<StallCreateMenuPanel>();

			panel.AddListener(StallCreateMenuPanel.EVENT_HIDE, (int evt, object[] args) => {
				Hide();
			});
			panel.AddListener(StallCreateMenuPanel.EVENT_OPEN_TICKET_PANEL, (int evt, object[] args) => {
				Show();
			});
			panel.AddListener(EVENT_SELECT, (int evt, object[] args) => {
				Hide();
			});
			panel.AddListener(StallCreateMenuPanel.EVENT_OPEN_ASSIGN_NAME_PANEL, (int evt, object[] args) => {
				Hide();
			});
		}

		public void AddTicket (StallTicketSlot slot) {
			slot.Transform.SetParent(mContainer);
			// The manager keys on slot.Id, which OnSelectSlot uses as the list index, so ids must
			// match the order slots are added: 0, 1, 2 and so on.
			mChoiceManager.Add(slot.Id, slot.Button);
			mSlotList.Add(slot);
		}

		/// <summary>
		/// Destroys the slots before clearing the manager, and leaves the list empty for a fresh
		/// set of AddTicket calls.
		/// </summary>
		public void Clear () {
			foreach (StallTicketSlot slot in mSlotList) {
				slot.Destroy();
			}
			mChoiceManager.Clear(false);
			mSlotList.Clear();
		}

		public void OnSelectSlot (int id) {
			mSlot = mSlotList[id];
			Dispatch(EVENT_SELECT, mSlot.ItemId);
			// Detail is shown only when the slot holds an item (ItemId above 0). It reads the main
			// inventory at the slot's InventoryIndex.
			GetPanel<DescriptionPanel>().ShowInventoryDetail((mSlot.ItemId > 0), InventoryType.MAIN, mSlot.InventoryIndex);
		}

		private void OnDeselectSlot (int id) {
			GetPanel<DescriptionPanel>().HideDescription();
		}

		public void Deselect () {
			mChoiceManager.Deselect();
		}
	}
}
