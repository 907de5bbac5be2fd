/*
 * Creates a server binder and a packet binder in Init, registers no handlers on them, and clears
 * both in Destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using Game.GameBundle.Network;
using BaseGame;
using Game.GameBundle.Controller;

namespace Game.GameBundle.UI
{
    public class NewsPanel : BaseUIPanel
    {
        public GameBundle bGame;
        public Game.GameBundle.Controller.SceneController cScene;
        public ServerController cServer;
        public PacketController cPacket;
        [UIPath("Image")]
        private Image mImage;
        [UIPath("TitleText")]
        private Text mTitleText;
        [UIPath("NameText")]
        private Text mNameText;
        [UIPath("DetailText")]
        private Text mDetailText;
        [UIPath("TabText")]
        private Button mTabButton;
        [UIPath("Page")]
        private Text nNumberPage;
        private PacketBinder mPacketBinder;
        private PacketBinder mServerBinder;
        public override void Create()
        {

        }

        /// <summary>
        /// The fetched PacketEvent objects are not used further here; only the binders are kept for
        /// Destroy.
        /// </summary>
        public override void Init(object[] arguments)
        {
            PacketEvent ServerEvent = cServer.GetPacketEvent();
            mServerBinder = cServer.CreateBinder();

            PacketEvent Event = cPacket.GetPacketEvent();
            mPacketBinder = cPacket.CreateBinder();
        }
        public override void Destroy()
        {
            // Expects Init to have run first, since both binders are created there and are null
            // until then.
            mServerBinder.Clear();
            mPacketBinder.Clear();
            base.Destroy();
        }
    }
}
