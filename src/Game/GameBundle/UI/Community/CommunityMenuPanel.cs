using BaseUI;
using Libraries;
using UnityEngine.UI;

namespace Game.GameBundle.UI.Community
{
    /// <summary>
    /// Tab bar of the community window. A tab change first dispatches CloseMenu, on which every
    /// community panel hides, and then the tab's own id, on which its panel opens. Hide dispatches
    /// EVENT_HIDE, on which they all close.
    /// </summary>
    public class CommunityMenuPanel : BaseUIPanel
    {
        /// <summary>
        /// The values are the event ids the tab panels listen for: the player list opens on 10,
        /// the party panel on 11 and the chat panel on 12.
        /// </summary>
        public enum CommunityMenu
        {
            PLAYER_LIST = 10,
            PARTY = 11,
            CHAT = 12,
        }

        public enum Event
        {
            CloseMenu = 13,
            AlertCount = 14,
        }

        [UIPath("MenuList/PlayerListButton")]
        private Toggle mPlayerListButton;
        [UIPath("MenuList/PartyButton")]
        private Toggle mPartyButton;
        [UIPath("MenuList/ChatButton")]
        private Toggle mChatButton;

        [UIPath("CloseButton")]
        private Button mCloseButton;

        private ToggleManager mToggleManager;

        public override void Create()
        {
            // Registration order makes the player list the tab that Show opens first.
            mToggleManager = new ToggleManager();
            mToggleManager.Add((int)CommunityMenu.PLAYER_LIST, mPlayerListButton);
            mToggleManager.Add((int)CommunityMenu.PARTY, mPartyButton);
            mToggleManager.Add((int)CommunityMenu.CHAT, mChatButton);
            mToggleManager.OnSelect += OnSelectMenu;
        }

        public override void Init(object[] arguments)
        {
            // Closing goes through the main menu toggle, which then calls OnHidePanel.
            mCloseButton.onClick.AddListener(() =>
            {
                GetPanel<MainMenuPanel>().DeselectToggle();
            });

            // The unread chat count is the community badge of the main menu.
            GetPanel<CommunityChatPanel>().AddListener(CommunityChatPanel.EVENT_CHAT_COUNT_CHANGED, (evt, args) =>
            {
                Dispatch((int)Event.AlertCount, (int)args[0]);
            });
        }

        /// <summary>
        /// Opens the first tab when none is selected.
        /// </summary>
        public override void Show()
        {
            base.Show();

            if (mToggleManager.Select() == null)
            {
                mToggleManager.First();
            }
        }

        public void OpenPanel(CommunityMenu menu)
        {
            mToggleManager.Open((int)menu);
        }

        public void OnHidePanel()
        {
            mToggleManager.Deselect();
            Hide();
        }

        private void OnSelectMenu(int id)
        {
            Dispatch((int)Event.CloseMenu);
            Dispatch(id);
        }
    }
}
