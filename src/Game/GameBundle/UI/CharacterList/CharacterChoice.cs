/*
 * One slot entry in the character list, shown as one of three displays: locked with an unlock
 * price, empty with a create button, or filled with the character's info toggle. The State
 * property switches which display is active and releases the preview image when leaving the filled
 * display. Button presses are not handled here. They are re-dispatched as EVENT_UNLOCK,
 * EVENT_CREATE or EVENT_DELETE, with the entry itself as argument, for the owning list to act on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using BaseUI;
using Game.GameBundle.Network;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.MMO;

namespace Game.GameBundle.UI.CharacterList
{
    public class CharacterChoice : BaseUI.BaseUI
    {
        public const int EVENT_UNLOCK = 10;
        public const int EVENT_CREATE = 11;
        public const int EVENT_DELETE = 12;

        [BaseUI.UIPath("UnlockDisplay")]
        Image mTFUnlockDisplay;
        [BaseUI.UIPath("UnlockDisplay/UnlockDisplayBotton")]
        Button mUnlockDisplay;
        [BaseUI.UIPath("CreateDisplay")]
        Image mTFCreateDisplay;
        [BaseUI.UIPath("CreateDisplay/CreateDisplayBotton")]
        Button mCreateDisplay;
        [BaseUI.UIPath("InfoDisplay/DeleteButton")]
        Button mDeleteButton;
        [BaseUI.UIPath("InfoDisplay")]
        Toggle mInfoButton;
        [BaseUI.UIPath("UnlockDisplay/UnlockDisplayBotton/MoneyText")]
        Text mCrystalUnlock;
        [BaseUI.UIPath("InfoDisplay/JobImage")]
        Image mJobImage;
        [BaseUI.UIPath("InfoDisplay/NameText")]
        Text mNameText;
        [BaseUI.UIPath("InfoDisplay/JobText")]
        Text mJobText;
        [BaseUI.UIPath("InfoDisplay/HPText/valueText")]
        Text mHpText;
        [BaseUI.UIPath("InfoDisplay/MPText/valueText")]
        Text mManaText;

        [BaseUI.UIPath("InfoDisplay/View/Point")]
        GameObject mPoint;

        int mId;
        CharacterChoiceState mState;
        PacketPlayerSlot mInfo;
        PlayerImage mPlayerImage;

        GameObject[] mDisplays;
        Image[] mTFButtonChoice;
        int mGold;

        /// <summary>
        /// The constructor body reads the UIPath fields, so the base constructor must have bound
        /// them already. mDisplays is indexed by the integer value of CharacterChoiceState, so its
        /// order (unlock, create, info) must match that enum. mState starts as INFO, so the first
        /// State assignment hides the info display before showing the chosen one.
        /// </summary>
        public CharacterChoice(int id)
        {
            mId = id;

            mDisplays = new GameObject[]{ mTFUnlockDisplay.gameObject,
                                          mTFCreateDisplay.gameObject,
                                          mInfoButton.gameObject };
            mState = CharacterChoiceState.INFO;

            mUnlockDisplay.onClick.AddListener(() =>
            {
                Dispatch(EVENT_UNLOCK, this);
            });
            mCreateDisplay.onClick.AddListener(() =>
            {
                Dispatch(EVENT_CREATE, this);
            });
            mDeleteButton.onClick.AddListener(() =>
            {
                Dispatch(EVENT_DELETE, this);
            });
        }

        public int Id
        {
            get
            {
                return mId;
            }
        }

        public CharacterChoiceState State
        {
            get
            {
                return mState;
            }
            set
            {

                // Any assignment made while the state is INFO, including INFO again, destroys the
                // preview image, so an entry moved to another display no longer holds a rendered
                // character.
                if (mState == CharacterChoiceState.INFO && mPlayerImage != null)
                {
                    mPlayerImage.Destory();
                    mPlayerImage = null;
                }

                // The current display is hidden before the new one is shown. When value equals
                // mState, the same object is hidden and then shown again, so it stays visible.
                mDisplays[(int)mState].SetActive(false);
                mDisplays[(int)value].SetActive(true);

                mState = value;
            }
        }

        public int CrystalUnlock
        {
            set
            {
                mCrystalUnlock.text = value.ToString();
            }
        }

        public int Gold
        {
            get
            {
                return mGold;
            }
        }

        public Toggle InfoButton
        {
            get
            {
                return mInfoButton;
            }
        }

        /// <summary>
        /// Setting Info refreshes the labels from the packet. The name arrives as UTF-8 bytes, the
        /// job line reads like "&lt;job name&gt; Lv. 12", and HP and MP read "current / max". Gold
        /// is copied into mGold so the Gold property works without the packet.
        /// </summary>
        public PacketPlayerSlot Info
        {
            get
            {
                return mInfo;
            }
            set
            {
                mInfo = value;

                JobData job = Service.MMOResource.Instance.GetJob(mInfo.Job);

                mJobImage.sprite = Service.UIResource.Instance.GetSmallJobIcon(job.Id);
                mNameText.text = System.Text.Encoding.UTF8.GetString(mInfo.Name);
                mJobText.text = job.Name + " Lv. " + mInfo.Level.ToString();
                mHpText.text = string.Format("{0} / {1}", mInfo.Hp, mInfo.MaxHp);
                mManaText.text = string.Format("{0} / {1}", mInfo.Mp, mInfo.MaxMp);

                mGold = mInfo.Gold;
            }
        }

        /// <summary>
        /// The setter takes ownership of the image and parents it under the Point object at 1.3
        /// scale; State and Destroy later destroy it. CharacterInfoPanel clones the getter's image
        /// for its larger preview.
        /// </summary>
        public PlayerImage Image
        {
            get
            {
                return mPlayerImage;
            }
            set
            {
                mPlayerImage = value;
                mPlayerImage.SetParent(mPoint);
                mPlayerImage.SetScale(1.3f, 1.3f);
            }
        }

        /// <summary>
        /// Destroys the preview image, which lives under this entry's view, before the base
        /// teardown.
        /// </summary>
        public override void Destroy()
        {
            if (mPlayerImage != null)
            {
                mPlayerImage.Destory();
            }

            base.Destroy();
        }
    }
}
