using BaseUI;
using Game.GameBundle.DataModel.Chat;
using Settings;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.ChatBox
{
	/// <summary>
	/// One chat room tab. It keeps the room's text, counts unread lines on its badge, and tells
	/// the chat panel when it is closed, when its text changes and when it is picked.
	/// </summary>
	public class ChatRoomSlot : BaseUI.BaseUI
	{
		public const int EVENT_CLOSE = 10;
		public const int EVENT_MESSAGE_CHANGED = 11;
		public const int EVENT_SELECT = 12;

		[UIPath("")]
		private Button mButton;           // Select Chat Room

		[UIPath("Text")]
		private Text mNameText;           // Chat Room Name

		[UIPath("CloseButton")]
		private Button mCloseButton;      // Close Chat Room (whisper rooms only)

		[UIPath("AlertCount")]
		private GameObject mAlertCount;   // Unread Badge

		[UIPath("AlertCount/Value")]
		private Text mAlertCountText;     // Unread Number

		private ChatType mType;
		private int mId;
		private string mRoomName;
		private string mMessage;
		private int mCount;
		private bool mIsAlert;

		/// <summary>
		/// Send-type rooms (All, party, guild, system) are fixed and have no close button.
		/// </summary>
		public ChatRoomSlot(ChatType type, int id, string roomName, bool isSendType)
		{
			mType = type;
			mId = id;
			mRoomName = roomName;
			mMessage = string.Empty;

			mNameText.text = roomName;
			mCloseButton.gameObject.SetActive(!isSendType);
			mAlertCount.SetActive(false);

			mButton.onClick.AddListener(SelectRoom);
			mCloseButton.onClick.AddListener(delegate ()
			{
				Dispatch(EVENT_CLOSE, this);
			});
		}

		public ChatType Type
		{
			get { return mType; }
		}

		public int Id
		{
			get { return mId; }
		}

		public string RoomName
		{
			get { return mRoomName; }
		}

		public string Message
		{
			get { return mMessage; }
		}

		public bool IsAlert
		{
			get { return mIsAlert; }
			set { mIsAlert = value; }
		}

		/// <summary>
		/// Appends one line and tells the panel, which redraws the text when this room is open.
		/// </summary>
		public void AddMessage(string message)
		{
			mMessage = (mMessage == string.Empty) ? message : mMessage + "\n" + message;
			Dispatch(EVENT_MESSAGE_CHANGED, this);
		}

		/// <summary>
		/// Counts one unread line on the badge.
		/// </summary>
		public void CountMessage()
		{
			mCount++;
			mAlertCountText.text = mCount.ToString();
			mAlertCount.SetActive(true);
		}

		/// <summary>
		/// The room that is opened has its unread count cleared.
		/// </summary>
		public void SetRoomActive(bool active)
		{
			if (active)
			{
				mCount = 0;
				mAlertCount.SetActive(false);
			}
		}

		/// <summary>
		/// True greys the name out; false shows it in the active colour.
		/// </summary>
		public void SetSelect(bool inactive)
		{
			mNameText.color = (inactive ? ColorSettings.MENU_INACTIVE_COLOR : ColorSettings.MENU_ACTIVE_COLOR);
		}

		public void SelectRoom()
		{
			SetRoomActive(true);
			Dispatch(EVENT_SELECT, this);
		}
	}
}
