/*
 * Drives the client side of player stalls on the map scene: it registers the stall panels, binds
 * incoming stall packets to handlers, and turns panel events into outgoing packet requests. Two
 * pieces of state say which stall is involved: mSelectedStall holds the stall unit picked with the
 * map pointer while a new stall is being set up, and mCurrentStall holds the id of the stall whose
 * menu is open, with 0 meaning none. Creating a stall runs through pointer selection, the ticket
 * list, ticket use, a server reply with a slot count, item assignment and naming, then an open
 * request. Viewing starts from a stall's signboard and an info request.
 */
using BaseGame;
using BaseUI;
using Game.GameBundle.Controller;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Map;
using Game.GameBundle.Network;
using Game.GameBundle.Scene;
using Game.GameBundle.UI;
using Game.OtherBundle.DataModel.Stall;
using Game.OtherBundle.UI.Stall;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.CasualBundle.Components;
using Game.GameBundle.DataModel.Item;
using Service;

namespace Game.OtherBundle.SystemExtension
{
    public class StallExtension : BaseSystemExtension<MapScene>
    {
        public PacketController cPacket;
        private PacketBinder mPacketBinder;

        private MapController cMap;
        private CombatPointerComponent mPointer;
        /// <summary>
        /// Stall unit chosen through the map pointer for the create flow; OnUseTicket, OnHide and
        /// OnOpenStall read it, and it is cleared after opening or cancelling.
        /// </summary>
        private BaseUnit mSelectedStall;
        /// <summary>
        /// Id of the stall whose menu is open; 0 means none, and OnBuyItem and OnGetRevenue send
        /// nothing unless it is above 0.
        /// </summary>
        private int mCurrentStall;

        public StallExtension(MapScene scene) : base(scene) { }

        /// <summary>
        /// Init looks these panels up with GetPanel to attach listeners, so each one it uses must
        /// be registered here.
        /// </summary>
        public override void Panel()
        {
            AddPanel<StallCreateMenuPanel>();
            AddPanel<StallTicketListPanel>();
            AddPanel<StallTicketPanel>();
            AddPanel<StallAssignItemListPanel>();
            AddPanel<StallAssignItemPanel>();
            AddPanel<StallAssignNamePanel>();

            AddPanel<StallMenuPanel>();
            AddPanel<StallOwnerPanel>();
            AddPanel<StallItemPanel>();
            AddPanel<StallViewerPanel>();
            AddPanel<StallChatPanel>();
        }

        public override void Init()
        {
            // Each binder entry pairs a packet name with its event from the packet event set and
            // the handler called when that packet arrives.
            var evt = cPacket.GetPacketEvent();
            mPacketBinder = cPacket.CreateBinder();
            mPacketBinder.Add<System.Action<bool, int>>("StallRequest", evt.StallRequest, OnStallRequest);
            mPacketBinder.Add<System.Action<int, int>>("StallSkin", evt.StallSkin, OnStallSkin);
            mPacketBinder.Add<System.Action<int, string>>("StallTitle", evt.StallTitle, OnStallTitle);
            mPacketBinder.Add<System.Action<bool>>("StallOpen", evt.StallOpen, OnStallOpen);
            mPacketBinder.Add<System.Action<StallData>>("StallInfo", evt.StallInfo, OnStallInfo);
            mPacketBinder.Add<System.Action<StallItem>>("StallItem", evt.StallItem, OnStallItem);
            mPacketBinder.Add<System.Action<int>>("StallRevenue", evt.StallRevenue, OnStallRevenue);
            mPacketBinder.Add<System.Action<StallPlayerView>>("StallViewer", evt.StallViewer, OnViewer);
            mPacketBinder.Add<System.Action<int>>("StallViewerCount", evt.StallViewerCount, OnViewerCount);
            mPacketBinder.Add<System.Action<int>>("StallViewerLeave", evt.StallViewerLeave, OnViewerLeave);
            mPacketBinder.Add<System.Action<int>>("StallLikeCount", evt.StallLikeCount, OnLikeCount);
            mPacketBinder.Add<System.Action<string, bool>>("StallMessage", evt.StallMessage, OnStallMessage);
            mPacketBinder.Add<System.Action<bool>>("StallChatRequest", evt.StallChatRequest, OnChatRequestExist);
            mPacketBinder.Add<System.Action>("StallClose", evt.StallClose, OnStallClose);
            mPacketBinder.Add<System.Action>("StallCloseWarning", evt.StallCloseWarning, OnCloseWarning);

            // LOAD_MAP_END hooks the player's pointer for the create flow; SPAWN_UNIT hooks each
            // stall's signboard for the viewing flow.
            mScene.AddListener(MapSceneEventName.LOAD_MAP_END, OnLoadMapEnd);
            mScene.AddListener(MapSceneEventName.SPAWN_UNIT, OnSpawnUnit);


            var MenuOpenStall = GetPanel<StallCreateMenuPanel>();
            MenuOpenStall.AddListener(StallCreateMenuPanel.EVENT_HIDE, OnHide);
            MenuOpenStall.AddListener(StallCreateMenuPanel.EVENT_CANCEL_CREATE_STALL, OnCancel);

            var TicketListPanel = GetPanel<StallTicketListPanel>();
            // The chosen ticket's index arrives in args[0] and opens the ticket panel for that
            // ticket.
            TicketListPanel.AddListener(StallTicketListPanel.EVENT_SELECT, (pevt, args) => GetPanel<StallTicketPanel>().Show((int)args[0]));

            var TicketMenuPanel = GetPanel<StallTicketPanel>();
            TicketMenuPanel.AddListener(StallTicketPanel.EVENT_USE, OnUseTicket);

            var AssignName = GetPanel<StallAssignNamePanel>();
            AssignName.AddListener(StallAssignNamePanel.EVENT_SETTING_COMPLETE, OnOpenStall);

            var ItemPanel = GetPanel<StallItemPanel>();
            ItemPanel.AddListener(StallItemPanel.EVENT_BUY, OnBuyItem);
            ItemPanel.AddListener(StallItemPanel.EVENT_SHOW_DETAIL, OnShowDetail);
            ItemPanel.AddListener(StallItemPanel.EVENT_HIDE_DETAIL, OnHideDetail);

            var ChatPanel = GetPanel<StallChatPanel>();
            ChatPanel.AddListener(StallChatPanel.EVENT_STALL_CHAT, OnChat);
            ChatPanel.AddListener(StallChatPanel.EVENT_CHAT_REQUEST, OnChatRequest);

            var OwnerPanel = GetPanel<StallOwnerPanel>();
            OwnerPanel.AddListener(StallOwnerPanel.EVENT_GET_REVENUE, OnGetRevenue);
            // args[0] carries the like state, and it is applied to the stall in mCurrentStall.
            OwnerPanel.AddListener(StallOwnerPanel.EVENT_STALL_LIKE, (pevt, args) => cPacket.StallLike(mCurrentStall, (bool)args[0]));

            var MenuPanel = GetPanel<StallMenuPanel>();
            // Hiding the menu forgets the viewed stall, so later buy or revenue events send
            // nothing.
            MenuPanel.AddListener(StallMenuPanel.EVENT_HIDE, (pevt, args) => mCurrentStall = 0);
            MenuPanel.AddListener(StallMenuPanel.EVENT_LEAVE_STALL, OnLeave);
            MenuPanel.AddListener(StallMenuPanel.EVENT_CLOSE_STALL, OnClose);
        }

        /// <summary>
        /// Only STALL units get the signboard listener; selecting the board leads to the
        /// int-argument OnSelectStall overload.
        /// </summary>
        private void OnSpawnUnit(int evt, object[] arguments)
        {
            var unit = (BaseUnit)arguments[0];
            if (unit.Type == UnitType.STALL)
            {
                ((DataModel.Stall.Stall)unit).GetSignBoard.AddListener(StallUnitSignBoard.EVENT_SELECT, OnSelectStall);
            }
        }

        /// <summary>
        /// Entry to the viewing flow: records the stall id and asks the server for its info, which
        /// comes back through OnStallInfo.
        /// </summary>
        private void OnSelectStall(int evt, object[] arguments)
        {
            int id = (int)arguments[0];
            mCurrentStall = id;
            cPacket.StallInfo(mCurrentStall);
        }

        /// <summary>
        /// Needs both a selected ticket slot and a selected stall, otherwise nothing is sent; the
        /// server answers through OnStallRequest.
        /// </summary>
        private void OnUseTicket(int evt, object[] arguments)
        {
            var slot = GetPanel<StallTicketListPanel>().CurrentSlot;
            if (slot == null) { return; }
            if (mSelectedStall == null) { return; }
            cPacket.StallRequest(mSelectedStall.Id, slot.InventoryIndex);
        }

        /// <summary>
        /// Server reply to StallOpen; flag picks which of two alerts is shown.
        /// </summary>
        private void OnStallOpen(bool flag)
        {
            if (flag)
            {
                AlertPanel.AlertShow(1, "สำเร็จ", "ตั้งร้านสำเร็จแล้ว !!", true, false);
            }
            else
            {
                AlertPanel.AlertShow(3, "ล้มเหลว", "ตั้งร้านไม่สำเร็จ ลองดูใหม่นะ", true, false);
            }
        }

        /// <summary>
        /// Closing the create menu shows the scene again and removes the highlight, but leaves
        /// mSelectedStall set.
        /// </summary>
        private void OnHide(int evt, object[] arguments)
        {
            GetPanel<DescriptionPanel>().Hide();
            mScene.Show();
            if (mSelectedStall != null)
                ((Game.OtherBundle.DataModel.Stall.Stall)mSelectedStall).Select(false);
        }

        /// <summary>
        /// Cancelling also asks the server to close the selected stall, then drops the selection
        /// whether or not one existed.
        /// </summary>
        private void OnCancel(int evt, object[] arguments)
        {
            if (mSelectedStall != null)
            {
                cPacket.StallClose(mSelectedStall.Id);
                ((Game.OtherBundle.DataModel.Stall.Stall)mSelectedStall).Select(false);
            }
            mSelectedStall = null;
        }


        /// <summary>
        /// Tells the server the player left only when a stall is being viewed, then resets the id
        /// and shows the scene.
        /// </summary>
        private void OnLeave(int evt, object[] arguments)
        {
            if (mCurrentStall != 0)
            {
                cPacket.StallLeave(mCurrentStall);
            }

            mCurrentStall = 0;
            mScene.Show();
        }

        /// <summary>
        /// Closing asks for confirmation first; pargs[1] in the callback carries the answer, and
        /// only true sends StallClose, resets mCurrentStall and hides the menu.
        /// </summary>
        private void OnClose(int evt, object[] arguments)
        {
            AlertPanel.AlertShow(2, "ยืนยันรายการ", "คุณต้องการปิดร้านใช่หรือไม่", (pevt, pargs) =>
            {
                AlertPanel.AlertHide();
                if ((bool)pargs[1])
                {
                    if (mCurrentStall != 0)
                    {
                        cPacket.StallClose(mCurrentStall);
                    }

                    mCurrentStall = 0;
                    GetPanel<StallMenuPanel>().Hide();
                }

            }, true, 3, false);
        }

        /// <summary>
        /// Each loaded map yields a new pointer for the player, and its stall selection feeds the
        /// ComponentEvent overload of OnSelectStall.
        /// </summary>
        private void OnLoadMapEnd(int evt, object[] arguments)
        {
            var mapWorld = (MapWorld)arguments[0];
            mPointer = mapWorld.GetPointer(mScene.GetPlayer());
            mPointer.AddListener(CombatPointerComponent.EVENT_SELECT_STALL, OnSelectStall);
        }

        /// <summary>
        /// Entry to the create flow, ignored while the create menu is already shown. The first unit
        /// in the event list becomes mSelectedStall and is highlighted; a stall that is already
        /// OPENED stops here, still selected, without the menu appearing.
        /// </summary>
        private void OnSelectStall(ComponentEvent evt)
        {
            var Ui = GetPanel<StallCreateMenuPanel>();
            var TicketListPanel = GetPanel<StallTicketListPanel>();
            if (Ui.IsShow())
            {
                return;
            }
            var list = (List<Game.GameBundle.DataModel.Unit.BaseUnit>)evt.Arguments[0];
            mSelectedStall = list[0];
            ((Game.OtherBundle.DataModel.Stall.Stall)mSelectedStall).Select(true);

            if (((Game.OtherBundle.DataModel.Stall.Stall)mSelectedStall).State == Game.OtherBundle.DataModel.Stall.StallState.OPENED)
            {
                return;
            }

            Game.GameBundle.DataModel.InventoryManager inventoryManager = mScene.GetInventoryManager();
            // Stall tickets are MATERIAL items whose SubType equals MaterialType.STALL.
            var items = inventoryManager.FindAll(item => item.Type == ItemType.MATERIAL && item.SubType == (int)MaterialType.STALL);



            TicketListPanel.Clear();
            // The list holds at least MAXIMUM_STALL_TICKET entries, padded with empty slots of
            // item id 0 and inventory index -i. For example, with 2 tickets and a maximum of 5,
            // slots 0 and 1 hold the tickets and slots 2 to 4 are empty with indices -2, -3 and
            // -4; with more tickets than the maximum, every ticket is still listed.
            for (int i = 0; i < items.Length || i < DataModel.Stall.StallDataType.MAXIMUM_STALL_TICKET; i++)
            {
                if (i < items.Length)
                {
                    TicketListPanel.AddTicket(
                        new StallTicketSlot(i, items[i].Item.Id, items[i].Index));
                }
                else
                {
                    TicketListPanel.AddTicket(
                        new StallTicketSlot(i, 0, -i));
                }
            }

            // The map scene stays hidden while the create menu is up; OnHide or OnStallClose shows
            // it again.
            GetPanel<AnnouncementPanel>().Hide();
            mScene.Hide();
            GetPanel<Game.GameBundle.UI.MainMenuPanel>().Show();
            GetPanel<DescriptionPanel>().ShowTop();
            Ui.InitMenu(false);
            Ui.Show();
        }

        /// <summary>
        /// Server reply to OnUseTicket. Failure deselects the ticket so another can be chosen;
        /// success builds slotCount empty assign slots numbered 0 to slotCount-1, re-initialises
        /// the create menu with true and hides the ticket list.
        /// </summary>
        private void OnStallRequest(bool success, int slotCount)
        {
            GetPanel<StallTicketPanel>().Hide();
            if (!success)
            {
                AlertPanel.AlertShow(2, "ตั้งร้านไม่สำเร็จ", "ร้านนี้ถูกตั้งโดยผู้เล่นอื่น\n หรือ\n ตั๋วนี้ถูกใช้ไปแล้ว", true, false);
                GetPanel<StallTicketListPanel>().Deselect();

            }
            else
            {
                var AssignPanel = GetPanel<StallAssignItemListPanel>();
                AssignPanel.Clear();
                for (int i = 0; i < slotCount; i++)
                {
                    AssignPanel.AddItemSlot(i, new StallAssignItemSlot(i));
                }
                AssignPanel.InitInventory();
                GetPanel<StallCreateMenuPanel>().InitMenu(true);
                GetPanel<StallTicketListPanel>().Hide();
            }
        }

        /// <summary>
        /// Every stall unit with the matching id gets the new appearance, since this loop has no
        /// break, unlike OnStallTitle. After the appearance is applied, Direction is assigned its
        /// own value so its setter runs again on the new appearance.
        /// </summary>
        private void OnStallSkin(int stallId, int viewId)
        {
            var stalls = cMap.GetMapWorld().GetUnitStore(UnitType.STALL);
            foreach (var data in stalls.Values)
            {
                if (data.Id == stallId)
                {
                    var stall = (Game.OtherBundle.DataModel.Stall.Stall)data;
                    stall.SetAppearance(viewId, () =>
                    {
                        stall.Direction = stall.Direction;
                    });
                    stall.Select(false);
                }
            }
        }

        /// <summary>
        /// Sends the title and description from the name panel, with the items packed by the assign
        /// list panel, for mSelectedStall, which must still be set here; the result comes back
        /// through OnStallOpen.
        /// </summary>
        private void OnOpenStall(int evt, object[] arguments)
        {
            var title = (string)arguments[0];
            var description = (string)arguments[1];

            PacketStall stallPacket = new PacketStall();
            stallPacket.Id = mSelectedStall.Id;
            stallPacket.Title = title;
            stallPacket.Description = description;
            stallPacket.Slots = GetPanel<StallAssignItemListPanel>().ItemPacket();

            cPacket.StallOpen(stallPacket);

            GetPanel<StallCreateMenuPanel>().OnHidePanel();
            mSelectedStall = null;
        }

        /// <summary>
        /// Only the first stall unit with the matching id gets the new title.
        /// </summary>
        private void OnStallTitle(int stallId, string title)
        {
            var stalls = cMap.GetMapWorld().GetUnitStore(UnitType.STALL);
            foreach (var data in stalls.Values)
            {
                if (data.Id == stallId)
                {
                    ((Game.OtherBundle.DataModel.Stall.Stall)data).SetTitle(title);
                    break;
                }
            }
        }

        /// <summary>
        /// Reply to StallInfo: hides the scene, shows the stall menu and sets the owner details and
        /// item slot count; the items themselves arrive in later StallItem packets.
        /// </summary>
        private void OnStallInfo(StallData info)
        {
            GetPanel<AnnouncementPanel>().Hide();
            mScene.Hide();
            GetPanel<StallMenuPanel>().Show();
            GetPanel<StallOwnerPanel>().SetupDetail(info);
            GetPanel<StallItemPanel>().SetSlot(info.MaximumItem);
        }

        /// <summary>
        /// Item, revenue, viewer and like packets are dropped while their panel is hidden.
        /// </summary>
        private void OnStallItem(StallItem item)
        {
            var ui = GetPanel<StallItemPanel>();
            if (ui.IsShow())
            {
                ui.SetItem(item);
            }
        }

        /// <summary>
        /// args[0] is the item's index in the stall; a trade is requested only while a stall is
        /// being viewed.
        /// </summary>
        private void OnBuyItem(int evt, object[] arguments)
        {
            var index = (int)arguments[0];
            if (mCurrentStall > 0)
            {
                cPacket.StallTrade(mCurrentStall, index);
            }
        }

        private void OnGetRevenue(int evt, object[] arguments)
        {
            if (mCurrentStall > 0)
            {
                cPacket.StallRevenue(mCurrentStall);
            }
        }

        private void OnStallRevenue(int revenue)
        {
            var ui = GetPanel<StallOwnerPanel>();
            if (ui.IsShow())
            {
                ui.Revenue = revenue;
            }
        }

        private void OnViewer(StallPlayerView view)
        {
            var ui = GetPanel<StallViewerPanel>();
            if (ui.IsShow())
            {
                ui.AddViewer(view);
            }
        }

        private void OnViewerCount(int count)
        {
            var ui = GetPanel<StallOwnerPanel>();
            if (ui.IsShow())
            {
                ui.TotalView = count;
            }
        }

        private void OnViewerLeave(int id)
        {
            var ui = GetPanel<StallViewerPanel>();
            if (ui.IsShow())
            {
                ui.RemoveViewer(id);
            }
        }

        private void OnLikeCount(int count)
        {
            var ui = GetPanel<StallOwnerPanel>();
            if (ui.IsShow())
            {
                ui.TotalRating = count;
            }
        }

        /// <summary>
        /// Sends the typed message for the stall held in mCurrentStall.
        /// </summary>
        private void OnChat(int evt, object[] arguments)
        {
            var message = (string)arguments[0];
            cPacket.StallChat(mCurrentStall, message);
        }

        private void OnStallMessage(string message, bool isTop)
        {
            GetPanel<StallChatPanel>().ChatMessage(message, isTop);
        }

        /// <summary>
        /// Asks for the current stall's chat history; the reply, OnChatRequestExist, only says
        /// whether history exists.
        /// </summary>
        private void OnChatRequest(int evt, object[] arguments)
        {
            cPacket.StallChatRequest(mCurrentStall);
        }

        private void OnChatRequestExist(bool exist)
        {
            GetPanel<StallChatPanel>().HistoryExist = exist;
        }

        /// <summary>
        /// Close pushed by the server: the same reset as a confirmed OnClose, and the scene is
        /// shown again.
        /// </summary>
        private void OnStallClose()
        {
            GetPanel<StallMenuPanel>().Hide();
            mCurrentStall = 0;
            mScene.Show();
        }

        private void OnCloseWarning()
        {
            AlertPanel.AlertShow(2, "คำเตือน", "กระเป๋าของคุณเต็ม\n ไอเทมในร้านค้าของคุณบางส่วนจะถูกฝากไว้ที่ NPC เจ้าหน้าที่ตลาด", true, false);
        }
        /// <summary>
        /// args[0] is the item index; the description panel gets it together with the viewed
        /// stall's id.
        /// </summary>
        private void OnShowDetail(int evt, object[] arguments)
        {
            var index = (int)arguments[0];
            GetPanel<DescriptionPanel>().ShowStallDetail(mCurrentStall, index);
        }

        private void OnHideDetail(int evt, object[] arguments)
        {
            GetPanel<DescriptionPanel>().HideDescription();
        }

        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
