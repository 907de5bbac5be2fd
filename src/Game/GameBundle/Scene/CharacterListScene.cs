/*
 * Builds the character list screen. Panel registers six panels. Run shows four of them and then
 * asks the server controller to load the character list, and Ready hides the loading overlay.
 * cServer is public and is not assigned in this class, so it must be set before Run.
 */
using UnityEngine;
using BaseUI;
using BaseGame;
using Game.GameBundle.UI;
using Game.GameBundle.UI.CharacterList;
using Game.GameBundle.Controller;

namespace Game.GameBundle.Scene
{
    public class CharacterListScene : BaseScene
    {
        public PacketController cPacket;
        public ServerController cServer;

        public CharacterListScene(IGameManager gm) : base (gm) { }

        public override void Panel()
        {
            this.AddPanel<BackgroundPanel>();
            this.AddPanel<FocusBackgroundPanel>();
            this.AddPanel<CharacterInfoPanel>();
            this.AddPanel<CharacterListPanel>();
            // MenuBackgroundPanel and ChannelSetting are registered here, but Run never shows
            // them.
            this.AddPanel<MenuBackgroundPanel>();
            this.AddPanel<ChannelSetting>();
        }

        public override void Run()
        {
            this.GetPanel<BackgroundPanel>().Show();
            this.GetPanel<FocusBackgroundPanel>().Show();
            this.AddPanel<CharacterInfoPanel>().Show();
            this.GetPanel<CharacterListPanel>().Show();
            cServer.LoadCharacterList();
        }

        public override void Ready()
        {
            LoadingPanel.LoadingHide();
        }

        public override void Destroy()
        {
            // An alert that is still open when the scene is destroyed is hidden after the base
            // teardown.
            base.Destroy();
            AlertPanel.AlertHide();
        }
    }
}
