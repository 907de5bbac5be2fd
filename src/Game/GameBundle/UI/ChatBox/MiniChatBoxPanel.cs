namespace Game.GameBundle.UI.ChatBox
{
	using System.Collections.Generic;
	using BaseUI;
	using UI.Community;
	using UI.Shortcut;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Small chat box of the map screen. The default mode shows the last few lines; the full mode
	/// shows more of them, and its chat button opens the community chat panel beside the box.
	/// </summary>
	public class MiniChatBoxPanel : BaseUIPanel
	{
		public const int EVENT_OPEN_CHAT = 10;

		private const int MAX_DEFAULT_LINE = 3;
		private const int MAX_FULL_LINE = 20;

		[UIPath("DefaultChatMode")]
		private GameObject mDefaultChatMode;  // Default Mode

		[UIPath("DefaultChatMode/ChatText")]
		private Text mDefaultChatText;        // Last Lines

		[UIPath("DefaultChatMode/Button")]
		private Button mDefaultButton;        // Open Full Mode

		[UIPath("FullChatMode")]
		public GameObject mFullChatMode;      // Full Mode

		[UIPath("FullChatMode/ChatText")]
		private Text mFullChatText;           // More Lines

		[UIPath("FullChatMode/ChatButton")]
		private Button mChatButton;           // Open Chat Panel

		[UIPath("FullChatMode/CloseButton")]
		private Button mCloseButton;          // Back To Default Mode

		[UIPath("FullChatMode/PlayerList/Container")]
		public Transform mPlayerContainer;    // Player List Container

		private List<string> mMessages;

		public override void Create()
		{
			mMessages = new List<string>();
			mDefaultChatText.text = string.Empty;
			mFullChatText.text = string.Empty;
			// The box starts in the default mode.
			mFullChatMode.SetActive(false);
		}

		public override void Init(object[] arguments)
		{
			mDefaultButton.onClick.AddListener(OpenFullChat);
			mCloseButton.onClick.AddListener(OpenDefaultchat);
			mChatButton.onClick.AddListener(OpenChatPanel);
		}

		/// <summary>
		/// Keeps the last MAX_FULL_LINE lines; the default mode shows the last MAX_DEFAULT_LINE.
		/// </summary>
		public void SetMessage(string message)
		{
			mMessages.Add(message);
			if (mMessages.Count > MAX_FULL_LINE)
			{
				mMessages.RemoveAt(0);
			}

			int first = Mathf.Max(0, mMessages.Count - MAX_DEFAULT_LINE);
			mDefaultChatText.text = string.Join("\n", mMessages.GetRange(first, mMessages.Count - first).ToArray());
			mFullChatText.text = string.Join("\n", mMessages.ToArray());
		}

		public void OpenDefaultchat()
		{
			mFullChatMode.SetActive(false);
			mDefaultChatMode.SetActive(true);
			Show();
		}

		private void OpenFullChat()
		{
			mDefaultChatMode.SetActive(false);
			mFullChatMode.SetActive(true);
			Dispatch(EVENT_OPEN_CHAT);
		}

		/// <summary>
		/// The chat panel opens on its All room at this box's place; its OnHide shows this box,
		/// the quick slots and the switch target again.
		/// </summary>
		private void OpenChatPanel()
		{
			CommunityChatPanel chat = GetPanel<CommunityChatPanel>();
			chat.SelectChatRoomFromMinichatRoom(chat.AllChatRoom);
			chat.OnShowChatOutSide(Object.transform.position);

			GetPanel<SwitchTarget>().OnChatOutSide(false);
			GetPanel<QuickSlotPanel>().Hide();
			Hide();

			Dispatch(EVENT_OPEN_CHAT);
		}
	}
}
