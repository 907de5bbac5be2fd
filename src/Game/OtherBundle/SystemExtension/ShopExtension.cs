/*
 * Feeds shop data from server packets into the shop panels. A shop arrives as a preload packet,
 * then one packet per item, then an end packet that hides the NPC popup and shows the shop menu. A
 * sell packet sends its flag, price and stackable values straight to the cart panel.
 */
#pragma warning disable 109
namespace Game.OtherBundle.SystemExtension {
    public class ShopExtension : BaseUI.BaseSystemExtension<Game.GameBundle.Scene.MapScene> {
        public Game.GameBundle.Controller.PacketController cPacket;
        private Game.GameBundle.Network.PacketBinder mPacketBinder;
        private Game.CasualBundle.Components.CombatPointerComponent mPointer;
        private Game.GameBundle.Controller.MapController cMap;
        private Game.GameBundle.Map.MapWorld mMap;
        private Game.GameBundle.Scene.MapScene mapScene;

        public ShopExtension(Game.GameBundle.Scene.MapScene scene) : base(scene) {
        }
        /// <summary>
        /// Registers the four shop panels. NpcExtension listens for ShopMenuPanel's close event.
        /// </summary>
        public override void Panel() {
            this.AddPanel<Game.OtherBundle.UI.Shop.ShopInventoryBoard>();
            this.AddPanel<Game.OtherBundle.UI.Shop.ShopMenuPanel>();
            this.AddPanel<Game.OtherBundle.UI.Shop.ShopCartPanel>();
            this.AddPanel<Game.OtherBundle.UI.Shop.ShopAlertPanel>();
        }
        public override void Run() {
        }
        public override void Init() {
            Game.GameBundle.Network.PacketEvent packetEvent = cPacket.GetPacketEvent();
            mPacketBinder = cPacket.CreateBinder();
            mPacketBinder.Add < System.Action > ("ShopPreLoad", packetEvent.ShopPreLoad, OnShopPreLoad);
            mPacketBinder.Add < System.Action < Game.OtherBundle.DataModel.ShopItem > > ("ShopItemLoad", packetEvent.ShopItemLoad, OnShopItemLoad);
            mPacketBinder.Add < System.Action > ("ShopEndLoad", packetEvent.ShopEndLoad, OnShopEndLoad);
            mPacketBinder.Add < System.Action < bool, int, bool > > ("ShopSellOpen", packetEvent.ShopSellOpen, OnShopSellOpen);
        }
        private void OnShopPreLoad() {
            this.GetPanel < Game.OtherBundle.UI.Shop.ShopMenuPanel > ().OnShopPreLoad();
        }
        private void OnShopItemLoad(Game.OtherBundle.DataModel.ShopItem item) {
            this.GetPanel < Game.OtherBundle.UI.Shop.ShopMenuPanel > ().OnShopItemLoad(item);
        }
        /// <summary>
        /// The menu is shown only after every item has been loaded, so it opens complete.
        /// </summary>
        private void OnShopEndLoad() {
            this.GetPanel < Game.OtherBundle.UI.Npc.NPCPopupPanel > ().OnHidePanel();
            this.GetPanel < Game.OtherBundle.UI.Shop.ShopMenuPanel > ().Show();
        }
        public void OnShopSellOpen(bool flag, int price, bool stackable) {
            this.GetPanel < Game.OtherBundle.UI.Shop.ShopCartPanel > ().OnShopSellOpen(flag, price, stackable);
        }
        private void OnUpdate() {
        }
        public override void Destroy() {
            // Clears the binder made in Init before base teardown, so Init must have run before
            // Destroy.
            mPacketBinder.Clear();
            base.Destroy();
        }
    }
}
