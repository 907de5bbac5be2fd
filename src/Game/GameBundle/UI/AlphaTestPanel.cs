/*
 * Shows one shared panel that asks for an alpha-test code. OnShowAlphatest registers the caller's
 * callback and shows the panel. Confirm then dispatches EVENT_BUTTON with the entered text, or
 * shows a modal error alert if the field is empty. Hiding the panel also clears the field.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using BaseGame;
using BaseUI;
using Components;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Controller;
using Service;

namespace Game.GameBundle.UI
{
    public class AlphaTestPanel : BaseUI.BaseUI
    {
		
		private static AlphaTestPanel mInstance = null;

        public const int EVENT_BUTTON = 2;

        [UIPath ("CloseButton")]
        private Button mCloseButton;
        [UIPath ("ConfirmButton")]
        private Button mConfirmButton;
        [UIPath ("LayoutGroup/AlphaTestCodeTextfield")]
        private TextfieldStyle1 mAlphaTestCode;

        private static UnityAction ue;
        
		public AlphaTestPanel() {

            this.mObject.transform.SetParent(Core.UILoading.transform);
            SoundResource.Instance.LoadConfigSound();
            this.mConfirmButton.onClick.AddListener(new UnityAction(AlphaTestPanel.OnConfirm));
            this.mCloseButton.onClick.AddListener(new UnityAction(this.Hide));
		}

		public static AlphaTestPanel GetInstance() {
		    if (AlphaTestPanel.mInstance == null) {
		        AlphaTestPanel.mInstance = new AlphaTestPanel();
		    }

		    return AlphaTestPanel.mInstance;
		}

        public override void Hide ()
        {
            base.Hide();
            // The field is cleared on every hide, so a reopened panel starts empty.
            Clear();
        }

        public static void OnShowAlphatest (ListenerCallback callback)
        {
            AlphaTestPanel a = AlphaTestPanel.GetInstance();
            // The previous callback is removed so that only this caller receives the code.
            a.RemoveListeners();
            a.AddListener(AlphaTestPanel.EVENT_BUTTON, callback);
            a.ShowTop();
        }

        public static void Clear ()
        {
            AlphaTestPanel a = AlphaTestPanel.GetInstance();
            a.mAlphaTestCode.Clear();
        }

		private static void OnConfirm () {
			AlphaTestPanel a = AlphaTestPanel.GetInstance ();

			// An empty code never reaches the callback; a modal error alert appears instead, and
			// this panel stays open.
			if (a.mAlphaTestCode.text.Length == 0) {
				AlertPanel.AlertShow (AlertPanel.TYPE_ERROR, "ผิดพลาด", "กรุณากรอกโค้ด Alpha Test", true);
                
				return;
			}
			
			// The callback receives the code string as its only argument.
			a.Dispatch (AlphaTestPanel.EVENT_BUTTON, a.mAlphaTestCode.text);
		}
		
		public static void AlphaTestHide () {
			AlphaTestPanel a = AlphaTestPanel.GetInstance ();
			if ( a.IsShow() ) {
				a.Hide ();
			}
		}
    }
}
