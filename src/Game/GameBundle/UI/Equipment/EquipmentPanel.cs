/*
 * Drives the equipment window: it creates the menu tabs, switches between the equipment board and
 * the status board when a tab is picked, and shows a before/after stat comparison. Create builds
 * the tab slots. Init looks up the scene, the boards and the player status, and binds the status
 * values into the Before properties. Show opens on the first tab. Picking a tab routes through
 * OnSelectEquipMenu or OnSelectStatusMenu, which switch off the other tabs, reset the After column
 * and dispatch an open event for the board listeners. The After setters colour each value green or
 * red against the stored Before value.
 */
using BaseUI;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Scene;
using Game.GameBundle.UI.Inventory;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Equipment
{
    internal class EquipmentPanel : BaseUIPanel
    {
        /// <summary>
        /// Event ids raised by this panel. The value 10 also matches
        /// EquipmentMenuSlot.EVENT_SELECT, and Create relies on that when it subscribes to the
        /// slots.
        /// </summary>
        public const int EVENT_OPEN_EQUIPMENT_BOARD = 10;
        public const int EVENT_OPEN_FASHION_BOARD = 11;
        public const int EVENT_OPEN_STATUS_BOARD = 12;

        /// <summary>
        /// The panel's events under the names StatusBoard listens to: the status tab opens the
        /// status board, the equipment tab or hiding the panel closes it.
        /// </summary>
        public enum Event
        {
            OpenEvet = EVENT_OPEN_STATUS_BOARD,
            Close = EVENT_HIDE,
            Exit = EVENT_OPEN_EQUIPMENT_BOARD,
        }

        [UIPath("MenuList/Container")]
        Transform mMenuContainer = null;
        [UIPath("MenuList/Scrollbar")]
        Scrollbar mScrollbar = null;

        [UIPath("CloseButton")]
        Button mCloseButton = null;

        //Before Stat
        [UIPath("MiniStatBoard/BeforeStat/HP/Value")]
        Text mHPBeforeStat = null;

        [UIPath("MiniStatBoard/BeforeStat/MP/Value")]
        Text mMPBeforeStat = null;

        [UIPath("MiniStatBoard/BeforeStat/ATK/Value")]
        Text mATKBeforeStat = null;

        [UIPath("MiniStatBoard/BeforeStat/MATK/Value")]
        Text mMATKBeforeStat = null;

        [UIPath("MiniStatBoard/BeforeStat/DEF/Value")]
        Text mDEFBeforeStat = null;

        [UIPath("MiniStatBoard/BeforeStat/MDEF/Value")]
        Text mMDEFBeforeStat = null;

        //After Stat
        [UIPath("MiniStatBoard/AfterStat/HP")]
        Text mHPAfterStat = null;

        [UIPath("MiniStatBoard/AfterStat/MP")]
        Text mMPAfterStat = null;

        [UIPath("MiniStatBoard/AfterStat/ATK")]
        Text mATKAfterStat = null;

        [UIPath("MiniStatBoard/AfterStat/MATK")]
        Text mMATKAfterStat = null;

        [UIPath("MiniStatBoard/AfterStat/DEF")]
        Text mDEFAfterStat = null;

        [UIPath("MiniStatBoard/AfterStat/MDEF")]
        Text mMDEFAfterStat = null;

        /// <summary>
        /// Pushes the player's status values into the Before properties below; it is built in Init.
        /// </summary>
        BaseGame.DataBindingBinder mStatusBinder;
        Status mStatus;

        DataModel.Account mAccount;
        DataModel.Player.PlayerEquipmentSet mCurrentSet;

        List<EquipmentMenuSlot> mMenuSlotList;
        EquipmentBoard mEquipmentBoard;

        MapScene mMap;

        /// <summary>
        /// Before values as the binder last pushed them. The After setters compare against these,
        /// and ResetAfterStat copies them.
        /// </summary>
        int mMaxHeath;
        int mMaxMana;
        int mMaxAtk;
        int mMaxMatk;
        int mDef;
        int mMDef;

        /// <summary>
        /// Values shown in the After column; each one equals its Before value after ResetAfterStat.
        /// </summary>
        int mAfterMaxHeath;
        int mAfterMaxMana;
        int mAfterMaxAtk;
        int mAfterMaxMatk;
        int mAfterDef;
        int mAfterMDef;

        public EquipmentPanel()
        {

        }

        /// <summary>
        /// List order matters: OnOpenPanel activates index 0, so the main tab must be added first.
        /// </summary>
        public override void Create()
        {
            mMenuSlotList = new List<EquipmentMenuSlot>();

            EquipmentMenuSlot slotMain = new EquipmentMenuSlot(DataModel.Player.PlayerEquipmentSet.MAIN);
            slotMain.Object.transform.SetParent(mMenuContainer);
            // Slots dispatch EquipmentMenuSlot.EVENT_SELECT, which has the same value 10 as
            // EVENT_OPEN_EQUIPMENT_BOARD, so this subscription receives the tab's selection.
            slotMain.AddListener(EVENT_OPEN_EQUIPMENT_BOARD, OnSelectEquipMenu);
            mMenuSlotList.Add(slotMain);

            EquipmentMenuSlot slotStatus = new EquipmentMenuSlot(DataModel.Player.PlayerEquipmentSet.STATUS);
            slotStatus.Object.transform.SetParent(mMenuContainer);
            // Same event id as the main tab, but routed to the status handler.
            slotStatus.AddListener(EVENT_OPEN_EQUIPMENT_BOARD, OnSelectStatusMenu);
            mMenuSlotList.Add(slotStatus);
        }

        public override void Init(object[] arguments)
        {
            mMap = this.GetScene<MapScene>();

            mScrollbar.OnInitializePotentialDrag(Settings.EventSetting.Pointer);
            mEquipmentBoard = this.GetPanel<EquipmentBoard>();

            // The close button does not hide this panel itself; it only deselects the main menu
            // panel's toggle.
            mCloseButton.onClick.AddListener(() =>
            {
                this.GetPanel<MainMenuPanel>().DeselectToggle();
            });

            mStatus = mMap.GetPlayerStatus();
            mAccount = this.GetScene<MapScene>().GetAccount();

            // Each binding reads a stat from mStatus and assigns it to the matching property,
            // whose setter stores the Before value and writes its text. Every binding uses the ONE
            // flag.
            mStatusBinder = new BaseGame.DataBindingBinder();
            mStatusBinder.Add<int, int>(() => mStatus.MaxHP, () => MaxHeath, BaseGame.DataBindingFlag.ONE);
            mStatusBinder.Add<int, int>(() => mStatus.MaxMP, () => MaxMana, BaseGame.DataBindingFlag.ONE);
            mStatusBinder.Add<int, int>(() => mStatus.MaxAtk, () => MaxAtk, BaseGame.DataBindingFlag.ONE);
            mStatusBinder.Add<int, int>(() => mStatus.MaxMatk, () => MaxMatk, BaseGame.DataBindingFlag.ONE);
            mStatusBinder.Add<int, int>(() => mStatus.Def, () => Def, BaseGame.DataBindingFlag.ONE);
            mStatusBinder.Add<int, int>(() => mStatus.Mdef, () => Mdef, BaseGame.DataBindingFlag.ONE);
        }

        public override void Show()
        {
            // Selects the first tab before the base Show runs, so the panel appears with a tab
            // already on.
            OnOpenPanel();
            base.Show();
        }

        public override void Destroy()
        {
            // Each slot is destroyed and the list is emptied before the base Destroy runs.
            foreach (EquipmentMenuSlot slot in mMenuSlotList)
            {
                slot.Destroy();
            }
            mMenuSlotList.Clear();

            base.Destroy();
        }

        void OnOpenPanel()
        {
            // Index 0 is the main tab as built in Create. If its toggle was off, switching it on
            // fires onValueChanged, so the slot dispatches its select event and OnSelectEquipMenu
            // runs, which plays the sound and opens the equipment board. If the toggle was already
            // on, nothing is dispatched.
            mCurrentSet = mMenuSlotList[0].EquipmentSet;
            mMenuSlotList[0].SetActive();
            SetOnOffMenuSlot();
        }

        public override void Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// Turns every active tab off and returns the current set to MAIN without hiding anything.
        /// </summary>
        void OnClosePanel()
        {
            foreach (EquipmentMenuSlot slot in mMenuSlotList)
            {
                if (slot.IsActive())
                {
                    slot.SetInactive();
                }
            }
            mCurrentSet = DataModel.Player.PlayerEquipmentSet.MAIN;
        }

        /// <summary>
        /// Hides the whole window: clears the tabs the same way OnClosePanel does, tells both
        /// boards to hide, then hides this panel.
        /// </summary>
        public void OnHidePanel()
        {
            foreach (EquipmentMenuSlot slot in mMenuSlotList)
            {
                if (slot.IsActive())
                {
                    slot.SetInactive();
                }
            }
            mCurrentSet = DataModel.Player.PlayerEquipmentSet.MAIN;
            this.GetPanel<EquipmentBoard>().OnHidePanel();
            this.GetPanel<StatusBoard>().OnHidePanel();
            Hide();
        }

        void OnHidePanel(int evt, object[] arguments)
        {
            OnClosePanel();
        }

        /// <summary>
        /// Turns off every active tab whose set differs from mCurrentSet and leaves the current tab
        /// as it is. The slot ignores the resulting onValueChanged(false), so no event loops back
        /// here.
        /// </summary>
        void SetOnOffMenuSlot()
        {
            foreach (var slot in mMenuSlotList)
            {
                if (slot.EquipmentSet != mCurrentSet && slot.IsActive())
                {
                    slot.SetInactive();
                }
            }
        }

        void OnSelectEquipMenu(int evt, object[] arguments)
        {
            // Handles the main tab. The slot that raised the event arrives as the first argument.
            mMap.OnSoundActive(1013);

            EquipmentMenuSlot slot = (EquipmentMenuSlot)arguments[0];
            mCurrentSet = slot.EquipmentSet;
            SetOnOffMenuSlot();
            ResetAfterStat();
            // Shows the mini inventory with the weapon and armor tabs, then tells listeners to
            // open the equipment board for the chosen set.
            this.GetPanel<MiniInventoryPanel>().ShowFixTap(TAB.WEAPON, TAB.ARMOR);
            Dispatch(EVENT_OPEN_EQUIPMENT_BOARD, new object[] { mCurrentSet });
        }

        /// <summary>
        /// Handles the status tab: hides the description and mini inventory panels, and dispatches
        /// EVENT_OPEN_STATUS_BOARD with an empty argument array.
        /// </summary>
        void OnSelectStatusMenu(int evt, object[] arguments)
        {
            mMap.OnSoundActive(1013);

            EquipmentMenuSlot slot = (EquipmentMenuSlot)arguments[0];
            mCurrentSet = slot.EquipmentSet;
            SetOnOffMenuSlot();
            ResetAfterStat();
            this.GetPanel<DescriptionPanel>().Hide();
            this.GetPanel<MiniInventoryPanel>().OnHidePanel();
            Dispatch(EVENT_OPEN_STATUS_BOARD, new object[] { });
        }

        /// <summary>
        /// Sets each After value to its Before value and redraws the After column in white, which
        /// clears any green or red left from an earlier comparison. Example: with a Before ATK of
        /// 50, the After ATK text becomes a white 50.
        /// </summary>
        public void ResetAfterStat()
        {
            mAfterMaxHeath = mMaxHeath;
            mAfterMaxMana = mMaxMana;
            mAfterMaxAtk = mMaxAtk;
            mAfterMaxMatk = mMaxMatk;
            mAfterDef = mDef;
            mAfterMDef = mMDef;

            mHPAfterStat.text = "<color=#FFFFFFFF>" + mMaxHeath.ToString() + "</color>";
            mMPAfterStat.text = "<color=#FFFFFFFF>" + mMaxMana.ToString() + "</color>";
            mATKAfterStat.text = "<color=#FFFFFFFF>" + mMaxAtk.ToString() + "</color>";
            mMATKAfterStat.text = "<color=#FFFFFFFF>" + mMaxMatk.ToString() + "</color>";
            mDEFAfterStat.text = "<color=#FFFFFFFF>" + mDef.ToString() + "</color>";
            mMDEFAfterStat.text = "<color=#FFFFFFFF>" + mMDef.ToString() + "</color>";
        }

        /// <summary>
        /// The getter reads the live status, while the setter only records the shown Before value
        /// and its text. The binder reads mStatus.MaxHP and writes through this setter.
        /// </summary>
        public int MaxHeath
        {
            get { return mStatus.MaxHP; }
            set
            {
                mMaxHeath = value;
                mHPBeforeStat.text = value.ToString();
            }
        }

        public int MaxMana
        {
            get { return mStatus.MaxMP; }
            set
            {
                mMaxMana = value;
                mMPBeforeStat.text = value.ToString();
            }
        }

        public int MaxAtk
        {
            get { return mStatus.MaxAtk; }
            set
            {
                mMaxAtk = value;
                mATKBeforeStat.text = value.ToString();
            }
        }
        public int MaxMatk
        {
            get { return mStatus.MaxMatk; }
            set
            {
                mMaxMatk = value;
                mMATKBeforeStat.text = value.ToString();
            }
        }

        public int Def
        {
            get { return mStatus.Def; }
            set
            {
                mDef = value;
                mDEFBeforeStat.text = value.ToString();
            }
        }

        public int Mdef
        {
            get { return mStatus.Mdef; }
            set
            {
                mMDef = value;
                mMDEFBeforeStat.text = value.ToString();
            }
        }

        /// <summary>
        /// Colours the After value against the stored Before value. With mMaxHeath at 100, setting
        /// 120 shows a green 120 and setting 80 shows a red 80. Setting exactly 100 stores the
        /// value but leaves the previous text, so call ResetAfterStat first to start from white.
        /// </summary>
        public int AfterMaxHeath
        {
            get { return mAfterMaxHeath; }
            set
            {
                mAfterMaxHeath = value;
                if (value > mMaxHeath)
                {
                    mHPAfterStat.text = "<color=#00FF00FF>" + mAfterMaxHeath.ToString() + "</color>";
                }
                else if (value < mMaxHeath)
                {
                    mHPAfterStat.text = "<color=#FF0000FF>" + mAfterMaxHeath.ToString() + "</color>";
                }
            }
        }

        /// <summary>
        /// Same comparison as AfterMaxHeath, made against mMaxMana.
        /// </summary>
        public int AfterMaxMana
        {
            get { return mStatus.MaxMP; }
            set
            {
                mAfterMaxMana = value;
                if (value > mMaxMana)
                {
                    mMPAfterStat.text = "<color=#00FF00FF>" + mAfterMaxMana.ToString() + "</color>";
                }
                else if (value < mMaxMana)
                {
                    mMPAfterStat.text = "<color=#FF0000FF>" + mAfterMaxMana.ToString() + "</color>";
                }
            }
        }

        public int AfterMaxAtk
        {
            get { return mStatus.MaxAtk; }
            set
            {
                mAfterMaxAtk = value;
                if (value > mMaxAtk)
                {
                    mATKAfterStat.text = "<color=#00FF00FF>" + mAfterMaxAtk.ToString() + "</color>";
                }
                else if (value < mMaxAtk)
                {
                    mATKAfterStat.text = "<color=#FF0000FF>" + mAfterMaxAtk.ToString() + "</color>";
                }
            }
        }

        public int AfterMaxMatk
        {
            get { return mStatus.MaxMatk; }
            set
            {
                mAfterMaxMatk = value;
                if (value > mMaxMatk)
                {
                    mMATKAfterStat.text = "<color=#00FF00FF>" + mAfterMaxMatk.ToString() + "</color>";
                }
                else if (value < mMaxMatk)
                {
                    mMATKAfterStat.text = "<color=#FF0000FF>" + mAfterMaxMatk.ToString() + "</color>";
                }
            }
        }

        /// <summary>
        /// Compares against mDef; as with the others, an equal value leaves the text unchanged.
        /// </summary>
        public int AfterDef
        {
            get { return mStatus.MaxMP; }
            set
            {
                mAfterDef = value;
                if (value > mDef)
                {
                    mDEFAfterStat.text = "<color=#00FF00FF>" + mAfterDef.ToString() + "</color>";
                }
                else if (value < mDef)
                {
                    mDEFAfterStat.text = "<color=#FF0000FF>" + mAfterDef.ToString() + "</color>";
                }
            }
        }

        public int AfterMdef
        {
            get { return mStatus.MaxMP; }
            set
            {
                mAfterMDef = value;
                if (value > mMDef)
                {
                    mMDEFAfterStat.text = "<color=#00FF00FF>" + mAfterMDef.ToString() + "</color>";
                }
                else if (value < mMDef)
                {
                    mMDEFAfterStat.text = "<color=#FF0000FF>" + mAfterMDef.ToString() + "</color>";
                }
            }
        }
    }

}
