/*
 * Sets up the character creation screen. Panel registers seven panels. Run shows the creation
 * panel and both appearance panels over the two backgrounds, and Ready hides the loading overlay.
 * Destroy runs the base teardown and then hides the alert panel.
 */
using UnityEngine;
using BaseUI;
using BaseGame;
using Game.GameBundle.UI;
using Game.GameBundle.UI.CreateCharacter;
using Game.GameBundle.Controller;

namespace Game.GameBundle.Scene
{
    public class CreateCharacterScene : BaseScene
    {
        public CreateCharacterScene(IGameManager gm) : base (gm) { }

        public override void Panel()
        {
            this.AddPanel<BackgroundPanel>();
            this.AddPanel<FocusBackgroundPanel>();
            this.AddPanel<CreateCharacterPanel>();
            this.AddPanel<AppearanceCustomizePanel>();
            this.AddPanel<AppearanceColorPanel>();
            // These last two panels are registered, but Run leaves them unshown.
            this.AddPanel<MenuBackgroundPanel>();
            this.AddPanel<ChannelSetting>();
        }
        
        /// <summary>
        /// Any arguments passed in are ignored, so this scene takes no setup data before Run.
        /// </summary>
        public override void Init(params object[] arguments)
        {
        }

        public override void Run()
        {
            this.GetPanel<BackgroundPanel>().Show();
            this.GetPanel<FocusBackgroundPanel>().Show();
            this.GetPanel<CreateCharacterPanel>().Show();
            this.GetPanel<AppearanceCustomizePanel>().Show();
            this.GetPanel<AppearanceColorPanel>().Show();
        }

        public override void Ready()
        {
            LoadingPanel.LoadingHide();
        }

        public override void Destroy()
        {
            base.Destroy();
            AlertPanel.AlertHide();
        }
    }
}
