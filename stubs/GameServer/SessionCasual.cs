// Stand-in backend: the casual side of a game connection (land objects, fishing, crafting).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Network;

namespace GameServer
{
    /// <summary>A building or furniture the character placed on its land: unit type, tile, direction and its JSON object data.</summary>
    public class LandObject
    {
        public int Id;
        public int Type;        // UnitType.BUILDING or FURNITURE
        public int X, Y, Direction;
        public Hashtable Data;
    }

    /// <summary>
    /// The server-only casual table, db/casual_db.json: "fish" [{itemId, pattern:[4 FishMode], stamina}] (what a cast can
    /// hook), "recipes"
    /// [{id, itemId, materials:[[itemId, amount]...]}], "buildings" [{itemId, materials:[[itemId, amount]...]}]
    /// (what a plan or a plant needs to be finished).
    /// </summary>
    public class CasualData
    {
        public List<int[]> Fish = new List<int[]>();                    // item id, 4 modes, stamina
        public List<int[]> Recipes = new List<int[]>();                 // id, itemId
        public Dictionary<int, int[][]> RecipeMaterials = new Dictionary<int, int[][]>();
        public Dictionary<int, int[][]> BuildingMaterials = new Dictionary<int, int[][]>();
        public Dictionary<int, int[]> ItemTypes = new Dictionary<int, int[]>();  // item id → ItemType and sub type, for items the server hands out
        public Dictionary<string, int[]> LandMaps = new Dictionary<string, int[]>();  // map name → land type

        public static CasualData Load(string dataFolder)
        {
            CasualData data = new CasualData();
            string maps = Path.Combine(dataFolder, "map", "data");
            foreach (string dir in Directory.Exists(maps) ? Directory.GetDirectories(maps) : new string[0])
            {
                string map = Path.Combine(dir, Path.GetFileName(dir) + ".json");
                if (!File.Exists(map)) continue;
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(map)))
                {
                    JsonElement land;
                    if (doc.RootElement.TryGetProperty("landType", out land))
                        data.LandMaps[Path.GetFileName(dir)] = new[] { land.GetInt32() };
                }
            }
            string file = Path.Combine(dataFolder, "db", "casual_db.json");
            if (!File.Exists(file)) return data;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
            {
                JsonElement root = doc.RootElement;
                foreach (JsonElement f in root.GetProperty("fish").EnumerateArray())
                    data.Fish.Add(new[] { f.GetProperty("itemId").GetInt32() }.Concat(f.GetProperty("pattern").EnumerateArray().Select(m => m.GetInt32()))
                        .Concat(new[] { f.GetProperty("stamina").GetInt32() }).ToArray());
                foreach (JsonElement r in root.GetProperty("recipes").EnumerateArray())
                {
                    data.Recipes.Add(new[] { r.GetProperty("id").GetInt32(), r.GetProperty("itemId").GetInt32() });
                    data.RecipeMaterials[r.GetProperty("id").GetInt32()] = Pairs(r.GetProperty("materials"));
                }
                foreach (JsonElement b in root.GetProperty("buildings").EnumerateArray())
                    data.BuildingMaterials[b.GetProperty("itemId").GetInt32()] = Pairs(b.GetProperty("materials"));
                foreach (JsonProperty t in root.GetProperty("itemTypes").EnumerateObject())
                    data.ItemTypes[int.Parse(t.Name)] = t.Value.EnumerateArray().Select(v => v.GetInt32()).ToArray();
            }
            return data;
        }

        static int[][] Pairs(JsonElement list)
        {
            return list.EnumerateArray().Select(p => new[] { p[0].GetInt32(), p[1].GetInt32() }).ToArray();
        }
    }

    public partial class Session
    {
        static readonly Random sRandom = new Random();
        static int sLandIds;
        int mFishId;
        string mFishKey;

        /// <summary>The casual commands; false when the command is not one of them.</summary>
        bool OnCasualCommand(int command, byte[] body)
        {
            if (command == Commands.Game("LAND_OBJECT_SAVE")) OnLandObjectSave(body);
            else if (command == Commands.Game("LAND_OBJECT_REMOVE")) OnLandObjectRemove((int)BitConverter.ToInt64(body, 0));
            else if (command == Commands.Game("LAND_OBJECT_INFO")) OnLandObjectInfo(BitConverter.ToInt32(body, 0));
            else if (command == Commands.Game("FISHING_START")) OnFishingStart(body[0] != 0);
            else if (command == Commands.Game("FISHING_END")) OnFishingEnd(Encoding.UTF8.GetString(body).TrimEnd('\0'));
            else if (command == Commands.Game("CRAFT_INFO")) OnCraftInfo();
            else if (command == Commands.Game("CRAFT_DETAIL")) OnCraftDetail(BitConverter.ToInt32(body, 0));
            else if (command == Commands.Game("CRAFT_ACTION")) OnCraftAction(BitConverter.ToInt32(body, 0));
            else return false;
            return true;
        }

        /// <summary>The land type of the map the character is on (the map JSON's server-only "landType"), 0 on a world map.</summary>
        byte LandType()
        {
            int[] land;
            return (byte)(mMap != null && mServer.Casual.LandMaps.TryGetValue(mMap, out land) ? land[0] : 0);
        }

        /// <summary>The player goes to a land map of the data set (WARP); false when there is no such land or the player is not in the world.</summary>
        public bool WarpToLand(string map)
        {
            return InWorld && mServer.Casual.LandMaps.ContainsKey(map) && WarpTo(map);
        }

        /// <summary>LAND_ACTION EDIT (1): the land's decorate mode; false off a land map.</summary>
        public bool EditLand()
        {
            if (LandType() == 0) return false;
            Send(new PacketWriter().Command(ServerPacket.LAND_ACTION).Int16(1));
            return true;
        }

        //////////////// inventory ////////////////

        int Held(int itemId)
        {
            lock (mServer.Store) return mCharacter.Inventory.Where(i => i.ItemId == itemId).Sum(i => i.Amount);
        }

        /// <summary>Adds the items (stacking on a slot of the same item) and writes the inventory packet.</summary>
        void GiveItem(PacketWriter p, int itemId, int amount)
        {
            lock (mServer.Store)
            {
                Item item = mCharacter.Inventory.FirstOrDefault(i => i.ItemId == itemId);
                if (item != null)
                {
                    item.Amount += amount;
                    p.Command(ServerPacket.INVENTORY_UPDATE).Byte(0).Int16(item.Index).Int16(item.Amount);
                    return;
                }
                int index = 0;
                while (mCharacter.Inventory.Any(i => i.Index == index)) index++;
                int[] type = TypeOf(itemId);
                item = new Item { Index = index, ItemId = itemId, Type = type[0], SubType = type[1], Amount = amount };
                mCharacter.Inventory.Add(item);
                WriteInventoryAdd(p, item);
            }
        }

        /// <summary>The ItemType and sub type the server gives the item (casual_db "itemTypes"; else USABLE, 0).</summary>
        int[] TypeOf(int itemId)
        {
            return mServer.Casual.ItemTypes.TryGetValue(itemId, out int[] type) ? type : new int[2];
        }

        /// <summary>Takes the items from the slots that hold them; false (nothing taken) when too few are held.</summary>
        bool TakeItem(PacketWriter p, int itemId, int amount)
        {
            lock (mServer.Store)
            {
                if (Held(itemId) < amount) return false;
                foreach (Item item in mCharacter.Inventory.Where(i => i.ItemId == itemId).ToList())
                {
                    int used = Math.Min(amount, item.Amount);
                    item.Amount -= used;
                    amount -= used;
                    if (item.Amount == 0)
                    {
                        mCharacter.Inventory.Remove(item);
                        p.Command(ServerPacket.INVENTORY_DELETE).Byte(0).Int16(item.Index);
                    }
                    else
                        p.Command(ServerPacket.INVENTORY_UPDATE).Byte(0).Int16(item.Index).Int16(item.Amount);
                    if (amount == 0) break;
                }
                return true;
            }
        }

        //////////////// land ////////////////

        static PacketWriter WriteLandObject(PacketWriter p, LandObject o)
        {
            byte[] json = Encoding.UTF8.GetBytes(Libraries.JSON.JsonEncode(o.Data));
            return BeginSpawnUnit(p, (UnitType)o.Type, o.Id, o.X, o.Y, o.Direction).Int16(json.Length).Bytes(json).Bool(false).EndLength();
        }

        /// <summary>The character's land objects, spawned after the player on a land map.</summary>
        void SpawnLand(PacketWriter p)
        {
            lock (mServer.Store)
                foreach (LandObject o in mCharacter.Land) WriteLandObject(p, o);
        }

        int ItemIdOf(LandObject o) { return Convert.ToInt32(o.Data["itemId"]); }

        /// <summary>
        /// Int32 type, Int32 id (0: new), Int16 x, y, byte direction, Int16-length JSON. A new object takes its item
        /// from the inventory and is spawned; a known one is moved and updated. A building under construction
        /// asked for another stage (or to be finished) takes the materials its plan needs. Answers LAND_OBJECT_SAVE(ok).
        /// </summary>
        void OnLandObjectSave(byte[] body)
        {
            int type = BitConverter.ToInt32(body, 0), id = BitConverter.ToInt32(body, 4);
            int x = BitConverter.ToInt16(body, 8), y = BitConverter.ToInt16(body, 10), direction = body[12];
            Hashtable data = (Hashtable)Libraries.JSON.JsonDecode(Encoding.UTF8.GetString(body, 15, BitConverter.ToInt16(body, 13)));
            PacketWriter items = new PacketWriter(), after = new PacketWriter();
            bool ok;
            lock (mServer.Store)
            {
                LandObject o = mCharacter.Land.FirstOrDefault(l => l.Id == id);
                if (id == 0)
                {
                    ok = data != null && data.ContainsKey("itemId") && TakeItem(items, Convert.ToInt32(data["itemId"]), 1);
                    if (ok)
                    {
                        o = new LandObject { Id = ++sLandIds, Type = type, X = x, Y = y, Direction = direction, Data = data };
                        mCharacter.Land.Add(o);
                        WriteLandObject(after, o);
                    }
                }
                else
                {
                    ok = o != null && data != null;
                    if (ok && o.Type == (int)UnitType.BUILDING && Convert.ToInt32(data["buildingState"]) != Convert.ToInt32(o.Data["buildingState"]) && Convert.ToInt32(o.Data["buildingState"]) != 0)
                    {
                        int[][] needs;
                        if (mServer.Casual.BuildingMaterials.TryGetValue(ItemIdOf(o), out needs))
                        {
                            ok = needs.All(n => Held(n[0]) >= n[1]);
                            if (ok) foreach (int[] n in needs) TakeItem(items, n[0], n[1]);
                        }
                    }
                    // a house's equipped parts (FLOOR/WALL/ROOF item ids): a new part comes from the inventory, the one it replaces goes back
                    Func<Hashtable, string, int> part = (h, k) => h.ContainsKey(k) ? Convert.ToInt32(h[k]) : 0;
                    List<string> changed = ok ? new[] { "FLOOR", "WALL", "ROOF" }.Where(k => data.ContainsKey(k) && part(data, k) != part(o.Data, k)).ToList() : new List<string>();
                    ok = ok && changed.All(k => part(data, k) == 0 || Held(part(data, k)) >= 1);
                    if (ok)
                        foreach (string k in changed)
                        {
                            if (part(data, k) != 0) TakeItem(items, part(data, k), 1);
                            if (part(o.Data, k) != 0) GiveItem(items, part(o.Data, k), 1);
                        }
                    if (ok)
                    {
                        foreach (DictionaryEntry e in data) o.Data[e.Key] = e.Value;
                        o.X = x;
                        o.Y = y;
                        o.Direction = direction;
                        byte[] json = Encoding.UTF8.GetBytes(Libraries.JSON.JsonEncode(o.Data));
                        after.Command(ServerPacket.LAND_OBJECT_UPDATE).BeginLength().Int32(o.Type).Int32(o.Id).Int16(o.X).Int16(o.Y)
                            .Byte(o.Direction).Int16(json.Length).Bytes(json).EndLength();
                    }
                }
            }
            Send(new PacketWriter().Command(ServerPacket.LAND_OBJECT_SAVE).Bool(ok).Bytes(items.ToArray()).Bytes(after.ToArray()));
        }

        /// <summary>The object goes from the land (UNSPAWN_UNIT) and its item back to the inventory; answers LAND_OBJECT_REMOVE(ok).</summary>
        void OnLandObjectRemove(int id)
        {
            PacketWriter p = new PacketWriter();
            LandObject o;
            lock (mServer.Store)
            {
                o = mCharacter.Land.FirstOrDefault(l => l.Id == id);
                if (o != null) mCharacter.Land.Remove(o);
            }
            p.Command(ServerPacket.LAND_OBJECT_REMOVE).Bool(o != null);
            if (o != null)
            {
                GiveItem(p, ItemIdOf(o), 1);
                p.Command(ServerPacket.UNSPAWN_UNIT).Int32(o.Type).Int32(o.Id);
            }
            Send(p);
        }

        /// <summary>Int32 item id, byte stage: the materials the plan needs, as (Int32 item id, Int16 amount) pairs.</summary>
        void OnLandObjectInfo(int itemId)
        {
            int[][] needs;
            if (!mServer.Casual.BuildingMaterials.TryGetValue(itemId, out needs)) needs = new int[0][];
            PacketWriter p = new PacketWriter().Command(ServerPacket.LAND_OBJECT_INFO).BeginLength();
            foreach (int[] n in needs) p.Int32(n[0]).Int16(n[1]);
            Send(p.EndLength());
        }

        //////////////// fishing ////////////////

        /// <summary>
        /// A cast (true) hooks one of the data set's fish: Int32 fish id, its 4 Int16 modes and Int16 stamina, a 4-character
        /// key for the catch proof. Reeling in (false) drops the fish and is not answered.
        /// </summary>
        void OnFishingStart(bool start)
        {
            if (!start || mServer.Casual.Fish.Count == 0)
            {
                mFishId = 0;
                return;
            }
            PacketWriter p = new PacketWriter().Command(ServerPacket.FISHING_START);
            lock (sRandom)
            {
                int[] fish = mServer.Casual.Fish[sRandom.Next(mServer.Casual.Fish.Count)];
                mFishId = fish[0];
                mFishKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(2)).ToLowerInvariant();
                p.Int32(mFishId);
                for (int i = 1; i <= 5; i++) p.Int16(fish[i]);
                p.Bytes(Encoding.UTF8.GetBytes(mFishKey));
            }
            Send(p);
        }

        /// <summary>The catch proof md5hex(key + fish id): the fish goes into the inventory; FISHING_END(ok).</summary>
        void OnFishingEnd(string proof)
        {
            bool ok = mFishId != 0 && proof == Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(mFishKey + mFishId))).ToLowerInvariant();
            PacketWriter p = new PacketWriter();
            if (ok) GiveItem(p, mFishId, 1);
            mFishId = 0;
            Send(p.Command(ServerPacket.FISHING_END).Bool(ok));
        }

        //////////////// crafting ////////////////

        void OnCraftInfo()
        {
            PacketWriter p = new PacketWriter().Command(ServerPacket.CRAFT_INFO).BeginLength();
            foreach (int[] r in mServer.Casual.Recipes) p.Int32(r[0]).Int32(r[1]);
            Send(p.EndLength());
        }

        /// <summary>The recipe: id, item id, durability, progress, quality, amount, then the materials (item id, amount).</summary>
        void OnCraftDetail(int id)
        {
            int[] recipe = mServer.Casual.Recipes.FirstOrDefault(r => r[0] == id);
            if (recipe == null) return;
            PacketWriter p = new PacketWriter().Command(ServerPacket.CRAFT_DETAIL).BeginLength()
                .Int32(recipe[0]).Int32(recipe[1]).Int16(100).Int16(0).Int16(100).Int16(1);
            foreach (int[] m in mServer.Casual.RecipeMaterials[id]) p.Int32(m[0]).Int16(m[1]);
            Send(p.EndLength());
        }

        /// <summary>The materials are taken and the item added when all are held: CRAFT_SYNC (done), then CRAFT_ACTION(ok).</summary>
        void OnCraftAction(int id)
        {
            int[] recipe = mServer.Casual.Recipes.FirstOrDefault(r => r[0] == id);
            PacketWriter p = new PacketWriter();
            bool ok;
            lock (mServer.Store)
            {
                ok = recipe != null && mServer.Casual.RecipeMaterials[id].All(m => Held(m[0]) >= m[1]);
                if (ok)
                {
                    foreach (int[] m in mServer.Casual.RecipeMaterials[id]) TakeItem(p, m[0], m[1]);
                    GiveItem(p, recipe[1], 1);
                }
            }
            Send(p.Command(ServerPacket.CRAFT_SYNC).Int16(100).Int16(ok ? 100 : 0).Int16(ok ? 100 : 0).Byte(ok ? 3 : 0)
                .Command(ServerPacket.CRAFT_ACTION).Bool(ok));
        }
    }
}
