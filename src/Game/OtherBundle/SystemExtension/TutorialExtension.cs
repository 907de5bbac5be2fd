/*
 * Lets the server put up a tutorial. A ShowTutorial packet hides the map scene and shows the given
 * tutorial id in the tutorial panel, and the panel's hide event shows the scene again; cPacket
 * must be set before Init.
 */
using BaseGame;
using BaseUI;
using Game.GameBundle;
using Game.GameBundle.Controller;
using Game.GameBundle.Map;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using Game.OtherBundle.UI.Tutorial;
using System;

namespace Game.OtherBundle.SystemExtension
{
    public class TutorialExtension : BaseSystemExtension<MapScene>
    {

        public PacketController cPacket;

        private PacketBinder mPacketBinder;

        private MapController cMap;

        private MapWorld mMap;

        public TutorialExtension(MapScene scene) : base(scene)
        {
        }


        public override void Panel()
        {
            AddPanel<TutorialDisplay>();
        }

        public override void Run()
        {
        }

        public override void Init()
        {


            PacketEvent pEvt = cPacket.GetPacketEvent();

            mPacketBinder = cPacket.CreateBinder();
            // The packet's single Int32 is the tutorial id handed to the panel.
            mPacketBinder.Add("ShowTutorial", pEvt.ShowTutorial, new Action<Int32>(OnShowTutorial));

            // The panel's generic hide event brings the map scene back, whatever closed the panel.
            GetPanel<TutorialDisplay>().AddListener(BaseUIPanel.EVENT_HIDE, OnShowUI);

        }

        private void OnShowTutorial(Int32 tutorialId)
        {
            mScene.Hide();
            GetPanel<TutorialDisplay>().ShowTutorial(tutorialId);
        }

        private void OnShowTutorial(int evt, object[] arguments)
        {

        }

        private void OnShowUI(int evt, object[] arguments)
        {
            mScene.Show();
        }

        public override void Destroy()
        {
            base.Destroy();
        }

    }
}
