/*
 * Adds player-to-player trading to the map scene by registering three trade panels, binding three
 * server packets to handlers and listening to menu and panel events. The unit menu's trade event
 * sends a request for the selected player. The receiving side gets a yes/no alert, and yes sends
 * the acceptance back with the id it was given. The acceptance packet hides the map scene and
 * opens the trade, description and mini-inventory panels. Closing from the trade menu, or a
 * TradeEnd packet, takes them down and shows the scene again; cPacket must be assigned before Init
 * reads it.
 */
using BaseGame;
using BaseUI;
using Game.GameBundle;
using Game.GameBundle.Controller;
using Game.GameBundle.Map;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using Game.GameBundle.UI;
using Game.GameBundle.UI.Inventory;
using Game.GameBundle.UI.Unit;
using Game.OtherBundle.UI.Trade;
using System;
using UnityEngine;

namespace Game.OtherBundle.SystemExtension
{
    public class TradeExtension : BaseSystemExtension<MapScene>
    {

        public PacketController cPacket;

        private PacketBinder mPacketBinder;

        private MapController cMap;

        private MapWorld mMap;

        public TradeExtension(MapScene scene) : base(scene)
        {
        }


        public override void Panel()
        {
            AddPanel<TradePanel>();
            AddPanel<TradeMenuPanel>();
            AddPanel<TradeAmountPanel>();
        }

        public override void Run()
        {
        }

        public override void Init()
        {
            PacketEvent pEvt = cPacket.GetPacketEvent();

            mPacketBinder = cPacket.CreateBinder();
            // Each binding pairs a packet name with its event and a typed handler; the request
            // handler gets the requester's name and an id that OnRequestTrade later sends back in
            // TradeAccept.
            mPacketBinder.Add("TradeRequest", pEvt.TradeRequest, new Action<String, int>(OnRequestTrade));
            mPacketBinder.Add("TradeAccept", pEvt.TradeAccept, new Action<String>(OnTradeAccept));
            // The bool from the server decides whether OnTradeCancel also shows an alert.
            mPacketBinder.Add("TradeEnd", pEvt.TradeEnd, new Action<bool>(OnTradeCancel));
            GetPanel<UnitMenuPanel>().AddListener(UnitMenuPanel.EVENT_TRADE, OnInitTrade);

            GetPanel<TradeMenuPanel>().AddListener(TradeMenuPanel.EVENT_CLOSE, OnCancel);

            GetPanel<TradePanel>().AddListener(TradePanel.EVENT_ITEM_DETAIL, OnTradeItemDetail);

            AddOnUpdate(OnUpdate);

        }

        private void OnTradeItemDetail(int evt, object[] arguments)
        {
            // The flag and the id are passed unchanged to the description panel.
            bool _player = (bool)arguments[0];
            int _id = (int)arguments[1];
            GetPanel<DescriptionPanel>().ShowTradeDetail(_player, _id);
        }

        private void OnCancel(int evt, object[] arguments)
        {
            // The server is told before the local panels close.
            cPacket.TradeEnd();
            CloseUI();
        }

        private void CloseUI()
        {
            GetPanel<DescriptionPanel>().Hide();
            GetPanel<TradePanel>().Hide();
            GetPanel<TradeMenuPanel>().Hide();
            // Because the map scene is shown last, it comes back only after every trade panel is
            // hidden.
            GetPanel<MiniInventoryPanel>().OnHidePanel();
            mScene.Show();
        }

        private void OnTradeCancel(bool isShowAlert)
        {
            CloseUI();
            if(isShowAlert)
                AlertPanel.AlertShow(AlertPanel.AlertSize.SMALL, "คำขอแลกเปลี่ยน", "ผู้เล่นอีกฝ่ายยกเลิกการแลกเปลี่ยน", true);
        }

        private void OnTradeAccept(string traderName)
        {
            GetPanel<AnnouncementPanel>().Hide();
            // The map scene stays hidden while the trade panels are up, and CloseUI shows it
            // again.
            mScene.Hide();
            GetPanel<DescriptionPanel>().ShowTop();
            GetPanel<TradePanel>().Show(traderName);
            GetPanel<TradeMenuPanel>().Show();
            GetPanel<MiniInventoryPanel>().Show();
        }

        private void OnRequestTrade(String name, int id)
        {


            AlertPanel.AlertShow(AlertPanel.AlertSize.SMALL, "คำขอแลกเปลี่ยน", "ผู้เล่น " + name + " ต้องการแลกเปลี่ยนกับคุณ", (int evt, object[] pargs) =>
            {
                AlertPanel.AlertHide();
                // pargs[1] carries the chosen button; any answer but yes only closes the alert,
                // and no packet is sent.
                var result = (bool)pargs[1];
                if (!result)
                    return;
                cPacket.TradeAccept(id);
            }, true, AlertPanel.AlertButtonType.YES_NO);
            

        }

        private void OnInitTrade(int evt, object[] arguments)
        {
            var player = GetPanel<UnitMenuPanel>().SelectPlayer;
            // With no player selected in the unit menu, nothing is sent.
            if (player == null)
                return;

            cPacket.TradeRequest(player.Id);

        }

        private void OnUpdate()
        {
        }


        public override void Destroy()
        {
            // The update hook added in Init is removed before the base teardown.
            RemoveOnUpdate(OnUpdate);
            base.Destroy();
        }

    }
}
