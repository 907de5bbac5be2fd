/*
 * Draws one party member's row: HP and MP bars with number texts, name, job icon and name, level,
 * and a leader marker. The row slides between its back and front anchor points with iTween and
 * dispatches its member id when clicked. Through Disable it fades both bars to or from empty and
 * hides or shows them shortly after. HP and MP fractions are recomputed from stored values
 * whenever a current or maximum value changes.
 */
using System.Linq;
using BaseGame;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Party;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Statusbar.Party
{
    public class PartyStatusBar : BaseUI.BaseUI {
        /// <summary>
        /// Same number as PartyStatusBarPanel.EVENT_PARTY_STATUS; the panel listens for it on each
        /// row.
        /// </summary>
        public const int EVENT_PARTY_STATUS = 10;
        
        [BaseUI.UIPath("MainPoint/Leader")]
        private GameObject mLeader;

        [BaseUI.UIPath("MainPoint/ImageHpBar/ImageBar")]
        private Image mHPImage;
        [BaseUI.UIPath("MainPoint/ImageHpBar/HP")]
        private Text mHPText;
        [BaseUI.UIPath("MainPoint/ImageMpBar/ImageBar")]
        private Image mMPImage;
        [BaseUI.UIPath("MainPoint/ImageMpBar/MP")]
        private Text mMPText;

        [BaseUI.UIPath("MainPoint/ImageHpBar")]
        private GameObject mHPObject;
        [BaseUI.UIPath("MainPoint/ImageMpBar")]
        private GameObject mMPObject;

        [BaseUI.UIPath("MainPoint/PlayerName")]
        private Text mName;
        [BaseUI.UIPath("MainPoint/JobName")]
        private Text mJobName;
        [BaseUI.UIPath("MainPoint/JobIcon")]
        private Image mJobIcon;

        [BaseUI.UIPath("MainPoint/JobName/LevelText")]
        private Text mLevel;

        [BaseUI.UIPath("MainPoint/Button")]
        private Button mButton;

        [BaseUI.UIPath("MainPoint")]
        private GameObject mMainPoint;

        [BaseUI.UIPath("BackPoint")]
        private GameObject mBackPoint;

        [BaseUI.UIPath("MovePoint")]
        private GameObject mMovePoint;

        private int mId;
        private int mHP;
        private int mMaxHP;
        private int mMP;
        private int mMaxMP;
        private bool mIsLeader;
        private bool mDisable;
        private TimerUpdate mDisableTimer;

        /// <summary>
        /// Values start at 1 of 1, so both bars are full and neither fraction divides by zero
        /// before real numbers arrive.
        /// </summary>
        public PartyStatusBar()
        {
            mMaxHP = 1;
            mHP = 1;
            mMaxMP = 1;
            mMP = 1;
            mIsLeader = false;
            mName.gameObject.SetActive(true);
            mButton.onClick.AddListener(OnClick);
        }

        /// <summary>
        /// Moves MainPoint to the MovePoint position over 0.2 seconds; moveBack returns it to
        /// BackPoint.
        /// </summary>
        public void moveFront(){
            iTween.MoveTo(mMainPoint, mMovePoint.transform.position, 0.2f);
        }

        public void moveBack(){
            iTween.MoveTo(mMainPoint, mBackPoint.transform.position, 0.2f);
        }

        private void OnClick()
        {
            Dispatch(EVENT_PARTY_STATUS, mId);
        }

        public int Id
        {
            get { return mId; }
            set{ mId = value; }
        }

        public int Level
        {
            // Parses the label text, so it throws if the text is not an integer.
            get { return int.Parse(mLevel.text); }
            set { mLevel.text = value.ToString(); }
        }

        public bool Leader
        {
            get { return mIsLeader; }
            set 
            {
                mIsLeader = value;
                mLeader.SetActive(value);
            }
        }

        /// <summary>
        /// The icon is looked up with the raw value, while the label shows it with only the first
        /// letter upper-case, e.g. "ABC" becomes "Abc". An empty string throws, since First finds
        /// no element.
        /// </summary>
        public string JobName
        {
            get { return mJobName.text; }
            set
            {
                mJobIcon.sprite = Service.UIResource.Instance.GetJobIcon(value);
                string name = (value).ToString().ToLower();
                name = name.First().ToString().ToUpper() + name.Substring(1);
                mJobName.text = name;
            }
        }

        public string Name
        {
            get { return mName.text; }
            set
            {
                mName.text = value;
            }
        }

        public int MaxHP
        {
            get { return mMaxHP; }
            set
            {
                // Values below 1 are stored as 1, so updateHP never divides by zero; MaxHP 0 with
                // HP 0 gives an empty bar.
                mMaxHP = value < 1 ? 1 : value;
                updateHP();
            }
        }

        public int HP
        {
            get { return mHP; }
            set
            {
                // The text shows the raw number, while the bar shows the ratio to the stored
                // maximum.
                mHPText.text = value.ToString();
                mHP = value;
                updateHP();
            }
        }

        public int MaxMP
        {
            get { return mMaxMP; }
            set
            {
                mMaxMP = value < 1 ? 1 : value;
                updateMP();
            }
        }

        public int MP
        {
            get { return mMP; }
            set
            {
                mMPText.text = value.ToString();
                mMP = value;
                updateMP();
            }
        }

        /// <summary>
        /// Each change stops a running fade and starts a 0.2 second one from the bars' current
        /// fill. Disabling lowers both fills linearly to 0, e.g. from 0.8 at 0.1 s gives 0.4.
        /// Enabling empties the HP bar and grows both toward the captured fill, e.g. toward 0.6 at
        /// 0.1 s gives 0.3. Callers set HP and MP before enabling, so the bars grow toward those
        /// fractions.
        /// </summary>
        public bool Disable
        {
            get { return mDisable; }
            set
            {
                mDisable = value;
                if(mDisableTimer != null){
                    mDisableTimer.Destory();
                }
                if (mDisable)
                {
                    float currentHP = mHPImage.fillAmount;
                    float currentMP = mMPImage.fillAmount;
                    mDisableTimer = new TimerUpdate(0.2f , delegate(TimerUpdate timer, float time) {
                        mHPImage.fillAmount = currentHP - (currentHP * (time / 0.2f));
                        mMPImage.fillAmount = currentMP - (currentMP * (time / 0.2f));
                    });
                    mLevel.gameObject.SetActive(false);
                }
                else
                {
                    float currentHP = mHPImage.fillAmount;
                    float currentMP = mMPImage.fillAmount;
                    mHPImage.fillAmount = 0f;
                    mDisableTimer = new TimerUpdate(0.2f , delegate(TimerUpdate timer , float time) {
                        mHPImage.fillAmount = currentHP * (time / 0.2f);
                        mMPImage.fillAmount = currentMP * (time / 0.2f);
                    } );
                    mLevel.gameObject.SetActive(true);
                }
                // Fires after 0.3 seconds, once the 0.2 second fade is over, and reads mDisable at
                // that moment. If the flag flips again within that time, the later value decides
                // whether the bars are shown.
                AddTimer(0.3f, delegate (Timer t, object[] a) { mHPObject.SetActive(!mDisable); mMPObject.SetActive(!mDisable);}, new object[0]);
            }
        }

        /// <summary>
        /// E.g. 300 of 1200 gives 0.25. Unity's Image clamps fillAmount to the 0 to 1 range, so HP
        /// above MaxHP shows a full bar.
        /// </summary>
        private void updateHP()
        {
            mHPImage.fillAmount = (float)mHP / (float)mMaxHP;
        }

        private void updateMP()
        {
            mMPImage.fillAmount = (float)mMP / (float)mMaxMP;
        }
    }
}
