/*
 * Shows a house item's build stages as a row of toggle slots and reports the player's choices as
 * events. HouseStagePanel.Show rebuilds one HouseStageSlot per stage, numbered from 1, marks
 * earlier stages complete and highlights the current one. Selecting a slot dispatches EVENT_SELECT
 * with the item id, the chosen stage and the current stage. The close button and a main-menu
 * selection both dispatch EVENT_CLOSE, while the delete button hides the panel first and then
 * dispatches EVENT_DELETE_PANEL. RequiredItemSlot shows one required item's icon, name and its
 * collected-versus-needed count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.CasualBundle.UI.House
{
    public class HouseStagePanel : BaseUI.BaseUIPanel
    {
        public const int EVENT_SELECT = 11;
        public const int EVENT_CLOSE = 12;
        public const int EVENT_DELETE_PANEL = 13;

        /// <summary>
        /// Enum names for the panel's event codes; each value equals the matching constant, so
        /// either form identifies the same dispatched event.
        /// </summary>
        public enum EventType
        {
            CLICK_TO_SELECT_STAGE = EVENT_SELECT,
            CLICK_TO_CLOSE_PANEL = EVENT_CLOSE,
            CLICK_TO_REMOVE_BUILDING = EVENT_DELETE_PANEL,
        }

        [BaseUI.UIPath("StageList/Container")]
        Transform mContainer;

        [BaseUI.UIPath("CloseButton")]
        Button mCloseButton;

        [BaseUI.UIPath("DeleteButton")]
        Button mDeleteButton;

        Libraries.ToggleManager mSlotManager;
        List<HouseStageSlot> mSlotList;

        int mItemId;
        int mStages;
        int mCurrentStage;

        /// <summary>
        /// Init must run before Show, because Show uses the slot list and toggle manager created
        /// here.
        /// </summary>
        public override void Init(object[] arguments)
        {
            mSlotList = new List<HouseStageSlot>();

            mSlotManager = new Libraries.ToggleManager(true);
            // Toggle ids are stage numbers (see Show), so the id forwarded here is the selected
            // stage.
            mSlotManager.OnSelect += (id) => OnSelectSlot(id);

            mCloseButton.onClick.AddListener(() => Dispatch(HouseStagePanel.EVENT_CLOSE));
            mDeleteButton.onClick.AddListener(() => {
                this.Hide();
                Dispatch(HouseStagePanel.EVENT_DELETE_PANEL);
            });

            Game.GameBundle.UI.MainMenuPanel panel = GetPanel<Game.GameBundle.UI.MainMenuPanel>();
            // Choosing an entry in the main menu closes this panel through the same event as the
            // close button.
            panel.AddListener(Game.GameBundle.UI.MainMenuPanel.EVENT_SELECT_MAIN_MENU, (evt, args) => {
                Dispatch(HouseStagePanel.EVENT_CLOSE);
            });
        }

        /// <summary>
        /// Rebuilds the stage row for one item. Example: currentStage 3 with stages 5 gives slots 1
        /// and 2 marked complete, slot 3 highlighted and toggled on, and slots 4 and 5 left plain.
        /// If currentStage is above stages, every slot is complete and none is toggled on.
        /// </summary>
        public void Show(int currentStage, int itemId, int stages)
        {
            // A current stage of 0 closes the panel instead of drawing anything; slots from the
            // previous call stay in place.
            if (currentStage == 0)
            {
                Dispatch(HouseStagePanel.EVENT_CLOSE);
                return;
            }

            // Old slot objects are destroyed and both the list and the manager cleared, so the new
            // stage ids start from an empty set.
            mSlotList.ForEach((HouseStageSlot slot) =>
            {
                MonoBehaviour.Destroy(slot.Object);
            });
            mSlotList.Clear();
            mSlotManager.Clear(false);

            mItemId = itemId;
            mStages = stages;
            mCurrentStage = currentStage;

            for (int i = 1; i <= mStages; i++)
            {
                HouseStageSlot slot = new HouseStageSlot(i);
                slot.Object.transform.SetParent(mContainer);
                mSlotManager.Add(i, slot.GetToggle());
                mSlotList.Add(slot);

                if (i < currentStage)
                {
                    slot.Compelete();
                }

                if (i == currentStage)
                {
                    slot.SetCurrent();
                    slot.GetToggle().isOn = true;
                }
            }

            this.Show();
        }

        /// <summary>
        /// Sends the chosen stage together with the item id and current stage stored by the last
        /// Show, so listeners can compare the choice with progress.
        /// </summary>
        void OnSelectSlot(int id)
        {
            Dispatch(HouseStagePanel.EVENT_SELECT, mItemId, id, mCurrentStage);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

    }

    /// <summary>
    /// One stage entry; its label is a fixed prefix followed by the stage number passed to the
    /// constructor.
    /// </summary>
    public class HouseStageSlot : BaseUI.BaseUI
    {
        [BaseUI.UIPath("")]
        Toggle mToggle;

        [BaseUI.UIPath("NameText")]
        Text mName;

        [BaseUI.UIPath("Complete")]
        Text mComplete;

        int mId;

        public HouseStageSlot(int id)
        {
            mId = id;
            mName.text = "ขั้นตอนที่ " + id;
        }

        public Toggle GetToggle()
        {
            return mToggle;
        }

        public void Compelete()
        {
           mComplete.gameObject.SetActive(true);
        }

        public void SetCurrent()
        {
            this.mName.color = new Color(1, 1, 1);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

    }

    /// <summary>
    /// Shows one required item: the icon and name arrive from an asynchronous load, and the count
    /// text and checkmark follow SetAmount.
    /// </summary>
    public class RequiredItemSlot : BaseUI.BaseUI
    {
        [BaseUI.UIPath("Item/Icon")]
        Image mIcon;

        [BaseUI.UIPath("Item/Amount/Text")]
        Text mItemAmount;

        [BaseUI.UIPath("")]
        Toggle mToggle;

        [BaseUI.UIPath("ItemNameText")]
        Text mName;

        [BaseUI.UIPath("Item/Checkmark")]
        Image mCheckmark;

        int mIndex;
        int mItemId;
        int mMaxAmount;
        int mAmount;

        public RequiredItemSlot(int index, int itemId, int amount)
        {
            mIndex = index;
            mItemId = itemId;
            mMaxAmount = amount;

            // The icon stays hidden until the load finishes, and the id check ignores a result for
            // a different item.
            mIcon.enabled = false;
            Service.ItemResource.Instance.LoadItemAsync(itemId, (Service.ItemData item) =>
            {
                if (itemId == item.Id)
                {
                    this.mName.text = item.Name;
                    this.mIcon.sprite = item.Icon;
                    this.mIcon.enabled = true;
                }
            });
        }

        public int ItemId
        {
            get { return mItemId; }
        }

        public Toggle GetToggle()
        {
            return mToggle;
        }

        /// <summary>
        /// Example: amount 3 with a maximum of 5 shows 3/5 with no checkmark; an amount of 5 or
        /// more shows the checkmark.
        /// </summary>
        public void SetAmount(int amount)
        {
            mAmount = amount;
            this.mItemAmount.text = amount + "/" + mMaxAmount;
            if (mAmount >= mMaxAmount)
            {
                mCheckmark.gameObject.SetActive(true);
            }
            else
            {
                mCheckmark.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows only the maximum, with no slash, and makes IsEnough true; the checkmark is left as
        /// it was.
        /// </summary>
        public void SetCompleteAmount()
        {
            this.mItemAmount.text = mMaxAmount + "";
            this.mAmount = mMaxAmount;
        }

        public bool IsEnough
        {
            get { return mAmount >= mMaxAmount; }
        }
    }
}
