/*
 * Shows a stance header with an icon image and a text label. StanceName stores the name and writes
 * it to the label. StancePoint stores a number that its getter reads back, and its setter rewrites
 * the label with the stored name.
 */
using BaseUI;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Skill
{
    internal class SkillBoardStanceHeader : BaseUI.BaseUI
    {
        [UIPath("Icon")] private Image mStanceIcon;
        [UIPath("Text")] private Text mStanceText;

        private string mStanceName;
        private int mStancePoint;

        public SkillBoardStanceHeader()
        {
            mStanceName = string.Empty;
        }

        public string StanceName
        {
            get { return mStanceName; }
            set
            {
                mStanceName = value;
                mStanceText.text = StanceName;
            }
        }

        public int StancePoint
        {
            get { return mStancePoint; }
            set
            {
                mStancePoint = value;
                mStanceText.text = StanceName;
            }
        }
    }
}
