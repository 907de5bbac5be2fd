/*
 * Shows one shared dialog that asks for an item amount and reports the chosen button through an
 * event listener. AlertShow fetches or lazily creates the instance, swaps the earlier callback for
 * the new one, fills the texts and the maximum, resets the amount to 1 and picks which buttons
 * appear. The minus and plus buttons and typed input all go through SetAmount, which clamps the
 * value, so Amount holds the last clamped value when the callback runs. Hide drops the listener.
 */
using UnityEngine;
using UnityEngine.UI;
using BaseGame;
using BaseUI;

namespace Game.GameBundle.UI
{
    /// <summary>
    /// Single shared alert with an amount picker, parented under the loading UI layer like
    /// AlertPanel. The picked amount (1 to the given maximum) is read from Amount in the callback,
    /// which receives (EVENT_BUTTON, [panel, bool ok]).
    /// </summary>
    public class AlertDropItemPanel : BaseUI.BaseUI
    {
        /// <summary>
        /// Created on the first GetInstance and never cleared here, so every caller shares this one
        /// panel and its state.
        /// </summary>
        private static AlertDropItemPanel mInstance = null;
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

        [UIPath ("Amount/InputField")]
        private InputField mAmountInput;
        [UIPath ("Amount/MinusButton")]
        private Button mMinusButton;
        [UIPath ("Amount/PlusButton")]
        private Button mPlusButton;

        public const int EVENT_BUTTON = AlertPanel.EVENT_BUTTON;

        private int mAmount;
        private int mMaxAmount;

        public AlertDropItemPanel ()
        {
            mObject.transform.SetParent (Core.UILoading.transform);
            // Close hides without dispatching EVENT_BUTTON, so the callback is not called; Hide
            // also removes the listener.
            mCloseButton.onClick.AddListener (Hide);
            mCancelButton.onClick.AddListener (() => {
                // Neither button handler hides the panel itself; closing is left to the callback,
                // for example through AlertDropItemHide.
                Dispatch (EVENT_BUTTON, this, false);
            });
            mOkButton.onClick.AddListener (() => {
                Dispatch (EVENT_BUTTON, this, true);
            });
            mMinusButton.onClick.AddListener (() => {
                SetAmount (mAmount - 1);
            });
            mPlusButton.onClick.AddListener (() => {
                SetAmount (mAmount + 1);
            });
            mAmountInput.onEndEdit.AddListener ((string text) => {
                int value;
                // Text that is not an int (empty, letters, or past the int range) keeps the
                // current amount and rewrites it into the field; e.g. "99" with a maximum of 5
                // becomes 5.
                SetAmount (int.TryParse (text, out value) ? value : mAmount);
            });
        }

        public static AlertDropItemPanel GetInstance() {
            if (AlertDropItemPanel.mInstance == null) {
                AlertDropItemPanel.mInstance = new AlertDropItemPanel ();
            }

            return AlertDropItemPanel.mInstance;
        }

        /// <summary>
        /// Reading this goes through GetInstance, so it creates the panel if none exists yet.
        /// </summary>
        public static int Amount {
            get {
                return AlertDropItemPanel.GetInstance ().mAmount;
            }
        }

        /// <summary>
        /// Keeps the amount within 1 and the maximum and shows it in the field.
        /// </summary>
        private void SetAmount (int value)
        {
            // Plus at 5 with a maximum of 5 stays 5, and minus at 1 stays 1.
            mAmount = Mathf.Clamp (value, 1, mMaxAmount);
            mAmountInput.text = mAmount.ToString ();
        }

        public override void Hide ()
        {
            base.Hide ();
            // Runs after base.Hide so a callback from one AlertShow cannot fire for the next
            // alert.
            RemoveListeners ();
        }

        /// <summary>
        /// The picker starts at 1. Type is accepted but not used, as in AlertPanel.
        /// </summary>
        public static void AlertShow (int type, string title, string message, int maxAmount, ListenerCallback callback, bool modal = false, int buttons = AlertPanel.BUTTON_OK, bool closeable = false)
        {
            AlertDropItemPanel a = AlertDropItemPanel.GetInstance ();
            // Clears the listener of any alert still open, so only one callback is registered at a
            // time.
            a.RemoveListeners ();
            a.AddListener (EVENT_BUTTON, callback);
            a.mTitle.text = title;
            a.mMessage.text = message;
            // Must be set before SetAmount(1), because the clamp reads it.
            a.mMaxAmount = maxAmount;
            a.SetAmount (1);
            a.mCloseButton.gameObject.SetActive (closeable);
            // buttons is a bit set; BUTTON_OK | BUTTON_CANCEL shows both buttons.
            a.mCancel.SetActive ((buttons & AlertPanel.BUTTON_CANCEL) != 0);
            a.mOk.SetActive ((buttons & AlertPanel.BUTTON_OK) != 0);
            a.Modal = modal;
            a.ShowTop ();
        }

        public static void AlertDropItemHide () {
            AlertDropItemPanel a = AlertDropItemPanel.GetInstance ();
            // Hiding an already hidden panel is skipped.
            if (a.IsShow ()) {
                a.Hide ();
            }
        }
    }
}
