/*
 * Colour picker for three appearance colour types, each with its own slot list and toggle manager.
 * Create allocates one colour array per type and a countdown of 3. Init binds the
 * LoadAppearanceColor packet, and each packet stores one type's colours and defaults its selection
 * to the first entry. When the third packet arrives, slots are built, each manager selects its
 * first slot, and mReady is invoked. Afterwards the appearance tab chosen in OnSelectTap decides
 * which list is visible, and which type slot clicks and Random act on.
 */
using UnityEngine;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Network;
using BaseUI;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.Player;
using System;
using Game.GameBundle.DataModel.Item;

namespace Game.GameBundle.UI.CreateCharacter
{
    public class AppearanceColorPanel : BaseUIPanel
    {
        public const int EVENT_CHANGE_COLOR = 10;
        public ServerController cServer;

        [UIPath("Color/List")] private Transform mUIList;
        [UIPath("EyeColorList")] private GameObject mEyeColor;
        [UIPath("HeadColorList")] private GameObject mHeadColor;
        [UIPath("HairColorList")] private GameObject mHairColor;
        [UIPath("EyeColorList/Container")] private Transform mEyeColorList;
        [UIPath("HeadColorList/Container")] private Transform mHeadColorList;
        [UIPath("HairColorList/Container")] private Transform mHairColorList;

        private Libraries.ToggleManager mEyeSlotManager;
        private Libraries.ToggleManager mHeadSlotManager;
        private Libraries.ToggleManager mHairSlotManager;

        /// <summary>
        /// Indexed by colour type value 0..2. Each element is that type's colour list as received
        /// from the server.
        /// </summary>
        private uint[][] mColorList;
        /// <summary>
        /// Counts down once per received colour packet. Reaching zero triggers slot creation.
        /// </summary>
        private int mLoadCount;
        private PacketBinder mPacketBinder;
        private Action mReady;
        /// <summary>
        /// Colour type index for the active tab, or -1 when the tab has no colour list. It is used
        /// both as an array index and as a PlayerAppearanceColorType value.
        /// </summary>
        private int currentType;
        /// <summary>
        /// The currently chosen colour value per colour type, read back by GetColor.
        /// </summary>
        private uint[] mColorSelectList;

        public override void Create()
        {
            mColorList = new uint[3][];
            mColorSelectList = new uint[3];
            mLoadCount = 3;
            mEyeSlotManager = new Libraries.ToggleManager(false);
            mEyeSlotManager.OnSelect += OnSelectSlot;
            mEyeSlotManager.OnDeselect += OnDeselectSlot;
            mHeadSlotManager = new Libraries.ToggleManager(false);
            mHeadSlotManager.OnSelect += OnSelectSlot;
            mHeadSlotManager.OnDeselect += OnDeselectSlot;
            mHairSlotManager = new Libraries.ToggleManager(false);
            mHairSlotManager.OnSelect += OnSelectSlot;
            mHairSlotManager.OnDeselect += OnDeselectSlot;
        }

        public override void Init(object[] arguments)
        {
            PacketEvent evt = cServer.GetPacketEvent();
            mPacketBinder = cServer.CreateBinder();
            // Colour packets are routed to OnLoadAppearanceColor until Destroy clears the binder.
            mPacketBinder.Add<Action<int, uint[]>>("LoadAppearanceColor", evt.LoadAppearanceColor, OnLoadAppearanceColor);
        }

        public override void Run() { }

        public void OnSelectTap(int id)
        {
            PlayerAppearanceType type = (PlayerAppearanceType)id;
            currentType = id;
            // Maps the appearance tab to a colour type index and shows only that type's list. For
            // example, the EYES tab sets currentType to 2 and shows the eye list. Any other tab
            // sets -1, hides all three lists, and makes slot clicks ignored.
            switch (type)
            {
                case PlayerAppearanceType.HEAD:
                    currentType = 1;
                    mHairColor.gameObject.SetActive(false);
                    mEyeColor.gameObject.SetActive(false);
                    mHeadColor.gameObject.SetActive(true);
                    break;
                case PlayerAppearanceType.EYES:
                    currentType = 2;
                    mHeadColor.gameObject.SetActive(false);
                    mHairColor.gameObject.SetActive(false);
                    mEyeColor.gameObject.SetActive(true);
                    break;
                case PlayerAppearanceType.FRONT_HAIR:
                    currentType = 0;
                    mHeadColor.gameObject.SetActive(false);
                    mEyeColor.gameObject.SetActive(false);
                    mHairColor.gameObject.SetActive(true);
                    break;
                default:
                    currentType = -1;
                    mHeadColor.gameObject.SetActive(false);
                    mHairColor.gameObject.SetActive(false);
                    mEyeColor.gameObject.SetActive(false);
                    break;
            }
        }

        public uint GetColor(PlayerAppearanceColorType type)
        {
            // The enum value is the array index, so only the three loaded types are valid.
            return mColorSelectList[(int)type];
        }

        /// <summary>
        /// Requires all three colour lists to be loaded, since every colors array is read here.
        /// </summary>
        public void Random()
        {
            CreateCharacterPanel panel = GetPanel<CreateCharacterPanel>();
            int colorSelectId = 0;
            for (int i = 0, length = 3; i < length; i++)
            {
                uint[] colors = mColorList[i];
                // The int overload of Range excludes its upper bound. With 5 colours the index is
                // 0..4.
                int colorSelectIndex = UnityEngine.Random.Range(0, colors.Length);
                mColorSelectList[i] = colors[colorSelectIndex];
                // Keeps the picked index for the visible tab, so its slot toggle can be
                // highlighted below.
                if (currentType == i)
                    colorSelectId = colorSelectIndex;
            }
            // The create panel is told before the current slot is reopened.
            panel.RandomReady();
            switch ((PlayerAppearanceColorType)currentType)
            {
                case PlayerAppearanceColorType.HEAD:
                    // Slot toggles are keyed by list index, so the saved index selects the
                    // matching slot.
                    mHeadSlotManager.Open(colorSelectId);
                    break;
                case PlayerAppearanceColorType.EYES:
                    mEyeSlotManager.Open(colorSelectId);
                    break;
                case PlayerAppearanceColorType.HAIR:
                    mHairSlotManager.Open(colorSelectId);
                    break;
            }
        }

        private void OnLoadAppearanceColor(int type, uint[] colors)
        {
            // The type index comes from the packet and must be 0..2. colors must hold at least one
            // entry, because the first one becomes the default.
            mColorList[type] = colors;
            mColorSelectList[type] = colors[0];
            // The counter counts packets, not distinct types, so a repeated type also decrements
            // it.
            if ((--mLoadCount) == 0) OnLoadColorComplete();
        }

        private void OnLoadColorComplete()
        {
            for (int i = 0, length = 3; i < length; i++)
            {
                PlayerAppearanceColorType type = (PlayerAppearanceColorType)i;
                uint[] colors = mColorList[i];
                switch (type)
                {
                    case PlayerAppearanceColorType.HAIR:
                        // The loop position j becomes the slot index, which is also its toggle id
                        // in the manager.
                        for (int j = 0; j < colors.Length; j++)
                            AddHairAppearancColoreSlot(new AppearanceColorSlot(j, colors[j]));
                        break;
                    case PlayerAppearanceColorType.HEAD:
                        for (int j = 0; j < colors.Length; j++)
                            AddHeadAppearancColoreSlot(new AppearanceColorSlot(j, colors[j]));
                        break;
                    case PlayerAppearanceColorType.EYES:
                        for (int j = 0; j < colors.Length; j++)
                            AddEyeAppearancColoreSlot(new AppearanceColorSlot(j, colors[j]));
                        break;
                }
            }
            // Selecting the first slot of each manager matches the colors[0] defaults set on load.
            mEyeSlotManager.First();
            mHeadSlotManager.First();
            mHairSlotManager.First();
            mReady();
        }

        public override void Destroy()
        {
            // Stops further colour packets from reaching this panel after it is destroyed.
            mPacketBinder.Clear();
            base.Destroy();
        }

        public void AddEyeAppearancColoreSlot(AppearanceColorSlot slot)
        {
            // Each Add method parents the slot under its type's container and routes its colour
            // event to OnChangeAppearanceColor. It registers the slot's toggle under the slot
            // index.
            slot.Object.transform.SetParent(mEyeColorList);
            slot.AddListener(EVENT_CHANGE_COLOR, OnChangeAppearanceColor);
            mEyeSlotManager.Add(slot.Index, slot.GetToggle());
        }

        public void AddHeadAppearancColoreSlot(AppearanceColorSlot slot)
        {
            slot.Object.transform.SetParent(mHeadColorList);
            slot.AddListener(EVENT_CHANGE_COLOR, OnChangeAppearanceColor);
            mHeadSlotManager.Add(slot.Index, slot.GetToggle());
        }

        public void AddHairAppearancColoreSlot(AppearanceColorSlot slot)
        {
            slot.Object.transform.SetParent(mHairColorList);
            slot.AddListener(EVENT_CHANGE_COLOR, OnChangeAppearanceColor);
            mHairSlotManager.Add(slot.Index, slot.GetToggle());
        }

        private void OnChangeColor(int evt, object[] arguments)
        {
            int type = (int)arguments[0];
            int index = (int)arguments[1];
            uint color = mColorList[type][index];
            mColorSelectList[type] = color;
            Dispatch(EVENT_CHANGE_COLOR, type, color);
        }

        private void OnChangeAppearanceColor(int evt, object[] arguments)
        {
            // Clicks are dropped while the active tab has no colour type.
            if (currentType < 0) return;
            // The slot reports its list index; the colour is looked up in the active type's list.
            // For example, index 2 on the eye tab gives mColorList[2][2].
            int index = (int)arguments[0];
            uint color = mColorList[currentType][index];
            mColorSelectList[currentType] = color;
            // Listeners receive the colour type index and the colour value, not the slot index.
            Dispatch(EVENT_CHANGE_COLOR, currentType, color);
        }

        private void OnSelectSlot(int id)
        {

        }

        private void OnDeselectSlot(int id)
        {

        }
    }
}
