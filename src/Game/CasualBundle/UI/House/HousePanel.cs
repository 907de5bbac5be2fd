/*
 * Provides the house settings panel. Three view toggles choose how the house is shown, another
 * toggle locks it, and there are close and delete buttons. Each control is turned into a
 * dispatched event with its value. Show sets the toggles from a given state before displaying the
 * panel.
 */
using BaseUI;
using Game.CasualBundle.DataModel.Building.House;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using UnityEngine.UI;

namespace Game.CasualBundle.UI.House
{
    public class HousePanel : BaseUIPanel
    {
        public const int EVENT_LOCK_HOUSE = 11;
        public const int EVENT_CLOSE_PANEL = 12;
        public const int EVENT_SHOW_STATE_CLICK = 13;
        public const int EVENT_DELETE_PANEL = 14;

        public enum EventType
        {
            CLICK_TO_LOCK_HOUSE = EVENT_LOCK_HOUSE,
            CLICK_TO_CHANGE_SHOW_STATE = EVENT_SHOW_STATE_CLICK,
            CLICK_TO_REMOVE_HOUSE = EVENT_DELETE_PANEL,
        }

        [UIPath("HouseConfig/ViewGroup/Full")]
        private Toggle mFullToggle;
        [UIPath("HouseConfig/ViewGroup/Inside")]
        private Toggle mInsideToggle;
        [UIPath("HouseConfig/ViewGroup/Ground")]
        private Toggle mGroundToggle;
        [UIPath("HouseConfig/Lock")]
        private Toggle mLockToggle;
        [UIPath("CloseButton")]
        private Button mCloseButton;
        [UIPath("DeleteButton")]
        private Button mDeleteButton;
        public override void Init(object[] arguments)
        {
            mFullToggle.onValueChanged.AddListener((isOn) =>
            {
                // Only the toggle turning on dispatches, so a view switch yields one event from
                // the new choice.
                if (isOn)
                {
                    Dispatch(EVENT_SHOW_STATE_CLICK, ShowState.FULL);
                }
            });

            mInsideToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    Dispatch(EVENT_SHOW_STATE_CLICK, ShowState.INSIDE);
                }
            });

            mGroundToggle.onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    Dispatch(EVENT_SHOW_STATE_CLICK, ShowState.FLOOR);
                }
            });

            mLockToggle.onValueChanged.AddListener((isLock) =>
            {
                // Unlike the view toggles, the lock dispatches both on and off.
                Dispatch(EVENT_LOCK_HOUSE, isLock);
            });

            mCloseButton.onClick.AddListener(() =>
            {
                Hide();
                // This event value, 12, is the one the equipment panel subscribes to for saving.
                Dispatch(EVENT_CLOSE_PANEL);
            });

            mDeleteButton.onClick.AddListener(() =>
            {
                Dispatch(EVENT_DELETE_PANEL);
            });
        }

        public void Show(ShowState state, bool isLock)
        {
            // All three are cleared first so only the requested view ends up on. A state outside
            // the three cases leaves all off.
            mFullToggle.isOn = false;
            mGroundToggle.isOn = false;
            mInsideToggle.isOn = false;
            switch (state)
            {
                case ShowState.FLOOR:
                    // Setting isOn runs the listeners added in Init when the value changes, so
                    // Show can dispatch the same events as a user click.
                    mGroundToggle.isOn = true;
                    break;
                case ShowState.FULL:
                    mFullToggle.isOn = true;
                    break;
                case ShowState.INSIDE:
                    mInsideToggle.isOn = true;
                    break;
            }
            mLockToggle.isOn = isLock;
            base.Show();
        }
    }
}
