/*
 * Shows a context menu for another player's unit and turns the player's choice into panel events.
 * After a map loads, OnLoadMapEnd hooks the combat pointer, so taps on players, monsters, NPCs and
 * the ground are re-dispatched as EVENT_TARGET_* and EVENT_TOUCH_WALK. A caller then calls
 * DisplayMenu, which rebuilds the slot list from friend and party state, places the panel near the
 * unit on screen and shows it. Clicking a slot reaches OnSelectMenu, which dispatches the matching
 * event and hides the panel. Init must run first, because it sets the scene, the slot list and the
 * panels that the other methods read.
 */
using BaseGame;
using BaseUI;
using Game.CasualBundle.Components;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Map;
using Game.GameBundle.Scene;
using Game.GameBundle.UI.Community;
using Game.GameBundle.UI.Party;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Unit
{
	public class UnitMenuPanel : BaseUIPanel
	{
		public enum UnitMenuType {
			VIEW_DETAIL, ADD_FRIEND, REMOVE_FRIEND, TRADE, INVITE_PARTY, INVITE_GUILD , CHANGE_PARTY_LEADER, KICK_OUT_PARTY, WHISPER, CLOSE
		}
		
		/// <summary>
		/// Event codes 0x0A to 0x0D relay pointer selections. 0x0A also equals
		/// UnitMenuSlot.EVENT_SELECT, which is the code AddMenu listens for on each slot.
		/// </summary>
		public const int EVENT_TARGET_MONSTER 		= 0x0A;
		public const int EVENT_TARGET_PLAYER 		= 0x0B;
		public const int EVENT_TARGET_NPC 			= 0x0C;
		public const int EVENT_TOUCH_WALK			= 0x0D;
		
		/// <summary>
		/// Menu outcome events. Group invite and group remove carry a GroupType argument; the
		/// others carry none.
		/// </summary>
		public const int EVENT_VIEW_DETAIL			= 0x14;
		public const int EVENT_GROUP_INVITE			= 0x15;
		public const int EVENT_GROUP_REMOVE			= 0x16;
		public const int EVENT_CHANGE_PARTY_LEADER	= 0x17;
		public const int EVENT_WHISPER				= 0x18;
		public const int EVENT_CLOSE				= 0x19;
		public const int EVENT_TRADE				= 0x1A;

		[UIPath("Container")]
		public RectTransform mMenuContainer;

		private CombatPointerComponent mPointer;
		private MapWorld mMap;
		private MapScene mMapScene;
		private Player mSelectPlayer;
		private List<UnitMenuSlot> mMenuSlotList;
		private CommunityPlayerListPanel mPlayerListPanel;
		private PartyPanel mPartyPanel;

		public RectTransform getMenuContainer{
			get {
				return mMenuContainer;
			}
		}

		/// <summary>
		/// Unit id passed to the latest DisplayMenu call. It is set even when that call returns
		/// early or the id is the local character's.
		/// </summary>
		public int playerId;

		public int getPlyID{
			get{ 
				return playerId;
			}
		}

		/// <summary>
		/// Subscribes to the map-load event here so OnLoadMapEnd can hook the pointer later. The
		/// container starts hidden until DisplayMenu activates it.
		/// </summary>
		public override void Init (params object[] arguments)
		{
			mMapScene = GetScene<MapScene>();
			mMapScene.AddListener(MapScene.EVENT_LOAD_MAP_END, OnLoadMapEnd);

			mPlayerListPanel = GetPanel<CommunityPlayerListPanel>();
			mPartyPanel = GetPanel<PartyPanel>();

			mMenuSlotList = new List<UnitMenuSlot>();
			mMenuContainer.gameObject.SetActive(false);
			mIsRun = false;
		}

		public override void Destroy ()
		{
			ClearSlot();

			base.Destroy ();
		}

		/// <summary>
		/// Destroys each slot's UI before emptying the list, so DisplayMenu can rebuild the menu
		/// from scratch.
		/// </summary>
		private void ClearSlot() {

			foreach (var slot in mMenuSlotList) {
				slot.Destroy();
			}

			mMenuSlotList.Clear();
		}

		/// <summary>
		/// Adds at most one slot per menu type: a type already in the list is skipped and the first
		/// slot is kept. Slots are parented to the container in call order.
		/// </summary>
		public void AddMenu(UnitMenuType type) {
			if (mMenuSlotList.FirstOrDefault(slot => slot.MenuType == type) == null) {
				UnitMenuSlot menuSlot = new UnitMenuSlot(type);
				menuSlot.Object.transform.SetParent(mMenuContainer);

				// Slots dispatch 0x0A on click, and EVENT_TARGET_MONSTER has that same value, so
				// this routes each click to OnSelectMenu.
				menuSlot.AddListener(EVENT_TARGET_MONSTER, OnSelectMenu);
				
				mMenuSlotList.Add(menuSlot);
			}
		}
		
		/// <summary>
		/// arguments[0] is the slot itself, as UnitMenuSlot.OnSelect passes it. Every branch
		/// reaches OnHidePanel, so any choice closes the menu; CLOSE also dispatches EVENT_CLOSE
		/// after hiding.
		/// </summary>
		private void OnSelectMenu(int evt, params object[] arguments) {
			UnitMenuSlot menuSlot = (UnitMenuSlot)arguments[0];

			switch (menuSlot.MenuType) {
			case UnitMenuType.VIEW_DETAIL:
				Dispatch(EVENT_VIEW_DETAIL);
				break;
			case UnitMenuType.ADD_FRIEND:
				Dispatch(EVENT_GROUP_INVITE, GroupType.FRIEND);
				break;
				
			case UnitMenuType.TRADE:
				Dispatch(EVENT_TRADE);
				break;
				
			case UnitMenuType.REMOVE_FRIEND:
				Dispatch(EVENT_GROUP_REMOVE, GroupType.FRIEND);
				break;
				
			case UnitMenuType.INVITE_PARTY:
				Dispatch(EVENT_GROUP_INVITE, GroupType.PARTY);
				break;

			case UnitMenuType.INVITE_GUILD:
				Dispatch(EVENT_GROUP_INVITE, GroupType.GUILD);
				break;

			case UnitMenuType.CHANGE_PARTY_LEADER:
				Dispatch(EVENT_CHANGE_PARTY_LEADER);
				break;
				
				
			case UnitMenuType.WHISPER:
				Dispatch(EVENT_WHISPER);
				break;
				
			case UnitMenuType.KICK_OUT_PARTY:
				Dispatch(EVENT_GROUP_REMOVE, GroupType.PARTY);
				break;

			case UnitMenuType.CLOSE:
				CloseMenu();
				Dispatch(EVENT_CLOSE);
				break;
				
			}
			OnHidePanel();
		}

		/// <summary>
		/// Blocks DisplayMenu from re-entering while it is building; each call resets it at the
		/// end.
		/// </summary>
		private bool mIsRun;

		/// <summary>
		/// Builds the menu only when unitId differs from the local character; for the local
		/// character nothing is shown. With active false, ADD_FRIEND, CHANGE_PARTY_LEADER, WHISPER
		/// and INVITE_PARTY (when no party exists) are left out. VIEW_DETAIL, REMOVE_FRIEND, TRADE,
		/// KICK_OUT_PARTY and CLOSE still appear.
		/// </summary>
		public void DisplayMenu(int unitId, Vector3 position, bool active = true) {
			playerId = unitId;

			if (mIsRun)
				return;

			mIsRun = true;

			int charId = mMapScene.GetPlayerStatus().CharId;

			if (charId != playerId) {
				ClearSlot();
				
				AddMenu(UnitMenuType.VIEW_DETAIL);

				if (!mPlayerListPanel.FindPlayer(GroupType.FRIEND, playerId)) {
					if(active)
						AddMenu(UnitMenuType.ADD_FRIEND);
				} 
				else {
					AddMenu(UnitMenuType.REMOVE_FRIEND);
				}
				
				AddMenu(UnitMenuType.TRADE);

				// For a member of the local character's party, leader actions appear only if the
				// local character leads. A non-member can be invited only by the leader of a party
				// that is not full. When no party exists, anyone can be invited.
				if (mPartyPanel.IsEstablishParty()) {
					if (mPlayerListPanel.FindPlayer(GroupType.PARTY, playerId)) {
						if (mPartyPanel.IsLeader(charId)) {
							if(active)
								AddMenu(UnitMenuType.CHANGE_PARTY_LEADER);
							AddMenu(UnitMenuType.KICK_OUT_PARTY);
						}
					} else if(mPartyPanel.IsLeader(charId) && !mPartyPanel.IsFullMember()){
						AddMenu(UnitMenuType.INVITE_PARTY);
					}

				}else if(active){
					AddMenu(UnitMenuType.INVITE_PARTY);
				}

				if(active)
					AddMenu(UnitMenuType.WHISPER);
				
				AddMenu(UnitMenuType.CLOSE);
				
				// Places the panel at the unit's screen point, then clamps its anchored position
				// so the whole menu stays inside an 854 by 450 area.
				Object.transform.position = Camera.main.WorldToScreenPoint(position);

				var rectTransform = (RectTransform)Object.transform;

				Vector2 anchoredPosition = rectTransform.anchoredPosition;
				Vector2 rectSize = Vector2.zero;
				if(mMenuSlotList.Count > 0)
					rectSize = mMenuSlotList[0].RectSize;

				// The menu height assumes each slot matches the first slot's size: slot height
				// times slot count.
				float width = rectSize.x;
				float height = rectSize.y * mMenuSlotList.Count;

				// Example: x 800 with width 100 gives 900 > 854, so x drops by 46 to 754. A
				// negative x is raised to 0. The y axis is handled the same way against 450.
				if (anchoredPosition.x + width > 854)
				{
					anchoredPosition.x -= anchoredPosition.x + width - 854;
				} else if (anchoredPosition.x < 0)
				{
					anchoredPosition.x += -anchoredPosition.x;
				}

				if (anchoredPosition.y + height > 450)
				{
					anchoredPosition.y -= anchoredPosition.y + height - 450;
				} else if (anchoredPosition.y < 0)
				{
					anchoredPosition.y += -anchoredPosition.y;
				}

				rectTransform.anchoredPosition = anchoredPosition;
				// Only when the panel goes from hidden to shown is it moved to the last sibling,
				// so it draws above its siblings, and Show is called.
				if (!mMenuContainer.gameObject.activeSelf) {
					Object.transform.SetAsLastSibling();
					mMenuContainer.gameObject.SetActive(true);
					Show();
				}
				
				mPlayerListPanel.AddMenuListener();
			}
			mIsRun = false;
		}

		/// <summary>
		/// Picks the first unit in the list that is not the local character and records it as
		/// SelectPlayer; the cast expects that unit to be a Player. If every unit is the local
		/// character, units[0] is dispatched and SelectPlayer is left unchanged, so the list must
		/// not be empty.
		/// </summary>
		private void OnSelectPlayer(ComponentEvent evt) {
			List<BaseUnit> units = (List<BaseUnit>)evt.Arguments[0];

			int charId = mMapScene.GetPlayerStatus().CharId;

			
			foreach (BaseUnit unit in units) {
				if (unit.Id != charId) {
					SelectPlayer = (Player)unit;
					Dispatch(EVENT_TARGET_PLAYER, unit);
					return;
				}
			}
			Dispatch(EVENT_TARGET_PLAYER, units[0]);
		}

		private void OnTouchWalk(ComponentEvent evt) {
			int x = (int)evt.Arguments[0];
			int y = (int)evt.Arguments[1];
			Dispatch (EVENT_TOUCH_WALK, x, y);
		}
		
		/// <summary>
		/// Only the first unit in the list is forwarded.
		/// </summary>
		private void OnSelectMonster(ComponentEvent evt) {
			List<BaseUnit> units = (List<BaseUnit>)evt.Arguments[0];
			Dispatch(EVENT_TARGET_MONSTER, units[0]);
		}
		
		private void OnSelectNPC(ComponentEvent evt) {
			List<BaseUnit> units = (List<BaseUnit>)evt.Arguments[0];
			Dispatch(EVENT_TARGET_NPC, units[0]

             );
		}

		private void OnCloseMenu(ComponentEvent evt) {
			CloseMenu();
		}
		
		/// <summary>
		/// Runs on each map load. It fetches the local player's pointer from the new MapWorld and
		/// subscribes the relay handlers to that pointer.
		/// </summary>
		private void OnLoadMapEnd(int evt, params object[] arguments) {
			MapWorld mapWorld = (MapWorld)arguments [0];
			mPointer = mapWorld.GetPointer(mMapScene.GetPlayer());
			
			mPointer.AddListener(CombatPointerComponent.EVENT_SELECT_PLAYER, OnSelectPlayer);
			mPointer.AddListener(CombatPointerComponent.EVENT_SELECT_MONSTER, OnSelectMonster);
			mPointer.AddListener(CombatPointerComponent.EVENT_SELECT_NPC, OnSelectNPC);
			mPointer.AddListener(CombatPointerComponent.EVENT_CANCEL_SELECTION, OnCloseMenu);
			mPointer.AddListener(CombatPointerComponent.EVENT_TOUCH_WALK, OnTouchWalk);
		}

		public Player SelectPlayer {
			get {
				return mSelectPlayer;
			}
			set {
				mSelectPlayer = value;
			}
		}

		/// <summary>
		/// Moves the panel to the first sibling, behind the others, which reverses the ordering
		/// that DisplayMenu applies.
		/// </summary>
		public void OnHidePanel() {
			mMenuContainer.gameObject.SetActive(false);
			Object.transform.SetAsFirstSibling();
			Hide ();
		}

		/// <summary>
		/// Hides only while the container is showing, so a second call does nothing.
		/// </summary>
		public void CloseMenu ()
		{
			if (mMenuContainer.gameObject.activeSelf) {
				OnHidePanel();
			}
		}
	}
}
