using BaseUI;
using UnityEngine.UI;

namespace Game.OtherBundle.UI.QuestBar
{
    /// <summary>
    /// Objective label in the quest bar; setting QuestComplete to true runs the completion styling.
    /// </summary>
    class ObjectiveInfo : BaseUI.BaseUI
    {

		[UIPath("")]
        private Text  mDetail;

        public int    maxRequire;

        private bool  success;

        public ObjectiveInfo() { }

        public string Detail {
            get { return mDetail.text; }
                
            set { mDetail.text = value; }
        }

        public bool QuestComplete {
            get { return success; }

            // The value is kept and the colour follows it (rows are reused from quest to quest).
            set {
                success = value;
                SetTextColorComplete();
            }
        }

        private void SetTextColorComplete() { mDetail.color = success ? UnityEngine.Color.green : UnityEngine.Color.white; }
    }
}
