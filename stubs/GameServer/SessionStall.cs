// Stand-in backend: street stalls on the map's stall spots (a ticket claims one, its owner stocks and opens it, others view, buy, like and chat).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Network;

namespace GameServer
{
    /// <summary>An item on sale at a stall: the item (its type and the amount sold together), the price of the lot, its buyer once sold.</summary>
    public class StallGoods
    {
        public Item Item;
        public int Price;
        public string Buyer;
    }

    /// <summary>A stall spot of a map (the map JSON's "stalls" [{id,x,y}], which only the server reads) and the stall on it.</summary>
    public class StallSpot
    {
        /// <summary>The item slots of a stall; the sign's look (db/stall_db.json) of an open stall; the chat lines sent at a time.</summary>
        public const int Slots = 4, Skin = 1, ChatPage = 10;

        static readonly Dictionary<World, List<StallSpot>> sSpots = new Dictionary<World, List<StallSpot>>();

        public int Id, X, Y;
        /// <summary>The character who used a ticket on the spot (null: free); the stall is open once stocked and named.</summary>
        public Character Owner;
        public bool Open;
        public int Ticket;
        public string Title = "", Detail = "";
        public List<StallGoods> Goods = new List<StallGoods>();
        public int Revenue;
        public HashSet<int> Likes = new HashSet<int>();
        /// <summary>The visits of other players since the stall opened; the lines said at it ("name : text"), oldest first.</summary>
        public int Views;
        public List<string> Chat = new List<string>();
        /// <summary>The players whose stall menu shows this stall (they get its changes).</summary>
        public HashSet<Session> Viewers = new HashSet<Session>();

        public static void Load(World world, JsonElement map)
        {
            JsonElement list;
            List<StallSpot> spots = sSpots[world] = new List<StallSpot>();
            if (map.TryGetProperty("stalls", out list))
                foreach (JsonElement s in list.EnumerateArray())
                    spots.Add(new StallSpot { Id = s.GetProperty("id").GetInt32(), X = s.GetProperty("x").GetInt32(), Y = s.GetProperty("y").GetInt32() });
        }

        public static List<StallSpot> Of(World world) { return sSpots[world]; }
    }

    public partial class Session
    {
        /// <summary>The lines of the viewed stall's chat before this one have not been sent to this player.</summary>
        int mStallChatTop;

        /// <summary>
        /// The stall commands; false when the command is not one of them. The world entry (SPAWN_PLAYER_END) gets the
        /// map's stall spots here and the rest from the world entry.
        /// </summary>
        bool OnStallCommand(int command, byte[] body)
        {
            if (command == Commands.Game("SPAWN_PLAYER_END")) { SendStalls(); return false; }
            if (command == Commands.Game("STALL_REQUEST")) OnStallRequest(StallOf(body, 0), BitConverter.ToInt16(body, 4));
            else if (command == Commands.Game("STALL_OPEN")) OnStallOpen(StallOf(body, 2), body);
            else if (command == Commands.Game("STALL_INFO")) OnStallInfo(StallOf(body, 0));
            else if (command == Commands.Game("STALL_TRADE")) OnStallTrade(StallOf(body, 0), BitConverter.ToInt16(body, 4));
            else if (command == Commands.Game("STALL_LIKE")) OnStallLike(StallOf(body, 0), body[4] != 0);
            else if (command == Commands.Game("STALL_CHAT")) OnStallChat(StallOf(body, 2), Encoding.UTF8.GetString(body, 8, BitConverter.ToInt16(body, 6)));
            else if (command == Commands.Game("STALL_REVENUE")) OnStallRevenue(StallOf(body, 0));
            else if (command == Commands.Game("STALL_LEAVE")) OnStallLeave(StallOf(body, 0));
            else if (command == Commands.Game("STALL_CHAT_REQUEST"))
            {
                StallSpot stall = StallOf(body, 0);
                lock (mServer.Store) if (stall != null && stall.Viewers.Contains(this)) Send(WriteChatPage(new PacketWriter(), stall));
            }
            else if (command == Commands.Game("STALL_ITEM_DETAIL"))
            {
                StallSpot stall = StallOf(body, 4);
                lock (mServer.Store) SendItemDetail(BitConverter.ToInt32(body, 0), stall != null && body[8] < stall.Goods.Count ? stall.Goods[body[8]].Item : null);
            }
            else if (command == Commands.Game("STALL_CLOSE")) OnStallClose(StallOf(body, 0));
            else return false;
            return true;
        }

        /// <summary>The stall spot of this map whose id the body holds at the offset, or null.</summary>
        StallSpot StallOf(byte[] body, int at)
        {
            int id = BitConverter.ToInt32(body, at);
            return StallSpot.Of(Here).FirstOrDefault(s => s.Id == id);
        }

        /// <summary>The map's stall spots: SPAWN_UNIT STALL (Int32 sign look, 0 while not open; s16 title).</summary>
        void SendStalls()
        {
            PacketWriter p = new PacketWriter();
            lock (mServer.Store)
                foreach (StallSpot s in StallSpot.Of(Here))
                    BeginSpawnUnit(p, UnitType.STALL, s.Id, s.X, s.Y, 0).Int32(s.Open ? StallSpot.Skin : 0).String16(s.Title).EndLength();
            if (p.Length > 0) Send(p);
        }

        /// <summary>The players on this map, this one included.</summary>
        List<Session> OnThisMap()
        {
            return mServer.InWorld(Channel, null).Where(s => s.Here == Here).ToList();
        }

        /// <summary>STALL_ITEM: len, Int16 index, Int32 item id, Int16 amount, Int32 price, s16 buyer, bool still on sale.</summary>
        static PacketWriter WriteStallItem(PacketWriter p, StallSpot stall, int index)
        {
            StallGoods g = stall.Goods[index];
            return p.Command(ServerPacket.STALL_ITEM).BeginLength().Int16(index).Int32(g.Item.ItemId).Int16(g.Item.Amount).Int32(g.Price)
                .String16(g.Buyer).Bool(g.Buyer == null).EndLength();
        }

        /// <summary>A ticket (a MATERIAL of sub type STALL at the inventory index) on a free spot claims it: STALL_REQUEST (bool, Int16 slots).</summary>
        void OnStallRequest(StallSpot stall, int index)
        {
            bool ok;
            lock (mServer.Store)
            {
                Item ticket = InventoryItem(0, index);
                ok = stall != null && stall.Owner == null && ticket != null && ticket.Type == (int)ItemType.MATERIAL && ticket.SubType == (int)MaterialType.STALL;
                if (ok)
                {
                    stall.Owner = mCharacter;
                    stall.Ticket = ticket.ItemId;
                }
            }
            Send(new PacketWriter().Command(ServerPacket.STALL_REQUEST).Bool(ok).Int16(StallSpot.Slots));
        }

        /// <summary>
        /// STALL_OPEN (Int16 size, Int32 id, s16 title, s16 description, Int16 n, n × {Int16 inventory index, Int16 amount, Int32
        /// price}) on the spot the player claimed: the goods and the ticket leave the bag, STALL_OPEN (bool); on success everyone on
        /// the map gets the stall's sign (STALL_SKIN: Int32 id, Int32 look) and title (STALL_TITLE: len, Int32 id, s16).
        /// </summary>
        void OnStallOpen(StallSpot stall, byte[] body)
        {
            int at = 6;
            Func<string> text = () => { string t = Encoding.UTF8.GetString(body, at + 2, BitConverter.ToInt16(body, at)); at += 2 + BitConverter.ToInt16(body, at); return t; };
            string title = text(), detail = text();
            PacketWriter p = new PacketWriter();
            bool ok;
            lock (mServer.Store)
            {
                ok = stall != null && stall.Owner == mCharacter && !stall.Open && TakeItem(p, stall.Ticket, 1);
                for (int i = 0, n = BitConverter.ToInt16(body, at); ok && i < n; i++)
                {
                    Item item = InventoryItem(0, BitConverter.ToInt16(body, at + 2 + 8 * i));
                    int amount = BitConverter.ToInt16(body, at + 4 + 8 * i);
                    if (item != null && amount > 0 && TakeItem(p, item.ItemId, amount))
                        stall.Goods.Add(new StallGoods { Item = new Item { ItemId = item.ItemId, Type = item.Type, SubType = item.SubType, Amount = amount }, Price = BitConverter.ToInt32(body, at + 6 + 8 * i) });
                }
                if (ok)
                {
                    stall.Open = true;
                    stall.Title = title;
                    stall.Detail = detail;
                }
            }
            Send(p.Command(ServerPacket.STALL_OPEN).Bool(ok));
            if (!ok) return;
            byte[] sign = new PacketWriter().Command(ServerPacket.STALL_SKIN).Int32(stall.Id).Int32(StallSpot.Skin)
                .Command(ServerPacket.STALL_TITLE).BeginLength().Int32(stall.Id).String16(title).EndLength().ToArray();
            foreach (Session s in OnThisMap()) s.Send(sign);
        }

        /// <summary>
        /// STALL_INFO of an open stall (len, Int32 id, s16 title, s16 description, Int32 owner id, s16 owner name, byte gender, byte
        /// job, looks, equipment, byte slots), its goods (STALL_ITEM), its likes (STALL_LIKE_COUNT), its visits (STALL_VIEWER_COUNT),
        /// the other visitors (STALL_VIEWER), the last lines of its chat and to its owner the revenue (STALL_REVENUE); the player
        /// views the stall from now on, a visitor shows in the viewers' lists and counts as a visit.
        /// </summary>
        void OnStallInfo(StallSpot stall)
        {
            PacketWriter p = new PacketWriter();
            lock (mServer.Store)
            {
                if (stall == null || !stall.Open) return;
                Character o = stall.Owner;
                p.Command(ServerPacket.STALL_INFO).BeginLength().Int32(stall.Id).String16(stall.Title).String16(stall.Detail)
                    .Int32(o.Id).String16(o.Name).Byte(o.Gender).Byte(o.Job).Bytes(o.Appearance);
                foreach (int value in o.Equipment) p.Int32(value);
                p.Byte(StallSpot.Slots).EndLength();
                for (int i = 0; i < stall.Goods.Count; i++) WriteStallItem(p, stall, i);
                if (o != mCharacter && !stall.Viewers.Contains(this))
                    ToViewers(stall, WriteViewer(new PacketWriter(), mCharacter).Command(ServerPacket.STALL_VIEWER_COUNT).Int32(++stall.Views));
                p.Command(ServerPacket.STALL_LIKE_COUNT).Int32(stall.Likes.Count).Command(ServerPacket.STALL_VIEWER_COUNT).Int32(stall.Views);
                if (o == mCharacter) p.Command(ServerPacket.STALL_REVENUE).Int32(stall.Revenue);
                foreach (Session v in stall.Viewers) if (v != this && v.mCharacter != o) WriteViewer(p, v.mCharacter);
                mStallChatTop = stall.Chat.Count;
                WriteChatPage(p, stall);
                stall.Viewers.Add(this);
            }
            Send(p);
        }

        /// <summary>STALL_VIEWER: len, Int32 id, s16 name, byte gender, looks, equipment.</summary>
        static PacketWriter WriteViewer(PacketWriter p, Character c)
        {
            p.Command(ServerPacket.STALL_VIEWER).BeginLength().Int32(c.Id).String16(c.Name).Byte(c.Gender).Bytes(c.Appearance);
            foreach (int value in c.Equipment) p.Int32(value);
            return p.EndLength();
        }

        /// <summary>
        /// The page of older chat lines not yet sent to the player (STALL_CHAT with the older-line flag, newest first as each goes on
        /// top) and whether older ones are left (STALL_CHAT_REQUEST: bool).
        /// </summary>
        PacketWriter WriteChatPage(PacketWriter p, StallSpot stall)
        {
            for (int end = Math.Max(0, mStallChatTop - StallSpot.ChatPage); mStallChatTop > end; )
                p.Command(ServerPacket.STALL_CHAT).BeginLength().String16(stall.Chat[--mStallChatTop]).Bool(true).EndLength();
            return p.Command(ServerPacket.STALL_CHAT_REQUEST).Bool(mStallChatTop > 0);
        }

        /// <summary>The player stops viewing the stall; a visitor leaves the others' lists (STALL_VIEWER_LEAVE: Int32 id).</summary>
        void OnStallLeave(StallSpot stall)
        {
            lock (mServer.Store)
                if (stall != null && stall.Viewers.Remove(this) && stall.Owner != mCharacter)
                    ToViewers(stall, new PacketWriter().Command(ServerPacket.STALL_VIEWER_LEAVE).Int32(mCharacter.Id));
        }

        /// <summary>The packets to the stall's viewers.</summary>
        void ToViewers(StallSpot stall, PacketWriter p)
        {
            Session[] viewers;
            lock (mServer.Store) viewers = stall.Viewers.ToArray();
            byte[] bytes = p.ToArray();
            foreach (Session s in viewers) s.Send(bytes);
        }

        /// <summary>
        /// A buy of the goods at the index: the buyer (not the owner, with the gold for it) pays the price and gets the items, the
        /// stall's revenue grows; the viewers see the goods sold (STALL_ITEM), the owner the revenue (STALL_REVENUE).
        /// </summary>
        void OnStallTrade(StallSpot stall, int index)
        {
            PacketWriter p = new PacketWriter(), revenue = new PacketWriter().Command(ServerPacket.STALL_REVENUE);
            Session owner;
            lock (mServer.Store)
            {
                if (stall == null || !stall.Open || index >= stall.Goods.Count || stall.Owner == mCharacter) return;
                StallGoods g = stall.Goods[index];
                if (g.Buyer != null || mCharacter.Gold < g.Price) return;
                mCharacter.Gold -= g.Price;
                stall.Revenue += g.Price;
                g.Buyer = mCharacter.Name;
                GiveItem(p, g.Item.ItemId, g.Item.Amount);
                WriteGold(p, mCharacter);
                revenue.Int32(stall.Revenue);
                owner = InWorldSession(stall.Owner.Id);
            }
            Send(p);
            ToViewers(stall, WriteStallItem(new PacketWriter(), stall, index));
            owner?.Send(revenue);
        }

        /// <summary>A like (or its undoing) of an open stall: the viewers get the count (STALL_LIKE_COUNT).</summary>
        void OnStallLike(StallSpot stall, bool like)
        {
            int count;
            lock (mServer.Store)
            {
                if (stall == null || !stall.Open) return;
                if (like) stall.Likes.Add(mCharacter.Id);
                else stall.Likes.Remove(mCharacter.Id);
                count = stall.Likes.Count;
            }
            ToViewers(stall, new PacketWriter().Command(ServerPacket.STALL_LIKE_COUNT).Int32(count));
        }

        /// <summary>A line said at an open stall is kept and goes to its viewers as "name : text" (STALL_CHAT: len, s16, bool older line).</summary>
        void OnStallChat(StallSpot stall, string text)
        {
            string line = mCharacter.Name + " : " + text;
            lock (mServer.Store)
            {
                if (stall == null || !stall.Open) return;
                stall.Chat.Add(line);
            }
            ToViewers(stall, new PacketWriter().Command(ServerPacket.STALL_CHAT).BeginLength().String16(line).Bool(false).EndLength());
        }

        /// <summary>The owner collects the revenue: the gold (PLAYER_STATUS_INT), the revenue left (STALL_REVENUE 0).</summary>
        void OnStallRevenue(StallSpot stall)
        {
            lock (mServer.Store)
            {
                if (stall == null || stall.Owner != mCharacter) return;
                mCharacter.Gold += stall.Revenue;
                stall.Revenue = 0;
            }
            Send(WriteGold(new PacketWriter(), mCharacter).Command(ServerPacket.STALL_REVENUE).Int32(0));
        }

        /// <summary>
        /// The owner gives the spot up (a claimed spot on cancel, an open stall on close). An open stall's unsold goods and revenue
        /// go back to the owner, its viewers' menus close (STALL_CLOSE) and everyone on the map sees the bare spot (STALL_SKIN 0).
        /// </summary>
        void OnStallClose(StallSpot stall)
        {
            PacketWriter p = new PacketWriter();
            bool open;
            lock (mServer.Store)
            {
                if (stall == null || stall.Owner != mCharacter) return;
                open = stall.Open;
                foreach (StallGoods g in stall.Goods.Where(g => g.Buyer == null)) GiveItem(p, g.Item.ItemId, g.Item.Amount);
                mCharacter.Gold += stall.Revenue;
                if (open) WriteGold(p, mCharacter);
                ToViewers(stall, new PacketWriter().Command(ServerPacket.STALL_CLOSE));
                stall.Owner = null;
                stall.Open = false;
                stall.Title = stall.Detail = "";
                stall.Goods.Clear();
                stall.Revenue = stall.Views = 0;
                stall.Likes.Clear();
                stall.Chat.Clear();
                stall.Viewers.Clear();
            }
            if (p.Length > 0) Send(p);
            if (!open) return;
            byte[] bare = new PacketWriter().Command(ServerPacket.STALL_SKIN).Int32(stall.Id).Int32(0).ToArray();
            foreach (Session s in OnThisMap()) s.Send(bare);
        }
    }
}
