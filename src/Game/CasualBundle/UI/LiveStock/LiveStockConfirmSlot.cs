/*
 * Confirm/cancel prompt that reports the player's answer as events. Confirm dispatches EVENT_SEND
 * and then EVENT_FINNISH, while cancel dispatches only EVENT_FINNISH, so listeners can use
 * EVENT_FINNISH to close the prompt on either path.
 */
using Components;
using Game.CasualBundle.DataModel.LiveStock;
using Game.GameBundle.Controller;
using Game.GameBundle.UI.Inventory;
using Service;
using UnityEngine;
using UnityEngine.UI;

namespace Game.CasualBundle.UI.LiveStock
{
    public class LiveStockConfirmSlot : BaseUI.BaseUI
    {
        public const int EVENT_SEND = 10;
        public const int EVENT_FINNISH = 11;

        /// <summary>
        /// ON_CLICK_CHECK and ON_CLICK_COLLECT_PRODUCT share the value 10, so both names refer to
        /// EVENT_SEND.
        /// </summary>
        public enum Event
        {
            ON_CLICK_CHECK = EVENT_SEND,
            ON_CANCLE = EVENT_FINNISH,
            ON_CLICK_COLLECT_PRODUCT = EVENT_SEND,
        }

        [BaseUI.UIPath("ConfirmButton")]
        Button mConfirm;

        [BaseUI.UIPath("CancelButton")]
        Button mCancle;

        public LiveStockConfirmSlot(params int[] aaa)
        {
            
            mConfirm.onClick.AddListener(() =>
            {
                Dispatch(EVENT_SEND);
                Dispatch(EVENT_FINNISH);
            });

            mCancle.onClick.AddListener(() => 
            {
                Dispatch(EVENT_FINNISH);
            });
        }
        ~LiveStockConfirmSlot()
        {
            Debug.Log("~FarmConfirmlSlot");
        }
    }
}
