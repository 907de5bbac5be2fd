/*
 * Shows one item slot with an image and a text line, and lets callers get or set the text or
 * replace the Image reference.
 */
using UnityEngine;
using UnityEngine.UI;

using BaseUI;


namespace Game.OtherBundle.UI.QuestBar
{
    internal class SlotItem : BaseUI.BaseUI
    {
        [UIPath("Image")]
        private Image   mImage;
        [UIPath("Text")]
        private Text     mText;


        public SlotItem() : base() { }

        public string CountItem
        {
            get
            {
                return mText.text;
            }

            set
            {
                mText.text = value;
            }
        }

        public Image Image
        {
            get
            {
                return mImage;
            }

            set
            {
                mImage = value;
            }
        }
    }
}
