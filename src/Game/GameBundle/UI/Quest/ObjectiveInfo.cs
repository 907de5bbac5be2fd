/*
 * One line of quest objective text whose Detail property reads and writes its Text component
 * directly; setting QuestComplete to true calls SetTextColorComplete, and setting it to false does
 * nothing.
 */
using BaseGame;
using BaseUI;
using UnityEngine;
using UnityEngine.UI;

using Service;
using Game.GameBundle.DataModel.Quest;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Scene;
using Game.GameBundle.DataModel.Event;

namespace Game.GameBundle.UI.Quest {
    class ObjectiveInfo : BaseUI.BaseUI {
      [UIPath("")]
      Text mDetail;

      public int maxRequire;

      bool success;

        public ObjectiveInfo() {
        }

        /// <summary>
        /// No copy is kept; the value lives only in the Text component.
        /// </summary>
        public string Detail {
            get { return mDetail.text; }
            set { mDetail.text = value; }
        }

        public bool QuestComplete {
            get { return success; }
            set {
                if (value) {
                
                    SetTextColorComplete();
                }
            }
        }

        private void SetTextColorComplete() {
            
        }
    }
}
