/*
 * Runs a loot vote over a batch of items. OnLootItem takes the item ids, which of them allow NEED,
 * and a time limit, then shows the panel and starts a per-frame countdown. The player pages
 * through items with wrapping next and previous buttons and votes pass, need or greed on each. A
 * vote is sent through cPacket, marks the item and jumps to the next unvoted one. The panel hides
 * and drops its data once every item is voted or the countdown reaches zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Service;
using Game.GameBundle.DataModel;
using Game.GameBundle.Scene;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Controller;

namespace Game.GameBundle.UI
{
    class PartyLootPanel : BaseUI.BaseUIPanel
    {
        [BaseUI.UIPath("ItemSlot/Icon")]
        private Image mItemIcon;

        [BaseUI.UIPath("ItemSlot/CheckMark")]
        private Image mCheckMark;

        [BaseUI.UIPath("ItemNameText")]
        private Text mItemNameText;

        [BaseUI.UIPath("MainText")]
        private Text mMainText;

        [BaseUI.UIPath("IndexText")]
        private Text mIndexText;

        [BaseUI.UIPath("Timer/TimeBar")]
        private Image mTimeBar;

        [BaseUI.UIPath("PassButton")]
        private Button mPassButton;

        [BaseUI.UIPath("NeedButton")]
        private Button mNeedButton;

        [BaseUI.UIPath("GreedButton")]
        private Button mGreedButton;

        [BaseUI.UIPath("NextButton")]
        private Button mNextButton;

        [BaseUI.UIPath("PreviousButton")]
        private Button mPreviosButton;

        public PacketController cPacket;

        private DescriptionPanel mDescriptionPanel;

        /// <summary>
        /// Parallel arrays indexed by item position; mSelected marks the items already voted.
        /// </summary>
        private int[] mItemId;
        private bool[] mIsNeed;
        private bool[] mSelected;

        /// <summary>
        /// Total and remaining time in seconds; the time bar shows their ratio.
        /// </summary>
        private float mTick;
        private float mCurrentTick;

        private int mCurrentIndex;
        private int mTotalIndex;

        /// <summary>
        /// Each vote button passes its own Loot choice to OnPressButton.
        /// </summary>
        public override void Init(object[] arguments)
        {
            mPassButton.onClick.AddListener(() => { OnPressButton(Loot.PASS); });
            mNeedButton.onClick.AddListener(() => { OnPressButton(Loot.NEED); });
            mGreedButton.onClick.AddListener(() => { OnPressButton(Loot.GREED); });
            mNextButton.onClick.AddListener(OnNextIndex);
            mPreviosButton.onClick.AddListener(OnPreviousIndex);
        }

        public override void Destroy()
        {
            RemoveOnUpdate(OnUpdate);
            base.Destroy();
        }

        /// <summary>
        /// Starts a new vote. tick is in milliseconds and is cut to whole seconds by integer
        /// division, so 15500 gives 15. Moving the panel to the last sibling draws it above its
        /// siblings, and the countdown starts after the first item is shown.
        /// </summary>
        public void OnLootItem(int[] item, bool[] isNeed, int tick)
        {
            mTotalIndex = item.Length;

            mItemId = new int[mTotalIndex];
            mItemId = item;

            mIsNeed = new bool[mTotalIndex];
            mIsNeed = isNeed;

            mSelected = new bool[mTotalIndex];

            this.mTick = mCurrentTick = (int)(tick / 1000);

            mCurrentIndex = 0;
            mTimeBar.fillAmount = 1;

            this.Object.transform.SetAsLastSibling();
            ShowItem();
            Show();
            AddOnUpdate(OnUpdate);
        }

        private void ShowItem()
        {
            mDescriptionPanel.HideDescription();
            // The item loads asynchronously, and the id check drops a result that arrives after
            // the player has paged to a different item.
            ItemResource.Instance.LoadItemAsync(mItemId[mCurrentIndex], (ItemData item) =>
            {
                if (mItemId[mCurrentIndex] == item.Id)
                {
                    mItemIcon.sprite = item.Icon;
                    mItemNameText.text = item.Name;
                }
            });
            mDescriptionPanel.ShowItemDetail();

            mIndexText.text = (mCurrentIndex + 1) + "/" + mTotalIndex;
            // A voted item shows the check mark with all buttons disabled. An unvoted item enables
            // pass and greed, and enables need only when mIsNeed allows it.
            if (mSelected[mCurrentIndex])
            {
                mPassButton.interactable = false;
                mNeedButton.interactable = false;
                mGreedButton.interactable = false;
                mCheckMark.enabled = true;
                mMainText.text = "คุณได้โหวดไอเทมชิ้นนี้แล้ว";
            }
            else
            {
                mPassButton.interactable = true;
                mNeedButton.interactable = mIsNeed[mCurrentIndex];
                mGreedButton.interactable = true;
                mCheckMark.enabled = false;
                mMainText.text = "คุณต้องการรับไอเทมนี้ใช่หรือไม่";
            }
        }

        private void ClearData()
        {
            mItemId = null;
            mIsNeed = null;
            mTick = 0;
        }

        /// <summary>
        /// Wraps around: with 3 items, index 2 goes to 0, and OnPreviousIndex takes 0 to 2.
        /// </summary>
        private void OnNextIndex()
        {
            mCurrentIndex++;
            if (mCurrentIndex == mTotalIndex)
            {
                mCurrentIndex = 0;
            }
            ShowItem();
        }

        private void OnPreviousIndex()
        {
            mCurrentIndex--;
            if (mCurrentIndex == -1)
            {
                mCurrentIndex = mTotalIndex - 1;
            }
            ShowItem();
        }

        /// <summary>
        /// Sends the vote for the item on screen, marks it voted and moves on.
        /// </summary>
        private void OnPressButton(Loot choice)
        {
            cPacket.LootItem(choice, mItemId[mCurrentIndex]);
            mSelected[mCurrentIndex] = true;
            FindNextItem();
        }

        /// <summary>
        /// Steps forward with wrap-around to the next unvoted item. The loop ends because
        /// IsAllItemSelected has just found at least one such item.
        /// </summary>
        private void FindNextItem()
        {
            if (!IsAllItemSelected())
            {
                while (mSelected[mCurrentIndex])
                {
                    mCurrentIndex++;
                    if (mCurrentIndex == mTotalIndex)
                    {
                        mCurrentIndex = 0;
                    }
                }
                ShowItem();
            }
        }

        /// <summary>
        /// Besides answering, closes the vote when nothing is left: it stops the countdown, hides
        /// this panel and the description panel and clears the data.
        /// </summary>
        private bool IsAllItemSelected()
        {
            bool result = true;
            for (int i = 0; i < mTotalIndex; i++)
            {
                if (!mSelected[i])
                {
                    result = false;
                    break;
                }
            }
            if (result)
            {
                RemoveOnUpdate(OnUpdate);
                Hide();
                ClearData();
                mDescriptionPanel.Hide();
            }
            return result;
        }

        /// <summary>
        /// Counts down by frame time, so 6 of 15 seconds left fills 0.4 of the bar. At zero or
        /// below the countdown stops, the panel hides and the data is cleared.
        /// </summary>
        private void OnUpdate()
        {
            
            if (this.mCurrentTick > 0)
            {
                this.mCurrentTick -= UnityEngine.Time.deltaTime;
                this.mTimeBar.fillAmount = this.mCurrentTick / this.mTick;
            }
            else
            {
                RemoveOnUpdate(OnUpdate);
                Hide();
                ClearData();
            }
        }
    }
}
