// Stand-in backend: a trade between two players in the world (request, offers, confirmations, the deal).
using System;
using System.Linq;
using Game.GameBundle.DataModel;
using Game.GameBundle.Network;

namespace GameServer
{
    public partial class Session
    {
        /// <summary>The character id of the player this one asked to trade or trades with, or 0.</summary>
        int mTradeWith;
        /// <summary>Whether a trade is accepted and not over (a request that was never answered does not count).</summary>
        bool mTrading;

        /// <summary>This side's offer: per trade slot {inventory index, amount} or null, the gold, confirmed, deal sent.</summary>
        int[][] mTradeSlots = new int[5][];
        int mTradeGold;
        bool mTradeConfirm, mTradeDeal;

        /// <summary>The trade commands; false when the command is not one of them.</summary>
        bool OnTradeCommand(int command, byte[] body)
        {
            if (command == Commands.Game("TRADE_REQUEST")) OnTradeRequest(BitConverter.ToInt32(body, 0));
            else if (command == Commands.Game("TRADE_ACCEPT")) OnTradeAccept(BitConverter.ToInt32(body, 0));
            else if (command == Commands.Game("TRADE_END")) OnTradeEnd();
            else if (command == Commands.Game("TRADE_UPDATE_SLOT")) OnTradeSlot(BitConverter.ToInt16(body, 0), BitConverter.ToInt16(body, 2), BitConverter.ToInt16(body, 4));
            else if (command == Commands.Game("TRADE_UPDATE_GOLD")) OnTradeGold(BitConverter.ToInt32(body, 0));
            else if (command == Commands.Game("TRADE_CONFIRM")) OnTradeConfirm(body[0] != 0);
            else if (command == Commands.Game("TRADE_DEAL")) OnTradeDeal();
            else if (command == Commands.Game("TRADE_ITEM_DETAIL")) OnTradeItemDetail(BitConverter.ToInt32(body, 0), body[4] != 0, body[5]);
            else return false;
            return true;
        }

        /// <summary>The player this one trades with (both accepted), or null.</summary>
        Session Trader
        {
            get
            {
                Session other = mTrading ? InWorldSession(mTradeWith) : null;
                return other != null && other.mTrading && other.mTradeWith == mCharacter.Id ? other : null;
            }
        }

        /// <summary>TRADE_REQUEST (len, s16 name, Int32 id) to the player asked, in the world.</summary>
        void OnTradeRequest(int playerId)
        {
            Session target = InWorldSession(playerId);
            if (target == null || target.mTrading || mTrading) return;
            mTradeWith = playerId;
            target.Send(new PacketWriter().Command(ServerPacket.TRADE_REQUEST).BeginLength().String16(mCharacter.Name).Int32(mCharacter.Id).EndLength());
        }

        /// <summary>The request of that player accepted: both start with empty offers; TRADE_ACCEPT (len, s16 the other's name) to both.</summary>
        void OnTradeAccept(int id)
        {
            Session requester = InWorldSession(id);
            if (requester == null || requester.mTradeWith != mCharacter.Id || requester.mTrading || mTrading) return;
            lock (mServer.Store)
                foreach (Session s in new[] { this, requester })
                {
                    s.mTradeSlots = new int[5][];
                    s.mTradeGold = 0;
                    s.mTradeConfirm = s.mTradeDeal = false;
                    s.mTrading = true;
                }
            mTradeWith = id;
            requester.Send(new PacketWriter().Command(ServerPacket.TRADE_ACCEPT).BeginLength().String16(mCharacter.Name).EndLength());
            Send(new PacketWriter().Command(ServerPacket.TRADE_ACCEPT).BeginLength().String16(requester.Character.Name).EndLength());
        }

        /// <summary>The trade called off: the other side gets TRADE_END (bool show the alert).</summary>
        void OnTradeEnd()
        {
            Session other = Trader;
            mTradeWith = 0;
            mTrading = false;
            if (other == null) return;
            other.mTradeWith = 0;
            other.mTrading = false;
            other.Send(new PacketWriter().Command(ServerPacket.TRADE_END).Bool(true));
        }

        /// <summary>A trade slot set to an amount of an inventory slot (amount 0: emptied): the other sees TRADE_UPDATE_SLOT (item id, amount, slot).</summary>
        void OnTradeSlot(int slot, int index, int amount)
        {
            Session other = Trader;
            if (other == null) return;
            Item item;
            lock (mServer.Store)
            {
                item = amount == 0 ? null : InventoryItem((int)InventoryType.MAIN, index);
                mTradeSlots[slot] = item == null ? null : new[] { index, amount };
            }
            other.Send(new PacketWriter().Command(ServerPacket.TRADE_UPDATE_SLOT).Int32(item == null ? 0 : item.ItemId).Int16(item == null ? 0 : amount).Int16(slot));
        }

        /// <summary>The gold offered: the other sees TRADE_UPDATE_GOLD.</summary>
        void OnTradeGold(int gold)
        {
            Session other = Trader;
            if (other == null) return;
            lock (mServer.Store) mTradeGold = gold;
            other.Send(new PacketWriter().Command(ServerPacket.TRADE_UPDATE_GOLD).Int32(gold));
        }

        /// <summary>This side's confirmation: the other sees TRADE_CONFIRM (not itself, on).</summary>
        void OnTradeConfirm(bool on)
        {
            Session other = Trader;
            if (other == null) return;
            lock (mServer.Store) mTradeConfirm = on;
            other.Send(new PacketWriter().Command(ServerPacket.TRADE_CONFIRM).Bool(false).Bool(on));
        }

        /// <summary>
        /// The deal, once both sides have confirmed and both have sent it: each offer leaves its owner's bag and gold for
        /// the other's (INVENTORY_* and PLAYER_STATUS_INT GOLD to each), and TRADE_END without the alert closes both; an
        /// offer its owner no longer holds moves nothing and ends the trade the same way.
        /// </summary>
        void OnTradeDeal()
        {
            PacketWriter mine = new PacketWriter(), theirs = new PacketWriter();
            Session other;
            lock (mServer.Store)
            {
                other = Trader;
                if (other == null || !mTradeConfirm || !other.mTradeConfirm) return;
                mTradeDeal = true;
                if (!other.mTradeDeal) return;
                if (HoldsOffer() && other.HoldsOffer())
                {
                    TradeTo(other, mine, theirs);
                    other.TradeTo(this, theirs, mine);
                }
                mTradeWith = other.mTradeWith = 0;
                mTrading = other.mTrading = false;
            }
            Send(WriteGold(mine, mCharacter).Command(ServerPacket.TRADE_END).Bool(false));
            other.Send(WriteGold(theirs, other.mCharacter).Command(ServerPacket.TRADE_END).Bool(false));
        }

        bool HoldsOffer()
        {
            return mTradeGold <= mCharacter.Gold && mTradeSlots.All(s => s == null || InventoryItem((int)InventoryType.MAIN, s[0])?.Amount >= s[1]);
        }

        /// <summary>This side's offer to the other: the items (this bag's packets to mine, the other's to theirs) and the gold.</summary>
        void TradeTo(Session to, PacketWriter mine, PacketWriter theirs)
        {
            foreach (int[] s in mTradeSlots.Where(s => s != null).Select(s => new[] { InventoryItem((int)InventoryType.MAIN, s[0]).ItemId, s[1] }).ToList())
            {
                TakeItem(mine, s[0], s[1]);
                to.GiveItem(theirs, s[0], s[1]);
            }
            mCharacter.Gold -= mTradeGold;
            to.mCharacter.Gold += mTradeGold;
        }

        /// <summary>TRADE_ITEM_DETAIL (detail id, own side, trade slot) → ITEM_DETAIL of the item in that slot.</summary>
        void OnTradeItemDetail(int detailId, bool own, int slot)
        {
            Item item;
            lock (mServer.Store)
            {
                Session side = own ? this : Trader;
                int[] offer = side == null ? null : side.mTradeSlots[slot];
                item = offer == null ? null : side.InventoryItem((int)InventoryType.MAIN, offer[0]);
            }
            SendItemDetail(detailId, item);
        }
    }
}
