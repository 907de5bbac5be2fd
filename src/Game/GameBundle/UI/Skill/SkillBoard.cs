/*
 * Shows one job's skill board as a Unity panel: stances, their point headers, and skill slots
 * built from the scene's skill manager, with a row of tabs per job. RefreshBoard rebuilds every
 * view for the chosen job, binds each view slot to its model slot, places main skills at fixed
 * board positions, and recomputes stance points and locks through RefreshStance and LockSkill.
 * Slot events update the selection and the upgrade eligibility, request skill details through
 * PacketController, and open a confirm dialog that sends the level-up packet. Keys saved through
 * SystemResource record which unlearned skills have been viewed and the last seen job point total;
 * SendAlert dispatches the resulting bool so other panels can show a notice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.GameBundle.Scene;
using Game.GameBundle.DataModel.Skill;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Controller;
using BaseUI;
using BaseGame;
using Libraries;
using Settings;

namespace Game.GameBundle.UI.Skill
{
    /// <summary>
    /// Panel whose setup runs as Create (tab wiring) then Init (listeners); all board state is
    /// rebuilt by RefreshBoard and released by ResetBoard.
    /// </summary>
    internal class SkillBoard : BaseUIPanel
    {
        /// <summary>
        /// Event ids that each SkillBoardSlot raises and this panel listens for;
        /// EVENT_ALERT_NOTIFICATION is also the id this panel dispatches itself with a bool
        /// payload.
        /// </summary>
        public const int EVENT_SKILL_PLUS = 10;
        public const int EVENT_SKILL_SELECT = 11;
        public const int EVENT_ALERT_COUNT = 12;
        public const int EVENT_ALERT_NOTIFICATION = 13;

        /// <summary>
        /// Public view of the event this panel dispatches, sharing the EVENT_ALERT_NOTIFICATION
        /// value so listeners can use either name.
        /// </summary>
        public enum Event
        {
            AlertNotification = EVENT_ALERT_NOTIFICATION,   // bool: an unseen skill is on the board
        }
        /// <summary>
        /// Parent for the stance headers that show each stance's name and spent points.
        /// </summary>
        [UIPath("SkillStanceHeaderList")]
        private RectTransform mStanceHeaderContainer;
        /// <summary>
        /// Parent for non-main stance views; its height is set at the end of RefreshBoard so the
        /// scrollbar covers the tallest stance.
        /// </summary>
        [UIPath("JobSkillList/Container")]
        private RectTransform mStanceContainer;
        [UIPath("Scrollbar")]
        private Scrollbar mScrollbar;
        /// <summary>
        /// Parent for main skills, which are placed by mSlotPosition instead of by a layout group.
        /// </summary>
        [UIPath("SkillSlot/Board")]
        private GameObject mSkillBoard;
        [UIPath("SkillSlot")]
        private GameObject mSkillBoardObj;
        /// <summary>
        /// Shown in place of the board and point display when the open tab is not the current job.
        /// </summary>
        [UIPath("SkillSlotOther")]
        private GameObject mOtherSkillBoard;
        /// <summary>
        /// Fill images on the main board; a main skill with level above zero fills the image
        /// matching its offset from mMainJobFirstId.
        /// </summary>
        [UIPath("SkillSlot/1")]
        private Image m1;
        [UIPath("SkillSlot/2")]
        private Image m2;
        [UIPath("SkillSlot/3")]
        private Image m3;
        [UIPath("SkillSlot/4")]
        private Image m4;
        [UIPath("SkillSlot/5")]
        private Image m5;
        [UIPath("SkillSlot/6")]
        private Image m6;
        [UIPath("TapBattleClass")]
        private GameObject mMainFilter;
        [UIPath("TapBattleClass/Traveler")]
        private Toggle mTravelerToggle;
        [UIPath("TapBattleClass/Traveler/Icon")]
        private Image mTravelerImage;
        [UIPath("TapBattleClass/Vanguard")]
        private Toggle mVanguardToggle;
        [UIPath("TapBattleClass/Vanguard/Icon")]
        private Image mVanguardImage;
        [UIPath("TapBattleClass/Cleric")]
        private Toggle mClericToggle;
        [UIPath("TapBattleClass/Cleric/Icon")]
        private Image mClericImage;
        [UIPath("TapBattleClass/Themomancer")]
        private Toggle mThemomancerToggle;
        [UIPath("TapBattleClass/Themomancer/Icon")]
        private Image mThemomancerImage;
        [UIPath("TapBattleClass/Hunter")]
        private Toggle mHunterToggle;
        [UIPath("TapBattleClass/Hunter/Icon")]
        private Image mHunterImage;
        [UIPath("TapBattleClass/Rogue")]
        private Toggle mRogueToggle;
        [UIPath("TapBattleClass/Rogue/Icon")]
        private Image mRogueImage;
        [UIPath("TapBattleClass/Figther")]
        private Toggle mFigtherToggle;
        [UIPath("TapBattleClass/Figther/Icon")]
        private Image mFigtherImage;
        [UIPath("SkillPoint")]
        private GameObject mSkillPointObj;
        [UIPath("SkillPoint/UpSkillButton")]
        private Button mUpSkillPointButton;
        [UIPath("SkillPoint/UpSkillButton/Text")]
        private Text mUpSkillPointText;
        [UIPath("SkillPoint/ValueText")]
        private Text mSkillPointText;
        [UIPath("SkillPointOther")]
        private GameObject mOtherSkillPointObj;
        /// <summary>
        /// Tabs keyed by the integer value of each JobID, so a tab id can be compared directly with
        /// mSelectedJob.
        /// </summary>
        private ToggleManager mTapBattleClass;
        private PacketController cPacket = PacketController.Instance;
        private DataBindingBinder mDataBinding;
        private List<GameObject> mPresetContent;
        /// <summary>
        /// Number of unlearned, unlocked skills whose viewed key is not yet saved; when selection
        /// brings it back to zero the alert is cleared.
        /// </summary>
        private int mAlertCountPoint = 0;
        private int mSkillPoint;
        private int skillnonselectcount = 0;
        private bool Select = false;
        /// <summary>
        /// Set whenever a slot is selected or a skill update arrives; SetUpskillButton reads it to
        /// decide whether the button can be pressed.
        /// </summary>
        private bool CanUpgradeSkill = false;
        /// <summary>
        /// Local positions of main skills on the board, indexed by skill id minus the job's first
        /// main id: index 0 at the centre, 1 to 4 on the diagonals at 73, and 5 and 6 at 145 to the
        /// left and right.
        /// </summary>
        private Vector3[] mSlotPosition = new Vector3[7] {
            new Vector3 (   0,   0 ),
            new Vector3 ( -73,  73 ),
            new Vector3 (  73, -73 ),
            new Vector3 (  73,  73 ),
            new Vector3 ( -73, -73 ),
            new Vector3 ( 145,   0 ),
            new Vector3 (-145,   0 )
        };
        /// <summary>
        /// Indexed by the job's integer value; a skill whose id falls in the range from this array
        /// to mMainJobLastId goes on the main board. For a job with value 1 the range is 8 to 14,
        /// so skill id 10 gets offset 2 and position (73, -73).
        /// </summary>
        private int[] mMainJobFirstId = new int[7] {
            1, 8, 1, 1, 1, 15, 1
        };
        private int[] mMainJobLastId = new int[7] {
            7, 14, 1, 1, 1, 21, 1
        };
        /// <summary>
        /// Job whose board is built; NONE until a switch, status or open event sets it, and
        /// OnSwitchJobEndLoadSkill does nothing while it stays NONE.
        /// </summary>
        private JobID mSelectedJob = JobID.NONE;
        private SkillBoardSlot mSelectedSkill;
        /// <summary>
        /// Views per job and per stance; the list index is the stance index and each stance's
        /// SkillSlotList index is the slot index, which OnSkillSelect and LockSkill rely on.
        /// </summary>
        private Dictionary<JobID, List<SkillBoardStance>> mJobStanceList;
        private Dictionary<JobID, List<SkillBoardStanceHeader>> mStanceHeaderList;
        /// <summary>
        /// Image being filled by Update and the elapsed fill time; both are set in OnUpdateSkill
        /// and cleared once the fill reaches one.
        /// </summary>
        private Image mCurrentBlueImage;
        private float mTime = 0;
        private MapScene mMap;
        public SkillBoard()
        {
        }
        public override void Create()
        {
            // Each job tab is registered under its JobID value so OnOpenSkillBoard can open the
            // tab with the same value.
            mTapBattleClass = new ToggleManager(false);
            mTapBattleClass.OnSelect += OnSelectTab;
            mTapBattleClass.Add((int)JobID.TRAVELER, mTravelerToggle);
            mTapBattleClass.Add((int)JobID.VANGUARD, mVanguardToggle);
            mTapBattleClass.Add((int)JobID.CLERIC, mClericToggle);
            mTapBattleClass.Add((int)JobID.THEMOMANCER, mThemomancerToggle);
            mTapBattleClass.Add((int)JobID.HUNTHER, mHunterToggle);
            mTapBattleClass.Add((int)JobID.ROGUE, mRogueToggle);
            mTapBattleClass.Add((int)JobID.FIGHTER, mFigtherToggle);
            // The button path upgrades mSelectedSkill, while slot plus buttons go through the
            // overload that takes a slot argument.
            mUpSkillPointButton.onClick.AddListener(OnSkillUpgrade);
        }
        public override void Init(object[] arguments)
        {
            // The scene reference is kept for playing sounds; every other use fetches the scene
            // again.
            mMap = GetScene<MapScene>();

            // The binder, the two dictionaries and the scene listeners are set up here, before any
            // event can call RefreshBoard, which needs all of them.
            mDataBinding = new DataBindingBinder();
            Status mStatus = GetScene<MapScene>().GetPlayerStatus();
            //compatible with touch screen. do not remove this line
            mScrollbar.OnInitializePotentialDrag(EventSetting.Pointer);
            mPresetContent = new List<GameObject>();
            mJobStanceList = new Dictionary<JobID, List<SkillBoardStance>>();
            mStanceHeaderList = new Dictionary<JobID, List<SkillBoardStanceHeader>>();
            MapScene scene = GetScene<MapScene>();
            scene.AddListener((int)MapScene.SystemEvent.CHANGE_MAP, OnChangeMap);
            scene.AddListener((int)MapScene.SystemEvent.UPDATE_SKILL, OnUpdateSkill);
            scene.AddListener((int)MapScene.SystemEvent.SWITCH_JOB_EVENT, OnSwitchJob);
            // A status arrival rebuilds the board for the player's current job.
            scene.AddListener((int)MapScene.SystemEvent.STATUS_COMMING, LoadConfigJobPoint);

            //ได้รับ Event จาก Skill Chaing 
            var skillPanel = GetPanel<SkillPanel>();
            // The skill panel opens this board, tells it when a job's skills have loaded, and
            // hides it when the skill panel hides.
            skillPanel.AddListener(SkillPanel.EVENT_OPEN_SKILL_BOARD, OnOpenSkillBoard);
            skillPanel.AddListener(SkillPanel.EVENT_END_LOAD_SKILLTREE, OnSwitchJobEndLoadSkill);
            skillPanel.AddListener(EVENT_HIDE, OnClosePanel);
        }
        public override void Hide()
        {
            // Turning off the selected slot's toggle before hiding stops its list and detail view
            // from staying open.
            if (mSelectedSkill != null && mSelectedSkill.getToggle)
            {
                //ปิดView ปิดList ปิดSkill
                mSelectedSkill.SetToggleOff();
            }
            base.Hide();
        }
        public override void Destroy()
        {
            ResetBoard();
            mDataBinding.Clear();
            base.Destroy();
        }
        /// <summary>
        /// Destroys every stance and header view and empties the dictionaries, so RefreshBoard can
        /// add the job keys again without a duplicate key error; clearing the binder drops closures
        /// that point at destroyed slots.
        /// </summary>
        private void ResetBoard()
        {
            mSelectedSkill = null;
            foreach (List<SkillBoardStance> list in mJobStanceList.Values)
            {
                foreach (SkillBoardStance stance in list)
                {
                    stance.Destroy();
                }
                list.Clear();
            }
            foreach (List<SkillBoardStanceHeader> list in mStanceHeaderList.Values)
            {
                foreach (SkillBoardStanceHeader stance in list)
                {
                    stance.Destroy();
                }
                list.Clear();
            }
            mJobStanceList.Clear();
            mStanceHeaderList.Clear();
            mDataBinding.Clear();
        }
        /// <summary>
        /// On a map change each stance reloads and the selection is dropped, leaving the upgrade
        /// button disabled until a slot is picked again.
        /// </summary>
        private void OnChangeMap(int evt, object[] arguments)
        {
            foreach (List<SkillBoardStance> _list in mJobStanceList.Values)
            {
                foreach (SkillBoardStance mStance in _list)
                    mStance.Reload();
            }
            if (mSelectedSkill != null)
            {
                mSelectedSkill.IsSelectSkill = false;
                mSelectedSkill = null;
                SetNoneUpskillButton();
            }
        }
        /// <summary>
        /// Only the current job's tab shows the real board and points; any other tab shows the
        /// placeholder objects, disables upgrading and hides the skill description.
        /// </summary>
        private void OnSelectTab(int id)
        {
            if (id == (int)mSelectedJob)
            {
                mSkillBoardObj.SetActive(true);
                mSkillPointObj.SetActive(true);
                mOtherSkillBoard.SetActive(false);
                mOtherSkillPointObj.SetActive(false);
            }
            else
            {
                mOtherSkillBoard.SetActive(true);
                mOtherSkillPointObj.SetActive(true);
                mSkillBoardObj.SetActive(false);
                mSkillPointObj.SetActive(false);
                SetNoneUpskillButton();
                GetPanel<DescriptionSkillPanel>().Hide();
            }
        }

        private void OnUpdateSkill(int evt, object[] arguments)
        {
            // Runs only while a slot is selected and the panel is active; the upgrade check is
            // repeated because the server update may have changed the level, the mastery or the
            // points.
            if (mSelectedSkill != null && Object.activeSelf)
            {
                Status mStatus = GetScene<MapScene>().GetPlayerStatus();

                // Level 1 means the selected skill has just been learned; its offset from the
                // job's first main id picks the fill image to animate, for example offset 2 picks
                // m4.
                if (mSelectedSkill.Level == 1)
                {
                    switch ((int)mSelectedSkill.SkillID - mMainJobFirstId[(int)mSelectedJob])
                    {
                        case 0:
                            break;
                        case 1:
                            mCurrentBlueImage = m3;
                            break;
                        case 2:
                            mCurrentBlueImage = m4;
                            break;
                        case 3:
                            mCurrentBlueImage = m5;
                            break;
                        case 4:
                            mCurrentBlueImage = m6;
                            break;
                    }
                    // Update adds a fill step every frame until the image is full, so it is
                    // registered only when an image was picked.
                    if (mCurrentBlueImage != null)
                    {
                        mTime = 0;
                        AddOnUpdate(Update);
                    }
                }
                // Requirement arrays are indexed by the skill's current Value; the skill must be
                // selected, unlocked, under its maximum and met in mastery and character level.
                if (mSelectedSkill.IsSelectSkill && !mSelectedSkill.IsLockSkill && mSelectedSkill.Maximum > mSelectedSkill.Level && mStatus.Mastery >= mSelectedSkill.Skill.RequireCharacterMastary[mSelectedSkill.Skill.Value] && mStatus.Level >= mSelectedSkill.Skill.RequireCharacterLevel[mSelectedSkill.Skill.Value])
                {
                    CanUpgradeSkill = true;
                }
                else
                {
                    CanUpgradeSkill = false;
                }
                // Asks the server for the slot's details, identified by type, job, stance and
                // slot.
                cPacket.SkillDetail((JobType)mSelectedSkill.Skill.Type, (JobID)mSelectedSkill.Skill.Job, mSelectedSkill.Skill.Stance, mSelectedSkill.Skill.Slot);
            }
        }
        /// <summary>
        /// Per-frame fill for mCurrentBlueImage: time is halved so the fill goes from 0 to 1 in
        /// about two seconds, for example 0.5 after one second; at 1 it unregisters itself and
        /// drops the image.
        /// </summary>
        public void Update()
        {
            mTime += Time.deltaTime / 2;
            if ((mTime) < 1)
            {
                mCurrentBlueImage.fillAmount = mTime;
            }
            else
            {
                RemoveOnUpdate(Update);
                mCurrentBlueImage = null;
            }
        }
        /// <summary>
        /// Only records the new job; the board is rebuilt once the skill tree reports it has
        /// loaded.
        /// </summary>
        public void OnSwitchJob(int evt, object[] arguments)
        {
            mSelectedJob = (JobID)arguments[0];
        }
        /// <summary>
        /// The rebuild waits for a timer, and DelaySkillLoad reads mSelectedJob when it fires, so a
        /// later switch wins.
        /// </summary>
        public void OnSwitchJobEndLoadSkill(int evt, object[] arguments)
        {
            if (mSelectedJob == JobID.NONE)
            {
                return;
            }
            AddTimer(2, DelaySkillLoad);
        }
        private void DelaySkillLoad(Timer timer, params object[] arguments)
        {
            RefreshBoard(mSelectedJob);
        }
        private void LoadConfigJobPoint(int evt, object[] arguments)
        {
            Status mStatus = GetScene<MapScene>().GetPlayerStatus();
            mSelectedJob = mStatus.Job;
            RefreshBoard(mSelectedJob);
        }
        /// <summary>
        /// Setting the points first compares the new value with the saved job point total to decide
        /// the alert, then updates the stored value and the label.
        /// </summary>
        public int SkillPoint
        {
            get
            {
                return mSkillPoint;
            }
            set
            {
                SetSkillPointUpdateAlert(value);
                mSkillPoint = value;
                mSkillPointText.text = mSkillPoint.ToString();
            }
        }
        /// <summary>
        /// Confirm dialog for the button path; after the dialog the selection is checked again
        /// because it may have been cleared while the dialog was open.
        /// </summary>
        private void OnSkillUpgrade()
        {
            AlertPanel.AlertShow (2, "ยืนยันรายการ", "คุณต้องการอัพสกิล \"" + Service.MMOResource.Instance.GetSkillInfo((int)mSelectedSkill.SkillID).SkillName + "\" ใช่หรือไม่", (int pevt, object[] pargs) => {
                AlertPanel.AlertHide();
                bool isOk = (bool)pargs[1];
                if(isOk == false || mSelectedSkill == null){
                    return;
                }
            //1. ไม่ติด Lock ท่า Skill ประกอบด้วย , 2. Skill ปัจจุบัน , 3. Value สกิลปัจจุบัน , 4.Max สกิล , 5.Point ของ Skill ปัจจุบัน
                if (mSelectedSkill.IsLockSkill == false && mSelectedSkill.Skill.Value >= 0 && mSelectedSkill.Skill.Value < mSelectedSkill.Skill.Maximum && mSkillPoint >= mSelectedSkill.Skill.UseJobPoint[mSelectedSkill.Skill.Value])
                {
                    cPacket.UpdateSkillLevel((JobType)mSelectedSkill.Skill.Type, (JobID)mSelectedSkill.Skill.Job, mSelectedSkill.Skill.Stance, mSelectedSkill.Skill.Slot);
                    mMap.OnSoundActive(SoundIndex.OPEN_SKILL);
                }
            }, true, 3, false);
        }
        /// <summary>
        /// Same confirm flow for a slot's plus button, using the slot passed with the event instead
        /// of the current selection.
        /// </summary>
        private void OnSkillUpgrade(int evt, params object[] arguments)
        {
            SkillBoardSlot mSlot = arguments[0] as SkillBoardSlot;
            AlertPanel.AlertShow (2, "ยืนยันรายการ", "คุณต้องการอัพสกิล \"" + Service.MMOResource.Instance.GetSkillInfo((int)mSlot.SkillID).SkillName + "\" ใช่หรือไม่", (int pevt, object[] pargs) => {
                AlertPanel.AlertHide();
                bool isOk = (bool)pargs[1];
                if(isOk == false){
                    return;
                }
            //1. ไม่ติด Lock ท่า Skill ประกอบด้วย , 2. Skill ปัจจุบัน , 3. Value สกิลปัจจุบัน , 4.Max สกิล , 5.Point ของ Skill ปัจจุบัน
                if (mSlot.IsLockSkill == false && mSlot.Skill.Value >= 0 && mSlot.Skill.Value < mSlot.Skill.Maximum && mSkillPoint >= mSlot.Skill.UseJobPoint[mSlot.Skill.Value])
                {
                    cPacket.UpdateSkillLevel((JobType)mSlot.Skill.Type, (JobID)mSlot.Skill.Job, mSlot.Skill.Stance, mSlot.Skill.Slot);
                    mMap.OnSoundActive(SoundIndex.OPEN_SKILL);
                }
            }, true, 3, false);
        }
        /// <summary>
        /// After a slot's level changes, fills m1 and recomputes that slot's stance points, which
        /// then relocks every slot.
        /// </summary>
        private void OnSkillLevel(int evt, params object[] arguments)
        {
            SkillBoardSlot mSlot = arguments[0] as SkillBoardSlot;
            m1.fillAmount = 1;
            RefreshStance((JobID)mSlot.Skill.Job, mSlot.Skill.Stance);
        }
        /// <summary>
        /// A slot reports a newly available skill: the unseen count grows and the alert is turned
        /// on.
        /// </summary>
        private void OnNewSkill(int evt, params object[] arguments)
        {
            skillnonselectcount++;
            SendAlert(true);
        }
        /// <summary>
        /// Marks as selected only the slot whose job, stance index and slot index match the clicked
        /// slot, clearing all others; clicking a slot whose flag ends false clears the selection.
        /// </summary>
        private void OnSkillSelect(int evt, params object[] arguments)
        {
            mMap.OnSoundActive(SoundIndex.OPEN_LIST);
            SkillBoardSlot mSlot = arguments[0] as SkillBoardSlot;
                int SkillList = mSlot.Skill.Job;
            foreach (KeyValuePair<JobID, List<SkillBoardStance>> value in mJobStanceList)
            {
                for (int i = 0; i < value.Value.Count; i++)
                {
                    List<SkillBoardSlot> skillSlotList = value.Value[i].SkillSlotList;
                    for (int j = 0; j < skillSlotList.Count; j++)
                    {
                        skillSlotList[j].IsSelectSkill = ((int)value.Key == SkillList && i == mSlot.Skill.Stance && j == mSlot.Skill.Slot);
                    }
                }
            }
            if (mSlot.IsSelectSkill)
                mSelectedSkill = mSlot;
            else
                mSelectedSkill = null;
            
            Status mStatus = GetScene<MapScene>().GetPlayerStatus();
            // Same eligibility rule as OnUpdateSkill, computed for the clicked slot.
            if (mSlot.IsSelectSkill && !mSlot.IsLockSkill && mSlot.Maximum > mSlot.Level && mStatus.Mastery >= mSelectedSkill.Skill.RequireCharacterMastary[mSelectedSkill.Skill.Value] && mStatus.Level >= mSlot.Skill.RequireCharacterLevel[mSlot.Skill.Value])
            {
                CanUpgradeSkill = true;
            }
            else
            {
                CanUpgradeSkill = false;
            }
            cPacket.SkillDetail((JobType)mSlot.Skill.Type, (JobID)mSlot.Skill.Job, mSlot.Skill.Stance, mSlot.Skill.Slot);
            // Viewing a slot turns off its own alert button.
            mSlot.SetOnoffAlertButton(false);
            // The first view of an unlearned, unlocked skill saves its viewed key with value 0, so
            // the key's presence alone marks it as seen; the unseen count drops and the alert
            // clears at zero.
            if (mSlot.Level == 0 && mSlot.IsLockSkill == false)
            {

                //เก็บข้อมูลเมื่อ Stance ปัจจุบันมีการเรียนรู้Skill นั้นๆแล้ว
                string identity = mStatus.CharId + "_skillselect_" + SkillList + "_" + (int)mSlot.SkillID;
                if (Service.SystemResource.Instance.HasConfig(identity) == false)
                {
                    Service.SystemResource.Instance.SetConfig(mStatus.CharId + "_skillselect_" + SkillList + "_" + (int)mSlot.SkillID, (object)0);
                    Service.SystemResource.Instance.SaveConfig();
                    skillnonselectcount--;
                    if (skillnonselectcount == 0)
                    {
                        SendAlert(false);
                    }
                }
            }
        }
        /// <summary>
        /// Dropping the selection disables upgrading and hides the description panel.
        /// </summary>
        private void OnSkillUnSelect(int evt, params object[] arguments)
        {
            mSelectedSkill = null;
            SetNoneUpskillButton();
            GetPanel<DescriptionSkillPanel>().Hide();
        }
        /// <summary>
        /// Opening the board saves the current job points as seen and clears the alert, rebuilds
        /// only when the job differs from the built one, then selects that job's tab and shows the
        /// panel.
        /// </summary>
        private void OnOpenSkillBoard(int evt, object[] arguments)
        {
            mMap.OnSoundActive(SoundIndex.OPEN_AND_CLOSE);
            ClearJobPointAlert();
            JobID jobId = (JobID)arguments[0];
            if (jobId != mSelectedJob)
            {
                mSelectedJob = jobId;
                RefreshBoard(jobId);
            }
            mTapBattleClass.Open((int)jobId);
            Show();
        }
        private void OnClosePanel(int evt, object[] arguments)
        {
            Hide();
        }
        /// <summary>
        /// Rebuilds the board for one job from the MAIN skill data: one stance view and one header
        /// per stance array, one view per skill slot. Order matters: views and bindings first, then
        /// stance points and locks, then unseen counts, which read the lock state.
        /// </summary>
        public void RefreshBoard(JobID jobId)
        {
            // The unseen count restarts at zero because SetSkillNonSelectCount recounts it below.
            skillnonselectcount = 0;
            ResetBoard();
            Status mStatus = GetScene<MapScene>().GetPlayerStatus();
            Dictionary<JobID, List<SkillSlot>[]> mJobContent = GetScene<MapScene>().GetSkillManager().Skill[JobType.MAIN];
            mJobStanceList.Add(jobId, new List<SkillBoardStance>());
            mStanceHeaderList.Add(jobId, new List<SkillBoardStanceHeader>());
            List<SkillSlot>[] mSlotArray = mJobContent[jobId];
            for (int i = 0; i < mSlotArray.Length; i++)
            {
                mJobStanceList[jobId].Add(new SkillBoardStance());
                mStanceHeaderList[jobId].Add(new SkillBoardStanceHeader());
                SkillBoardStance mStance = mJobStanceList[jobId][i];
                mStance.Object.transform.SetParent(mStanceContainer);
                SkillBoardStanceHeader mHeader = mStanceHeaderList[jobId][i];
                mHeader.Object.transform.SetParent(mStanceHeaderContainer);
                mHeader.StanceName = Service.MMOResource.Instance.GetStance(jobId).StanceName[i];
                List<SkillSlot> mSlotList = mSlotArray[i];
                for (int j = 0; j < mSlotList.Count; j++)
                {
                    mStance.SkillSlotList.Add(new SkillBoardSlot());
                    // The view is fetched by the model's own Slot index, so each Slot value must
                    // point at a view already added for this stance.
                    SkillBoardSlot slot = mStance.SkillSlotList[mSlotList[j].Slot];
                    bool isMain = false;
                    // Skills whose id lies in the job's main range go on the main board at the
                    // position for their offset; all others go into the stance's layout list.
                    if (mMainJobFirstId[(int)jobId] <= mSlotList[j].Id && mSlotList[j].Id <= mMainJobLastId[(int)jobId])
                    {
                        isMain = true;
                        int main = mSlotList[j].Id - mMainJobFirstId[(int)jobId];
                        slot.Object.transform.SetParent(mSkillBoard.transform);
                        slot.Object.transform.localPosition = mSlotPosition[main];
                        slot.Skill = mSlotList[j];
                    }
                    else
                    {
                        slot.Object.transform.SetParent(mStance.SkillObjectList);
                        slot.Skill = mSlotList[j];
                    }
                    slot.SkillID = (SkillID)mSlotList[j].Id;
                    // A separate local per iteration so each binding closure captures its own
                    // model slot and view slot; the view's Maximum and Level follow the model's
                    // Maximum and Value.
                    SkillSlot nonbindingslot = mSlotList[j];
                    mDataBinding.Add(() => nonbindingslot.Maximum, () => slot.Maximum, DataBindingFlag.ONE);
                    mDataBinding.Add(() => nonbindingslot.Value, () => slot.Level, DataBindingFlag.ONE);
                    slot.AddListener(EVENT_SKILL_PLUS, OnSkillUpgrade);
                    slot.AddListener(EVENT_SKILL_SELECT, OnSkillSelect);
                    slot.AddListener(EVENT_ALERT_COUNT, OnSkillLevel);
                    slot.AddListener(EVENT_ALERT_NOTIFICATION, OnNewSkill);
                    slot.AddListener((int)MapScene.SystemEvent.SKILL_UNSELECT, OnSkillUnSelect);

                    string identity = mStatus.CharId + "_skillselect_" + (int)jobId + "_" + (int)slot.SkillID;
                    // These four skill ids are still created, bound and given listeners, but are
                    // hidden from view.
                    if (slot.SkillID == SkillID.TRA012 || slot.SkillID == SkillID.CLE015 || slot.SkillID == SkillID.THE015 || slot.SkillID == SkillID.VAN009)
                    {
                        slot.Hide();
                    }
                    // An alert button appears only for a skill that has no viewed key and level 0.
                    if ((Service.SystemResource.Instance.HasConfig(identity) == false))
                    {
                        if (slot.Level == 0)
                        {
                            slot.SetOnoffAlertButton(true);
                        }
                        else
                        {
                            slot.SetOnoffAlertButton(false);
                        }
                    }
                    else
                    {
                        slot.SetOnoffAlertButton(false);
                    }

                    // Learned main skills fill their images right away: offset 0 fills m1 and m2,
                    // offsets 1 to 4 fill m3 to m6, and offsets 5 and 6 fill nothing.
                    if (slot.Level > 0 && isMain)
                    {
                        switch (mSlotList[j].Id - mMainJobFirstId[(int)jobId])
                        {
                            case 0:
                                m1.fillAmount = 1;
                                m2.fillAmount = 1;
                                break;
                            case 1:
                                m3.fillAmount = 1;
                                break;
                            case 2:
                                m4.fillAmount = 1;
                                break;
                            case 3:
                                m5.fillAmount = 1;
                                break;
                            case 4:
                                m6.fillAmount = 1;
                                break;
                        }
                    }
                }
            }
            // The alert is cleared first and then turned back on by SetSkillNonSelectCount for
            // each unseen skill it finds.
            SendAlert(false);
            #region คำนวณ ความยาว Scrollbar วิว
            int skillMaxSlotCount = 0;
            int height = 0;
            foreach (KeyValuePair<JobID, List<SkillBoardStance>> item in mJobStanceList)
            {
                for (int i = 0; i < item.Value.Count; i++)
                {
                    SkillBoardStance mStance = item.Value[i];
                    #region แกน Y layoutGru
                    GridLayoutGroup layout = mStance.SkillObjectList.GetComponent<GridLayoutGroup>();
                    // The count is a running maximum over the stances, so the final height fits
                    // the tallest one; with top padding 10, cells 100, spacing 20 and at most 3
                    // slots the height is 10 + 3 * 120 - 20 = 350.
                    skillMaxSlotCount = mStance.SkillSlotList.Count > skillMaxSlotCount ? mStance.SkillSlotList.Count : skillMaxSlotCount;
                    height = layout.padding.top + skillMaxSlotCount * ((int)layout.cellSize.y + (int)layout.spacing.y) - (int)layout.spacing.y;
                    #endregion
                    // Each stance's points and the locks are recomputed after all views exist,
                    // since lock checks read other stances and slots.
                    RefreshStance(item.Key, i);
                }
            }
            //เช็ค Slot ว่างเปล่า DisplayMSg
            foreach (KeyValuePair<JobID, List<SkillBoardStance>> item in mJobStanceList)
            {
                for (int i = 0; i < item.Value.Count; i++)
                {
                    SkillBoardStance mStance = item.Value[i];
                    for (int j = 0; j < mStance.SkillSlotList.Count; j++)
                    {
                        SkillBoardSlot mSlot = mStance.SkillSlotList[j];
                        // Counts every unlearned, unlocked skill with no viewed key, using the key
                        // built from mSelectedJob.
                        SetSkillNonSelectCount(mSlot, mSelectedJob);
                    }
                }
            }
            // With no stances the height stays 0.
            Vector2 mSize = mStanceContainer.sizeDelta;
            mSize.y = (height);
            mStanceContainer.sizeDelta = mSize;
            #endregion
        }
        /// <summary>
        /// Sums the point cost of every level each slot already has into its header: a slot at
        /// Value 2 with costs 1 and 2 adds 3. Then every slot of every job is relocked, since any
        /// lock may depend on these points.
        /// </summary>
        private void RefreshStance(JobID jobID, int stanceIndex)
        {
            //คำนวณ Stance ใหม่
            SkillBoardStance mStanceList = mJobStanceList[jobID][stanceIndex];
            SkillBoardStanceHeader mStanceHeader = mStanceHeaderList[jobID][stanceIndex];
            mStanceHeader.StancePoint = 0;
            for (int i = 0; i < mStanceList.SkillSlotList.Count; i++)
            {
                SkillBoardSlot mSlot = mStanceList.SkillSlotList[i];
                for (int j = 0; j < mSlot.Skill.Value; j++)
                {
                    mStanceHeader.StancePoint += mSlot.Skill.UseJobPoint[j];
                }
            }
            //เช็ค Lock
            foreach (KeyValuePair<JobID, List<SkillBoardStance>> item in mJobStanceList)
            {
                for (int i = 0; i < item.Value.Count; i++)
                {
                    mStanceList = item.Value[i];
                    for (int j = 0; j < mStanceList.SkillSlotList.Count; j++)
                    {
                        SkillBoardSlot mSlot = mStanceList.SkillSlotList[j];
                        // Only the first character level requirement is used for locking.
                        RefreshSkill(item.Key, i, j, this.LockSkill(mSlot.Skill.RequireSkillSlot, mSlot.Skill.RequireStancePoint, mSlot.Skill.RequireCharacterLevel[0]));
                    }
                }
            }
        }
        private void RefreshSkill(JobID jobID, int stanceIndex, int slotIndex, bool isLockSkill)
        {
            mJobStanceList[jobID][stanceIndex].SkillSlotList[slotIndex].IsLockSkill = isLockSkill;
        }
        private void SetSkillNonSelectCount(SkillBoardSlot slot, JobID mJobId)
        {
            Status mStatus = GetScene<MapScene>().GetPlayerStatus();
                string identity = mStatus.CharId + "_skillselect_" + (int)mJobId + "_" + (int)slot.SkillID;
                if (Service.SystemResource.Instance.HasConfig(identity) == false && slot.Level == 0 && slot.IsLockSkill == false)
                {
                    SendAlert(true);
                    skillnonselectcount++;
                    return;
                }
        }
        /// <summary>
        /// Returns true (locked) as soon as one need is unmet: a required stance has fewer spent
        /// points than asked, a required slot has a lower Value than asked, or the player's level
        /// is below the given level. Empty arrays skip their checks.
        /// </summary>
        public bool LockSkill(SkillSlotValue<int>[] skillSlotValue, SkillStanceValue<int>[] skillStanceValue, int requireCharacterLevel)
        {
            //เช็ค จำนวนPointของท่านั้นๆ กับ จำนวน Stance ปัจจุบันที่ต้องการ
            for (int i = 0; i < skillStanceValue.Length; i++)
            {
                SkillStanceValue<int> item = skillStanceValue[i];
                if (item.Value > mStanceHeaderList[item.Job][item.Stance].StancePoint)
                {
                    return true;
                }
            }//ท่า Skill ต้องโดนLock
            for (int i = 0; i < skillSlotValue.Length; i++)
            {
                SkillSlotValue<int> item = skillSlotValue[i];
                if (item.Value > mJobStanceList[item.Job][item.Stance].SkillSlotList[item.Slot].Skill.Value)
                {
                    return true;
                }
            }
            //เช็ค Level ของ ตัวAvatar เทียบกับ Slot ที่ยังมือล๊อค    
            if (requireCharacterLevel > GetScene<MapScene>().GetPlayerStatus().Level)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Saves the current job points under the character and job key; SetSkillPointUpdateAlert
        /// later compares new point totals with this value.
        /// </summary>
        private void ClearJobPointAlert()
        {
            SendAlert(false);
            Status mStatus = GetScene<MapScene>().GetPlayerStatus();
            JobID mJob = mStatus.Job;
            Service.SystemResource.Instance.SetConfig(mStatus.CharId + "_jobpoint_" + (int)mJob, (object)mStatus.JobPoint);
            Service.SystemResource.Instance.SaveConfig();

        }
        /// <summary>
        /// Shows the cost, and enables the button only when upgrading is allowed and the points
        /// cover the cost; with 3 points and a cost of 5 it stays disabled.
        /// </summary>
        public void SetUpskillButton(int Point)
        {
            mUpSkillPointText.text = Point.ToString();
            // When upgrading is not allowed, the button is disabled and only the cost text is
            // shown.
            if (CanUpgradeSkill)
            {
                mUpSkillPointButton.interactable = mSkillPoint >= Point ? true : false;
            }
            else
            {
                mUpSkillPointButton.interactable = false;
            }
        }
        /// <summary>
        /// Placeholder state used whenever no slot is selected or the tab is not the current job.
        /// </summary>
        private void SetNoneUpskillButton()
        {
            mUpSkillPointText.text = "- - -";
            mUpSkillPointButton.interactable = false;
        }
        /// <summary>
        /// Turns the alert on only when a saved total exists and the new total is above it, for
        /// example saved 5 and new 7; with no saved total it sends false.
        /// </summary>
        private void SetSkillPointUpdateAlert(int mCurrentPoint)
        {
            Status mStatus = GetScene<MapScene>().GetPlayerStatus();
            JobID mJob = mStatus.Job;
            bool Select = false;
            string identity = mStatus.CharId + "_jobpoint_" + (int)mJob;
            if (Service.SystemResource.Instance.HasConfig(identity))
            {
                int point = Service.SystemResource.Instance.GetConfigInt(identity);
                if ((mCurrentPoint > point))
                {
                    Select = true;
                }
            }
            SendAlert(Select);
        }
        /// <summary>
        /// Dispatches this panel's alert event with the bool as its only argument.
        /// </summary>
        private void SendAlert(bool select)
        {
            Dispatch(EVENT_ALERT_NOTIFICATION, new object[] { select });
        }
    }
}
