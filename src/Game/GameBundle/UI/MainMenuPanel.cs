/*
 * Runs the main menu bar: eight toggle buttons are registered with a ToggleManager under the
 * integer ids below, and each one opens one feature panel. A selection goes from the manager's
 * OnSelect into OnSelectMenu. OnSelectMenu first closes the menu that mCurrentToggle names, then
 * shows the new panel and the shared MenuBackgroundPanel. OnDeselectMenu hides a menu's panels,
 * resets mCurrentToggle to NONE and hides the background. Other panels report alerts through
 * events, which this panel turns into numbered badges on the buttons. The switch button shows or
 * hides the whole bar, using the manager that Create builds.
 */
using UnityEngine;
using UnityEngine.UI;

using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.DataModel.Quest;
using Game.GameBundle.DataModel.MMO;

using Game.GameBundle.Network;
using Game.GameBundle.Controller;

using Game.GameBundle.Scene;

using Game.GameBundle.UI.Inventory;
using Game.GameBundle.UI.Equipment;
using Game.GameBundle.UI.Map;
using Game.GameBundle.UI.Community;
using Game.GameBundle.UI.Quest;
using Game.GameBundle.UI.Skill;

using Service;
using Libraries;
using BaseGame;
using BaseUI;

namespace Game.GameBundle.UI
{
    public class MainMenuPanel : BaseUIPanel
    {
        public ServerController cServer;

        /// <summary>
        /// Menu ids. Each is the key a toggle is registered under in Create and a case that
        /// OnSelectMenu and OnDeselectMenu switch on; NONE means no menu is open.
        /// </summary>
        public const int NONE 				= 0;
        public const int INVENTORY 	        = 1;
        public const int EQUIPMENT 			= 2;
        public const int SKILL 				= 3;
        public const int QUEST 				= 4;
        public const int COMMUNITY 			= 5;
        public const int MAP 				= 6;
        public const int CALENDAR 			= 7;
        public const int SETTING 			= 8;

        /// <summary>
        /// Event ids. EVENT_SELECT_MAIN_MENU is dispatched on every selection.
        /// EVENT_DESELECT_MAIN_MENU is dispatched only when the open menu is closed, not when it is
        /// swapped for another.
        /// </summary>
        public const int EVENT_SELECT_MAIN_MENU 	= 10;
        public const int EVENT_DESELECT_MAIN_MENU 	= 11;
        public const int EVENT_CALENDAR_OPEN 		= 12;

        [UIPath("BG")]
        UnityEngine.UI.Image mBGImage;

        /// <summary>
        /// Its value decides whether the background and the menu buttons are visible; see the
        /// handler registered in Init.
        /// </summary>
        [UIPath("SwitchButton")]
        Toggle mSwitchButton;
        [UIPath("SwitchButton/Icon")]
        Image mSwitchIcon;

        [UIPath("ContentMain")]
        GameObject mContentMain;
        /// <summary>
        /// Each counted button has an AlertCount badge object with a Value text under it; the
        /// matching Set...AlertCount method shows the badge and writes the number.
        /// </summary>
        [UIPath("ContentMain/EquipmentButton")]
        Toggle mEquipmentButton;
        [UIPath("ContentMain/EquipmentButton/AlertCount")]
        GameObject mEquipmentAlertCount;
        [UIPath("ContentMain/EquipmentButton/AlertCount/Value")]
        Text mEquipmentAlertCountText;
        [UIPath("ContentMain/InventoryButton")]
        Toggle mInventoryButton;
        [UIPath("ContentMain/InventoryButton/AlertCount")]
        GameObject mInventoryAlertCount;
        [UIPath("ContentMain/InventoryButton/AlertCount/Value")]
        Text mInventoryAlertCountText;
        [UIPath("ContentMain/SkillButton")]
        Toggle mSkillButton;
        /// <summary>
        /// Skill has an on/off alert marker besides its count badge, driven by the skill board's
        /// alert notification event.
        /// </summary>
        [UIPath("ContentMain/SkillButton/Alert")]
        GameObject mSkillAlert;
        [UIPath("ContentMain/SkillButton/AlertCount")]
        GameObject mSkillAlertCount;
        [UIPath("ContentMain/SkillButton/AlertCount/Value")]
        Text mSkillAlertCountText;
        [UIPath("ContentMain/QuestButton")]
        Toggle mQuestButton;
        [UIPath("ContentMain/QuestButton/AlertCount")]
        GameObject mQuestAlertCount;
        [UIPath("ContentMain/QuestButton/AlertCount/Value")]
        Text mQuestAlertCountText;
        [UIPath("ContentMain/CommunityButton")]
        Toggle mCommunityButton;
        [UIPath("ContentMain/CommunityButton/AlertCount")]
        GameObject mCommunityAlertCount;
        [UIPath("ContentMain/CommunityButton/AlertCount/Value")]
        Text mCommunityAlertCountText;
        [UIPath("ContentMain/MapButton")]
        Toggle mMapButton;
        [UIPath("ContentMain/CalendarButton")]
        Toggle mCalendarButton;
        [UIPath("ContentMain/SettingButton")]
        Toggle mSettingButton;

        [UIPath("OtherStatus")]
        GameObject mOtherStatus;
        [UIPath("OtherStatus/Battery")]
        Image mBatteryImg;

        /// <summary>
        /// Id of the menu whose panel is open, or NONE. OnSelectMenu sets it and every
        /// OnDeselectMenu call resets it to NONE.
        /// </summary>
        int mCurrentToggle = 0;
        /// <summary>
        /// The id last passed to OnSelectMenu. OnDeselectMenu compares against it to tell a real
        /// close of that menu from a switch to another menu.
        /// </summary>
        int tempId;
        ToggleManager mToggleManager;

        /// <summary>
        /// Holds the binding Init sets up between the player's JobPoint and the skill board's
        /// SkillPoint.
        /// </summary>
        DataBindingBinder 	mDataBinding;

        /// <summary>
        /// Set in Init from the current scene; OnDeselectMenu plays the popup-close sound through
        /// it.
        /// </summary>
        public MapScene mMap;
        public CalendarPanel mCalendarPan;

        public enum MainMenuType
        {
            None,
            ContantMain,
            ContantTime,
        }
        MainMenuType mCurrentMainMenuType;

        public float mCurrentBatteryLevel;

		/// <summary>
		/// Registers each menu toggle under its id, so the manager reports selections as those ids.
		/// Only ids that appear both here and in the two switches open or close anything.
		/// </summary>
		public override void Create()
		{
            mToggleManager = new ToggleManager(false);
            mToggleManager.Add(INVENTORY, mInventoryButton);
            mToggleManager.Add(EQUIPMENT, mEquipmentButton);
            mToggleManager.Add(SKILL, mSkillButton);
            mToggleManager.Add(QUEST, mQuestButton);
            mToggleManager.Add(COMMUNITY, mCommunityButton);
            mToggleManager.Add(MAP, mMapButton);
            mToggleManager.Add(CALENDAR, mCalendarButton);
            mToggleManager.Add(SETTING, mSettingButton);

            mToggleManager.OnSelect += OnSelectMenu;
            mToggleManager.OnDeselect += OnDeselectMenu;

            mCurrentMainMenuType = MainMenuType.ContantMain;
		}

        /// <summary>
        /// Kept as a field, unlike the other panels Init looks up, so Destroy can remove the
        /// listener Init adds.
        /// </summary>
        CommunityMenuPanel mCommunityMenuPanel;
		public override void Init(object[] arguments)
		{
            // Passing 0 hides each badge, so the bar starts without alerts until other panels
            // report counts.
            SetEquipmentAlertCount(0);
            SetInventoryAlertCount(0);
            SetSkillAlertCount(0);
            mSkillAlert.SetActive(false);
            SetQuestAlertCount(0);
            SetCommunityAlertCount(0);

            mDataBinding = new DataBindingBinder();
            var mStatus = GetScene<MapScene>().GetPlayerStatus();
            mMap = GetScene<MapScene>();
            
            var inventoryPanel = GetPanel<Inventory.InventoryPanel>();
            // Listens on the inventory panel for event id 11, the value this class names
            // EVENT_DESELECT_MAIN_MENU. The handler expects an int count as the first argument.
            inventoryPanel.AddListener(EVENT_DESELECT_MAIN_MENU, OnInventoryAlertCount);

            var mSkillBoard = GetPanel<Skill.SkillBoard>();
            mSkillBoard.AddListener((int)SkillBoard.Event.AlertNotification, OnSkillAlertNotification);
            mDataBinding.Add(() => mStatus.JobPoint, () => mSkillBoard.SkillPoint, DataBindingFlag.ONE);

            var questPanel = GetPanel<Quest.QuestPanel>();
            questPanel.AddListener((int)Quest.QuestPanel.Event.ChangeQuestState, OnQuestAlertCount);

            // When on, it shows the background and buttons, hides the chat panel's outside view
            // and selects the first toggle so a menu opens at once. When off, it closes the open
            // menu by id and then clears the manager through DeselectToggle. That second
            // OnDeselectMenu call runs with mCurrentToggle already NONE, so it only hides the
            // background.
            mSwitchButton.onValueChanged.AddListener((bool change) =>
            {
                mBGImage.gameObject.SetActive(change);

                mContentMain.SetActive(change);

                if (change)
                {
                    var mChatPanel = GetPanel<Game.GameBundle.UI.Community.CommunityChatPanel>();
                    mChatPanel.OnHideOutSide();

                    mToggleManager.First();
                    return;
                }

                OnDeselectMenu(mCurrentToggle);
                DeselectToggle();
            });

            // The calendar toggle also shows or hides CalendarPanel straight from its own value,
            // alongside the manager's select and deselect path for CALENDAR.
            mCalendarButton.onValueChanged.AddListener((bool change) =>
            {
                if (change)
                {
                    var mCalendarPan = GetPanel<CalendarPanel>();
                    mCalendarPan.Show();
                }
                else
                {
                    var mCalendarPan = GetPanel<CalendarPanel>();
                    mCalendarPan.Hide();
                }
            });

            mCommunityMenuPanel = GetPanel<CommunityMenuPanel>();
            mCommunityMenuPanel.AddListener((int)CommunityMenuPanel.Event.AlertCount, OnCommunityAlertCount);
		}

        /// <summary>
        /// Removes the community alert listener through the reference stored in Init, before the
        /// base teardown.
        /// </summary>
        public override void Destroy()
        {
            mCommunityMenuPanel.RemoveListener((int)CommunityMenuPanel.Event.AlertCount, OnCommunityAlertCount);
            base.Destroy();
        }

        /// <summary>
        /// Each count handler casts arguments[0] to int, so the sender must pass a boxed int first.
        /// An empty array throws IndexOutOfRangeException, and any other type throws
        /// InvalidCastException.
        /// </summary>
        void OnEquipmentAlertCount(int evt, object[] arguments)
        {
            int value = (int)arguments[0];

            SetEquipmentAlertCount(value);
        }

        void OnInventoryAlertCount(int evt, object[] arguments)
        {
            int value = (int)arguments[0];

            SetInventoryAlertCount(value);
        }

        /// <summary>
        /// Expects a bool as the first argument: true shows the skill alert marker and false hides
        /// it.
        /// </summary>
        void OnSkillAlertNotification(int evt, object[] arguments)
        {
            bool value = (bool)arguments[0];
            mSkillAlert.SetActive(value);
        }

        void OnQuestAlertCount(int evt, object[] arguments)
        {
            int value = (int)arguments[0];

            SetQuestAlertCount(value);
        }

        void OnCommunityAlertCount(int evt, object[] arguments)
        {
            int value = (int)arguments[0];

            SetCommunityAlertCount(value);
        }

        public void OnQuestAccept()
		{
		}

        /// <summary>
        /// Entered from the manager's OnSelect. It closes the previous menu, announces the
        /// selection, records the new id, shows that menu's panels and finally shows the shared
        /// background.
        /// </summary>
        public void OnSelectMenu(int id)
		{
            // Must be set before OnDeselectMenu runs below. For example, switching from INVENTORY
            // to QUEST sets tempId to QUEST, so closing INVENTORY finds tempId != INVENTORY and
            // plays no close sound.
            tempId = id;

            var mDescriptionPanel = GetPanel<DescriptionPanel>();
            mDescriptionPanel.Hide();

            // Closes whatever was open, which also hides the background; the background is shown
            // again at the end of this method.
            OnDeselectMenu(mCurrentToggle);

            Dispatch(EVENT_SELECT_MAIN_MENU);
			mCurrentToggle = id;

			// Ids outside 1–8, NONE included, open no panel, but the background below is still
			// shown.
			switch (id)
			{
                case EQUIPMENT:
                    {
                        var equipmentBoard = GetPanel<EquipmentPanel>();
                        equipmentBoard.Show();
                        break;
                    }
                case INVENTORY:
                    {
                        var inventoryPan = GetPanel<Inventory.InventoryPanel>();
                        inventoryPan.Show();
                        break;
                    }
                case SKILL:
                    {
                        var mSkillPan = GetPanel<Game.GameBundle.UI.Skill.SkillPanel>();
                        mSkillPan.Show();
                        break;
                    }
                case QUEST:
                    {
                        var questPanel = GetPanel<Game.GameBundle.UI.Quest.QuestPanel>();
                        questPanel.Show();
                        questPanel.SelectCurrentTap();
                        break;
                    }
                case COMMUNITY:
                    {
                        var communityMenuPanel = GetPanel<CommunityMenuPanel>();
                        communityMenuPanel.Show();
                        break;
                    }
                case MAP:
                    {
                        var mMapPan = GetPanel<MapPanel>();
                        // The map menu opens the minimap through MapPanel instead of calling Show.
                        mMapPan.OnOpenMinimap();
                        break;
                    }
                case CALENDAR:
                    {
                        var mMapPan = GetPanel<CalendarPanel>();
                        mMapPan.Show();
                        break;
                    }
                case SETTING:
                    {
                        // Settings shows two panels together.
                        var settingPanel = GetPanel<Game.GameBundle.UI.Setting.SettingPanel>();
                        settingPanel.Show();

                        var settingBoard = GetPanel<Game.GameBundle.UI.Setting.SettingBoard>();
                        settingBoard.Show();
                        break;
                    }
            }

            // Comes after the old menu's close has hidden the background, so the background stays
            // up across a switch.
            var mMenuBackground = GetPanel<MenuBackgroundPanel>();
            mMenuBackground.Show();
		}

		/// <summary>
		/// Hides the panels that belong to id. It always ends by setting mCurrentToggle to NONE and
		/// hiding the background, even for NONE or an unknown id.
		/// </summary>
		public void OnDeselectMenu(int id)
		{
			switch (id)
			{
                case EQUIPMENT:
                    {
                        var equipmentBoard = GetPanel<EquipmentPanel>();
                        equipmentBoard.OnHidePanel();

                        // Equipment and inventory share DescriptionPanel, so each hides it on
                        // close; skill uses DescriptionSkillPanel instead.
                        var mDescriptionPanel = GetPanel<DescriptionPanel>();
                        mDescriptionPanel.Hide();
                        break;
                    }
                case INVENTORY:
                    {
                        var mInventoryPan = GetPanel<Inventory.InventoryPanel>();
                        mInventoryPan.OnHidePanel();

                        var mDescriptionPanel = GetPanel<DescriptionPanel>();
                        mDescriptionPanel.Hide();
                        break;
                    }
                case SKILL:
                    {
                        var mSkillPan = GetPanel<Skill.SkillPanel>();
                        mSkillPan.OnHidePanel();

                        var mDescriptionPanel = GetPanel<DescriptionSkillPanel>();
                        mDescriptionPanel.Hide();
                        break;
                    }
                case QUEST:
                    {
                        var mQuestPanel = GetPanel<QuestPanel>();
                        mQuestPanel.OnHidePanel();

                        // Closing quests also hides the minimap and map panels.
                        var mMiniMapPanel = GetPanel<MinimapPanel>();
                        mMiniMapPanel.OnHidePanel();

                        var mMapPan = GetPanel<MapPanel>();
                        mMapPan.OnHidePanel();
                        break;
                    }
                case COMMUNITY:
                    {
                        var mCommunityMenuPanel = GetPanel<CommunityMenuPanel>();
                        mCommunityMenuPanel.OnHidePanel();
                        break;
                    }
                case MAP:
                    {
                        var mMapPan = GetPanel<MapPanel>();
                        mMapPan.OnHidePanel();
                        break;
                    }
                case CALENDAR:
                    {
                        var calendarPan = GetPanel<CalendarPanel>();
                        calendarPan.Hide();
                        break;
                    }
                case SETTING:
                    {
                        var settingPanel = GetPanel<Game.GameBundle.UI.Setting.SettingPanel>();
                        settingPanel.Hide();
                        break;
                    }
            }

            // The sound and event fire only when the menu closed is the one last selected. For
            // example, a user turning INVENTORY off leaves tempId == INVENTORY, so both fire; a
            // switch to another menu does not fire them.
            if (tempId == id)
            {
                mMap.OnSoundActive((int)WorldSoundType.SFX_PupupClose_Layer0);
                Dispatch(EVENT_DESELECT_MAIN_MENU);
            }

            mCurrentToggle = NONE;

            var mMenuBackground = GetPanel<MenuBackgroundPanel>();
            mMenuBackground.Hide();
		}

        /// <summary>
        /// Used by the switch button's off branch. It leaves mCurrentToggle at NONE with no toggle
        /// selected in the manager.
        /// </summary>
        public void DeselectToggle()
		{
            OnDeselectMenu(mCurrentToggle);     // the manager's Deselect raises no OnDeselect
            mToggleManager.Deselect();
		}

        /// <summary>
        /// For example, 3 shows the badge with "3". Zero or a negative count hides it, and the text
        /// keeps its last number until the next positive value.
        /// </summary>
        void SetEquipmentAlertCount(int value)
        {
            if (value > 0)
            {
                // The activeSelf checks skip SetActive when the badge is already in the wanted
                // state.
                if (!mEquipmentAlertCount.activeSelf)
                {
                    mEquipmentAlertCount.SetActive(true);
                }
                mEquipmentAlertCountText.text = value.ToString();
            }
            else
            {
                if (mEquipmentAlertCount.activeSelf)
                {
                    mEquipmentAlertCount.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Same rule as SetEquipmentAlertCount, for the inventory badge.
        /// </summary>
        void SetInventoryAlertCount(int value)
        {
            if (value > 0)
            {
                if (!mInventoryAlertCount.activeSelf)
                {
                    mInventoryAlertCount.SetActive(true);
                }
                mInventoryAlertCountText.text = value.ToString();
            }
            else
            {
                if (mInventoryAlertCount.activeSelf)
                {
                    mInventoryAlertCount.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Same rule, for the skill count badge; the separate skill alert marker is not touched
        /// here.
        /// </summary>
        void SetSkillAlertCount(int value)
        {
            if (value > 0)
            {
                if (!mSkillAlertCount.activeSelf)
                {
                    mSkillAlertCount.SetActive(true);
                }
                mSkillAlertCountText.text = value.ToString();
            }
            else
            {
                if (mSkillAlertCount.activeSelf)
                {
                    mSkillAlertCount.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Same rule, for the quest badge.
        /// </summary>
        void SetQuestAlertCount(int value)
        {
            if (value > 0)
            {
                if (!mQuestAlertCount.activeSelf)
                {
                    mQuestAlertCount.SetActive(true);
                }
                mQuestAlertCountText.text = value.ToString();
            }
            else
            {
                if (mQuestAlertCount.activeSelf)
                {
                    mQuestAlertCount.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Same rule, for the community badge.
        /// </summary>
        void SetCommunityAlertCount(int value)
        {
            if (value > 0)
            {
                if (!mCommunityAlertCount.activeSelf)
                {
                    mCommunityAlertCount.SetActive(true);
                }
                mCommunityAlertCountText.text = value.ToString();
            }
            else
            {
                if (mCommunityAlertCount.activeSelf)
                {
                    mCommunityAlertCount.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Setting isOn fires the toggle's onValueChanged when the value changes. The community
        /// menu therefore opens through the same toggle path as a click, and nothing happens if the
        /// toggle is already on.
        /// </summary>
        public void OpenCommunity()
        {
            mCommunityButton.isOn = true;
        }

        public SceneController cScene;
	}
}
