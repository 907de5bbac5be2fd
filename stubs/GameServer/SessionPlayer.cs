// Stand-in backend: the player's own commands in the world (item detail and delete, status detail, emotions, dash).
using System;
using System.Collections.Generic;
using System.Linq;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.Network;

namespace GameServer
{
    public partial class Session
    {
        /// <summary>The dash cooldown handed out after each dash, in milliseconds.</summary>
        public const int DashCooldownMs = 3000;

        const int ChatWhisper = (int)Game.GameBundle.DataModel.Chat.ChatType.WHISPER;

        /// <summary>The inventory, status detail, emotion and dash commands; false when the command is not one of them.</summary>
        bool OnPlayerCommand(int command, byte[] body)
        {
            if (command == Commands.Game("INVENTORY_DETAIL")) SendInventoryDetail(BitConverter.ToInt32(body, 0), body[4], BitConverter.ToInt16(body, 5));
            else if (command == Commands.Game("INVENTORY_DELETE_ITEM")) OnDeleteItem(body[0], BitConverter.ToInt16(body, 1), BitConverter.ToInt16(body, 3));
            else if (command == Commands.Game("STATUS_DETAIL")) SendStatusDetail(BitConverter.ToInt32(body, 0), BitConverter.ToInt32(body, 4));
            else if (command == Commands.Game("RUN_EMOTION")) OnRunEmotion(BitConverter.ToInt32(body, 0));
            else if (command == Commands.Game("DASH_COOLDOWN")) Send(new PacketWriter().Command(ServerPacket.DASH_COOLDOWN).Int32(DashCooldownMs));
            else return false;
            return true;
        }

        Item InventoryItem(int type, int index)
        {
            return type == (int)InventoryType.MAIN ? mCharacter.Inventory.FirstOrDefault(i => i.Index == index) : null;
        }

        /// <summary>
        /// INVENTORY_DETAIL (detail id, inventory, index) → ITEM_DETAIL: the request's id, the item id and type, no colour,
        /// upgrade, expiry or price, level 0, both genders and the character's job allowed (the tooltip reads the first
        /// of each), the item's bonuses of the data set, no specials (item id 0 when the slot is empty); for a weapon or
        /// armour, each bonus's stat once it is worn: what the worn items give, less the item it takes the place of.
        /// </summary>
        void SendInventoryDetail(int detailId, int type, int index)
        {
            Item item;
            lock (mServer.Store) item = InventoryItem(type, index);
            SendItemDetail(detailId, item);
        }

        /// <summary>The character's gold now (PLAYER_STATUS_INT GOLD).</summary>
        static PacketWriter WriteGold(PacketWriter p, Character c)
        {
            return p.Command(ServerPacket.PLAYER_STATUS_INT).Int16((int)StatusID.GOLD).Int32(c.Gold);
        }

        /// <summary>ITEM_DETAIL of an item (of the bag, a shop's goods or a trade's offer), or of none.</summary>
        void SendItemDetail(int detailId, Item item)
        {
            Dictionary<int, int> bonus = BonusOf(item == null ? 0 : item.ItemId);
            PacketWriter p = new PacketWriter().Command(ServerPacket.ITEM_DETAIL).BeginLength().Int32(detailId)
                .Int32(item == null ? 0 : item.ItemId).Byte(item == null ? 0 : item.Type).Int32(0).Int16(0).Int64(0).Int32(0)
                .Byte((int)Impact.NONE).Int16(0).Bool(false).Byte(2).Byte((int)Gender.MALE).Byte((int)Gender.FEMALE).Byte(1).Int16(mCharacter.Job).Byte(bonus.Count);
            foreach (KeyValuePair<int, int> b in bonus) p.Byte(b.Key).Int32(b.Value);
            p.Byte(0);
            if (item != null && (item.Type == (int)ItemType.WEAPON || item.Type == (int)ItemType.ARMOR))
            {
                p.Byte(bonus.Count);
                int slot = 0;
                while (item.EquipMask >> slot > 1) slot++;
                lock (mServer.Store)
                    foreach (KeyValuePair<int, int> b in bonus)
                        p.Byte(b.Key).Int32(Enumerable.Range(0, 12).Sum(t => t == slot ? 0 : BonusOf(mCharacter.Equipment[2 * t]).GetValueOrDefault(b.Key)) + b.Value);
            }
            Send(p.EndLength());
        }

        Dictionary<int, int> BonusOf(int itemId)
        {
            return mServer.ItemBonus.TryGetValue(itemId, out Dictionary<int, int> bonus) ? bonus : new Dictionary<int, int>();
        }

        /// <summary>
        /// The stats (PLAYER_STATUS_INT): 10 of each main stat (STR to WIS) and 0 of each other stat an item of the data set
        /// gives, with the bonuses of the items worn; on entering a map and after each equip and unequip.
        /// </summary>
        PacketWriter WriteStats(PacketWriter p)
        {
            Dictionary<int, int> stats = Enumerable.Range((int)StatusID.STR, 6).ToDictionary(id => id, id => 10);
            foreach (int id in mServer.ItemBonus.Values.SelectMany(b => b.Keys)) stats.TryAdd(id, 0);
            lock (mServer.Store)
                for (int type = 0; type < 12; type++)
                    foreach (KeyValuePair<int, int> b in BonusOf(mCharacter.Equipment[2 * type])) stats[b.Key] += b.Value;
            foreach (KeyValuePair<int, int> s in stats) p.Command(ServerPacket.PLAYER_STATUS_INT).Int16(s.Key).Int32(s.Value);
            return p;
        }

        /// <summary>The amount leaves the stack: INVENTORY_UPDATE with what is left, or INVENTORY_DELETE when none is.</summary>
        void OnDeleteItem(int type, int index, int amount)
        {
            PacketWriter p = new PacketWriter();
            lock (mServer.Store)
            {
                Item item = InventoryItem(type, index);
                if (item == null || amount <= 0) return;
                item.Amount -= Math.Min(amount, item.Amount);
                if (item.Amount == 0)
                {
                    mCharacter.Inventory.Remove(item);
                    p.Command(ServerPacket.INVENTORY_DELETE).Byte(type).Int16(index);
                }
                else p.Command(ServerPacket.INVENTORY_UPDATE).Byte(type).Int16(index).Int16(item.Amount);
            }
            Send(p);
        }

        /// <summary>STATUS_DETAIL (load id, character id) → the character's card: name, gender, job, level, gold, crystal, looks.</summary>
        void SendStatusDetail(int loadId, int id)
        {
            Session session = id == mCharacter.Id ? this : mServer.InWorld(Channel, this).FirstOrDefault(s => s.Character.Id == id);
            if (session == null) return;
            Character c = session.Character;
            PacketWriter p = new PacketWriter().Command(ServerPacket.STATUS_DETAIL).BeginLength().Int32(loadId).Int32(c.Id)
                .String16(c.Name).Byte(c.Gender).Byte(c.Job).Int16(c.Level).Int32(c.Gold).Int32(session.mAccount.Crystal)
                .Byte((int)Married.SINGLE).String16("").Bytes(c.Appearance);
            foreach (int value in c.Equipment) p.Int32(value);
            Send(p.EndLength());
        }

        /// <summary>RUN_EMOTION (character id, emotion) to every player on the channel, the sender included.</summary>
        void OnRunEmotion(int emotion)
        {
            if (!InWorld) return;
            byte[] run = new PacketWriter().Command(ServerPacket.RUN_EMOTION).Int32(mCharacter.Id).Int32(emotion).ToArray();
            Send(run);
            foreach (Session other in mServer.InWorld(Channel, this)) other.Send(run);
        }
    }
}
