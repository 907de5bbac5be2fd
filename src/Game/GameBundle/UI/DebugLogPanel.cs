 
/*
 * Keeps one lazily created log panel under the loading UI that collects debug text. DebugShow
 * appends a line and brings the panel to the top. Its button and DebugHide hide the panel when it
 * is shown.
 */
using BaseGame;
using BaseUI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.GameBundle.UI
{
    /// <summary>
    /// 繁中語系可用性測試頁面專用的DEBUG的Log頁面
    /// </summary>
    public class DebugLogPanel : BaseUI.BaseUI
    {
        #region FIELDS
        static DebugLogPanel mInstance = null;
        /// <summary>
        /// Creates the panel on first use. The constructor then parents it and wires the button.
        /// </summary>
        public static DebugLogPanel GetInstance()
        {
            if (mInstance == null)
            {
                mInstance = new DebugLogPanel();
            }
            return mInstance;
        }
        [UIPath("Text")]
        private Text mText;
        public string Text
        {
            get { return mText.text;}
            set { mText.text = value;}
        }
        [UIPath("Button")]
        private Button mButton;
        #endregion
        #region METHODS
        public DebugLogPanel() 
        {
            mObject.transform.SetParent(Core.UILoading.transform);
            this.mButton.onClick.AddListener(() => DebugHide());
        }
      
        public override void Hide()
        {
            base.Hide();
            RemoveListeners();
            
        }
        public static void DebugShow(string text)
        {
            DebugLogPanel panel = DebugLogPanel.GetInstance();
            // Listeners are cleared both here and in Hide.
            panel.RemoveListeners();
            // Appends instead of replacing, so earlier messages stay in the panel until the text
            // is reset.
            panel.Text = panel.Text + " ---> "+ text+"\n";
            panel.ShowTop();
        }
        
        public static void DebugHide()
        {
            DebugLogPanel panel = DebugLogPanel.GetInstance();
            if (panel.IsShow())
            {
                panel.Hide();
            }
        }
        #endregion
    }
}
