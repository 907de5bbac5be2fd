/*
 * Shows the chat of an open stall and sends typed lines out as EVENT_STALL_CHAT, while incoming
 * lines are delivered through ChatMessage. Older history is requested with EVENT_CHAT_REQUEST when
 * the scrollbar nears the 1 end, once for each time HistoryExist is set true. The panel opens,
 * hides and clears on events from StallMenuPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using BaseGame;
using BaseUI;

namespace Game.OtherBundle.UI.Stall
{
    public class StallChatPanel : BaseUIPanel
    {
        public const int EVENT_STALL_CHAT = 10;
        public const int EVENT_CHAT_REQUEST = 11;

        [UIPath("ChatArea/ChatText")]
        private Text mChatText;
        [UIPath("ChatArea/Scrollbar")]
        private Scrollbar mScrollbar;
        [UIPath("InputField")]
        private InputField mInputField;
        [UIPath("SendButton")]
        private Button mSendButton;

        private StallMenuPanel mStallMenuPanel;
        /// <summary>
        /// Set from outside when more history can be fetched, and cleared after one request so
        /// continued scrolling cannot request twice.
        /// </summary>
        private bool mHistoryExist;

        public override void Init(object[] arguments)
        {
            mHistoryExist = false;
            mSendButton.onClick.AddListener(() =>
            {
                OnSendMessage(mInputField.text);
            });
            mInputField.onEndEdit.AddListener((message) =>
            {
                // onEndEdit also fires when focus leaves the field, so a line is sent only if
                // Enter is held.
                if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
                    OnSendMessage(message);
            });
            mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);
            mScrollbar.onValueChanged.AddListener(OnScrollbar);

            mStallMenuPanel = GetPanel<StallMenuPanel>();
            mStallMenuPanel.AddListener(StallMenuPanel.EVENT_OPEN_STALL_SHOP, (evt, args) =>
            {
                Hide();
            });
            mStallMenuPanel.AddListener(StallMenuPanel.EVENT_OPEN_STALL_CHAT, OnOpenPanel);
            mStallMenuPanel.AddListener(BaseUIPanel.EVENT_HIDE, OnClose);
        }

        public override void Destroy()
        {
            mStallMenuPanel.RemoveListener(StallMenuPanel.EVENT_OPEN_STALL_SHOP, (evt, args) =>
            {
                Hide();
            });
            mStallMenuPanel.RemoveListener(StallMenuPanel.EVENT_OPEN_STALL_CHAT, OnOpenPanel);
            mStallMenuPanel.RemoveListener(BaseUIPanel.EVENT_HIDE, OnClose);
            base.Destroy();
        }

        private void OnOpenPanel(int evt, object[] arguments)
        {
            if (!IsShow()) Show();
            // Resets the scroll position each time the chat is opened.
            mScrollbar.value = 0.0f;
        }

        private void OnSendMessage(string message)
        {
            SendMessage(message);
            // The input is cleared even when empty text was not sent.
            mInputField.text = string.Empty;
        }

        private void SendMessage(string message)
        {
            if (message != string.Empty)
            {
                object[] arguments = new object[] { message };
                Dispatch(EVENT_STALL_CHAT, arguments);
            }
        }

        /// <summary>
        /// isTop prepends, for history arriving above; otherwise the message is appended. A newline
        /// goes only between existing text and the message: "a" plus "b" gives "b\na" on top or
        /// "a\nb" below. Text that already ends in a newline gets no second one.
        /// </summary>
        public void ChatMessage(string message, bool isTop)
        {
            if (isTop)
            {
                if (mChatText.text.Length > 0)
                {
                    mChatText.text = message + "\n" + mChatText.text;
                }
                else
                {
                    mChatText.text = mChatText.text + message;
                }
            }
            else
            {
                if (mChatText.text.Length > 0)
                {
                    // if last character is '\n'
                    if (mChatText.text[mChatText.text.Length - 1] == '\n')
                        mChatText.text = mChatText.text + message;
                    else
                        mChatText.text = mChatText.text + "\n" + message;
                }
                else
                {
                    mChatText.text = mChatText.text + message;
                }
            }
        }

        public bool HistoryExist
        {
            set { mHistoryExist = value; }
        }

        private void OnScrollbar(float value)
        {
            // A size of 1 means all the text fits, so there is nothing to page.
            if (mScrollbar.size != 1.0f)
            {
                // A value near the 1 end of the range counts as reaching the history edge.
                if (value > 0.98)
                {
                    if (mHistoryExist)
                    {
                        Dispatch(EVENT_CHAT_REQUEST, new object[] { });
                        mHistoryExist = false;
                    }
                }
            }
        }

        /// <summary>
        /// Hiding the stall menu clears both the input and the log.
        /// </summary>
        private void OnClose(int evt, object[] arguments)
        {
            mInputField.text = string.Empty;
            mChatText.text = string.Empty;
            Hide();
        }
    }
}
