/*
 * Shows one shared alert dialog with a title, a message, an optional close button and OK/Cancel
 * buttons. GetInstance creates the dialog on first use, and every AlertShow call reuses it. Each
 * overload drops the earlier listeners so that only the newest callback receives EVENT_BUTTON,
 * then fills in the text and button visibility and shows the dialog on top. OK reports true and
 * Cancel reports false. The timed overload also reports false when its timer fires, or when it
 * replaces an alert whose timer was still pending.
 */
using UnityEngine;
using UnityEngine.UI;
using BaseGame;
using BaseUI;
using Game.GameBundle.DataModel.MMO;
using Components;
using UnityEngine.Events;
using Game.GameBundle.Controller;

namespace Game.GameBundle.UI
{
    public class AlertPanel : BaseUI.BaseUI
    {
		/// <summary>
		/// Set on the first GetInstance call and never reset in this code, so every static helper
		/// works on this one panel.
		/// </summary>
		private static AlertPanel mInstance = null;
		[UIPath ("TitleText")]
        private Text mTitle;
        [UIPath ("Message")]
        private Text mMessage;
        [UIPath ("CloseButton")]
        private Button mCloseButton;
		[UIPath ("ButtonGroup/Cancel/Button")]
        private Button mCancelButton;
		[UIPath ("ButtonGroup/Ok/Button")]
        private Button mOkButton;

		[UIPath ("ButtonGroup/Cancel")]
		private GameObject mCancel;
		[UIPath ("ButtonGroup/Ok")]
		private GameObject mOk;
        public const int EVENT_BUTTON = 2;
        public const int TYPE_SUCCESS = 1;
        public const int TYPE_NOTICE = 2;
        public const int TYPE_ERROR = 3;
        /// <summary>
        /// The button values are bit flags: BUTTON_ALL (3) is CANCEL (1) | OK (2), and each
        /// overload tests each bit on its own.
        /// </summary>
        public const int BUTTON_CANCEL = 1;
        public const int BUTTON_OK = 2;
        public const int BUTTON_ALL = 3;

        /// <summary>
        /// Names other callers pass for the type and the buttons.
        /// </summary>
        public static class AlertSize { public const int SMALL = TYPE_NOTICE; }
        public static class AlertButtonType { public const int YES_NO = BUTTON_ALL; }

        /// <summary>
        /// Holds the pending auto-cancel timer from the timed AlertShow; a non-null value means the
        /// alert is still waiting to time out.
        /// </summary>
        private Timer mTimer;

        public AlertPanel ()
        {
            // Requires the loading UI root to exist before the first GetInstance, because the
            // panel is parented under it.
            mObject.transform.SetParent (Core.UILoading.transform);
            mCloseButton.onClick.AddListener (Hide);
		    mCancelButton.onClick.AddListener (() => {
				// Cancel reports false; closing the dialog is left to the registered listener.
				Dispatch (AlertPanel.EVENT_BUTTON, this, false);
			});
			mOkButton.onClick.AddListener (() => {
                // OK stops the auto-cancel timer first, so a later timeout cannot also report
                // false after the user confirmed.
                ClearTimer ();
				Dispatch (AlertPanel.EVENT_BUTTON, this, true);
			});
        }
        
		public static AlertPanel GetInstance() {
			if (AlertPanel.mInstance == null) {
				AlertPanel.mInstance = new AlertPanel ();
			}

			return AlertPanel.mInstance;
		}
        
        public string Title {
            get {
                return mTitle.text;
            }

            set {
                mTitle.text = value;
            }
        }

        public string Message {
            get {
                return mMessage.text;
            }

            set {
                mMessage.text = value;
            }
        }

        public override void Hide ()
        {
            base.Hide ();
            // Listeners are removed on hide so that a callback meant for this alert is not run by
            // the next one.
            RemoveListeners ();
        }

        public static void AlertShow (int type, string title, string message, bool modal = false, bool closeable = false)
        {
            AlertPanel a = AlertPanel.GetInstance ();
            a.ClearTimer ();
            a.RemoveListeners ();
			// The default listener of this overload simply hides the alert when either button is
			// pressed.
			a.AddListener(AlertPanel.EVENT_BUTTON, (  evt,  args) => {
					a.Hide ();
			});
            a.Title = title;
            a.Message = message;
            a.mCloseButton.gameObject.SetActive (closeable);
			// This overload always shows OK alone, whatever the caller wants.
			a.mCancel.SetActive (false);
			a.mOk.SetActive (true);
            a.Modal = modal;
            a.ShowTop ();
        }

        public static void AlertShow (int type, string title, string message, ListenerCallback callback ,bool modal = false, int buttons = BUTTON_OK, bool closeable = false)
        {
            AlertPanel a = AlertPanel.GetInstance ();
            a.ClearTimer ();
            a.RemoveListeners ();
			a.AddListener(AlertPanel.EVENT_BUTTON, callback);
            a.Title = title;
            a.Message = message;
            a.mCloseButton.gameObject.SetActive (closeable);
			// With buttons 3 both groups show, with 2 only OK shows, and with 1 only Cancel shows.
			a.mCancel.SetActive ((buttons & AlertPanel.BUTTON_CANCEL) != 0);
			a.mOk.SetActive ((buttons & AlertPanel.BUTTON_OK) != 0);
            a.Modal = modal;
            a.ShowTop ();
        }

        public static void AlertShow (int type, string title, string message, ListenerCallback callback, float timerCancel=0f, bool modal = false, int buttons = BUTTON_OK, bool closeable = false)
        {
            AlertPanel a = AlertPanel.GetInstance();
            // If the previous timed alert was still pending, its callback receives false before
            // its listeners are removed.
            if(a.ClearTimer())
            { 
                a.Dispatch(AlertPanel.EVENT_BUTTON, a, false);
            }
            
			a.RemoveListeners();
			a.AddListener(AlertPanel.EVENT_BUTTON, callback);
            a.Title = title;
            a.Message = message;
            a.mCloseButton.gameObject.SetActive(closeable);
			a.mCancel.SetActive ((buttons & AlertPanel.BUTTON_CANCEL) != 0);
			a.mOk.SetActive ((buttons & AlertPanel.BUTTON_OK) != 0);
            a.Modal = modal;
            a.ShowTop();

            // A timerCancel of zero or less means the alert never times out.
            if (timerCancel>0)
            {
                a.mTimer = a.AddTimer(timerCancel, (timer, args) =>
                {
                    Debug.Log("Timer update");
                    // ClearTimer returns false once an OK click has already cleared this timer, so
                    // no false dispatch follows a confirm.
                    if (a.ClearTimer())
                    {
                        a.Dispatch(AlertPanel.EVENT_BUTTON, a, false);
                    }
                });
            }
                
        }

        /// <summary>
        /// Destroys and forgets the pending timer. The return value says whether one existed, and
        /// callers use it to decide whether to report a cancel.
        /// </summary>
        private bool ClearTimer()
        {
            AlertPanel a = AlertPanel.GetInstance();
            if (mTimer != null)
            {
                mTimer.Destory();
                mTimer = null;
                return true;
            }
            return false;
        }

		public static void AlertHide () {
			AlertPanel a = AlertPanel.GetInstance ();
            // Does nothing when the alert is not shown.
            if (a.IsShow()) {
                a.ClearTimer();
			    a.Hide ();
            }
		}
    }
}
