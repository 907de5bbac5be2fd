// Stand-in backend: one client connection of the game server (handshake, channel phase, game phase).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Network;
using Game.OtherBundle.DataModel;

namespace GameServer
{
    /// <summary>
    /// Reads the client's stream ([Int16 command][body], little-endian, no length header: each body
    /// size is known per command) and answers with the packets the client's handlers parse.
    /// </summary>
    public partial class Session
    {
        enum Phase { Handshake, Channel, Game }

        const int AuthSize = 100;           // fix50 account id + fix50 auth password
        const int CreatePlayerSize = 156;   // PacketCreatePlayer

        // The starting kit of a new character; the ids are items of the data set's db/item_db.json.
        const int ItemPotion = 1, ItemHerb = 2, ItemWoodSword = 3, ItemLeatherHat = 4, ItemVanguardSword = 1001;
        const int ItemShirtMale = 6002, ItemShirtFemale = 6003, ItemPantsMale = 6004, ItemPantsFemale = 6005, ItemGloves = 6006, ItemShoes = 6007;

        static readonly Dictionary<int, Func<byte[], int, int, int>> sChannelSizes = new Dictionary<int, Func<byte[], int, int, int>>
        {
            { Commands.Channel("CHANNEL_LIST"), Fixed(0) },
            { Commands.Channel("CHANNEL_JOIN"), Fixed(2) },
            { Commands.Channel("CHANNEL_LEAVE"), Fixed(0) },
            { Commands.Channel("LOAD_PLAYER_INFO"), Fixed(1) },
            { Commands.Channel("LOAD_PLAYER_LIST"), Fixed(0) },
            { Commands.Channel("UNLOCK_PLAYER_SLOT"), Fixed(1) },
            { Commands.Channel("LOAD_PLAYER_SLOT"), Fixed(0) },
            { Commands.Channel("LOAD_APPEARANCE_DEFAULTS"), Fixed(0) },
            { Commands.Channel("LOAD_APPEARANCE_COLOR"), Fixed(0) },
            { Commands.Channel("CREATE_PLAYER"), Fixed(CreatePlayerSize) },
            { Commands.Channel("DELETE_PLAYER"), Fixed(1) },
        };

        /// <summary>The body size of every game command the client sends (PacketController's senders).</summary>
        static readonly Dictionary<int, Func<byte[], int, int, int>> sGameSizes = GameSizes();

        static Dictionary<int, Func<byte[], int, int, int>> GameSizes()
        {
            Dictionary<int, Func<byte[], int, int, int>> sizes = new Dictionary<int, Func<byte[], int, int, int>>();
            string[] fixedSizes =
            {
                "ON_CHANNEL 0", "ACTIVE_PLAYER 1", "WARP 0", "SPAWN_PLAYER_END 0", "EQUIP 2", "UNEQUIP 1",
                "INVENTORY_DETAIL 7", "INVENTORY_DELETE_ITEM 5", "UPDATE_TILE 4", "NPC_MENU 1", "NPC_BUTTON_NEXT 0",
                "NPC_BUTTON_CLOSE 0", "NPC_BUTTON_EXIT 0", "GROUP_MEMBER 5", "GROUP_ACCEPT 6", "GROUP_DELETE 5",
                "STATUS_DETAIL 8", "UPDATE_SKILL_LEVEL 7", "SKILL_DETAIL 7", "USE_ITEM 4", "UNIT_ANIMATION 2",
                "UNIT_ACTIVE 8", "PARTY_UPDATE_LEADER 4", "QUEST_ADD 1", "QUEST_COMPLETE 1", "QUESTBAR_INFO_PRE_LOAD 1",
                "SHOP_BUY 5", "SHOP_SELL 4", "SHOP_SELL_OPEN 4", "SHOP_DETAIL 6", "SHOP_CLOSE 0", "ATTACK_COMBO 9",
                "UNIT_CAST_END 12", "BUFF_REMOVE 2", "BUFF_TARGET 8", "LAND_OBJECT_REMOVE 8", "LAND_OBJECT_INFO 5",
                "LOOT_ITEM 5", "PICK_ITEM 4", "MAP_ENVIRONMENT 0", "PLAYER_RESURRECT_SELECTION 1", "CONTROL_STATE 0",
                "UNIT_INTERACTIVE 4", "DASH_COOLDOWN 0", "RUN_EMOTION 4", "CHECKPOINT_INFO 2", "CHECKPOINT_REQUEST 2",
                "FISHING_START 1", "FISHING_END 32", "CRAFT_INFO 0", "CRAFT_DETAIL 4", "CRAFT_ACTION 4", "CRAFT_SYNC 1",
                "STALL_REQUEST 6", "STALL_INFO 4", "STALL_LIKE 5", "STALL_CHAT_REQUEST 4", "STALL_TRADE 6",
                "STALL_REVENUE 4", "STALL_LEAVE 4", "STALL_CLOSE 4", "STALL_ITEM_DETAIL 9", "TRADE_REQUEST 4",
                "TRADE_ACCEPT 4", "TRADE_END 0", "TRADE_UPDATE_SLOT 6", "TRADE_UPDATE_GOLD 4", "TRADE_CONFIRM 1",
                "TRADE_ITEM_DETAIL 6", "MAPICON_SPAWN_FROM_CHECKPOINT 2", "MAPWORLD_QUEST 0", "MINIMAP_END 0",
                "CHANNEL_LEAVE 0", "DISTANCE_UNIT 0", "TOUCH_WALK 8",
            };
            foreach (string entry in fixedSizes)
            {
                string[] part = entry.Split(' ');
                sizes.Add(Commands.Game(part[0]), Fixed(int.Parse(part[1])));
            }
            // An Int16 length at an offset gives the rest: body = offset + 2 + length + extra.
            string[] lengthPrefixed =
            {
                "SYNC_WAYPOINT 0 1", "CHAT_MESSAGE 0 0", "CHAT_ALERT 0 0", "GROUP_INVITE 0 0", "QUEST_DELETE 0 0",
                "QUEST_FOLLOW 0 0", "QUESTBAR_ADD 0 0", "QUESTBAR_COMPLETE 0 0", "LAND_OBJECT_SAVE 13 0", "STALL_OPEN 0 0",
                "STALL_CHAT 0 0", "TRADE_DEAL 0 0", "MINIMAP_SPAWN 0 0", "MAPICON_SPAWN 0 0",
            };
            foreach (string entry in lengthPrefixed)
            {
                string[] part = entry.Split(' ');
                int offset = int.Parse(part[1]), extra = int.Parse(part[2]);
                sizes.Add(Commands.Game(part[0]), (b, at, available) =>
                    available < offset + 2 ? -1 : offset + 2 + BitConverter.ToInt16(b, at + offset) + extra);
            }
            sizes.Add(Commands.Game("USE_SKILL"), UseSkillSize);
            // ItemDetail sends the same command with an Int32 alone, EquipmentDetail with an Int32 and a
            // byte; the client writes one command per frame, so 4 bytes left means the short form.
            sizes.Add(Commands.Game("EQUIPMENT_DETAIL"), (b, at, available) => available < 4 ? -1 : available == 4 ? 4 : 5);
            return sizes;
        }

        static Func<byte[], int, int, int> Fixed(int size) { return (b, at, available) => size; }

        /// <summary>4 bytes, float, Int32, Int32, byte argc, then argc tagged values (1 byte, 2 short, 3 int, 4 float, 5 byte-long string).</summary>
        static int UseSkillSize(byte[] b, int at, int available)
        {
            int size = 17;
            if (available < size) return -1;
            for (int i = 0, argc = b[at + 16]; i < argc; i++)
            {
                if (available < size + 1) return -1;
                int tag = b[at + size];
                if (tag == 5)
                {
                    if (available < size + 2) return -1;
                    size += 2 + b[at + size + 1];
                }
                else
                    size += tag == 1 ? 2 : tag == 2 ? 3 : 5;
            }
            return size;
        }

        readonly GameListener mServer;
        readonly Socket mSocket;
        readonly object mSendLock = new object();
        Thread mThread;
        byte[] mBuffer = new byte[16 * 1024];
        int mLength;
        Phase mPhase = Phase.Handshake;
        Account mAccount;
        Character mCharacter;
        Timer mClock;
        DateTime mClockSent;

        public Session(GameListener server, Socket socket)
        {
            mServer = server;
            mSocket = socket;
            mSocket.NoDelay = true;
            Channel = -1;
        }

        /// <summary>The channel joined, or -1.</summary>
        public int Channel { get; private set; }

        /// <summary>True once the player is spawned in the world, until it leaves the channel.</summary>
        public bool InWorld { get; private set; }

        public Character Character { get { return mCharacter; } }

        public void Start()
        {
            mThread = new Thread(Run) { IsBackground = true, Name = "GameServer.Session" };
            mThread.Start();
        }

        public void Close()
        {
            try { mSocket.Shutdown(SocketShutdown.Both); } catch (Exception) { }
            mSocket.Close();
        }

        public void Join() { if (mThread != null) mThread.Join(2000); }

        void Run()
        {
            try
            {
                while (true)
                {
                    if (mLength == mBuffer.Length) Array.Resize(ref mBuffer, mBuffer.Length * 2);
                    int read = mSocket.Receive(mBuffer, mLength, mBuffer.Length - mLength, SocketFlags.None);
                    if (read <= 0) break;
                    mLength += read;
                    int used = Parse();
                    Array.Copy(mBuffer, used, mBuffer, 0, mLength - used);
                    mLength -= used;
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            catch (Exception e) { Console.WriteLine("GameServer session: " + e); }
            finally
            {
                LeaveGame();
                Channel = -1;
                mServer.Remove(this);
                mSocket.Close();
            }
        }

        /// <summary>Handles every whole request in the buffer; returns the bytes used.</summary>
        int Parse()
        {
            int at = 0;
            while (true)
            {
                if (mPhase == Phase.Handshake)
                {
                    if (mLength - at < AuthSize) return at;
                    OnAuth(Encoding.UTF8.GetString(mBuffer, at, 50).TrimEnd('\0'), Encoding.UTF8.GetString(mBuffer, at + 50, 50).TrimEnd('\0'));
                    at += AuthSize;
                    continue;
                }
                if (mLength - at < 2) return at;
                int command = BitConverter.ToInt16(mBuffer, at);
                Dictionary<int, Func<byte[], int, int, int>> sizes = mPhase == Phase.Channel ? sChannelSizes : sGameSizes;
                Func<byte[], int, int, int> sizer;
                if (!sizes.TryGetValue(command, out sizer))
                {
                    // No body size is known for it, so nothing after it can be read either.
                    Console.WriteLine("GameServer: unknown " + mPhase + " command " + command + "; dropping " + (mLength - at) + " bytes");
                    return mLength;
                }
                int size = sizer(mBuffer, at + 2, mLength - at - 2);
                if (size < 0 || mLength - at - 2 < size) return at;
                byte[] body = new byte[size];
                Array.Copy(mBuffer, at + 2, body, 0, size);
                at += 2 + size;
                if (mPhase == Phase.Channel) OnChannelCommand(command, body);
                else OnGameCommand(command, body);
            }
        }

        void Send(PacketWriter packet) { Send(packet.ToArray()); }

        void Send(byte[] bytes)
        {
            lock (mSendLock)
            {
                try { mSocket.Send(bytes); }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }
        }

        //////////////// handshake ////////////////

        /// <summary>The 304-byte answer to the auth block: Int64 server tick, Int16 mode (0 ok), Int32 crystal, fix290 message.</summary>
        void OnAuth(string accountId, string authPassword)
        {
            Account account = mServer.Store.Authenticate(accountId, authPassword);
            PacketWriter reply = new PacketWriter().Int64(Environment.TickCount64);
            if (account == null)
            {
                Send(reply.Int16(1).Int32(0).Fixed("Sign-in failed, please log in again", 290));
                return;
            }
            mAccount = account;
            mPhase = Phase.Channel;
            Send(reply.Int16(0).Int32(account.Crystal).Fixed("", 290));
        }

        //////////////// channel phase ////////////////

        void OnChannelCommand(int command, byte[] body)
        {
            if (command == Commands.Channel("CHANNEL_LIST")) SendChannelList();
            else if (command == Commands.Channel("CHANNEL_JOIN")) OnJoinChannel(body[0], body[1]);
            else if (command == Commands.Channel("CHANNEL_LEAVE")) Send(new PacketWriter().Command(Commands.Channel("CHANNEL_LEAVE")));
            else if (command == Commands.Channel("LOAD_PLAYER_INFO")) OnLoadPlayerInfo(body[0]);
            else if (command == Commands.Channel("LOAD_PLAYER_LIST")) SendPlayerList();
            else if (command == Commands.Channel("UNLOCK_PLAYER_SLOT")) OnUnlockSlot(body[0]);
            else if (command == Commands.Channel("LOAD_PLAYER_SLOT")) SendPlayerSlots();
            else if (command == Commands.Channel("LOAD_APPEARANCE_DEFAULTS")) SendAppearanceDefaults();
            else if (command == Commands.Channel("LOAD_APPEARANCE_COLOR")) SendAppearanceColors();
            else if (command == Commands.Channel("CREATE_PLAYER")) OnCreatePlayer(body);
            else if (command == Commands.Channel("DELETE_PLAYER")) OnDeletePlayer(body[0]);
        }

        /// <summary>Int16 length (counting itself), Int16 player max, byte channel count, Int16 online per channel.</summary>
        void SendChannelList()
        {
            PacketWriter p = new PacketWriter().Command(Commands.Channel("CHANNEL_LIST"))
                .Int16(5 + 2 * GameListener.ChannelCount).Int16(GameListener.ChannelPlayerMax).Byte(GameListener.ChannelCount);
            for (int i = 0; i < GameListener.ChannelCount; i++) p.Int16(mServer.Online(i));
            Send(p);
        }

        Character SlotCharacter(int slot)
        {
            lock (mServer.Store) return slot >= 0 && slot < 3 ? mAccount.Slots[slot] : null;
        }

        int CharacterCount()
        {
            lock (mServer.Store) return mAccount.Slots.Count(c => c != null);
        }

        /// <summary>The slot count, then the slot's character card (last: the client's handler takes the rest of its buffer).</summary>
        void OnLoadPlayerInfo(int slot)
        {
            PacketWriter p = new PacketWriter().Command(Commands.Channel("PLAYER_SLOT_AMOUNT")).Int32(CharacterCount());
            Character character = SlotCharacter(slot);
            if (character != null) WriteSlot(p.Command(Commands.Channel("LOAD_PLAYER_INFO")), character);
            Send(p);
        }

        /// <summary>Int32 crystal price of an unlock, then the 3 slot states.</summary>
        void SendPlayerList()
        {
            byte[] states;
            lock (mServer.Store) states = (byte[])mAccount.SlotState.Clone();
            Send(new PacketWriter().Command(Commands.Channel("LOAD_PLAYER_LIST")).Int32(Store.UnlockCost).Bytes(states));
        }

        void SendPlayerSlots()
        {
            List<Character> characters;
            lock (mServer.Store) characters = mAccount.Slots.Where(c => c != null).ToList();
            PacketWriter p = new PacketWriter().Command(Commands.Channel("LOAD_PLAYER_SLOT")).Int16(characters.Count);
            foreach (Character c in characters) WriteSlot(p, c);
            Send(p);
        }

        /// <summary>ErrorCode (0 ok), slot, the crystal left: a locked slot opens for its price.</summary>
        void OnUnlockSlot(int slot)
        {
            int error = 1, crystal;
            lock (mServer.Store)
            {
                if (slot < 3 && mAccount.SlotState[slot] == 0 && mAccount.Crystal >= Store.UnlockCost)
                {
                    mAccount.Crystal -= Store.UnlockCost;
                    mAccount.SlotState[slot] = 1;
                    error = 0;
                }
                crystal = mAccount.Crystal;
            }
            Send(new PacketWriter().Command(Commands.Channel("UNLOCK_PLAYER_SLOT")).Byte(error).Byte(slot).Int32(crystal));
        }

        /// <summary>Int16 gender count, Int16 type count, then per gender and type: byte type, byte gender, Int16 n, n ids.</summary>
        void SendAppearanceDefaults()
        {
            int[][][] defaults = mServer.Appearances.Defaults;
            PacketWriter p = new PacketWriter().Command(Commands.Channel("LOAD_APPEARANCE_DEFAULTS")).Int16(2).Int16(defaults[0].Length);
            for (int gender = 0; gender < 2; gender++)
                for (int type = 0; type < defaults[gender].Length; type++)
                {
                    p.Byte(type).Byte(gender).Int16(defaults[gender][type].Length);
                    foreach (int id in defaults[gender][type]) p.Int32(id);
                }
            Send(p);
        }

        /// <summary>Int16 type count, then per colour type (0 hair, 1 head, 2 eyes): byte type, Int16 n, n colours 0xRRGGBBAA.</summary>
        void SendAppearanceColors()
        {
            uint[][] colors = mServer.Appearances.Colors;
            PacketWriter p = new PacketWriter().Command(Commands.Channel("LOAD_APPEARANCE_COLOR")).Int16(colors.Length);
            for (int type = 0; type < colors.Length; type++)
            {
                p.Byte(type).Int16(colors[type].Length);
                foreach (uint color in colors[type]) p.UInt32(color);
            }
            Send(p);
        }

        /// <summary>
        /// PacketCreatePlayer: slot, 90-byte name, gender, appearance. Answers 0 (created), 3 (name not 3
        /// to 10 characters), 5 (name taken) or 1 (slot not free).
        /// </summary>
        void OnCreatePlayer(byte[] body)
        {
            int slot = body[0];
            int end = Array.IndexOf<byte>(body, 0, 1, 90);
            string name = Encoding.UTF8.GetString(body, 1, (end < 0 ? 91 : end) - 1).Trim();
            int gender = body[91] == 1 ? 1 : 0;
            int result = 0;
            if (name.Length < 3 || name.Length > 10) result = 3;
            else if (mServer.Store.NameTaken(name)) result = 5;
            else
            {
                lock (mServer.Store)
                {
                    if (slot >= 3 || mAccount.SlotState[slot] != 1) result = 1;
                    else
                    {
                        Character c = NewCharacter(slot, name, gender);
                        Array.Copy(body, 92, c.Appearance, 0, 64);
                        mAccount.Slots[slot] = c;
                        mAccount.SlotState[slot] = 2;
                    }
                }
            }
            Send(new PacketWriter().Command(Commands.Channel("CREATE_PLAYER")).Byte(result));
        }

        Character NewCharacter(int slot, string name, int gender)
        {
            Character c = new Character { Id = mServer.Store.NextCharacterId(), Slot = slot, Name = name, Gender = gender, Job = (int)JobID.TRAVELER };
            c.WeaponType = (int)WeaponType.SWORD;
            c.RangeType = (int)RangeType.SHORT;
            c.Equipment[2 * (int)PlayerEquipmentType.UPPER] = gender == 1 ? ItemShirtFemale : ItemShirtMale;
            c.Equipment[2 * (int)PlayerEquipmentType.LOWER] = gender == 1 ? ItemPantsFemale : ItemPantsMale;
            c.Equipment[2 * (int)PlayerEquipmentType.GLOVE] = ItemGloves;
            c.Equipment[2 * (int)PlayerEquipmentType.SHOES] = ItemShoes;
            c.Equipment[2 * (int)PlayerEquipmentType.HAND_RIGHT] = ItemWoodSword;
            c.Inventory.Add(new Item { Index = 0, ItemId = ItemPotion, Type = (int)ItemType.USABLE, Amount = 5 });
            c.Inventory.Add(new Item { Index = 1, ItemId = ItemHerb, Type = (int)ItemType.MATERIAL, Amount = 3 });
            c.Inventory.Add(new Item { Index = 2, ItemId = ItemLeatherHat, Type = (int)ItemType.ARMOR, Amount = 1, EquipMask = (int)PlayerEquipmentTypeMask.HAT });
            // The small potions the client puts on a new character's first two quick slots.
            c.Inventory.Add(new Item { Index = 3, ItemId = 31, Type = (int)ItemType.USABLE, Amount = 3 });
            c.Inventory.Add(new Item { Index = 4, ItemId = 32, Type = (int)ItemType.USABLE, Amount = 3 });
            // A street stall's ticket.
            c.Inventory.Add(new Item { Index = 5, ItemId = 12, Type = (int)ItemType.MATERIAL, SubType = (int)MaterialType.STALL, Amount = 1 });
            // A class-changing weapon: equipped, it makes a vanguard.
            c.Inventory.Add(new Item { Index = 6, ItemId = ItemVanguardSword, Type = (int)ItemType.WEAPON, Amount = 1, EquipMask = (int)PlayerEquipmentTypeMask.HAND_RIGHT });
            return c;
        }

        /// <summary>byte slot, Int16 error (0 ok): the slot's character is removed and the slot is empty again.</summary>
        void OnDeletePlayer(int slot)
        {
            int error = 1;
            lock (mServer.Store)
            {
                if (slot < 3 && mAccount.Slots[slot] != null)
                {
                    mAccount.Slots[slot] = null;
                    mAccount.SlotState[slot] = 1;
                    error = 0;
                }
            }
            Send(new PacketWriter().Command(Commands.Channel("DELETE_PLAYER")).Byte(slot).Int16(error));
        }

        /// <summary>
        /// byte channel, byte slot, Int16 result (0 ok), Int16 state, fix60 message. State 0 (a character
        /// that never entered the world): the client plays the intro movie first; 1: straight to ACTIVE_PLAYER. On success the client reads
        /// the game phase from here on.
        /// </summary>
        void OnJoinChannel(int channel, int slot)
        {
            Character character = SlotCharacter(slot);
            PacketWriter p = new PacketWriter().Command(Commands.Channel("CHANNEL_JOIN")).Byte(channel).Byte(slot);
            if (channel >= GameListener.ChannelCount || character == null)
            {
                Send(p.Int16(1).Int16(0).Fixed(character == null ? "No character in this slot" : "No such channel", 60));
                return;
            }
            mCharacter = character;
            Channel = channel;
            mPhase = Phase.Game;
            Send(p.Int16(0).Int16(character.Entered ? 1 : 0).Fixed("", 60));
        }

        /// <summary>PacketPlayerSlot, 288 bytes.</summary>
        static void WriteSlot(PacketWriter p, Character c)
        {
            p.Byte(c.Slot).Fixed(c.Name, 90).Byte(c.Gender).Int16(c.Level).Int32(c.Job).Int16(c.JobPoint)
                .Int32(c.MaxHp).Int32(c.Hp).Int32(c.MaxMp).Int32(c.Mp).Int32(c.MaxExp).Int32(c.Exp).Int32(c.Gold)
                .Bytes(c.Appearance);
            foreach (int value in c.Equipment) p.Int32(value);
        }

        //////////////// game phase ////////////////

        void OnGameCommand(int command, byte[] body)
        {
            if (OnStallCommand(command, body)) return;
            if (OnCasualCommand(command, body)) return;
            if (OnBattleCommand(command, body)) return;
            if (OnSocialCommand(command, body)) return;
            if (OnTradeCommand(command, body)) return;
            if (OnMapCommand(command, body)) return;
            if (OnQuestCommand(command, body)) return;
            if (OnShopCommand(command, body)) return;
            if (OnQuestBarCommand(command, body)) return;
            if (OnPlayerCommand(command, body)) return;
            if (command == Commands.Game("ACTIVE_PLAYER")) OnActivePlayer();
            else if (command == Commands.Game("WARP")) OnWarpDone();
            else if (command == Commands.Game("SPAWN_PLAYER_END")) OnSpawnPlayerEnd();
            else if (command == Commands.Game("CHANNEL_LEAVE")) OnLeaveChannel();
            else if (command == Commands.Game("UPDATE_TILE")) { mCharacter.X = BitConverter.ToInt16(body, 0); mCharacter.Y = BitConverter.ToInt16(body, 2); }
            else if (command == Commands.Game("MAP_ENVIRONMENT")) Send(new PacketWriter().Command(ServerPacket.MAP_ENVIRONMENT).Byte((int)EnvironmentAt(Backend.Clock().Hour)));
            else if (command == Commands.Game("SYNC_WAYPOINT")) OnSyncWaypoint(body);
            else if (command == Commands.Game("CHAT_MESSAGE")) OnChatMessage(body);
        }

        /// <summary>The character becomes active: ACTIVE_PLAYER (success), then the map to load.</summary>
        void OnActivePlayer()
        {
            lock (mServer.Store)
            {
                mCharacter.X = mServer.World.StartX;
                mCharacter.Y = mServer.World.StartY;
                mMap = null;
                mCheckpointsSent = false;
            }
            Send(new PacketWriter()
                .Command(ServerPacket.ACTIVE_PLAYER).Byte(1).Fixed("", 90)
                .Command(ServerPacket.WARP).Fixed(mServer.World.Map, 50));
        }

        /// <summary>The client has loaded the map (it sends WARP): the land type, the player's status, then the player.</summary>
        void OnWarpDone()
        {
            Character c = mCharacter;
            PacketWriter p = new PacketWriter().Command(ServerPacket.LAND_TYPE).Byte(LandType());
            int[][] values =
            {
                new[] { (int)StatusID.ACCOUNT_ID, mAccount.Id }, new[] { (int)StatusID.CHAR_ID, c.Id },
                new[] { (int)StatusID.JOB, c.Job }, new[] { (int)StatusID.JOB_POINT, c.JobPoint }, new[] { (int)StatusID.LEVEL, c.Level },
                new[] { (int)StatusID.MAX_HP, c.MaxHp }, new[] { (int)StatusID.HP, c.Hp }, new[] { (int)StatusID.MAX_MP, c.MaxMp },
                new[] { (int)StatusID.MP, c.Mp }, new[] { (int)StatusID.MAX_EXP, c.MaxExp }, new[] { (int)StatusID.EXP, c.Exp },
                new[] { (int)StatusID.GOLD, c.Gold }, new[] { (int)StatusID.CRYSTAL, mAccount.Crystal },
                new[] { (int)StatusID.MOVE_SPEED, c.MoveSpeed },
            };
            p.Command(ServerPacket.PLAYER_STATUS_STRING).Int16((int)StatusID.NAME).String16(c.Name);
            foreach (int[] v in values) p.Command(ServerPacket.PLAYER_STATUS_INT).Int16(v[0]).Int32(v[1]);
            WriteStats(p);
            WriteSkillTree(p);
            // PacketSpawnPlayer, 267 bytes.
            p.Command(ServerPacket.SPAWN_PLAYER).Int32(c.Id).Int16(c.X).Int16(c.Y).Byte(c.Direction).Fixed(c.Name, 90)
                .Byte(0).Byte(c.Gender).Int32(c.Job).Byte(c.WeaponType).Byte(c.RangeType).Bytes(c.Appearance);
            foreach (int value in c.Equipment) p.Int32(value);
            Send(p);
        }

        /// <summary>The player is spawned: inventory, equipment, the map's units and the other players; the others see this one.</summary>
        void OnSpawnPlayerEnd()
        {
            Character c = mCharacter;
            PacketWriter p = new PacketWriter()
                .Command(ServerPacket.INVENTORY_UPDATE_SIZE).Byte((int)InventoryType.MAIN).Int16(c.BagSize)
                .Command(ServerPacket.INVENTORY_UPDATE_SIZE).Byte((int)InventoryType.KEY).Int16(8);
            // The bag's items once per world entry: the client keeps its bag across warps.
            if (!mCheckpointsSent)
                foreach (Item item in c.Inventory)
                    WriteInventoryAdd(p, item);
            for (int type = 0; type < 12; type++)
                if (c.Equipment[2 * type] != 0)
                    p.Command(ServerPacket.EQUIPMENT).Byte(type).Int32(c.Equipment[2 * type]);
            foreach (WorldUnit npc in Here.Npcs)
                BeginSpawnUnit(p, UnitType.NPC, npc.Id, npc.X, npc.Y, 0).Int32(npc.NpcId).String16(npc.Name).Byte(0).EndLength();
            foreach (WorldUnit warp in Here.Warps)
                BeginSpawnUnit(p, UnitType.WARP, warp.Id, warp.X, warp.Y, 0).String16(warp.NextMap).EndLength();
            WriteCheckpoints(p);
            WriteGuild(p, 0, GroupGuild);
            if (LandType() != 0) SpawnLand(p);
            WriteMonsters(p);
            List<Session> others = OthersOnThisMap();
            foreach (Session other in others) WriteSpawnPlayerUnit(p, other.Character);
            WriteQuests(p);
            // The tutorial (id 1) on the character's first entry into the world.
            if (!c.Entered) p.Command(ServerPacket.SHOW_TUTORIAL).Int16(1);
            Send(p);
            // The character's own land opens for decorating on entry.
            EditLand();
            InWorld = true;
            c.Entered = true;
            StartClock();
            byte[] me = WriteSpawnPlayerUnit(new PacketWriter(), c).ToArray();
            foreach (Session other in others) other.Send(me);
        }

        /// <summary>SPAWN_UNIT up to the per-type part: len, Int32 unit type, Int32 id, Int16 tile x, y, float x, y, byte direction.</summary>
        static PacketWriter BeginSpawnUnit(PacketWriter p, UnitType type, int id, int x, int y, int direction)
        {
            return p.Command(ServerPacket.SPAWN_UNIT).BeginLength().Int32((int)type).Int32(id).Int16(x).Int16(y)
                .Float(x).Float(y).Byte(direction);
        }

        static PacketWriter WriteSpawnPlayerUnit(PacketWriter p, Character c)
        {
            BeginSpawnUnit(p, UnitType.PLAYER, c.Id, c.X, c.Y, c.Direction)
                .Bool(false).Bool(false).Byte(c.Gender).Byte(c.WeaponType).Byte(c.RangeType).String16(c.Name)
                .Int32(c.Job).Int16(c.Level).Int32(c.MaxHp).Int32(c.Hp).Int32(c.MaxMp).Int32(c.Mp).Byte(0).Int16(c.MoveSpeed)
                .Bytes(c.Appearance);
            foreach (int value in c.Equipment) p.Int32(value);
            return p.EndLength();
        }

        /// <summary>
        /// The calendar, on the server's clock: the map's climate tables and the date and time (DATETIME_UPDATE:
        /// day, month, hour, minute) and the day's climate, then each new minute a TIME_UPDATE (hour, minute), a
        /// DATETIME_UPDATE on a new day, the lighting (MAP_ENVIRONMENT) when it changes and the new day's climate.
        /// </summary>
        void StartClock()
        {
            DateTime now = Backend.Clock();
            PacketWriter p = new PacketWriter().Command(ServerPacket.CLIMATE_DATA).BeginLength();
            foreach (byte[] table in mServer.World.Climate) p.Bytes(table);
            p.EndLength().Command(ServerPacket.DATETIME_UPDATE).Byte(now.Day).Byte(now.Month).Byte(now.Hour).Byte(now.Minute);
            mClimate = MapClimate.NONE;
            WriteClimate(p, now);
            Send(p);
            mClockSent = now;
            mClock = new Timer(state => OnClock(), null, 1000, 1000);
        }

        void OnClock()
        {
            DateTime now = Backend.Clock();
            if (now.Date == mClockSent.Date && now.Hour == mClockSent.Hour && now.Minute == mClockSent.Minute) return;
            PacketWriter p = new PacketWriter();
            if (now.Date != mClockSent.Date) p.Command(ServerPacket.DATETIME_UPDATE).Byte(now.Day).Byte(now.Month);
            else p.Command(ServerPacket.TIME_UPDATE);
            p.Byte(now.Hour).Byte(now.Minute);
            if (EnvironmentAt(now.Hour) != EnvironmentAt(mClockSent.Hour)) p.Command(ServerPacket.MAP_ENVIRONMENT).Byte((int)EnvironmentAt(now.Hour));
            WriteClimate(p, now);
            mClockSent = now;
            Send(p);
        }

        /// <summary>Back to the channel phase (the client has switched already): channel CHANNEL_LEAVE.</summary>
        void OnLeaveChannel()
        {
            LeaveGame();
            mPhase = Phase.Channel;
            Channel = -1;
            Send(new PacketWriter().Command(Commands.Channel("CHANNEL_LEAVE")));
        }

        /// <summary>The others on the map see this player go.</summary>
        void LeaveWorld()
        {
            if (!InWorld) return;
            InWorld = false;
            mClock.Dispose();
            byte[] gone = new PacketWriter().Command(ServerPacket.UNSPAWN_UNIT).Int32((int)UnitType.PLAYER).Int32(mCharacter.Id).ToArray();
            foreach (Session other in OthersOnThisMap()) other.Send(gone);
        }

        /// <summary>The others in the world who see this player's unit: those on its map; none on a land (a land is its character's own).</summary>
        List<Session> OthersOnThisMap()
        {
            return mServer.InWorld(Channel, this).Where(s => LandType() == 0 && s.Here == Here).ToList();
        }

        /// <summary>Int16 size (18 n), byte n, n waypoints: the others on the map see the player walk (UNIT_SYNC_WAYPOINT).</summary>
        void OnSyncWaypoint(byte[] body)
        {
            if (!InWorld) return;
            byte[] relay = new PacketWriter().Command(ServerPacket.UNIT_SYNC_WAYPOINT).Int32((int)UnitType.PLAYER).Int32(mCharacter.Id)
                .Bool(true).Bytes(body).ToArray();
            foreach (Session other in OthersOnThisMap()) other.Send(relay);
        }

        /// <summary>
        /// Int16 size, byte chat type, Int32 id, Int16 length, text. Chat to all (type 0) goes to every player
        /// on the channel, the sender included, with the speaker's id (its balloon); a whisper (type 3, id: the
        /// character whispered to) goes to that player in the sender's room (id and name) and back to the sender
        /// in the other's room; other types come back to the sender alone.
        /// </summary>
        void OnChatMessage(byte[] body)
        {
            int type = body[2];
            int id = BitConverter.ToInt32(body, 3);
            string text = Encoding.UTF8.GetString(body, 9, BitConverter.ToInt16(body, 7));
            Session to = type == ChatWhisper ? mServer.InWorld(Channel, this).FirstOrDefault(s => s.Character.Id == id) : null;
            if (type == ChatWhisper && to == null) return;
            if (to != null)
                to.Send(new PacketWriter().Command(ServerPacket.CHAT_MESSAGE).BeginLength().Byte(type).Int32(mCharacter.Id)
                    .String16(mCharacter.Name).String16(mCharacter.Name).String16(text).EndLength());
            byte[] message = new PacketWriter().Command(ServerPacket.CHAT_MESSAGE).BeginLength().Byte(type).Int32(type == 0 ? mCharacter.Id : id)
                .String16(to == null ? "" : to.Character.Name).String16(mCharacter.Name).String16(text).EndLength().ToArray();
            Send(message);
            if (type == 0)
                foreach (Session other in mServer.InWorld(Channel, this)) other.Send(message);
        }
    }
}
