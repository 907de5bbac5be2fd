/*
 * A left/right selector that steps through a list of names with a Pagination object. It shows the
 * current name and reports each change as an EVENT_CHANGE with the view's type value and the new
 * index. The header label is chosen from the type value, read either as an appearance type or as a
 * colour type depending on the view type.
 */
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using System.Collections.Generic;
using Game.GameBundle.DataModel.Player;
using Libraries;
using Game.GameBundle.DataModel.MMO;

namespace Game.GameBundle.UI.CreateCharacter
{
    public class AppearanceControlView : BaseUI.BaseUI
    {
        public const int EVENT_CHANGE = 10;

        /// <summary>
        /// Names in the order they were added. The pagination's PageStartIndex indexes this list
        /// directly.
        /// </summary>
        private List<string> mDataList;
        /// <summary>
        /// Read as a PlayerAppearanceType or a PlayerAppearanceColorType, depending on mType.
        /// </summary>
        private int mTypeValue;
        private viewType mType;

        [UIPath("background/RightBackgrounds")] private Button mRight;
        [UIPath("background/LeftBackgrounds")] private Button mLeft;
        [UIPath("background/AppearanceHeadText")] private Text mHeaderName;
        [UIPath("background/AppearanceText")] private Text mName;

        private Pagination mPagination;
        public enum viewType
        {
            appearance = 0,
            color
        }
        public AppearanceControlView(int typeValue, viewType viewType)
        {
            // TypeValue must be set before Type, because the Type setter reads mTypeValue to pick
            // the header.
            TypeValue = typeValue;
            Type = viewType;
            mDataList = new List<string>();
            // Starts with no records; AddRecord raises the record count as names arrive.
            mPagination = new Pagination(0, 1);
            mPagination.OnPageChangeListener += OnPageChange;
            // The right and left buttons call the pagination's loop methods directly, so each
            // click goes through OnPageChange.
            mRight.onClick.AddListener(mPagination.NextLoop);
            mLeft.onClick.AddListener(mPagination.PreviousLoop);
        }

        public int TypeValue
        {
            get { return mTypeValue; }
            set { mTypeValue = value; }
        }

        public viewType Type
        {
            get { return mType; }
            set
            {
                mType = value;
                // Sets the header text for the matching type. A type value with no case leaves the
                // header unchanged.
                switch (mType)
                {
                    case viewType.appearance:
                        switch ((PlayerAppearanceType)mTypeValue)
                        {
                            case PlayerAppearanceType.HEAD:
                                mHeaderName.text = "โครงหน้า";
                                break;
                            case PlayerAppearanceType.FRONT_HAIR:
                                mHeaderName.text = "ผมหน้า";
                                break;
                            case PlayerAppearanceType.BACK_HAIR:
                                mHeaderName.text = "ผมหลัง";
                                break;
                            case PlayerAppearanceType.BEARD:
                                mHeaderName.text = "หนวดเครา";
                                break;
                            case PlayerAppearanceType.EYEBROW:
                                mHeaderName.text = "คิ้ว";
                                break;
                            case PlayerAppearanceType.EYES:
                                mHeaderName.text = "ดวงตา";
                                break;
                            case PlayerAppearanceType.MOUTH:
                                mHeaderName.text = "ปาก";
                                break;
                            case PlayerAppearanceType.MAKEUP:
                                mHeaderName.text = "เครื่องสำอาง";
                                break;
                        }
                        break;
                    case viewType.color:
                        switch ((PlayerAppearanceColorType)mTypeValue)
                        {
                            case PlayerAppearanceColorType.HEAD:
                                mHeaderName.text = "สีผิว";
                                break;
                            case PlayerAppearanceColorType.HAIR:
                                mHeaderName.text = "สีผม";
                                break;
                            case PlayerAppearanceColorType.EYES:
                                mHeaderName.text = "สีตา";
                                break;
                        }
                        break;
                }
            }
        }

        public int Index
        {
            // The same index that OnPageChange uses to pick the shown name.
            get { return mPagination.PageStartIndex; }
        }

        private void OnPageChange(Pagination paging)
        {
            // The pagination index must lie inside mDataList, so records must be added before
            // paging.
            mName.text = mDataList[paging.PageStartIndex];
            // Listeners get the type value and the new zero-based index.
            Dispatch(EVENT_CHANGE, TypeValue, paging.PageStartIndex);
        }

        public void AddRecord(string name)
        {
            // The first name is written to the label directly, so the view shows something before
            // any page change.
            if (mDataList.Count == 0)
            {
                mName.text = name;
            }
            mDataList.Add(name);
            // The record count follows the list size after every add.
            mPagination.Records = mDataList.Count;
        }

        /// <summary>
        /// Returns whether the page changed. Range with int bounds excludes its upper bound, so it
        /// is Records + 1, and with one record the result is always page 1.
        /// </summary>
        public bool Random()
        {
            // Page is one-based here; a draw over 1..Records covers every record.
            int newPage = UnityEngine.Random.Range(1, mPagination.Records + 1);
            bool isChange = newPage != mPagination.Page;
            mPagination.Page = newPage;
            return isChange;
        }

        public override void Destroy()
        {
            // After Destroy the pagination is gone, so Index and Random can no longer be used.
            mPagination = null;
            base.Destroy();
        }
    }
}
