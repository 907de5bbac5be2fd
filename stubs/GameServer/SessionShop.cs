// Stand-in backend: an NPC's shop of one connection (its goods, buying for gold or crystal, selling back for gold).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Network;
using Game.OtherBundle.DataModel;

namespace GameServer
{
    /// <summary>
    /// One of a shop's goods: the map JSON's npc "shop" [{itemId, stackable, gold, crystal, sell}], which only the server
    /// reads. The price is in crystal when "crystal" is set, else in gold; "sell" is the gold the shop pays for one
    /// (0: it does not buy it back). The item's type is the one the server gives it (casual_db "itemTypes", else USABLE).
    /// </summary>
    public class ShopGood
    {
        public int ItemId, Gold, Crystal, Sell;
        public bool Stackable;

        public static List<ShopGood> Load(JsonElement shop)
        {
            return JsonSerializer.Deserialize<List<ShopGood>>(shop.GetRawText(), new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true });
        }
    }

    public partial class Session
    {
        /// <summary>The goods of the shop the player has open, or null.</summary>
        List<ShopGood> mShop;

        /// <summary>The shop commands; false when the command is not one of them.</summary>
        bool OnShopCommand(int command, byte[] body)
        {
            if (command == Commands.Game("SHOP_BUY")) OnShopBuy(body[0], BitConverter.ToInt16(body, 1), BitConverter.ToInt16(body, 3));
            else if (command == Commands.Game("SHOP_SELL_OPEN")) OnShopSellOpen(BitConverter.ToInt32(body, 0));
            else if (command == Commands.Game("SHOP_SELL")) OnShopSell(BitConverter.ToInt16(body, 0), BitConverter.ToInt16(body, 2));
            else if (command == Commands.Game("SHOP_DETAIL")) OnShopDetail(BitConverter.ToInt32(body, 0), BitConverter.ToInt16(body, 4));
            else if (command == Commands.Game("SHOP_CLOSE")) mShop = null;
            else return false;
            return true;
        }

        /// <summary>The NPC menu's "[shop]": SHOP_PRE_LOAD, one SHOP_ITEM_LOAD a good (item id, byte type, bool stackable, gold, crystal), SHOP_END_LOAD.</summary>
        partial void OpenShop(WorldUnit npc)
        {
            mShop = npc.Shop;
            PacketWriter p = new PacketWriter().Command(ServerPacket.SHOP_PRE_LOAD);
            foreach (ShopGood good in mShop)
                p.Command(ServerPacket.SHOP_ITEM_LOAD).Int32(good.ItemId).Byte(TypeOf(good.ItemId)[0]).Bool(good.Stackable).Int32(good.Gold).Int32(good.Crystal);
            Send(p.Command(ServerPacket.SHOP_END_LOAD));
        }

        ShopGood Good(int index)
        {
            return mShop != null && index >= 0 && index < mShop.Count ? mShop[index] : null;
        }

        /// <summary>The open shop's good of that item that the shop buys back, or null.</summary>
        ShopGood Buyback(int itemId)
        {
            return mShop?.FirstOrDefault(g => g.ItemId == itemId && g.Sell > 0);
        }

        /// <summary>The gold and crystal the character has now (PLAYER_STATUS_INT).</summary>
        PacketWriter WriteMoney(PacketWriter p)
        {
            return WriteGold(p, mCharacter).Command(ServerPacket.PLAYER_STATUS_INT).Int16((int)StatusID.CRYSTAL).Int32(mAccount.Crystal);
        }

        /// <summary>SHOP_BUY (byte MoneyType, Int16 index of the goods, Int16 amount): paid, the items go into the bag; too little money buys nothing.</summary>
        void OnShopBuy(int money, int index, int amount)
        {
            ShopGood good = Good(index);
            if (good == null) return;
            bool crystal = money == (int)MoneyType.CRYSTAL;
            int cost = (crystal ? good.Crystal : good.Gold) * amount;
            PacketWriter p = new PacketWriter();
            lock (mServer.Store)
            {
                if (cost <= 0 || cost > (crystal ? mAccount.Crystal : mCharacter.Gold)) return;
                if (crystal) mAccount.Crystal -= cost;
                else mCharacter.Gold -= cost;
                GiveItem(p, good.ItemId, amount);
            }
            QuestCollect(p, good.ItemId);
            Send(WriteMoney(p));
        }

        /// <summary>SHOP_SELL_OPEN (Int32 item id) → SHOP_SELL_OPEN (bool the shop buys it, Int32 price, bool stackable).</summary>
        void OnShopSellOpen(int itemId)
        {
            ShopGood good = Buyback(itemId);
            Send(new PacketWriter().Command(ServerPacket.SHOP_SELL_OPEN).Bool(good != null).Int32(good?.Sell ?? 0).Bool(good?.Stackable ?? false));
        }

        /// <summary>SHOP_SELL (Int16 bag index, Int16 amount): the items leave the bag for their price in gold.</summary>
        void OnShopSell(int index, int amount)
        {
            PacketWriter p = new PacketWriter();
            lock (mServer.Store)
            {
                Item item = InventoryItem((int)InventoryType.MAIN, index);
                ShopGood good = item == null ? null : Buyback(item.ItemId);
                if (good == null || amount <= 0 || !TakeItem(p, item.ItemId, amount)) return;
                mCharacter.Gold += good.Sell * amount;
            }
            Send(WriteMoney(p));
        }

        /// <summary>SHOP_DETAIL (Int32 detail id, Int16 index of the goods) → ITEM_DETAIL of that good.</summary>
        void OnShopDetail(int detailId, int index)
        {
            ShopGood good = Good(index);
            SendItemDetail(detailId, good == null ? null : new Item { ItemId = good.ItemId, Type = TypeOf(good.ItemId)[0] });
        }
    }
}
