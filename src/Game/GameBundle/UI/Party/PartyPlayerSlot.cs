/*
 * Draws one party member's entry: avatar, name, job and level, HP and MP, leader icon, an
 * empty-slot placeholder and a leave button. PartyPanel fills it with SetMemberDetail, empties it
 * with ClearMemberDetail and finds it by Id, where 0 marks an empty slot. Each stat property
 * updates both its field and the matching text. The leave button only dispatches EVENT_LEAVE with
 * the slot itself as argument, so the listener decides what happens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Party;
using Service;
using Game.GameBundle.Network;
using Settings;

namespace Game.GameBundle.UI.Party
{
    public class PartyPlayerSlot : BaseUI.BaseUI
    {
        public const int EVENT_LEAVE = 10;

        [BaseUI.UIPath("Player")]
        private UnityEngine.GameObject mPlayerSlot;

        [BaseUI.UIPath("Player/JobIcon")]
        private Image mJobIcon;

        [BaseUI.UIPath("Player/NameText")]
        private Text mNameText;

        [BaseUI.UIPath("Player/JobText")]
        private Text mJobText;

        [BaseUI.UIPath("Player/HP/ValueText")]
        private Text mHpText;

        [BaseUI.UIPath("Player/MP/ValueText")]
        private Text mMpText;

        [BaseUI.UIPath("Player/View/Point")]
        private UnityEngine.GameObject mViewPoint;

        [BaseUI.UIPath("Player/View/Loading")]
        private UnityEngine.GameObject mAvatarLoading;

        [BaseUI.UIPath("Player/LeaderIcon")]
        private Image mLeaderIcon;

        [BaseUI.UIPath("EmptySlot")]
        private UnityEngine.GameObject mEmptySlot;

        [BaseUI.UIPath("LeaveButton")]
        private Button mLeaveButton;

        /// <summary>
        /// Position that PartyPanel.SortSlot uses to order slots; setting it does not move the slot
        /// on screen.
        /// </summary>
        private int mIndex;
        /// <summary>
        /// 0 means the slot is empty; PartyPanel looks up slots by this value.
        /// </summary>
        private int mId;
        private int mLevel;
        private int mHp;
        private int mMaxHp;
        private int mMp;
        private int mMaxMp;
        private bool mLeader;

        private JobID mJobId;
        private JobData mJobData;

        /// <summary>
        /// The rendered avatar; it is replaced on each SetMemberDetail and destroyed with the slot.
        /// </summary>
        private PlayerImage mPlayerImage;

        /// <summary>
        /// PartyPanel.UpdateStatus reads this flag and skips members who are offline.
        /// </summary>
        private bool mOnline;

        /// <summary>
        /// The player section and leave button start hidden until SetMemberDetail and PartyPanel
        /// turn them on.
        /// </summary>
        public PartyPlayerSlot(int index)
        {
            this.Index = index;
            this.mPlayerSlot.SetActive(false);

            this.mLeaveButton.onClick.AddListener(OnLeave);
            SetLeaveButton(false);
        }

        public override void Destroy()
        {
            if (mPlayerImage != null)
            {
                mPlayerImage.Destory();
            }

            base.Destroy();
        }

        private void OnLeave()
        {
            this.Dispatch(EVENT_LEAVE, this);
        }

        /// <summary>
        /// Fills the slot from a PartyMember; the cast throws for other GroupMember types. The
        /// avatar is built asynchronously: a temporary Player is dressed from the member's
        /// appearance and equipment. Once it is applied, its Spine is rendered to an image at 1.2
        /// scale, the old image and the temporary player are destroyed, and loading ends. Until
        /// then the loading indicator shows and any previous image is hidden.
        /// </summary>
        public void SetMemberDetail(GroupMember data)
        {
            PartyMember mMember = (PartyMember)data;
            this.mEmptySlot.SetActive(false);
            this.mPlayerSlot.SetActive(true);
            this.mAvatarLoading.SetActive(true);

            if (mPlayerImage != null)
            {
                mPlayerImage.Object.SetActive(false);
            }

            Game.GameBundle.DataModel.Player.Player newPlayer = new Game.GameBundle.DataModel.Player.Player(mMember.Id);
            newPlayer.Gender = mMember.Gender;
            newPlayer.View.Appearance.SetBodySkin("default", mMember.Appearance.HeadColor);
            newPlayer.View.Appearance.SetView(mMember.Appearance);
            newPlayer.View.Equipment.SetView(mMember.Equipment);
            newPlayer.View.Apply(() =>
            {
                if (this.mPlayerImage != null)
                {
                    this.mPlayerImage.Destory();
                }
                this.mPlayerImage = newPlayer.Spine.ToImage(true, true);
                this.mPlayerImage.SetParent(this.mViewPoint.gameObject);
                this.mPlayerImage.SetScale(1.2f, 1.2f);

                newPlayer.Destroy();
                this.mAvatarLoading.SetActive(false);
                
                this.mPlayerImage.Object.SetActive(true);
            });

            // Level is set before Job, but Job's setter rebuilds the job text from the new job and
            // level, so the final text is right. Hp and Mp come after their maxima, and each
            // setter redraws the full value and max text.
            this.mId = mMember.Id;
            this.Name = mMember.Name;
            this.Level = mMember.Level;
            this.Job = mMember.Job;
            this.Leader = mMember.Leader;
            this.MaxHp = mMember.MaxHP;
            this.MaxMp = mMember.MaxMP;
            this.Hp = mMember.HP;
            this.Mp = mMember.MP;
            this.IsOnline = mMember.Online;
        }

        /// <summary>
        /// Setting Id to 0 is what frees the slot for PartyPanel; only Id is reset, and the other
        /// fields stay until the next fill.
        /// </summary>
        public void ClearMemberDetail()
        {
            this.Id = 0;
            this.mEmptySlot.SetActive(true);
            this.mPlayerSlot.SetActive(false);
            this.SetLeaveButton(false);
        }

        public int Index
        {
            get { return this.mIndex; }
            set { this.mIndex = value; }
        }
        public int Id
        {
            get { return this.mId; }
            set { this.mId = value; }
        }
        public string Name
        {
            get { return this.mNameText.text; }
            set { this.mNameText.text = value; }
        }
        /// <summary>
        /// A level of 999 blanks the job text. Otherwise it reads the job name followed by LV. and
        /// the level, or stays empty when GetJob found no JobData.
        /// </summary>
        public int Level
        {
            get { return mLevel; }
            set
            {
                this.mLevel = value;

                if (this.mLevel != 999)
                {
                    this.mJobText.text = mJobData != null ? mJobData.Name + " LV." + this.mLevel : string.Empty;
                }
                else
                {
                    this.mJobText.text = string.Empty;
                }
            }
        }
        /// <summary>
        /// JobID.NONE uses a fixed interface sprite instead of a job icon. The job text is rebuilt
        /// with the current level by the same rule as Level.
        /// </summary>
        public JobID Job
        {
            get { return mJobId; }
            set
            {
                this.mJobId = value;
                this.mJobIcon.sprite = (value == JobID.NONE ? UIResource.Instance.GetInterfaceSprite("icon_154") : UIResource.Instance.GetSmallJobIcon(value));

                this.mJobData = MMOResource.Instance.GetJob(value);
                if (this.mLevel != 999)
                {
                    this.mJobText.text = mJobData != null ? mJobData.Name + " LV." + this.mLevel : string.Empty;
                }
                else
                {
                    this.mJobText.text = string.Empty;
                }
            }
        }
        public bool Leader
        {
            get { return this.mLeader; }
            set
            {
                this.mLeader = value;
                this.mLeaderIcon.gameObject.SetActive(value);
            }
        }
        /// <summary>
        /// Each HP/MP setter redraws the whole text from the stored value and maximum with N0
        /// grouping. For example, Hp 1500 and MaxHp 2000 give 1,500/2,000 in an English culture.
        /// </summary>
        public int MaxHp
        {
            get { return mMaxHp; }
            set { this.mMaxHp = value; this.mHpText.text = this.mHp.ToString("N0") + "/" + this.mMaxHp.ToString("N0"); }
        }
        public int MaxMp
        {
            get { return mMaxMp; }
            set { this.mMaxMp = value; this.mMpText.text = this.mMp.ToString("N0") + "/" + this.mMaxMp.ToString("N0"); }
        }
        public int Hp
        {
            get { return this.mHp; }
            set { this.mHp = value; this.mHpText.text = this.mHp.ToString("N0") + "/" + this.mMaxHp.ToString("N0"); }
        }
        public int Mp
        {
            get { return this.mMp; }
            set { this.mMp = value; this.mMpText.text = this.mMp.ToString("N0") + "/" + this.mMaxMp.ToString("N0"); }
        }

        public bool IsOnline
        {
            get { return this.mOnline; }
            set { this.mOnline = value; }
        }

        /// <summary>
        /// Handles both states. Online shows the active name colour and the packet's HP and MP;
        /// offline greys the name and blanks both texts. Packet values only go to the text, not to
        /// mHp and the other fields, so a later Hp or MaxHp setter redraws from the stored values.
        /// </summary>
        public void SetOffline(PacketPartyInfo packet)
        {
            this.IsOnline = packet.IsOnline;

            if (this.IsOnline)
            {
                this.mNameText.color = ColorSettings.MENU_ACTIVE_COLOR;

                this.mHpText.text = packet.Hp.ToString("N0") + "/" + packet.MaxHp.ToString("N0");
                this.mMpText.text = packet.Mp.ToString("N0") + "/" + packet.MaxMp.ToString("N0");
            }
            else
            {
                this.mNameText.color = ColorSettings.MENU_INACTIVE_COLOR;

                this.mHpText.text = string.Empty;
                this.mMpText.text = string.Empty;
            }
        }

        public void SetLeaveButton(bool flag)
        {
            this.mLeaveButton.gameObject.SetActive(flag);
        }
    }
}
