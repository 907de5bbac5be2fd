/*
 * Builds the channel selection screen on top of BaseScene. Panel registers seven panels, Run shows
 * five of them, and Ready asks the server controller for player info when the character info panel
 * has no view point, then hides the loading overlay. Run and Ready fetch panels by type, so they
 * rely on Panel having added them first.
 */
using UnityEngine;
using BaseUI;
using BaseGame;
using Game.GameBundle.UI;
using Game.GameBundle.UI.Channel;
using Game.GameBundle.Controller;

namespace Game.GameBundle.Scene
{
    public class ChannelScene : BaseScene
    {
        ServerController cServer;

        int character;

        public ChannelScene(IGameManager gm) : base (gm) { }

        public override void Panel()
        {
            this.AddPanel<BackgroundPanel>();
            this.AddPanel<FocusBackgroundPanel>();
            this.AddPanel<ChannelPanel>();
            this.AddPanel<ChannelCharacterInfoPanel>();
            this.AddPanel<NewsPanel>();
            this.AddPanel<MenuBackgroundPanel>();
            this.AddPanel<ChannelSetting>();
        }

        public override void Run()
        {
            this.GetPanel<BackgroundPanel>().Show();
            this.GetPanel<FocusBackgroundPanel>().Show();
            
            this.GetPanel<ChannelPanel>().Show();
            this.GetPanel<ChannelCharacterInfoPanel>().Show();
            this.GetPanel<NewsPanel>().Show();
        }

        public override void Ready()
        {
            ChannelCharacterInfoPanel char_info = this.GetPanel<ChannelCharacterInfoPanel>();

            // The player info for the panel's slot is requested only when no view point exists
            // yet. The loading overlay is hidden in either case.
            if (char_info.ViewPoint == null)
            {
                cServer.LoadPlayerInfo(char_info.Slot);
            }
            LoadingPanel.LoadingHide();
        }
        public override void Destroy()
        {
            // The base teardown runs first, then any open alert is hidden.
            base.Destroy();
            AlertPanel.AlertHide();
        }
    }
}
