/*
 * Appearance chooser for character creation, with gender toggles, a tab per appearance type and a
 * scrolling list of appearance slots. Create allocates [gender, type] tables and a countdown of
 * 16. Run asks the server for defaults, and each LoadAppearanceDefaults packet stores one list
 * with its first entry as the default. When all have arrived, colours are requested, the first tab
 * is selected and mReady is invoked. ReadyCounter opens the first gender only once this panel and
 * the colour panel are both ready. Every gender or tab change rebuilds the slot list from the
 * stored tables and forwards the tab to the colour panel.
 */
using System;
using System.Collections.Generic;
using BaseUI;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.Network;
using Libraries;
using Service;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.CreateCharacter
{
    public class AppearanceCustomizePanel : BaseUIPanel
    {
        public const int EVENT_CHANGE_GENDER = 10;
        public const int EVENT_CHANGE_APPEARANCE = 11;
        public ServerController cServer;
        private AppearanceColorPanel mColorPanel;
        private CreateCharacterPanel mCreatePanel;
        private ToggleManager mTabManager;
        [UIPath("SexToggle/Male")] private Toggle mMaleToggle;
        [UIPath("SexToggle/Female")] private Toggle mFemaleToggle;

        [UIPath("Board/SlotList")] private ScrollRect mScrollRect;
        [UIPath("Board/SlotList/Container")] private Transform mTFSlotList;
        [UIPath("Board/SlotList/Scrollbar")] private Scrollbar mScrollbar;
        [UIPath("Board/SlotList/Scrollbar/Sliding Area/Handle")] private Image mScrollbarHandle;
        [UIPath("TapAppearance")] private GameObject mMainFilter;
        [UIPath("TapAppearance/Face")] private Toggle mFaceToggle;
        [UIPath("TapAppearance/Face/Icon")] private Image mFaceImage;
        [UIPath("TapAppearance/Eye")] private Toggle mEyeToggle;
        [UIPath("TapAppearance/Eye/Icon")] private Image mEyeImage;
        [UIPath("TapAppearance/Mouth")] private Toggle mMouthToggle;
        [UIPath("TapAppearance/Mouth/Icon")] private Image mMouthImage;
        [UIPath("TapAppearance/Eyebrow")] private Toggle mEyebrowToggle;
        [UIPath("TapAppearance/Eyebrow/Icon")] private Image mEyebrowImage;
        [UIPath("TapAppearance/Hair")] private Toggle mHairToggle;
        [UIPath("TapAppearance/Hair/Icon")] private Image mHairImage;
        [UIPath("TapAppearance/Mustache")] private Toggle mMustacheToggle;
        [UIPath("TapAppearance/Mustache/Icon")] private Image mMustacheImage;
        [UIPath("TapAppearance/MakeUp")] private Toggle mMakeUpToggle;
        [UIPath("TapAppearance/MakeUp/Icon")] private Image mMakeUpImage;
        [UIPath("Board/UpButton")] private Button mUpButton;
        [UIPath("Board/DownButton")] private Button mDownButton;

        private ToggleManager mTabAppearanceManager;
        private ToggleManager mSlotManager;
        private AppearanceControlView[] mMaleControlList;
        private AppearanceControlView[] mFemaleControlList;
        private List<AppearanceSlot> mSlotList;

        /// <summary>
        /// Indexed [gender, appearance type]. Each cell is the list of appearance ids sent for that
        /// pair, where 0 entries mean no appearance.
        /// </summary>
        private int[,][] mAppearanceList;

        private int mLoadCount;
        private PacketBinder mPacketBinder;
        private Action mReady;

        private Gender mGender;
        /// <summary>
        /// The raw tab id last selected. GetCurrentType turns it into the type actually stored for
        /// the current gender.
        /// </summary>
        private int mCurrentTap;
        /// <summary>
        /// Chosen appearance id per [gender, type]. A value of 0 marks a type that Random and
        /// GetViews leave empty.
        /// </summary>
        private int[,] mAppearanceSelectList;

        private PlayerAppearanceType[] mMaleTypeList = new PlayerAppearanceType[]
        {
            PlayerAppearanceType.FRONT_HAIR,
            PlayerAppearanceType.BACK_HAIR,
            PlayerAppearanceType.HEAD,
            PlayerAppearanceType.EYEBROW,
            PlayerAppearanceType.EYES,
            PlayerAppearanceType.MOUTH,
            PlayerAppearanceType.BEARD,
            PlayerAppearanceType.MAKEUP
        };

        /// <summary>
        /// The female list has no BEARD, so GetControlCount gives 7 here against 8 for male.
        /// </summary>
        private PlayerAppearanceType[] mFemaleTypeList = new PlayerAppearanceType[]
        {
            PlayerAppearanceType.FRONT_HAIR,
            PlayerAppearanceType.BACK_HAIR,
            PlayerAppearanceType.HEAD,
            PlayerAppearanceType.EYEBROW,
            PlayerAppearanceType.EYES,
            PlayerAppearanceType.MOUTH,
            PlayerAppearanceType.MAKEUP
        };

        public override void Create()
        {
            mMaleControlList = new AppearanceControlView[8];
            mFemaleControlList = new AppearanceControlView[8];
            mAppearanceSelectList = new int[2, 8];
            mAppearanceList = new int[2, 8][];
            // 2 genders × 8 types = 16, so exactly one packet is expected per pair.
            mLoadCount = 16;
            mTabAppearanceManager = new ToggleManager(false);
            mTabAppearanceManager.OnSelect += OnSelectTab;
            // Tabs are keyed by appearance type value. The hair toggle stands for FRONT_HAIR, and
            // BACK_HAIR has no tab of its own.
            mTabAppearanceManager.Add((int)PlayerAppearanceType.HEAD, mFaceToggle);
            mTabAppearanceManager.Add((int)PlayerAppearanceType.EYES, mEyeToggle);
            mTabAppearanceManager.Add((int)PlayerAppearanceType.MOUTH, mMouthToggle);
            mTabAppearanceManager.Add((int)PlayerAppearanceType.EYEBROW, mEyebrowToggle);
            mTabAppearanceManager.Add((int)PlayerAppearanceType.FRONT_HAIR, mHairToggle);
            mTabAppearanceManager.Add((int)PlayerAppearanceType.BEARD, mMustacheToggle);
            mTabAppearanceManager.Add((int)PlayerAppearanceType.MAKEUP, mMakeUpToggle);
            mSlotList = new List<AppearanceSlot>();
        }

        public override void Init(object[] arguments)
        {
            mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);
            mColorPanel = GetPanel<AppearanceColorPanel>();
            mCreatePanel = GetPanel<CreateCharacterPanel>();
            mTabManager = new ToggleManager(false);
            mTabManager.Add((int)Gender.MALE, mMaleToggle);
            mTabManager.Add((int)Gender.FEMALE, mFemaleToggle);
            mTabManager.OnSelect += OnChangeGender;
            PacketEvent evt = cServer.GetPacketEvent();
            mPacketBinder = cServer.CreateBinder();
            mPacketBinder.Add<Action<int, int, int[]>>("LoadAppearanceDefaults", evt.LoadAppearanceDefaults, OnLoadAppearanceDefaults);
            mSlotManager = new ToggleManager(false);
            mSlotManager.OnSelect += OnSelectSlot;
            mSlotManager.OnDeselect += OnDeselectSlot;
            // Each press moves the scrollbar by 0.1, clamped to [0, 1]. For example, 0.95 goes to
            // 1 rather than 1.05.
            mUpButton.onClick.AddListener(() =>
            {
                if (mScrollbar.value < 0.9f)
                    mScrollbar.value += 0.1f;
                else
                    mScrollbar.value = 1f;
            });
            mDownButton.onClick.AddListener(() =>
            {
                if (mScrollbar.value > 0.1f)
                    mScrollbar.value -= 0.1f;
                else
                    mScrollbar.value = 0f;
            });
        }

        public override void Run()
        {
            // Starts the default load; the packets complete it in OnLoadAppearanceDefaults.
            cServer.LoadAppearanceDefault();
        }

        public override void ReadyCounter()
        {
            // Selecting the first gender fires OnChangeGender, which builds the first tab's slots.
            // Both panels' data must already exist for that.
            if (IsReady() && mColorPanel.IsReady())
            {
                mTabManager.First();
            }
        }

        public override void Destroy()
        {
            foreach (AppearanceControlView control in mMaleControlList)
                if (control != null) control.Destroy();
            foreach (AppearanceControlView control in mFemaleControlList)
                if (control != null) control.Destroy();
            mPacketBinder.Clear();
            base.Destroy();
        }

        public Gender GetGender()
        {
            return (Gender)mTabManager.SelectId();
        }

        public int GetControlCount()
        {
            // Gender toggle id 0 gives the male type count; any other id gives the female count.
            return mTabManager.SelectId() == 0 ? mMaleTypeList.Length : mFemaleTypeList.Length;
        }

        public int[] GetViews()
        {
            // Always returns 8 ids, indexed by appearance type, for the current gender. Types
            // whose selection is 0 stay 0.
            int[] views = new int[8];
            for (int i = 0, length = 8; i < length; i++)
            {
                if (mAppearanceSelectList[(int)mGender, i] == 0) continue;
                views[i] = mAppearanceSelectList[(int)mGender, i];
            }
            return views;
        }

        public void Random()
        {
            for (int i = 0, length = 8; i < length; i++)
            {
                // Types with no selected appearance keep 0; every other type draws a random id
                // from its full list.
                if (mAppearanceSelectList[(int)mGender, i] == 0) continue;
                int[] appearances = mAppearanceList[(int)mGender, i];
                int appearanceIndex = UnityEngine.Random.Range(0, appearances.Length);
                mAppearanceSelectList[(int)mGender, i] = appearances[appearanceIndex];
            }
            mCreatePanel.RandomReady();
            // The slot manager is keyed by appearance id, so it is opened with the newly drawn id
            // for the visible type.
            mSlotManager.Open(mAppearanceSelectList[(int)mGender, GetCurrentType()]);
        }

        private void OnChangeGender(int id)
        {
            // mGender must change before OnSelectTab, which reads it to pick the list to rebuild.
            mGender = (Gender)id;
            Dispatch(EVENT_CHANGE_GENDER, id);
            OnSelectTab(mCurrentTap);
        }

        private void OnLoadAppearanceDefaults(int type, int gender, int[] list)
        {
            // list must hold at least one entry, because list[0] becomes the default selection.
            mAppearanceList[gender, type] = list;
            mAppearanceSelectList[gender, type] = list[0];
            if ((--mLoadCount) == 0) OnLoadAppearanceComplete();
        }

        private void OnLoadAppearanceComplete()
        {
            // Colours are requested only after every appearance default has arrived, so the colour
            // panel loads second.
            cServer.LoadAppearanceColor();
            mTabAppearanceManager.First();
            mReady();
        }

        private void OnSelectTab(int id)
        {
            mCurrentTap = id;
            mScrollbar.value = 1;
            // The colour panel gets the raw tab id, before the female beard remap below.
            mColorPanel.OnSelectTap(id);
            // The old slots are removed from the manager and destroyed before the new list is
            // built.
            mSlotManager.Clear(true);
            if (mSlotList != null)
            {
                for (int i = 0, length = mSlotList.Count; i < length; i++)
                {
                    mSlotList[i].Destroy();
                }
                mSlotList.Clear();
            }
            // Female not have facial
            if (mGender == Gender.FEMALE && id == (int)PlayerAppearanceType.BEARD)
            {
                // Female has no beard list, so the beard tab shows the back hair list instead, the
                // same mapping GetCurrentType uses.
                id = (int)PlayerAppearanceType.BACK_HAIR;
            }
            int[] list = mAppearanceList[(int)mGender, id];
            for (int i = 0; i < list.Length; i++)
            {
                // A 0 entry becomes an empty slot with id 0 and no name.
                if (list[i] == 0)
                {
                    AddAppearanceSlot(new AppearanceSlot(i, 0, string.Empty));
                    continue;
                }
                AppearanceData data = AppearanceResource.Instance.LoadAppearanceAsync(list[i], null);
                // An entry whose data comes back null gets no slot, so the slot count can be lower
                // than list.Length.
                if (data != null)
                {
                    AddAppearanceSlot(new AppearanceSlot(i, data.Id, data.Name));
                }
            }
            mSlotManager.Open(mAppearanceSelectList[(int)mGender, id]);
            // Lists longer than 9 entries enable the scroll buttons.
            if (list.Length > 9)
            {
                mUpButton.interactable = true;
                mDownButton.interactable = true;
            }
            else
            {
                mUpButton.interactable = false;
                mDownButton.interactable = false;
            }
        }

        public void AddAppearanceSlot(AppearanceSlot slot)
        {
            slot.Object.transform.SetParent(mTFSlotList);
            slot.AddListener(EVENT_CHANGE_GENDER, OnChangeAppearance);
            // Toggles are keyed by slot.Id, the appearance id, which is why Open is passed
            // selected ids and not list positions.
            mSlotManager.Add(slot.Id, slot.GetToggle());
            mSlotList.Add(slot);
        }

        private void OnChangeAppearance(int evt, object[] arguments)
        {
            // Uses the remapped type, so a female beard tab stores its choice under BACK_HAIR.
            int type = GetCurrentType();
            int list = (int)arguments[0];
            mAppearanceSelectList[(int)mGender, type] = list;
            // Listeners receive the appearance type and the chosen appearance id.
            Dispatch(EVENT_CHANGE_APPEARANCE, type, list);
        }

        private void OnChangeApp(int id)
        {
            int gender = (int)mGender;
            AppearanceControlView[] controls = gender == 0 ? mMaleControlList : mFemaleControlList;
            int type = GetCurrentType();
            // Sends the selected slot's appearance id for the current type without writing
            // mAppearanceSelectList.
            Dispatch(EVENT_CHANGE_APPEARANCE, type, id);
        }

        private int GetCurrentType()
        {
            // Mirrors the remap in OnSelectTab, so storage and events for the female beard tab use
            // BACK_HAIR.
            if (mGender == Gender.FEMALE && mCurrentTap == (int)PlayerAppearanceType.BEARD)
                return (int)PlayerAppearanceType.BACK_HAIR;
            return mCurrentTap;
        }

        private void OnSelectSlot(int id)
        {
            OnChangeApp(id);
        }

        private void OnDeselectSlot(int id)
        {

        }
    }
}
