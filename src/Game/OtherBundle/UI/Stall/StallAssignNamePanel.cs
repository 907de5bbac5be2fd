/*
 * Collects a stall name and description, and keeps the name no wider than STALL_NAME_LIMIT by
 * measuring a copy of it in mLimitText. Each keystroke starts a per-frame check that waits one
 * frame for the label's layout, then removes one trailing character per frame until the name fits.
 * OK dispatches EVENT_SETTING_COMPLETE with the name and detail. Events from StallCreateMenuPanel
 * show and hide the panel.
 */
using BaseGame;
using BaseUI;
using Game.GameBundle.UI;
using Service;
using UnityEngine;
using UnityEngine.UI;

namespace Game.OtherBundle.UI.Stall
{
    public class StallAssignNamePanel : BaseUIPanel
    {
        public const int EVENT_SETTING_COMPLETE = 10;

        /// <summary>
        /// Maximum width of mLimitText's rect, in its layout units.
        /// </summary>
        private const int STALL_NAME_LIMIT = 215;

        [UIPath("StallNameInputField")]
        private InputField mStallNameInput;
        [UIPath("StallNameInputField/LimitText")]
        private Text mLimitText;
        [UIPath("StallDetailInputField")]
        private InputField mStallDetailInput;
        [UIPath("ClearButton")]
        private Button mClearButton;
        [UIPath("OkButton")]
        private Button mOkButton;

        /// <summary>
        /// mRun means OnUpdate is registered; mIsNextFrame means one frame has passed since it
        /// started.
        /// </summary>
        private bool mRun, mIsNextFrame;

        public override void Init(object[] arguments)
        {
            mRun = false;
            mStallNameInput.onValueChanged.AddListener(OnNameType);
            mClearButton.onClick.AddListener(Clear);
            mOkButton.onClick.AddListener(OnComplete);

            // stall create event
            StallCreateMenuPanel createPanel = GetPanel<StallCreateMenuPanel>();
            createPanel.AddListener(BaseUIPanel.EVENT_HIDE, (evt, args) =>
            {
                Hide();
            });
            // Event ids are plain ints, and this value, 10, is also the menu's
            // EVENT_OPEN_TICKET_PANEL, so this listener hides the panel when the ticket menu
            // opens.
            createPanel.AddListener(StallAssignNamePanel.EVENT_SETTING_COMPLETE, (evt, args) =>
            {
                Hide();
            });
            createPanel.AddListener(StallCreateMenuPanel.EVENT_OPEN_ASSIGN_ITEM_PANEL, (evt, args) =>
            {
                Hide();
            });
            createPanel.AddListener(StallCreateMenuPanel.EVENT_OPEN_ASSIGN_NAME_PANEL, (evt, args) =>
            {
                Show();
            });
        }

        private void OnNameType(string arg0)
        {
            mLimitText.text = arg0;

            if (!mRun)
            {
                mRun = true;
                mIsNextFrame = false;
                AddOnUpdate(OnUpdate);
            }
        }

        private void Clear()
        {
            // Emptying the name input fires OnNameType, which starts a width check that ends on
            // its first measured frame.
            mStallNameInput.text = mLimitText.text = mStallDetailInput.text = string.Empty;
        }

        private void OnComplete()
        {
            if (mStallNameInput.text != string.Empty)
            {
                object[] arguments = new object[] { mStallNameInput.text, mStallDetailInput.text };
                Dispatch(EVENT_SETTING_COMPLETE, arguments);
                Clear();
            }
            else
            {
                // An empty name shows an alert and keeps the panel open.
                AlertPanel.AlertShow(3, "ผิดพลาด", "กรุณาใส่ชื่อร้าน");
            }
        }

        private void OnUpdate()
        {
            if (mIsNextFrame)
            {
                if (mLimitText.rectTransform.rect.width > STALL_NAME_LIMIT)
                {
                    // Writing the trimmed name back fires OnNameType again; because mRun is
                    // already true, that call only copies the text. A name three characters too
                    // wide takes three frames to trim.
                    mLimitText.text = mLimitText.text.Substring(0, mLimitText.text.Length - 1);
                    mStallNameInput.text = mLimitText.text;
                }
                else
                {
                    mRun = false;
                    RemoveOnUpdate(OnUpdate);
                }
            }
            else
            {
                mIsNextFrame = true;
            }
        }
    }
}
