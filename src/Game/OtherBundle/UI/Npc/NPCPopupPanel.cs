/*
 * Runs the NPC dialogue box: it shows a name and a portrait, types queued messages out a few
 * characters at a time, and offers talk, menu or exit buttons whose clicks go back to the server.
 * Server calls arrive as OnNPCMessage, OnNPCMenu, OnNPCNextButton and OnNPCCloseButton. mLastStage
 * records which of these came last, so the next message knows what to clear and a click knows
 * which packet to send. A cutscene path uses SelectSide, SetName, SetImage, SetMessage and
 * StartTextMove and ends by running the CutScene scene. Portrait sprites are loaded per view id
 * and cached until Reset.
 */
using BaseGame;
using BaseUI;
using UnityEngine;
using UnityEngine.UI;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.NPC;
using Game.GameBundle.Network;
using Service;
using Game.GameBundle.Scene;

namespace Game.OtherBundle.UI.Npc
{
    public class NPCPopupPanel : BaseUIPanel
    {

        /// <summary>
        /// The panel also dispatches this event, with no arguments, when a speaker header arrives
        /// in SplitMessage.
        /// </summary>
        public const int EVENT_OPEN_NPC_POPUP = 10;

        public const int EVENT_CLOSE_NPC_POPUP = 11;


        /// <summary>
        /// mText holds at most this many queued messages and mCountMessage indexes it, so no more
        /// than three may be queued between resets of the count.
        /// </summary>
        private const int MESSAGE_TEXT_SIZE = 3;

        /// <summary>
        /// Sprites a1 to a5 are loaded, so each portrait has five action slots, 0 to 4; the eye
        /// sprites follow the same rule.
        /// </summary>
        private const int IMAGE_ACTION_SIZE = 6;

        private const int IMAGE_EYE_SIZE = 6;

        public enum NPCSide { LEFT, RIGHT } 


		[UIPath("HeaderName")]
        private Image mNameLeft;


		[UIPath("NameNPC")]
        private Text mNameNPC;


		[UIPath("ActionAvatarRight")]
        private Image mActionAvaterRight;


		[UIPath("EyeAvaterRight")]
        private Image mEyeAvaterRight;


		[UIPath("HeaderNameRight")]
        private Image mNameRight;


		[UIPath("NameNPCRight")]
        private Text mNameNPCRight;


		[UIPath("ActionAvatarLeft")]
        private Image mActionAvaterLeft;


		[UIPath("EyeAvaterLeft")]
        private Image mEyeAvaterLeft;


		[UIPath("Detail")]
        private Text mDetail;


		/// <summary>
		/// These three fields point at one object, the grid that holds image buttons: talk, exit
		/// and bracketed menu entries.
		/// </summary>
		[UIPath("Info/Buttons/Layout")]
        public GameObject mLayout;


		[UIPath("Info/Buttons/Layout")]
        private RectTransform mLayOutRect;


		[UIPath("Info/Buttons/Layout")]
        private GridLayoutGroup mLayOutGrid;


		[UIPath("Info/Buttons/TextLayout")]
        private GameObject mTextLayOut;


		[UIPath("Info/Buttons/TextLayout")]
        private RectTransform mTextLayOutRect;


		[UIPath("Info/Buttons/Scrollbar")]
        private Scrollbar mScrollbar;


		[UIPath("SkipButton")]
        private Button mSkipButton;


		[UIPath("NextButton")]
        private Button mNextButton;


		[UIPath("NextButtonCutScene")]
        private Button mNextButtonCutScene;


		[UIPath("NextButtonBar")]
        private Button mNextButtonBar;


		[UIPath("NextButtonBarCutScene")]
        private Button mNextButtonBarCutScene;


        private System.Collections.Generic.List<NPCButtonChoice> mNPCButtonList;

        private string[] mText = new string[MESSAGE_TEXT_SIZE];

        /// <summary>
        /// Records the kind of server call handled last; OnNPCMessage uses it to decide what to
        /// clear, and OnClickButtonEvent uses it to decide which packet a click sends.
        /// </summary>
        private LastStage mLastStage;

        private PacketBinder mPacketBinder;


        public PacketController cPacket;

        /// <summary>
        /// Portrait cache indexed by view id and sized 100 in Create, so view ids must be 0 to 99.
        /// </summary>
        private NPCImage[] mNPCImageList;

        private int mCountChar;

        /// <summary>
        /// Set when a message has been queued but typing has not yet started for it.
        /// </summary>
        private bool mCheckMessage;

        /// <summary>
        /// True while a run of messages is being typed; new messages are queued instead of starting
        /// a second run.
        /// </summary>
        private bool mCheckInTypeOut;

        /// <summary>
        /// Non-null while a message is being typed, and the skip and clear paths test it for that.
        /// </summary>
        private char[] mTextChar;

        private float mDelayTime;

        private float mUpdateTime;

        private int mCountMessage;

        private int mCurrentMessage;

        /// <summary>
        /// 0 puts the name on the right and the portrait on the left, and any other value does the
        /// reverse (see SelectSide).
        /// </summary>
        private int mNpcSide;

        /// <summary>
        /// Set by SetName; while it is set, a finished message shows the cutscene next buttons.
        /// </summary>
        private bool mCutScene;



        public CutScene cCutScene;

        public NPCPopupPanel() { }

        public override void Create()
        {
            mNPCButtonList = new System.Collections.Generic.List<NPCButtonChoice>();
            mNPCImageList = new NPCImage[100];
            mActionAvaterRight.gameObject.SetActive(false);
            mEyeAvaterRight.gameObject.SetActive(false);

        }

        public override void Init(object[] arguments)
        {
            SoundResource.Instance.LoadConfigSound();
            OnNPCCloseButton();
            mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);
            mSkipButton.onClick.AddListener(OnSkipButton);
            mNextButtonBar.onClick.AddListener(OnNextButton);
            mNextButtonBarCutScene.onClick.AddListener(OnNextButtonCutscene);
            // A map load, the end of a warp, also runs the exit cleanup.
            mScene.AddListener(MapScene.EVENT_LOAD_MAP, OnWarpEnd);
        }


        private void OnSkipButton()
        {
            if (mTextChar == null)
                return;
           // Skipping unhooks the typer, shows the whole current message at once and advances,
           // just as TextMove does when a message finishes.
           TextMoveEnd();
           mDetail.text = mText[mCurrentMessage];
           mTextChar = null;
           mCurrentMessage++;
            // When that was the last queued message the run ends, so the next OnNPCMessage may
            // start typing at once.
            if (mCurrentMessage < mCountMessage)
            {
                mNextButton.gameObject.SetActive(true);
                mNextButtonBar.gameObject.SetActive(true);
            }
            else
                mCheckInTypeOut = false;
                
            if (mCutScene)
            {
                mNextButtonCutScene.gameObject.SetActive(true);
                mNextButtonBarCutScene.gameObject.SetActive(true);
            }
           
        }

        private void OnNextButton()
        {
            SoundResource.Instance.OnSoundActive(1004);

            // mCurrentMessage was already advanced when the previous message finished, so this
            // types the next one; with none left, the click only plays the sound.
            if (mCurrentMessage < mCountMessage)
            {
                mNextButton.gameObject.SetActive(false);
                mNextButtonBar.gameObject.SetActive(false);
                mDetail.text = null;
                ShowSlideMassage();
            }
            
        }


		private void OnNextButtonCutscene()
        {
            SoundResource.Instance.OnSoundActive(1004);
            cCutScene = GetScene<CutScene>();
			// The panel is cleared and hidden before the cutscene resumes, and mCutScene is
			// dropped so later messages no longer show the cutscene buttons.
			OnHidePanel();
            mCutScene = false;
            cCutScene.run();
        }

        private void OnWarpEnd(int evt, object[] arguments)
        {
            OnNPCUIExit();
        }

        public void OnNPCUIExit()
        {
            OnNPCClose();
            // OnNPCClose only resets state; the panel is hidden only if it is showing.
            if (IsShow())
                OnHidePanel();
        }


        public void AddButton(NPCButtonChoice button)
        {
            button.Object.transform.SetParent(mLayout.transform, false);
            // Both kinds of button go into one list, so ClearButton removes them all together.
            mNPCButtonList.Add(button);
        }

        public void AddTextButton(NPCButtonChoice button)
        {
            button.Object.transform.SetParent(mTextLayOut.transform, false);
            mNPCButtonList.Add(button);
        }

        public void Clear()
        {
            // The grid goes back to its normal place at y 210; OnNPCMenu raises it for longer
            // menus.
            mLayOutRect.anchoredPosition = new UnityEngine.Vector2(2, 210);
            mCountMessage = 0;
            mCurrentMessage = 0;
            // A Null stage makes the next OnNPCMessage do a full Clear.
            mLastStage = LastStage.Null;
            mNameNPC.text = null;
            mDetail.text = null;
            ClearButton();
        }

        public void ClearButton()
        {
            foreach (var button in mNPCButtonList)
            {
                button.Destroy();
            }
                mNPCButtonList.Clear();
            mLayOutRect.anchoredPosition = new UnityEngine.Vector2(2, 210);
        }

        private void LoadImageAsset(int viewId, int action, int eye)
        {
            var asset = SystemResource.Instance.LoadAssetBundle("npc_image/" + viewId);

            var npcImage = new NPCImage();
            // Both arrays are sized for five sprites, and each loop stops at the first missing
            // name, leaving the remaining slots null.
            npcImage.Action = new Sprite[IMAGE_ACTION_SIZE - 1];
            for (int i = 1; i < IMAGE_ACTION_SIZE; i++)
            {
                var image = asset.LoadAsset<Sprite>("a" + i);
                if (image == null)
                    break;
                npcImage.Action[i - 1] = image;
            }
            npcImage.Eye = new Sprite[IMAGE_EYE_SIZE - 1];
            for (int i = 1; i < IMAGE_EYE_SIZE; i++)
            {
                var image = asset.LoadAsset<Sprite>("e" + i);
                if (image == null)
                    break;
                npcImage.Eye[i - 1] = image;
            }
            mNPCImageList[viewId] = npcImage;

            SystemResource.Instance.FreeAssetBundle(asset);
        }

        public void Reset()
        {
            for (int i = 0; i < mNPCImageList.Length; i++)
            {
                if(mNPCImageList[i] != null)
                {
                    // A null slot marks the end of the loaded sprites, which matches how
                    // LoadImageAsset filled them.
                    for (int j = 0; j < mNPCImageList[i].Action.Length; j++)
                    {
                        if (mNPCImageList[i].Action[j] == null)
                            break;
                        Resources.UnloadAsset(mNPCImageList[i].Action[j]);
                        mNPCImageList[i].Action[j] = null;
                    }
                    for (int j = 0; j < mNPCImageList[i].Eye.Length; j++)
                    {
                        if (mNPCImageList[i].Eye[j] == null)
                            break;
                        Resources.UnloadAsset(mNPCImageList[i].Eye[j]);
                        mNPCImageList[i].Eye[j] = null;
                    }
                      // With the entry emptied, the next request for this view id loads the bundle
                      // again.
                      mNPCImageList[i] = null;
                }
            }
        }

        public void OnNPCImage(int viewId, int action, int eye)
        {
            // The server's portrait goes on the right (Create hid it), the name on the left.
            SelectSide(1);
            if (mNPCImageList[viewId] == null)
            {
                LoadImageAsset(viewId, action, eye);
            }
            // This path takes 1-based indices, so action 1 shows slot 0 and action 5 shows slot 4.
            mActionAvaterRight.sprite = mNPCImageList[viewId].Action[action - 1];
            mEyeAvaterRight.sprite = mNPCImageList[viewId].Eye[eye - 1];
        }

        private void SetDefaltImage()
        {
            mActionAvaterRight.sprite = UIResource.Instance.GetInterfaceSprite("empty_slot");
            mEyeAvaterRight.sprite = UIResource.Instance.GetInterfaceSprite("empty_slot");
        }

        public void OnNPCMessage(string data)
        {
            mLayout.gameObject.SetActive(false);
            mTextLayOut.gameObject.SetActive(false);
            mScrollbar.value = 1;
            // After a button stage a new page starts, so the old text and buttons go but the
            // counters stay. A Null stage resets everything through Clear, and consecutive
            // messages simply queue.
            if (mLastStage == LastStage.NPCNextButton || mLastStage == LastStage.NPCMenu || mLastStage == LastStage.NPCCloseButton)
            {
                mDetail.text = null;
                ClearButton();
                SplitMessage(data);
            }
            else if (mLastStage == LastStage.Null)
            {
                Clear();
                SplitMessage(data);
            }
            else
            {
                SplitMessage(data);
            }
            mLastStage = LastStage.NPCMessage;
            // Typing starts only if something was queued and no run is going. Example: "[Name]"
            // sets the name and resets the count, then "Hi" is queued at slot 0 and typed. A third
            // message that arrives mid-typing is queued at slot 1 and waits for the next button.
            if(mCheckMessage && !mCheckInTypeOut)
                ShowSlideMassage();
        }

        public void OnNPCMenu(string[] data)
        {
            if (!IsShow())
                return;
            ClearButton();

            bool q = false;

            for (int i = 0; i < data.Length; i++)
            {
                // Each button's id is its index in data, and OnClickButtonEvent sends it back
                // through cPacket.NPCMenu.
                var button = new NPCButtonChoice(i);
                button.AddListener(EVENT_OPEN_NPC_POPUP, OnClickButtonEvent);
                string o = data[i];
                // Entries are read by shape, so each must be non-empty: "[x]" becomes a grid image
                // button with background npc_button_x, and anything else is a text entry.
                if (o[0] == '[' && o[o.Length - 1] == ']')
                {
                    button.BG = "npc_button_" + o.Substring(1, o.Length - 2);
                    AddButton(button);
                    continue;
                }

                q = true;

                // "{m}Accept" gets the main quest icon and the label Accept; s, d and e give side,
                // daily and event, and any other letter gives no icon, though the three-character
                // prefix is still cut.
                if (o[0] == '{' && o[2] == '}')
                {
                    string s = string.Empty;

                    switch (o[1]){
                        case 'm': s = "main"; break;
                        case 's': s = "side"; break;
                        case 'd': s = "daily"; break;
                        case 'e': s = "event"; break; 
                    }

                    if (s != string.Empty)
                        button.IconQuest = "head_quest_list_" + s;

                    button.NameButton = o.Substring(3);
                    AddTextButton(button);
                }
                else
                {
                    button.NameButton = o;
                    AddTextButton(button);
                }
            }
            // With more than three entries the grid moves up to y 290 and uses constraint count 2
            // for exactly four entries and 3 otherwise; three or fewer entries also use 3.
            if (data.Length > 3)
            {
                mLayOutRect.anchoredPosition = new UnityEngine.Vector2(2, 290);
                mLayOutGrid.constraintCount = data.Length == 4 ? 2 : 3;
            } else
                mLayOutGrid.constraintCount = 3;
                    
            mLastStage = LastStage.NPCMenu;

            // A single text entry is enough to show the text layout in place of the grid.
            if (!q)
                mLayout.gameObject.SetActive(true);
            else
                mTextLayOut.gameObject.SetActive(true);
        }

        public void OnNPCNextButton()
        {
            mTextLayOut.gameObject.SetActive(false);
            if (!IsShow())
                return;
            ClearButton();
            var button = new NPCButtonChoice(0);
            button.AddListener(EVENT_OPEN_NPC_POPUP, OnClickButtonEvent);
            button.BG = "npc_button_talk";
            AddButton(button);
            mLastStage = LastStage.NPCNextButton;
            mLayout.gameObject.SetActive(true);
        }

        public void OnNPCCloseButton()
        {
            if (!IsShow())
                return;
            // The exit id follows the buttons already shown: 1 after the talk button, the button
            // count after a menu (three entries give id 3), and 0 otherwise. Existing buttons are
            // kept and the exit is added after them.
            if (mLastStage == LastStage.NPCNextButton)
                CreateExitButton(1);
            else if (mLastStage == LastStage.NPCMenu)
                CreateExitButton(mNPCButtonList.Count);
            else
                CreateExitButton(0);
            mLastStage = LastStage.NPCCloseButton;
        }

        public void SplitMessage(string message)
        {
            // A bracketed message is a speaker header: it announces the popup, puts up the default
            // portrait, takes the inner text as the name and restarts the message count. Any other
            // message is queued.
            if (message[0] == '[' && message[message.Length - 1] == ']')
            {
                Dispatch(EVENT_OPEN_NPC_POPUP);
                SetDefaltImage();
                mNameNPC.text = message.Substring(1, message.Length - 2);
                mCountMessage = 0;
                mCurrentMessage = 0;
            } else
            {
                mText[mCountMessage] = message;
                mCheckMessage = true;
                mCountMessage++;
            }
        }

        public void CreateExitButton(int id)
        {
            mTextLayOut.gameObject.SetActive(false);
            var button = new NPCButtonChoice(id);
            button.AddListener(EVENT_OPEN_NPC_POPUP, OnClickButtonEvent);
            button.BG = "npc_button_exit";
            AddButton(button);
            mLastStage = LastStage.NPCCloseButton;
            mLayout.gameObject.SetActive(true);
        }

        private void OnClickButtonEvent(int evt, params object[] args)
        {
            // args[1] is the id the button dispatched after itself.
            var arg            = (int)args[1];

            // Any typing in progress is stopped and the counters are reset before the click is
            // acted on.
            mCountMessage = 0;
            mCurrentMessage = 0;
            mCheckInTypeOut = false;
            mNextButton.gameObject.SetActive(false);
            mNextButtonBar.gameObject.SetActive(false);
            ClearTextMove();
            // What a click sends depends on the last stage, not on which button was pressed; in
            // any other stage the click only resets state.
            switch (mLastStage)
            {
                case LastStage.NPCNextButton: SoundResource.Instance.OnSoundActive(1001); cPacket.NPCNextButton(); break;
                case LastStage.NPCCloseButton: SoundResource.Instance.OnSoundActive(1001); cPacket.NPCCloseButton(); OnHidePanel(); Dispatch(EVENT_CLOSE_NPC_POPUP);break; 
                case LastStage.NPCMenu: SoundResource.Instance.OnSoundActive(1001); cPacket.NPCMenu(arg); break;
            }

        }

        public void OnNPCClose()
        {
            mLastStage = LastStage.NPCCloseButton;
            mCountMessage = 0;
            mCurrentMessage = 0;
            mCheckInTypeOut = false;
            mNextButton.gameObject.SetActive(false);
            mNextButtonBar.gameObject.SetActive(false);
            ClearTextMove();
        }

        private void ClearTextMove()
        {
            if (mTextChar == null)
                return;
            RemoveOnUpdate(TextMove);
            mTextChar = null;
        }

        private void ShowSlideMassage()
        {
            mCheckInTypeOut = true;
            mCountChar = 0;
            mUpdateTime = 0;
            mDelayTime = 0.1f;
            mTextChar = new char[mText[mCurrentMessage].ToCharArray().Length];
            mTextChar = mText[mCurrentMessage].ToCharArray();
            AddOnUpdate(TextMove);
            mCheckMessage = false;
        }

        public void TextMove()
        {
            mUpdateTime += Time.deltaTime;
            // Frame time is summed until 0.1 s passes, then up to four characters are added and
            // the timer restarts; a 10-character message appears as 4, 4 and 2 over about 0.3 s.
            if (mUpdateTime >= mDelayTime)
            {
                if (mTextChar == null)
                    return;
                for (int i = 0; i < 4 && mCountChar < mTextChar.Length; i++)
                {
                    mDetail.text += mTextChar[mCountChar];
                    mCountChar++;
                }
                mUpdateTime = 0;
                // On the last character the typer moves to the next message, shows the next button
                // if one is queued or ends the run if not, and then unhooks itself.
                if (mCountChar == mTextChar.Length)
                {
                    mTextChar = null;
                    mCurrentMessage++;
                    if (mCurrentMessage < mCountMessage)
                    {
                        mNextButton.gameObject.SetActive(true);
                        mNextButtonBar.gameObject.SetActive(false);
                    }
                    else
                        mCheckInTypeOut = false;
                    
                    if (mCutScene)
                    {
                        mNextButtonCutScene.gameObject.SetActive(true);
                        mNextButtonBarCutScene.gameObject.SetActive(true);
                    }

                    TextMoveEnd();
                }
            }
        }


        private void TextMoveEnd()
        {
            
            RemoveOnUpdate(TextMove);
        }


        public void OnHidePanel()
        {
            Clear();
            Hide();
        }

        public override void Hide()
        {
            base.Hide();
        }

        public override void Destroy()
        {
            Clear();
            base.Destroy();
        }


        public void SetName(string name)
        {
            Show();
            // Clear runs before the name is set, so the name survives on either side.
            Clear();
            // Side 0 puts the name in the right-hand field, where SelectSide(0) shows it.
            if (mNpcSide == 0)
            {
                mNameNPCRight.text = name;
            }
            else
            {
                mNameNPC.text = name;
            }
            mCutScene = true;
        }


        public void SetImage(int viewId, int action, int eye)
        {

            // The counts reset here too, so SetMessage calls must come after SetName and SetImage
            // or their messages are dropped.
            mCountMessage = 0;
            mCurrentMessage = 0;
            if (mNPCImageList[viewId] == null)
            {
                LoadImageAsset(viewId, action, eye);
            }
            if (mNpcSide == 0)
            {
                // This path takes 0-based indices, 0 to 4, unlike OnNPCImage; side 0 fills the
                // left portrait.
                mActionAvaterLeft.sprite = mNPCImageList[viewId].Action[action];
                mEyeAvaterLeft.sprite = mNPCImageList[viewId].Eye[eye];
            }
            else
            {
                mActionAvaterRight.sprite = mNPCImageList[viewId].Action[action];
                mEyeAvaterRight.sprite = mNPCImageList[viewId].Eye[eye];
            }
        }


        public void SetMessage(string message)
        {
            // Queues a message without starting to type; StartTextMove starts typing, and it does
            // not set mCheckInTypeOut.
            mText[mCountMessage] = message;
            mCountMessage++;
        }

        public void StartTextMove()
        {
            mCountChar = 0;
            mUpdateTime = 0;
            mDelayTime = 0.1f;
            mTextChar = new char[mText[mCurrentMessage].ToCharArray().Length];
            mTextChar = mText[mCurrentMessage].ToCharArray();
            AddOnUpdate(TextMove);
        }


        public void SelectSide(int side)
        {
            mNpcSide = side;

            // Side 0 hides the left name and the right portrait and shows the right name and the
            // left portrait, and any other side does the reverse. Either way, the shown portrait
            // is reset to the empty_slot sprite.
            if (side == 0)
            {
                mNameLeft.gameObject.SetActive(false);
                mNameNPC.gameObject.SetActive(false);
                mActionAvaterRight.gameObject.SetActive(false);
                mEyeAvaterRight.gameObject.SetActive(false);

                mNameRight.gameObject.SetActive(true);
                mNameNPCRight.gameObject.SetActive(true);
                mActionAvaterLeft.gameObject.SetActive(true);
                mEyeAvaterLeft.gameObject.SetActive(true);
                mActionAvaterLeft.sprite = UIResource.Instance.GetInterfaceSprite("empty_slot");
                mEyeAvaterLeft.sprite = UIResource.Instance.GetInterfaceSprite("empty_slot");
            }
            else
            {
                mNameRight.gameObject.SetActive(false);
                mNameNPCRight.gameObject.SetActive(false);
                mActionAvaterLeft.gameObject.SetActive(false);
                mEyeAvaterLeft.gameObject.SetActive(false);

                mNameLeft.gameObject.SetActive(true);
                mNameNPC.gameObject.SetActive(true);
                mActionAvaterRight.gameObject.SetActive(true);
                mEyeAvaterRight.gameObject.SetActive(true);
                mActionAvaterRight.sprite = UIResource.Instance.GetInterfaceSprite("empty_slot");
                mEyeAvaterRight.sprite = UIResource.Instance.GetInterfaceSprite("empty_slot");
            }
        }


        public void button()
        {

        }


    }

   
}
