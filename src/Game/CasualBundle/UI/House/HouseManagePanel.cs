/*
 * Turns three button clicks into panel events with no arguments: the rotate button sends 10, the
 * keep button sends 12 to return the item to inventory, and the OK button sends 11 to place it.
 */
using BaseUI;
using UnityEngine.UI;

namespace Game.CasualBundle.UI.House
{
    /// <summary>
    /// Buttons for a placed furniture item: rotate, put back in inventory, or confirm placement.
    /// </summary>
    public class HouseManagePanel : BaseUIPanel
    {
        public const int EVENT_ROTATE = 10;
        public const int EVENT_PLACE_ITEM = 11;
        public const int EVENT_RETURN_TO_INVENTORY = 12;

        /// <summary>
        /// Each member equals its constant, so casting a received event id gives the matching
        /// member.
        /// </summary>
        public enum EventType
        {
            CLICK_TO_ROTATE = EVENT_ROTATE,
            CLICK_TO_PLACE = EVENT_PLACE_ITEM,
            CLICK_TO_RETURN = EVENT_RETURN_TO_INVENTORY,
        }

        [UIPath("Container/RotateButton")]
        private Button mRotateButton;
        [UIPath("Container/KeepButton")]
        private Button mKeepButton;
        [UIPath("Container/OkButton")]
        private Button mOkButton;
        public override void Init(object[] arguments)
        {
            mRotateButton.onClick.AddListener(() => {
                Dispatch(EVENT_ROTATE);
            });
            mKeepButton.onClick.AddListener(() => {
                Dispatch(EVENT_RETURN_TO_INVENTORY);
            });
            mOkButton.onClick.AddListener(() => {
                Dispatch(EVENT_PLACE_ITEM);
            });
        }
        /// <summary>
        /// Nothing specific to this panel is released here, so teardown is left to the base class.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
