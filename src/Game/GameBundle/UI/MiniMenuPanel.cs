/*
 * Runs a small menu bar whose map button toggles the minimap panel and swaps the button between
 * its map and cross sprites. OnOpenMap records whether the player opened the map through this
 * button. Init subscribes to main menu select and chat open to hide the minimap, and to main menu
 * deselect to show it again while that flag is set. A second button calls the server controller's
 * CallFBLoginForPublish. SetNone and SetMiniMenuType hide or show the panel matching a
 * MiniMenuType.
 */
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using Game.GameBundle.Controller;
using Game.GameBundle.Scene;
using Game.GameBundle.UI.ChatBox;
using Game.GameBundle.UI.Map;
using Game.GameBundle.UI.Quest;
using BaseGame;


namespace Game.GameBundle.UI
{
	public class MiniMenuPanel : BaseUIPanel
	{
		public ServerController cServer;
        [UIPath("Head/MapButton")]
        private Button mMapButton;
        /// <summary>
        /// Bound to the same path as mMapButton, so this is the image on the map button itself,
        /// whose sprite is swapped.
        /// </summary>
        [UIPath("Head/MapButton")]
        private Image mMapImage;

		[UIPath("Button")]
		private Button mScreenShotbtn;
		
        public MapScene mMap;
        private MiniMenuType mCurrentMiniMenuType;

        private bool OnOpenMap;

        public override void Create()
        {
            OnOpenMap = false;
		}

        public override void Init(object[] arguments)
        {
			mScreenShotbtn.onClick.AddListener(() =>{
				cServer.CallFBLoginForPublish();
			});

            // The minimap's own visibility, not OnOpenMap, picks the branch, so the button follows
            // whatever state the panel is in when clicked.
            mMapButton.onClick.AddListener(() => {
                if (!this.GetPanel<MinimapPanel>().IsShow())
                {
                    mMapImage.sprite = Service.UIResource.Instance.GetInterfaceSprite("GUI_Main_001_button_cross");
                    this.GetPanel<MinimapPanel>().OnShowFromMiniMenu();
                    OnOpenMap = true;
                }
                else
                {
                    mMapImage.sprite = Service.UIResource.Instance.GetInterfaceSprite("GUI_Main_001_button_map");
                    this.GetPanel<MinimapPanel>().OnHidePanel();
                    OnOpenMap = false;
                }
            });

            MainMenuPanel panel = this.GetPanel<MainMenuPanel>();
            panel.AddListener(MainMenuPanel.EVENT_SELECT_MAIN_MENU, OnCloseUI);
            panel.AddListener(MainMenuPanel.EVENT_DESELECT_MAIN_MENU, OnShowUI);

            // Only chat open is subscribed, so after chatting the minimap returns through the main
            // menu deselect path or the button.
            MiniChatBoxPanel mChat = this.GetPanel<MiniChatBoxPanel>();
            mChat.AddListener(MiniChatBoxPanel.EVENT_OPEN_CHAT, OnCloseUI);

        }

        /// <summary>
        /// Runs on main menu select and chat open. It hides an open minimap and keeps the flag set, so
        /// the later reopen check in OnShowUI finds it true.
        /// </summary>
        private void OnCloseUI(int evt, object[] agument)
        {
            if (OnOpenMap)
            {
                mMapImage.sprite = Service.UIResource.Instance.GetInterfaceSprite("GUI_Main_001_button_map");
                this.GetPanel<MinimapPanel>().OnHidePanel();
            }
        }

        private void OnShowUI(int evt, object[] agument)
        {
            // Reopens only when the flag is still set, that is when the player had opened the map.
            if (OnOpenMap)
            {
                mMapImage.sprite = Service.UIResource.Instance.GetInterfaceSprite("GUI_Main_001_button_cross");
                this.GetPanel<MinimapPanel>().OnShowFromMiniMenu();
            }
        }

        public void SetNone()
        {
            // Hides the panel for mCurrentMiniMenuType; a type with no case leaves everything as
            // it is.
            switch (mCurrentMiniMenuType)
            {
                case MiniMenuType.MiniChatbox:
                    this.GetPanel<MiniChatBoxPanel>().Object.SetActive(false);
                    break;
                case MiniMenuType.MiniMap:
                    this.GetPanel<MinimapPanel>().OnHidePanel();
                    break;
                case MiniMenuType.MiniQuest:
                    this.GetPanel<MiniQuestPanel>().Object.SetActive(false);
                    break;
            }
        }

        public void SetMiniMenuType(MiniMenuType type)
        {
            switch (type) {
                // The chat box case does nothing, so only the map and quest types show a panel.
                case MiniMenuType.MiniChatbox:
                    break;
                case MiniMenuType.MiniMap:
                    this.GetPanel<MinimapPanel>().OnShowFromMiniMenu();
                    break;
                case MiniMenuType.MiniQuest:
                    this.GetPanel<MiniQuestPanel>().Show();
                    break;
            }
        }

        public override void Destroy()
        {
            base.Destroy();
        }
	}
}
