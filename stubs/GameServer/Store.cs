// Stand-in backend: the state kept in memory (accounts, characters, inventories) and the world read from the data set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;

namespace GameServer
{
    public class Item
    {
        public int Index;
        public int ItemId;
        public int Type;        // ItemType: 0 USABLE, 1 MATERIAL, 2 WEAPON, 3 ARMOR ...
        public int SubType;
        public int Amount;
        public int EquipMask;   // PlayerEquipmentTypeMask
    }

    public class Character
    {
        public int Id;
        public int Slot;
        public string Name;
        public int Gender;
        public int Level = 1;
        public int Job;         // JobID 0 TRAVELER
        public int JobPoint = 3;    // skill points
        public int MaxHp = 100, Hp = 100, MaxMp = 50, Mp = 50, MaxExp = 100, Exp, Gold = 500;
        public int MoveSpeed = 160;
        public int WeaponType;
        public int RangeType = 1;
        /// <summary>PacketPlayerAppearance as the client sent it: 16 Int32, 64 bytes.</summary>
        public byte[] Appearance = new byte[64];
        /// <summary>PacketPlayerEquipment: 12 pairs (item id, colour), PlayerEquipmentType order.</summary>
        public int[] Equipment = new int[24];
        public List<Item> Inventory = new List<Item>();
        public int BagSize = 24;    // the main inventory's slots
        public int X, Y, Direction;
        /// <summary>The character ids of the friends (both ways).</summary>
        public HashSet<int> Friends = new HashSet<int>();
        /// <summary>The name of the character's guild, or null.</summary>
        public string Guild;
        /// <summary>The ids of the checkpoints the character has activated.</summary>
        public HashSet<int> Checkpoints = new HashSet<int>();
        public List<LandObject> Land = new List<LandObject>();
        /// <summary>True once the character has entered the world.</summary>
        public bool Entered;
        /// <summary>Skill levels of the main job's tree by stance * 100 + slot (see SessionBattle).</summary>
        public Dictionary<int, int> SkillLevels = new Dictionary<int, int>();
    }

    public class Account
    {
        public int Id;
        public string Login;
        public string AuthPassword;
        public int Crystal = 100;
        /// <summary>Per slot: 0 locked (unlock with crystal), 1 empty, 2 has a character.</summary>
        public byte[] SlotState = { 1, 0, 0 };
        public Character[] Slots = new Character[3];
    }

    public class WorldUnit
    {
        public int Id;
        public int NpcId;
        public string Name;
        public string NextMap;
        public int X, Y;
        /// <summary>A checkpoint's price in gold of a warp to it.</summary>
        public int Cost;
        /// <summary>An NPC's services beside its quests ("services" of the map's npcs: "shop", "questbar").</summary>
        public List<string> Services = new List<string>();
        /// <summary>An NPC's shop: the goods of its "shop" (SessionShop), none without one.</summary>
        public List<ShopGood> Shop = new List<ShopGood>();
        /// <summary>An NPC's minimap icon (NPCIcon, the map's npcs' "icon" by name), 0 for none.</summary>
        public int Icon;
    }

    /// <summary>The start map of the data set: its name, the start tile and the units the server places on it.</summary>
    public class World
    {
        public string Map;
        public int StartX, StartY;
        public List<WorldUnit> Npcs = new List<WorldUnit>();
        public List<WorldUnit> Warps = new List<WorldUnit>();
        public List<WorldUnit> Checkpoints = new List<WorldUnit>();
        public List<WorldMonster> Monsters = new List<WorldMonster>();
        /// <summary>The quests the map's NPCs offer.</summary>
        public List<WorldQuest> Quests = new List<WorldQuest>();
        /// <summary>The skill ids of each job's stances from db/skill_tree_db.json ("slots", which only the server reads).</summary>
        public Dictionary<int, int[][]> SkillTree = new Dictionary<int, int[][]>();
        /// <summary>The calendar's climate tables: 6 of 15 bytes (one byte per two days), as CLIMATE_DATA carries them.</summary>
        public byte[][] Climate = new byte[6][];
        /// <summary>Every map with a "start" tile, by name (the start map's own table; warps lead to them).</summary>
        public Dictionary<string, World> Maps = new Dictionary<string, World>();

        /// <summary>
        /// The first map under map/data whose JSON has a "start" tile (the others in its Maps); beside the keys the client reads
        /// it has "start":[x,y], "npcs":[{id,npcId,name,x,y,icon}], "warps":[{id,nextMap,x,y}] and "climate"
        /// (6 lists of 15: the weights of NONE..FIREFLY, then the climate of the day), which only the server reads.
        /// </summary>
        public static World Load(string dataFolder)
        {
            string root = Path.Combine(dataFolder, "map", "data");
            World first = null;
            if (Directory.Exists(root))
            {
                foreach (string dir in Directory.GetDirectories(root).OrderBy(d => d, StringComparer.Ordinal))
                {
                    string name = Path.GetFileName(dir);
                    string file = Path.Combine(dir, name + ".json");
                    if (!File.Exists(file)) continue;
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                    {
                        JsonElement map = doc.RootElement, start;
                        if (!map.TryGetProperty("start", out start)) continue;
                        World world = new World { Map = name, StartX = start[0].GetInt32(), StartY = start[1].GetInt32() };
                        JsonElement list;
                        if (map.TryGetProperty("npcs", out list))
                            foreach (JsonElement n in list.EnumerateArray())
                                world.Npcs.Add(new WorldUnit
                                {
                                    Id = n.GetProperty("id").GetInt32(), NpcId = n.GetProperty("npcId").GetInt32(), Name = n.GetProperty("name").GetString(), X = n.GetProperty("x").GetInt32(), Y = n.GetProperty("y").GetInt32(),
                                    Services = n.TryGetProperty("services", out JsonElement services) ? services.EnumerateArray().Select(v => v.GetString()).ToList() : new List<string>(),
                                    Shop = n.TryGetProperty("shop", out JsonElement shop) ? ShopGood.Load(shop) : new List<ShopGood>(),
                                    Icon = n.TryGetProperty("icon", out JsonElement icon) ? (int)Enum.Parse<Game.GameBundle.DataModel.NPC.NPCIcon>(icon.GetString()) : 0,
                                });
                        for (int i = 0; i < 6; i++)
                            world.Climate[i] = map.TryGetProperty("climate", out list) ? list[i].EnumerateArray().Select(b => (byte)b.GetInt32()).ToArray() : new byte[15];
                        if (map.TryGetProperty("warps", out list))
                            foreach (JsonElement n in list.EnumerateArray())
                                world.Warps.Add(new WorldUnit { Id = n.GetProperty("id").GetInt32(), NextMap = n.GetProperty("nextMap").GetString(), X = n.GetProperty("x").GetInt32(), Y = n.GetProperty("y").GetInt32() });
                        if (map.TryGetProperty("checkpoints", out list))
                            foreach (JsonElement n in list.EnumerateArray())
                                world.Checkpoints.Add(new WorldUnit { Id = n.GetProperty("id").GetInt32(), Cost = n.GetProperty("cost").GetInt32(), X = n.GetProperty("x").GetInt32(), Y = n.GetProperty("y").GetInt32() });
                        WorldMonster.Load(world, map, dataFolder);
                        WorldQuest.Load(world, map, "quests");
                        WorldQuest.Load(world, map, "questbar");
                        StallSpot.Load(world, map);
                        if (first == null) first = world;
                        first.Maps[name] = world;
                    }
                }
                if (first != null) return first;
            }
            throw new InvalidDataException("no map with a \"start\" tile under " + root);
        }
    }

    /// <summary>
    /// The create screen's choices, read from db/player_appearance_db.json beside the keys the client
    /// reads: "defaults" {"male": 8 id lists, "female": 8 id lists} in PlayerAppearanceType order (the
    /// first id of a list is the default, 0 is "none") and "colors" (3 lists: hair, head, eyes) of
    /// "RRGGBBAA" strings.
    /// </summary>
    public class Appearances
    {
        public int[][][] Defaults = new int[2][][];   // [gender][type] ids
        public uint[][] Colors;                       // [colour type] 0xRRGGBBAA

        public static Appearances Load(string dataFolder)
        {
            Appearances result = new Appearances();
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(dataFolder, "db", "player_appearance_db.json"))))
            {
                JsonElement defaults = doc.RootElement.GetProperty("defaults");
                string[] genders = { "male", "female" };
                for (int g = 0; g < 2; g++)
                    result.Defaults[g] = defaults.GetProperty(genders[g]).EnumerateArray()
                        .Select(list => list.EnumerateArray().Select(id => id.GetInt32()).ToArray()).ToArray();
                result.Colors = doc.RootElement.GetProperty("colors").EnumerateArray()
                    .Select(list => list.EnumerateArray().Select(c => Convert.ToUInt32(c.GetString(), 16)).ToArray()).ToArray();
            }
            return result;
        }
    }

    /// <summary>
    /// The items' stat bonuses, read from db/item_db.json's server-only "bonus" {"STATUS_ID": value} of an item, and the job
    /// a class-changing weapon (ids 1000-1999) makes of its wearer, its server-only "job" (a JobID name).
    /// </summary>
    public static class ItemBonuses
    {
        public static Dictionary<int, Dictionary<int, int>> Load(string dataFolder)
        {
            Dictionary<int, Dictionary<int, int>> result = new Dictionary<int, Dictionary<int, int>>();
            foreach (JsonElement item in Items(dataFolder, "bonus"))
                result[item.GetProperty("id").GetInt32()] = item.GetProperty("bonus").EnumerateObject().ToDictionary(b => (int)Enum.Parse<Game.GameBundle.DataModel.MMO.StatusID>(b.Name), b => b.Value.GetInt32());
            return result;
        }

        public static Dictionary<int, int> Jobs(string dataFolder)
        {
            return Items(dataFolder, "job").ToDictionary(item => item.GetProperty("id").GetInt32(), item => (int)Enum.Parse<Game.GameBundle.DataModel.MMO.JobID>(item.GetProperty("job").GetString()));
        }

        /// <summary>The items of db/item_db.json that have the key.</summary>
        static List<JsonElement> Items(string dataFolder, string key)
        {
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(dataFolder, "db", "item_db.json"))))
                return doc.RootElement.GetProperty("items").EnumerateArray().Where(item => item.TryGetProperty(key, out _)).Select(item => item.Clone()).ToList();
        }
    }

    /// <summary>Accounts and their characters, in memory, shared by the web and the game side (lock on the store).</summary>
    public class Store
    {
        public const int UnlockCost = 50;

        readonly Dictionary<string, Account> mByLogin = new Dictionary<string, Account>();
        readonly Dictionary<int, Account> mById = new Dictionary<int, Account>();
        readonly HashSet<string> mFacebookIds = new HashSet<string>();
        readonly HashSet<string> mRegistered = new HashSet<string>();
        int mNextAccount = 1;
        int mNextCharacter = 1;

        /// <summary>Signs in a login name (the email, or "fb:" and the Facebook id) and hands out a new auth password.</summary>
        public Account SignIn(string login)
        {
            lock (this)
            {
                Account account;
                if (!mByLogin.TryGetValue(login, out account))
                {
                    account = new Account { Id = mNextAccount++, Login = login };
                    mByLogin.Add(login, account);
                    mById.Add(account.Id, account);
                }
                account.AuthPassword = Convert.ToHexString(RandomNumberGenerator.GetBytes(12)).ToLowerInvariant();
                return account;
            }
        }

        public bool IsFacebookRegistered(string fbId) { lock (this) return mFacebookIds.Contains(fbId); }

        public void RegisterFacebook(string fbId) { lock (this) mFacebookIds.Add(fbId); }

        /// <summary>Signs up an email; false when it is already signed up or has an account.</summary>
        public bool Register(string email) { lock (this) return !mByLogin.ContainsKey(email) && mRegistered.Add(email); }

        public bool IsRegistered(string email) { lock (this) return mRegistered.Contains(email) || mByLogin.ContainsKey(email); }

        /// <summary>The account whose id and current auth password these are, or null.</summary>
        public Account Authenticate(string accountId, string authPassword)
        {
            int id;
            lock (this)
            {
                Account account;
                if (int.TryParse(accountId, out id) && mById.TryGetValue(id, out account)
                    && account.AuthPassword != null && account.AuthPassword == authPassword)
                    return account;
                return null;
            }
        }

        /// <summary>The character of that name, or null.</summary>
        public Character Find(string name)
        {
            lock (this)
                return mById.Values.SelectMany(a => a.Slots).FirstOrDefault(c => c != null && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public bool NameTaken(string name)
        {
            lock (this)
                return mById.Values.Any(a => a.Slots.Any(c => c != null && string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)));
        }

        public int NextCharacterId() { lock (this) return mNextCharacter++; }

        /// <summary>The characters of the named guild (none for null).</summary>
        public Character[] Guild(string guild)
        {
            lock (this) return mById.Values.SelectMany(a => a.Slots).Where(c => c != null && guild != null && c.Guild == guild).ToArray();
        }

        /// <summary>The character with that id, or null.</summary>
        public Character CharacterById(int id)
        {
            lock (this) return mById.Values.SelectMany(a => a.Slots).FirstOrDefault(c => c != null && c.Id == id);
        }
    }
}
