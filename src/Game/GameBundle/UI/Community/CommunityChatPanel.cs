/*
 * Drives the community chat window. Incoming chat packets are routed by type and tab id into
 * ChatRoomSlot objects, each of which keeps its own text. Every routed line is also appended to
 * the first room created (the All room) and echoed to the mini chat box. Create builds the four
 * fixed rooms at indexes 0 to 3, and later routing by index depends on that order; whisper rooms
 * are added on demand and removed when closed. Create must run before Init, which binds packet
 * handlers, menu listeners and emotion slots. Outgoing text goes from the input field, the send
 * button or the touch keyboard through SendMessage to the packet controller.
 */
namespace Game.GameBundle.UI.Community
{
	using System.Collections.Generic;
	using BaseUI;
	using Controller;
	using DataModel.Chat;
	using DataModel.MMO;
	using Libraries;
	using Network;
	using Scene;
	using Service;
	using Settings;
	using UI.ChatBox;
	using UI.Notification;
	using UI.Shortcut;
	using UnityEngine;
	using UnityEngine.UI;

	public class CommunityChatPanel : BaseUIPanel
	{

		/// <summary>
		/// Keys under which the action and emotion toggles are registered in the toggle manager.
		/// </summary>
		public const int NONE = 0;
		public const int ACTION = 1;
		public const int EMOTION = 2;
		/// <summary>
		/// Event ids passed to Dispatch; listeners of this panel receive them with the arguments
		/// given at each Dispatch call.
		/// </summary>
		public const int EVENT_CHAT_BALLOON = 10;
		public const int EVENT_CHAT_COUNT_CHANGED = 11;
		public const int EVENT_SYSTEM_AlERT = 12;

		/// <summary>
		/// Emotion slots are created for ids 1 through this value inclusive, so 22 slots in all.
		/// </summary>
		private const int MAX_EMOTION = 22;

		[UIPath("HomeButton")]
		private Button mHomeButton;           // Chat Room All Button

		[UIPath("HomeButton/Image")]
		private Image mHomeButtonImage;       // Chat Room All Button Color

		[UIPath("ChatRoomList")]
		private Transform mTopChatRoomContainer; // Top Chat Room List Container

		[UIPath("MoreButton")]
		private Button mMoreButton;           // More Chat Room Button

		[UIPath("MoreButton/Number")]
		private GameObject mMoreNumberObject;       // More Chat Room Number

		[UIPath("MoreButton/Number/Value")]
		private Text mMoreNumberText;         // Number of More Chat Rooms

		[UIPath("BGOutSide")]
		private GameObject mBGOutSide;		//background when click minichat(show chat panel from the minichat)

		[UIPath("BGOutSide/OnChat/Button")]
		private Button mBGOutSideButton;	//button when click the background from minichat

		[UIPath("ChatZone/ChatArea/ChatText")]
		private Text mChatText;               // Chat Content

		[UIPath("ChatZone/ChatArea/Scrollbar")]
		private Scrollbar mChatScrollbar;     // Chat Content Scroll Bar

		[UIPath("ChatZone/InputField")]
		private InputField mInputField;       // Chat Input

		[UIPath("ChatZone/SendButton")]
		private Button mSendButton;           // Send Chat

		[UIPath("ChatZone/SendTypeButton")]
		private Button mSendTypeButton;       // Send Chat Type

		[UIPath("ChatZone/SendTypeButton/Image")]
		private Image mSendTypeImage;         // Chat Type Image Color

		[UIPath("ChatZone/TapList/SelectTypeArea")]
		private Transform mSelectTypeArea;    // Select Chat Room Slot Area

		[UIPath("ChatZone/LeftButton")]
		private Button mLeftButton;           // Chat Room Slot Left Button

		[UIPath("ChatZone/RightButton")]
		private Button mRightButton;          // Chat Room Slot Right Button

		[UIPath("ChatRoomArea")]
		private GameObject mChatRoomArea;     // Chat Room Area

		[UIPath("ChatRoomArea/Container")]
		private Transform mChatRoomContainer; // Chat Room List Container

		[UIPath("ChatRoomArea/Scrollbar")]
		private Scrollbar mChatRoomScrollbar; // Chat Room List Scroll Bar

		[UIPath("ChatZone/KeyboardButton")]
		private Button mKeyBoardButton;          // Send Keyboard
		[UIPath("ChatZone/EmotionButton")]
		private Toggle mEmotionButton;          // Emotion Toggle
		[UIPath("ChatZone/BGWhisperName")]
		private GameObject mBGWhisperName;          // Whisper Name gameObject
		[UIPath("ChatZone/BGWhisperName/Text")]
		private Text mBGWhisperNameText;          // Whisper Name

		[UIPath("ChatZone/CloseButton")]
		private Button mCloseChatRoomButton;  // Close Chat Room


		[UIPath("Emotion")]
		private GameObject mEmotion; //emotion
		[UIPath("Emotion/ScrollRect/Container")]
		private GameObject mContent;//content

		[UIPath("ChatZone/ActionButton")]
		private Toggle mActionButton;

		/// <summary>
		/// List order differs from on-screen order: fixed rooms are appended, while whisper rooms
		/// are appended here but shown first in the tab strip.
		/// </summary>
		private List<ChatRoomSlot> mChatRoomList;
		private List<EmotionSlot> mEmotionSlotList;

		private ChatRoomSlot mAllChatRoom;
		public ChatRoomSlot mCurrentChatRoom;
		private PacketController cPacket;
		private PacketBinder mPacketBinder;

		TouchScreenKeyboard keyboard;

		private CommunityMenuPanel mMenuPanel;
		private CommunityPlayerListPanel mPlayerListPanel;

		private MiniChatBoxPanel mMiniChatBox;
		private NotificationPanel mNotificationPanel;

		private ToggleManager mToggleManager;
		/// <summary>
		/// Starting x of the tab strip, captured in Create so that scrolling can be reset to the
		/// first tab.
		/// </summary>
		private float mBaseXSelectTypeArea;
		/// <summary>
		/// How many 65-unit steps the tab strip has been shifted left; 0 means the first tab is at
		/// the left edge.
		/// </summary>
		private int mChatRoomListCountMove;
		/// <summary>
		/// Backing value of ChatCount, the number of rooms currently flagged as having unread
		/// messages.
		/// </summary>
		private int mAlertCount;
		/// <summary>
		/// Panel position captured in Create; OnHide restores it after OnShowChatOutSide has moved
		/// the panel.
		/// </summary>
		private Vector3 mBasePosition;
	
	

		public CommunityChatPanel()
		{

		}

		public override void Create()
		{
			// Captured before anything moves the panel, so that this is the resting position.
			mBasePosition = Object.transform.position;
			mBaseXSelectTypeArea = mSelectTypeArea.localPosition.x;
			mChatRoomList = new List<ChatRoomSlot>();
			mEmotionSlotList = new List<EmotionSlot>();

			// onEndEdit also fires when the field loses focus, so the message is sent only while
			// Return or keypad Enter is held.
			mInputField.onEndEdit.AddListener((string keyEvent) =>
			{
				if (Input.GetKey (KeyCode.Return) || Input.GetKey (KeyCode.KeypadEnter)) {
					OnSendMessage(keyEvent);
				}
			});
			mHomeButton.onClick.AddListener(OnHomeButton);

			mMoreButton.onClick.AddListener(delegate ()
			{
				mChatRoomArea.SetActive(!mChatRoomArea.activeSelf);
			});

			mSendButton.onClick.AddListener(delegate ()
			{
				OnSendMessage(mInputField.text);
			});

			// Four tabs fit in view, so scrolling only applies beyond four rooms. Moving left
			// shifts the strip right by one 65-unit slot and disables this button on reaching step
			// 0.
			mLeftButton.onClick.AddListener(delegate ()
			{
				if (mChatRoomList.Count > 4) {
					int mMaxCount = mChatRoomList.Count - 4;

					if (mMaxCount >= mChatRoomListCountMove) {
						mSelectTypeArea.localPosition = new Vector3(mSelectTypeArea.localPosition.x + 65f, mSelectTypeArea.localPosition.y);
						mChatRoomListCountMove -= 1;

						mRightButton.interactable = true;
						mLeftButton.interactable = (mChatRoomListCountMove == 0 ? false : true);
					}
				}
			});

			// With 6 rooms the maximum is 6 - 4 = 2 steps; each press moves the strip 65 units
			// left until the count reaches 2, and then this button is disabled.
			mRightButton.onClick.AddListener(delegate ()
			{
				if (mChatRoomList.Count > 4) {
					int mMaxCount = mChatRoomList.Count - 4;

					if (mChatRoomListCountMove < mMaxCount) {
						mSelectTypeArea.localPosition = new Vector3(mSelectTypeArea.localPosition.x - 65f, mSelectTypeArea.localPosition.y);
						mChatRoomListCountMove += 1;

						mLeftButton.interactable = true;
						mRightButton.interactable = (mChatRoomListCountMove == mMaxCount ? false : true);
					}
				}
			});

			mKeyBoardButton.onClick.AddListener(delegate() {
				OnChatButton();
			});

			mCloseChatRoomButton.onClick.AddListener(delegate ()
			{
				OnCloseChatRoom();
			});

			// The fixed rooms are added with isSendType true, so they are appended in this order
			// and land at list indexes 0 to 3 with id 0. SetMessage and OnHomeButton rely on these
			// positions.
			AddChatRoom(ChatType.All, 0, "ทั้งหมด", true);
			AddChatRoom(ChatType.PARTY, 0, "ปาร์ตี้", true);
			AddChatRoom(ChatType.GUILD, 0, "กิลด์", true);
			AddChatRoom(ChatType.SYSTEM, 0, "ระบบ", true);

			mToggleManager = new ToggleManager();
			mToggleManager.Add(ACTION, mActionButton);
			mToggleManager.Add(EMOTION, mEmotionButton);
			mToggleManager.OnSelect += OnSelectMenu;
			mToggleManager.OnDeselect += OnDeselectMenu;

			// Index 0 is the first room added above, which receives a copy of every message in
			// SetMessage.
			mAllChatRoom = mChatRoomList[0];
			SetActiveSendType(true, ChatType.All);
			mCurrentChatRoom = mAllChatRoom;

			// The More button starts hidden; OnCloseChatRoom also hides it once fewer than 8 rooms
			// remain.
			mMoreButton.gameObject.SetActive(false);
		}

		public override void Init(object[] arguments)
		{
			PacketEvent mPacketEvent = cPacket.GetPacketEvent();
			mPacketBinder = cPacket.CreateBinder();
			// Binds the server chat, alert and item-alert events to their handlers; Destroy clears
			// the binder.
			mPacketBinder.Add <System.Action<PacketChatMessage>>("ChatMessage", mPacketEvent.ChatMessage, ChatMessage);
			mPacketBinder.Add <System.Action<int, string, string>>("ChatAlert", mPacketEvent.ChatAlert, AlretMessage);
			mPacketBinder.Add <System.Action<int, string>>("ChatAlertItem", mPacketEvent.ChatAlertItem, AlretMessageItem);

			mChatScrollbar.OnInitializePotentialDrag(EventSetting.Pointer);
			mChatRoomScrollbar.OnInitializePotentialDrag(EventSetting.Pointer);

			mMenuPanel = this.GetPanel<CommunityMenuPanel>();

			// The community menu drives visibility: choosing chat shows this panel, while choosing
			// party, closing the menu or hiding the menu hides it.
			mMenuPanel.AddListener((int)CommunityMenuPanel.CommunityMenu.CHAT, delegate (int evt, object[] args)
			{
				Show();
			});

			mMenuPanel.AddListener((int)CommunityMenuPanel.CommunityMenu.PARTY, delegate (int evt, object[] args)
			{
				Hide();
			});

			mMenuPanel.AddListener((int)CommunityMenuPanel.Event.CloseMenu, delegate (int evt, object[] args)
			{
				Hide();
			});

			mMenuPanel.AddListener(BaseUIPanel.EVENT_HIDE, delegate (int evt, object[] args)
			{
				Hide();
			});

			mPlayerListPanel = this.GetPanel<CommunityPlayerListPanel>();
			mPlayerListPanel.AddListener(CommunityPlayerListPanel.EVENT_WHISPER, OnWhisper);

			mAlertCount = 0;

			mActionButton.onValueChanged.AddListener(delegate(bool change)
			{
			});

			// The emotion list is visible exactly while the emotion toggle is on, so deselecting
			// the toggle also hides the list.
			mEmotionButton.onValueChanged.AddListener(delegate(bool change)
				{
				mEmotion.gameObject.SetActive(change);
			});

			mBGOutSideButton.onClick.AddListener(delegate()
				{
					OnHide();
				});

			// Emotion ids start at 1, not 0.
			for (int i = 1;i <= MAX_EMOTION; i++) {

				addEmotionSlot (i);
			
			}

		}

		public override void Destroy()
		{
			mPacketBinder.Clear();

			// Each lambda passed here is a new delegate instance, separate from the one passed to
			// AddListener in Init.
			mMenuPanel.RemoveListener((int)CommunityMenuPanel.CommunityMenu.CHAT, delegate (int evt, object[] args)
			{
				Show();
			});

			mMenuPanel.RemoveListener((int)CommunityMenuPanel.CommunityMenu.PARTY, delegate (int evt, object[] args)
			{
				Hide();
			});

			mMenuPanel.RemoveListener((int)CommunityMenuPanel.Event.CloseMenu, delegate (int evt, object[] args)
			{
				Hide();
			});

			mMenuPanel.RemoveListener(BaseUIPanel.EVENT_HIDE, delegate (int evt, object[] args)
			{
				Hide();
			});

			mPlayerListPanel.RemoveListener(CommunityPlayerListPanel.EVENT_WHISPER, OnWhisper);

			// Destroys every room slot, including the fixed ones, and leaves null entries in the
			// list.
			for (int i = 0; i < mChatRoomList.Count; i++)
			{
				mChatRoomList[i].Destroy();
				mChatRoomList[i] = null;
			}

			base.Destroy();
		}

		void OnShow(){
			mBGOutSide.SetActive (false);
			Show ();
		}

		/// <summary>
		/// Leaves the outside-chat mode: restores the position, hides the background overlay and
		/// the panel, tells SwitchTarget, and brings back the mini chat box and quick slots.
		/// </summary>
		void OnHide(){
			Object.transform.position = mBasePosition;
			mBGOutSide.SetActive (false);
			Hide();
			this.GetPanel<SwitchTarget>().OnChatOutSide(true);
			this.GetPanel<MiniChatBoxPanel>().Show();
			this.GetPanel<QuickSlotPanel>().Show();
		}

		public void OnHideOutSide(){
			if (IsShow ()) {
				OnHide ();
			}
		}

		/// <summary>
		/// Subscribes the panel to the slot's close, message-changed and select events. A room with
		/// isSendType false is a whisper room: it becomes the first tab on screen, and the strip
		/// scroll resets to the start with only the right button enabled.
		/// </summary>
		private ChatRoomSlot AddChatRoom(ChatType type, int id, string nameRoom, bool isSendType = false)
		{
			ChatRoomSlot chatroom = new ChatRoomSlot(type, id, nameRoom, isSendType);
			chatroom.AddListener(ChatRoomSlot.EVENT_CLOSE, OnCloseChatRoom);
			chatroom.AddListener(ChatRoomSlot.EVENT_MESSAGE_CHANGED, OnUpdateMessage);
			chatroom.AddListener(ChatRoomSlot.EVENT_SELECT, OnSelectChatRoom);

			if (isSendType)
			{
				chatroom.Object.transform.SetParent(mSelectTypeArea);
			}
			else {
				chatroom.Object.transform.SetParent(mSelectTypeArea);
				chatroom.Object.transform.SetAsFirstSibling();
				mSelectTypeArea.localPosition = new Vector3(mBaseXSelectTypeArea, mSelectTypeArea.localPosition.y);
				mChatRoomListCountMove = 0;
				mLeftButton.interactable = false;
				mRightButton.interactable = true;
			}

			mChatRoomList.Add(chatroom);

			return chatroom;
		}

		private void OnSelectChatRoom(int evt, object[] arguments)
		{
			SelectChatRoom((ChatRoomSlot)arguments[0]);
		}

		/// <summary>
		/// Matches on type alone, except that whisper rooms must also match on Id. The loop does
		/// not stop at the first match, so when several rooms match, the last one stays selected.
		/// </summary>
		public void SelectChatRoomFromMinichatRoom(ChatRoomSlot chatroom){
			for(int i = 0; i < mChatRoomList.Count; i++){
				if (mChatRoomList [i].Type == chatroom.Type) {
					if (chatroom.Type != ChatType.WHISPER) {
						SelectChatRoom (mChatRoomList [i]);		
					} else if (chatroom.Id == mChatRoomList [i].Id) {
						SelectChatRoom (mChatRoomList [i]);
					}

				}
			}

		}

		/// <summary>
		/// Deactivates the old room, closes the room list area, shows the new room's text, and
		/// updates the type highlight. The whisper name and the close button are enabled only for
		/// whisper rooms, so fixed rooms cannot be closed from the close button.
		/// </summary>
		private void SelectChatRoom(ChatRoomSlot chatRoom)
		{
			if (mCurrentChatRoom != null)
			{
				mCurrentChatRoom.SetRoomActive(false);

			}

			if (mChatRoomArea.activeSelf)
			{
				mChatRoomArea.SetActive(false);
			}
				
			mCurrentChatRoom = chatRoom;

			mChatText.text = mCurrentChatRoom.Message;

			SetActiveSendType(true, chatRoom.Type);
				
			if (mCurrentChatRoom.Type  == ChatType.WHISPER ) {
				mBGWhisperNameText.text = chatRoom.RoomName;
				mBGWhisperName.SetActive (true);
				mCloseChatRoomButton.interactable = true;


			} else {
				mBGWhisperNameText.text = string.Empty;
				mBGWhisperName.SetActive (false);
				mCloseChatRoomButton.interactable = false;
			}
		}

		/// <summary>
		/// The color is applied both to the send-type image and to the home button image. Each
		/// room's SetSelect receives true when its type differs from the given type, so only rooms
		/// of that type get false.
		/// </summary>
		private void SetActiveSendType(bool flag, ChatType type)
		{
			Image mMenuImage = mHomeButtonImage;
			Color mColor = (flag ? ColorSettings.MENU_ACTIVE_COLOR : ColorSettings.MENU_INACTIVE_COLOR);

			mSendTypeImage.color = mColor;
			mMenuImage.color = mColor;

			mSendTypeButton.interactable = flag;

			for (int i = 0; i < mChatRoomList.Count; i++)
			{
				mChatRoomList[i].SetSelect(type != mChatRoomList[i].Type);

			}
		}

		private void OnHomeButton()
		{
			SelectChatRoom(mChatRoomList[0]);
		}

		/// <summary>
		/// A room that is not current is flagged and counted once only if its Id is nonzero, so the
		/// fixed id-0 rooms never raise the count. For the current room, the visible text is simply
		/// refreshed.
		/// </summary>
		private void OnUpdateMessage(int evt, object[] arguments)
		{
			ChatRoomSlot mChatRoom = (ChatRoomSlot)arguments[0];

			if (mCurrentChatRoom != mChatRoom)
			{
				if (mChatRoom.Id != 0 && !mChatRoom.IsAlert) {
					mChatRoom.IsAlert = true;
					ChatCount++;
				}
			}
			else {
				mChatText.text = mChatRoom.Message;
			}
		}

		/// <summary>
		/// Closes whichever room is current, then falls back to the first room and resets the tab
		/// strip. The right button is enabled only if more than four rooms remain.
		/// </summary>
		private void OnCloseChatRoom()
		{
			int mIndex = mChatRoomList.IndexOf(mCurrentChatRoom);

			if (mIndex >= 0)
			{
				mChatRoomList.RemoveAt(mIndex);

				mCurrentChatRoom.Destroy();

				mCurrentChatRoom = mChatRoomList[0];
				mCurrentChatRoom.SelectRoom();

				mSelectTypeArea.localPosition = new Vector3(mBaseXSelectTypeArea, mSelectTypeArea.localPosition.y);
				mChatRoomListCountMove = 0;
				mLeftButton.interactable = false;
				mRightButton.interactable = (mChatRoomList.Count > 4 ? true : false);
			}
		}

		/// <summary>
		/// Closes the room that raised the event. If it was flagged as unread, the unread count is
		/// reduced, and if it was current, the first room is selected instead.
		/// </summary>
		private void OnCloseChatRoom(int evt, object[] arguments)
		{
			ChatRoomSlot mChatRoom = (ChatRoomSlot)arguments[0];
			int mIndex = mChatRoomList.IndexOf(mChatRoom);

			if (mIndex >= 0)
			{
				
				mChatRoomList.RemoveAt(mIndex);

				if (mCurrentChatRoom == mChatRoom)
				{
					mCurrentChatRoom = mChatRoomList[0];
					mCurrentChatRoom.SelectRoom();
				}

				if (mChatRoom.IsAlert)
				{
					ChatCount--;
				}

				mChatRoom.Destroy();

				// When a room at index 4 to 6 is removed and more than 7 rooms remain, the room
				// now at index 7 is moved to the top container.
				if (mIndex > 3 && mIndex < 7 && mChatRoomList.Count > 7)
				{
					ChatRoomSlot mMoveToSlot = mChatRoomList[7];
					mMoveToSlot.Object.transform.SetParent(mTopChatRoomContainer);
				}

				if (mChatRoomList.Count < 8)
				{
					if (mMoreButton.gameObject.activeSelf)
					{
						mMoreButton.gameObject.SetActive(false);
					}
				}
				else {
					// Shows how many rooms lie beyond the first seven; for example, 10 rooms
					// display 3.
					mMoreNumberText.text = (mChatRoomList.Count - 7).ToString();
				}
			}
		}

		/// <summary>
		/// Routes a server chat line into its room and the mini chat box, formatted as "name :
		/// message" with non-breaking spaces.
		/// </summary>
		private void ChatMessage(PacketChatMessage packet)
		{
			if (packet.Type == ChatType.WHISPER)
			{
				Status mStatus = this.GetScene<MapScene>().GetPlayerStatus();

				// A whisper notification appears only when the message comes from someone other
				// than the local player, this panel is hidden, and the mini chat box is not in
				// full mode.
				if (packet.Name != mStatus.Name && !IsShow () && !mMiniChatBox.mFullChatMode.activeSelf)
				{
					mNotificationPanel.NotificationWhisper(packet.Name);
				}
			}
			
			SetMessage(packet.Type, packet.TabId, packet.TabName, ChangeTextColor(packet.Type, packet.Name + "\u00A0:\u00A0" + packet.Message));
			mMiniChatBox.SetMessage(ChangeTextColor(packet.Type, packet.Name + "\u00A0:\u00A0" + packet.Message));

			// Whisper and system messages get no speech balloon. Party and guild messages get
			// their own bubble colors, and every other type is white; listeners receive the tab
			// id, the raw message and the color.
			if (packet.Type != ChatType.WHISPER && packet.Type != ChatType.SYSTEM) {
				Color bubbleColor;
				bubbleColor = new Color ();
				switch (packet.Type) {
				case ChatType.PARTY:
					bubbleColor = new Color (1, 0.6f, 0);
					break;
				case ChatType.GUILD:
					bubbleColor = new Color (0.5f, 1, 0.2f);
					break;
				default:
					bubbleColor = new Color (1, 1, 1);
					break;
				}
					
				Dispatch (EVENT_CHAT_BALLOON, packet.TabId, packet.Message, bubbleColor);
			}
		}

		/// <summary>
		/// An id of -1 or -2 marks a system alert and only takes effect when the name is "System";
		/// -1 also raises an alert notification. Any other id is handled as a whisper from name,
		/// stored in the whisper room with that id.
		/// </summary>
		private void AlretMessage(int id, string name, string message)
		{
			if(id == -1){
				if (name == "System") {
					SetMessage (ChatType.SYSTEM, id, name, ChangeTextColor (ChatType.SYSTEM, "ระบบ" + "\u00A0:\u00A0" + message));
					mMiniChatBox.SetMessage (ChangeTextColor (ChatType.SYSTEM, "ระบบ" + "\u00A0:\u00A0" + message));

					mNotificationPanel.NotificationAlert (message);
				}
			}else if(id == -2){
				if (name == "System") {
					SetMessage (ChatType.SYSTEM, id, name, ChangeTextColor (ChatType.SYSTEM, "ระบบ" + "\u00A0:\u00A0" + message));
					mMiniChatBox.SetMessage (ChangeTextColor (ChatType.SYSTEM, "ระบบ" + "\u00A0:\u00A0" + message));
				}
			}
			else {
				mNotificationPanel.NotificationWhisper (name);

				SetMessage(ChatType.WHISPER, id, name, ChangeTextColor(ChatType.WHISPER, name + "\u00A0:\u00A0" + message));
				mMiniChatBox.SetMessage(ChangeTextColor(ChatType.WHISPER, name + "\u00A0:\u00A0" + message));
			}
		}

		/// <summary>
		/// An empty name means the local player picked up the item, which also triggers the pickup
		/// announcement. Otherwise the line is prefixed with the other player's name.
		/// </summary>
		private void AlretMessageItem(int mItemId, string name){
			string mString = "";

			if (name == string.Empty) {
				mNotificationPanel.OnAnnounmentPickItem (mItemId);
				mString = "คุณได้รับไอเทม" + "\u00A0";
			} else {
				mString = name + "\u00A0" + "ได้รับไอเทม" + "\u00A0";
			}
			Service.ItemData mItemData =ItemResource.Instance.LoadItemAsync (mItemId);

			// Type SYSTEM always routes to index 3 in SetMessage, so the tab id and name passed
			// here do not select the room.
			SetMessage(ChatType.SYSTEM, 0, name, ChangeTextColor(ChatType.SYSTEM, "ระบบ" + "\u00A0:\u00A0" + mString+ mItemData.Name));
			mMiniChatBox.SetMessage(ChangeTextColor(ChatType.SYSTEM, "ระบบ" + "\u00A0:\u00A0" + mString + mItemData.Name));
		}

		/// <summary>
		/// Resolves the target room for the type: whisper rooms are looked up by tab id from index
		/// 3 onward, system uses index 3, and other types use the type's numeric value as the list
		/// index. The message is always appended to the All room at the end.
		/// </summary>
		private void SetMessage(ChatType type, int tabId, string tabName, string message)
		{
			ChatRoomSlot mChatRoom = null;

			if (type == ChatType.WHISPER)
			{
				for (int i = 3; i < mChatRoomList.Count; i++)
				{
					if (mChatRoomList[i].Id == tabId)
					{
						mChatRoom = mChatRoomList[i];
						break;
					}
				}
			}
			else if (type == ChatType.SYSTEM) {
				mChatRoom = mChatRoomList [3];
			} else {
				mChatRoom = mChatRoomList[(int)type];
			}

			if (mChatRoom != null)
			{
				// When the resolved room is the All room itself, the final line alone adds the
				// message, so it does not appear twice.
				if (mAllChatRoom != mChatRoom)
				{
					mChatRoom.AddMessage(message);

					// The unread counter advances only for whisper rooms that are not currently
					// shown.
					if (type == ChatType.WHISPER && mChatRoom != mCurrentChatRoom)
					{
						mChatRoom.CountMessage();
					}
				}
			}
			else {
				// No whisper room exists for this tab id yet, so one is created, which also moves
				// it to the front of the tab strip.
				ChatRoomSlot mNewRoom  = AddChatRoom(ChatType.WHISPER, tabId, tabName);

				mNewRoom.AddMessage(message);
				mNewRoom.CountMessage();
			}

			mAllChatRoom.AddMessage(message);
		}

		/// <summary>
		/// Wraps the text in a rich-text color tag chosen by type; system and any unlisted type
		/// share the default color.
		/// </summary>
		private string  ChangeTextColor(ChatType type, string message)
		{
			switch (type)
			{
				case ChatType.All:
					message = "<color=" + "#000000FF" + ">" + message + "</color>";
					break;

				case ChatType.PARTY:
					message = "<color=" + "#0066FFFF" + ">" + message + "</color>";
					break;

				case ChatType.GUILD:
					message = "<color=" + "#009600FF" + ">" + message + "</color>";
					break;

				case ChatType.WHISPER:
					message = "<color=" + "#EDC266FF" + ">" + message + "</color>";
					break;
			default:
					message = "<color=" + "#FF0000FF" + ">"+ message + "</color>";
					break;
			}

			return message;
		}

		/// <summary>
		/// Empty text is ignored. The system room cannot be sent to, so a local system notice is
		/// added instead; otherwise the current room's type and id go to the server.
		/// </summary>
		public void SendMessage(string message)
		{
			if (message != string.Empty)
			{
				if (mCurrentChatRoom.Type == ChatType.SYSTEM)
				{
					SetMessage(ChatType.SYSTEM, 0, "System", ChangeTextColor(ChatType.SYSTEM, "ระบบ\u00A0:\u00A0ไม่สามารถส่งข้อความถึงระบบได้"));
					mMiniChatBox.SetMessage(ChangeTextColor(ChatType.SYSTEM, "ระบบ\u00A0:\u00A0ไม่สามารถส่งข้อความถึงระบบได้"));
				}
				else {
					cPacket.ChatMessage(mCurrentChatRoom.Type, mCurrentChatRoom.Id, message);
				}
			}
		}

		private void OnSendMessage(string message)
		{
			SendMessage(message);
			// Clears and refocuses the input so the next message can be typed straight away.
			mInputField.text = string.Empty;
			mInputField.ActivateInputField();
		}

		public ChatRoomSlot AllChatRoom
		{
			get { return mAllChatRoom; }
		}

		public int ChatCount
		{
			get
			{
				return mAlertCount;
			}
			// Setting the same value does nothing. A negative value is clamped to 0 without
			// dispatching; any other change is stored and dispatched as EVENT_CHAT_COUNT_CHANGED.
			set
			{
				if (mAlertCount != value)
				{
					if (value < 0)
					{
						mAlertCount = 0;
						return;
					}

					mAlertCount = value;
					Dispatch(EVENT_CHAT_COUNT_CHANGED, mAlertCount);
				}
			}
		}

		private void OnWhisper(int evt, object[] arguments)
		{
			int mId = (int)arguments[0];
			string mName = (string)arguments[1];

			SelectWhisperChat(mId, mName);
		}

		/// <summary>
		/// Reuses the whisper room with this id, or creates one, then opens the community menu on
		/// the chat tab so the room is visible.
		/// </summary>
		private void SelectWhisperChat(int id, string nameRoom)
		{
			// The type check keeps fixed rooms, which also have id 0, from matching.
			ChatRoomSlot mRoom = mChatRoomList.Find(x => x.Id == id && x.Type == ChatType.WHISPER);

			if (mRoom != null)
			{
				SelectChatRoom(mRoom);
			}
			else {
				ChatRoomSlot mNewRoom = AddChatRoom(ChatType.WHISPER, id, nameRoom);
				SelectChatRoom(mNewRoom);
			}

			this.GetPanel<MainMenuPanel>().OpenCommunity();
			mMenuPanel.OpenPanel(CommunityMenuPanel.CommunityMenu.CHAT);
		}


		public void OnSelectMenu(int id)
		{
			switch (id)
			{
				case ACTION:
					break;

				case EMOTION:
					break;
			}
		}

		public void OnDeselectMenu(int id)
		{
			switch (id)
			{
				case ACTION:
					break;

				case EMOTION:
					break;
			}
		}

		public void addEmotionSlot(int emoId){

			EmotionSlot mEmotionSlot = new EmotionSlot(emoId);
			mEmotionSlot.Object.transform.SetParent(mContent.transform);
			mEmotionSlot.AddListener(EmotionSlot.EVENT_SELECT, RunEmotion);
			mEmotionSlotList.Add(mEmotionSlot);
			
		}

		/// <summary>
		/// Sends the selected emotion.
		/// </summary>
		/// <param name="arguments">Arguments[0] = emoId</param>
		private void RunEmotion(int evt, object[] arguments)
		{
			int mEmoId = (int)arguments[0];

			cPacket.RunEmotion (mEmoId);

			// Deselecting unlocks the toggle and turns it off, which also hides the emotion list
			// through its onValueChanged handler.
			mToggleManager.Deselect();
		}

		/// <summary>
		/// The touch keyboard is polled each frame through the update hook until it finishes.
		/// </summary>
		private void OnChatButton()
		{
			keyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default, false, false, false, true);

			AddOnUpdate(OnUpdateKeyboard);
		}

		/// <summary>
		/// Once the keyboard reports done, its text is sent and the poll is removed; a missing
		/// keyboard also stops the poll.
		/// </summary>
		private void OnUpdateKeyboard()
		{
			if (keyboard != null && keyboard.done)
			{
				SendMessage (keyboard.text);
				keyboard.text = "";
				RemoveOnUpdate (OnUpdateKeyboard);
			}

			if (keyboard == null)
			{
				RemoveOnUpdate(OnUpdateKeyboard);
			}
		}

		/// <summary>
		/// Shows the panel at a given position with the background overlay; pressing the overlay
		/// button calls OnHide, which returns the panel to mBasePosition.
		/// </summary>
		public void OnShowChatOutSide(Vector3 position){
			Object.transform.position = position;
			mBGOutSide.SetActive (true);
			Show();
		}

	}
}
