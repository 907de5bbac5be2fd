// Stand-in backend: equipment, items, the skill tree and combat of a player in the world.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Network;

namespace GameServer
{
    /// <summary>A monster the server places on the start map: the map JSON's "monsters" [{id,mobId,name,level,hp,attack,x,y}].</summary>
    public class WorldMonster
    {
        public int Id, MobId, Level, Hp, Attack, X, Y;
        /// <summary>The item the monster leaves when killed (the map JSON's "drop", only the server reads it), 0 for none.</summary>
        public int Drop;
        public string Name;

        /// <summary>The map's monsters and the skill tree ("slots": per job, the skill ids of each stance) of db/skill_tree_db.json.</summary>
        public static void Load(World world, JsonElement map, string dataFolder)
        {
            JsonElement list;
            if (map.TryGetProperty("monsters", out list))
                foreach (JsonElement m in list.EnumerateArray())
                    world.Monsters.Add(new WorldMonster
                    {
                        Id = m.GetProperty("id").GetInt32(), MobId = m.GetProperty("mobId").GetInt32(), Name = m.GetProperty("name").GetString(),
                        Level = m.GetProperty("level").GetInt32(), Hp = m.GetProperty("hp").GetInt32(), Attack = m.GetProperty("attack").GetInt32(),
                        X = m.GetProperty("x").GetInt32(), Y = m.GetProperty("y").GetInt32(),
                        Drop = m.TryGetProperty("drop", out list) ? list.GetInt32() : 0,
                    });
            string tree = Path.Combine(dataFolder, "db", "skill_tree_db.json");
            if (!File.Exists(tree)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(tree)))
                foreach (JsonElement job in doc.RootElement.EnumerateArray())
                    if (job.TryGetProperty("slots", out list))
                        world.SkillTree[job.GetProperty("jobID").GetInt32()] = list.EnumerateArray()
                            .Select(stance => stance.EnumerateArray().Select(id => id.GetInt32()).ToArray()).ToArray();
        }
    }

    public partial class Session
    {
        const int SkillMaxLevel = 5, SkillCooldownMs = 3000, SkillCastMs = 500, ItemCooldownMs = 1000;
        const int PotionHeal = 50, ReviveCrystal = 10, BuffTime = 5000;

        /// <summary>This player's copy of the map's monsters: id → hit points left (gone at 0).</summary>
        readonly Dictionary<int, int> mMonsterHp = new Dictionary<int, int>();
        /// <summary>Buffs on monsters: monster id → (buff id, end tick).</summary>
        readonly Dictionary<int, KeyValuePair<int, long>> mMonsterBuff = new Dictionary<int, KeyValuePair<int, long>>();
        /// <summary>The items whose cooldown runs: item id → end tick.</summary>
        readonly Dictionary<int, long> mItemCooldown = new Dictionary<int, long>();
        /// <summary>The cast that ends the skill in use (kept so that it is not collected before it fires).</summary>
        System.Threading.Timer mCastTimer;

        bool OnBattleCommand(int command, byte[] body)
        {
            if (command == Commands.Game("EQUIP")) OnEquip(BitConverter.ToInt16(body, 0));
            else if (command == Commands.Game("UNEQUIP")) OnUnEquip(body[0]);
            else if (command == Commands.Game("USE_ITEM")) OnUseItem(BitConverter.ToInt32(body, 0));
            else if (command == Commands.Game("UPDATE_SKILL_LEVEL")) OnUpdateSkillLevel(body[0], BitConverter.ToInt32(body, 1), body[5], body[6]);
            else if (command == Commands.Game("SKILL_DETAIL")) SendSkillDetail(body[0], BitConverter.ToInt32(body, 1), body[5], body[6]);
            else if (command == Commands.Game("ATTACK_COMBO")) OnAttack(BitConverter.ToInt32(body, 5));
            else if (command == Commands.Game("USE_SKILL")) OnUseSkill(body);
            else if (command == Commands.Game("BUFF_TARGET")) OnBuffTarget(BitConverter.ToInt32(body, 0), BitConverter.ToInt32(body, 4));
            else if (command == Commands.Game("PLAYER_RESURRECT_SELECTION")) OnResurrect(body[0]);
            else return false;
            return true;
        }

        //////////////// on entering the world ////////////////

        /// <summary>The main job's skill tree (PRE_LOAD, STANCE, a SLOT per skill, END_LOAD): the spawn's config load reads it.</summary>
        void WriteSkillTree(PacketWriter p)
        {
            Character c = mCharacter;
            int[][] tree;
            if (mServer.World.SkillTree.TryGetValue(c.Job, out tree))
            {
                p.Command(ServerPacket.PRE_LOAD_SKILL_TREE).Byte((int)JobType.MAIN);
                p.Command(ServerPacket.STANCE_SKILL_TREE).BeginLength().Byte((int)JobType.MAIN).Byte(1).Int32(c.Job).Byte(tree.Length).EndLength();
                for (int stance = 0; stance < tree.Length; stance++)
                    for (int slot = 0; slot < tree[stance].Length; slot++)
                    {
                        p.Command(ServerPacket.SLOT_SKILL_TREE).BeginLength().Byte((int)JobType.MAIN).Byte(c.Job).Byte(stance).Byte(slot)
                            .Int16(tree[stance][slot]).Byte(SkillLevel(stance, slot)).Byte(SkillMaxLevel);
                        for (int level = 0; level < SkillMaxLevel; level++) p.Byte(1).Byte(1).Byte(0);   // 1 point, character level 1, no mastery
                        p.Byte(0).Byte(0).EndLength();
                    }
                p.Command(ServerPacket.END_LOAD_SKILL_TREE).Byte((int)JobType.MAIN);
            }
        }

        /// <summary>The map's monsters, each at full HP for this player.</summary>
        void WriteMonsters(PacketWriter p)
        {
            mMonsterHp.Clear();
            mMonsterBuff.Clear();
            foreach (WorldMonster m in LandType() == 0 ? mServer.World.Monsters : new List<WorldMonster>())
            {
                mMonsterHp[m.Id] = m.Hp;
                BeginSpawnUnit(p, UnitType.MONSTER, m.Id, m.X, m.Y, 0).Int32(m.MobId).Bool(false).String16(m.Name).Int16(m.Level)
                    .Int32(m.Hp).Int32(m.Hp).String16("default").EndLength();
            }
        }

        /// <summary>A skill's level: the first skill of each stance is learned at level 1.</summary>
        int SkillLevel(int stance, int slot)
        {
            int level;
            lock (mServer.Store) return mCharacter.SkillLevels.TryGetValue(stance * 100 + slot, out level) ? level : slot == 0 ? 1 : 0;
        }

        int SkillId(int job, int stance, int slot)
        {
            int[][] tree;
            return mServer.World.SkillTree.TryGetValue(job, out tree) && stance < tree.Length && slot < tree[stance].Length ? tree[stance][slot] : 0;
        }

        //////////////// equipment and items ////////////////

        /// <summary>The bag item at the index goes on, with the stats it changes; what was on that slot goes into the bag in its place; a weapon of another job switches the job.</summary>
        void OnEquip(int index)
        {
            Character c = mCharacter;
            Item item = c.Inventory.FirstOrDefault(i => i.Index == index);
            if (item == null || item.EquipMask == 0) return;
            int type = 0;
            while ((item.EquipMask >> type) != 1) type++;
            int old = c.Equipment[2 * type];
            c.Inventory.Remove(item);
            PacketWriter p = new PacketWriter();
            if (old != 0)
            {
                Item back = EquipmentItem(type, old, index);
                c.Inventory.Add(back);
                WriteInventoryAdd(p, back);
            }
            else p.Command(ServerPacket.INVENTORY_DELETE).Byte((int)InventoryType.MAIN).Int16(index);
            c.Equipment[2 * type] = item.ItemId;
            Send(WriteStats(p.Command(ServerPacket.EQUIPMENT).Byte(type).Int32(item.ItemId)));
            SendView(type, item.ItemId);
            // A class-changing weapon (ids 1000-1999) of another job makes its wearer of that job.
            int job;
            if (item.ItemId >= 1000 && item.ItemId < 2000 && mServer.ItemJob.TryGetValue(item.ItemId, out job) && job != c.Job) SwitchJob(job);
        }

        /// <summary>The equipped item goes into the first free bag slot, with the stats it changes.</summary>
        void OnUnEquip(int type)
        {
            Character c = mCharacter;
            if (type >= 12 || c.Equipment[2 * type] == 0) return;
            int index = 0;
            while (c.Inventory.Any(i => i.Index == index)) index++;
            if (index >= 24) return;
            Item item = EquipmentItem(type, c.Equipment[2 * type], index);
            c.Inventory.Add(item);
            c.Equipment[2 * type] = 0;
            PacketWriter p = new PacketWriter();
            WriteInventoryAdd(p, item);
            Send(WriteStats(p.Command(ServerPacket.EQUIPMENT).Byte(type).Int32(0)));
            SendView(type, 0);
        }

        static Item EquipmentItem(int type, int itemId, int index)
        {
            bool weapon = type == (int)PlayerEquipmentType.HAND_RIGHT || type == (int)PlayerEquipmentType.HAND_LEFT;
            return new Item { Index = index, ItemId = itemId, Type = (int)(weapon ? ItemType.WEAPON : ItemType.ARMOR), Amount = 1, EquipMask = 1 << type };
        }

        /// <summary>15 bytes, and a weapon's job (its data's "job", else NONE) after them.</summary>
        void WriteInventoryAdd(PacketWriter p, Item item)
        {
            int job;
            p.Command(ServerPacket.INVENTORY_ADD).Byte((int)InventoryType.MAIN).Int16(item.Index).Byte(item.Type).Byte(item.SubType)
                .Int32(item.ItemId).Int16(item.Amount).Int32(item.EquipMask);
            if (item.Type == (int)ItemType.WEAPON) p.Int16(mServer.ItemJob.TryGetValue(item.ItemId, out job) ? job : -1);
        }

        /// <summary>The player's look changes for this player and the others on the map (PLAYER_UPDATE_VIEW, then APPLY).</summary>
        void SendView(int type, int itemId)
        {
            byte[] view = new PacketWriter().Command(ServerPacket.PLAYER_UPDATE_VIEW).Int32(mCharacter.Id).Byte(1).Byte(type).Int32(itemId).Int32(0)
                .Command(ServerPacket.PLAYER_UPDATE_VIEW_APPLY).Int32(mCharacter.Id).ToArray();
            Send(view);
            foreach (Session other in mServer.InWorld(Channel, this)) other.Send(view);
        }

        /// <summary>One usable item of that id, unless its cooldown runs, is used up: its amount (or the slot), the restored HP and the item's cooldown.</summary>
        void OnUseItem(int itemId)
        {
            Character c = mCharacter;
            Item item = c.Inventory.Where(i => i.ItemId == itemId && i.Type == (int)ItemType.USABLE).OrderBy(i => i.Index).FirstOrDefault();
            if (item == null || c.Hp <= 0 || mItemCooldown.GetValueOrDefault(itemId) > Environment.TickCount64) return;
            mItemCooldown[itemId] = Environment.TickCount64 + ItemCooldownMs;
            PacketWriter p = new PacketWriter();
            if (--item.Amount <= 0)
            {
                c.Inventory.Remove(item);
                p.Command(ServerPacket.INVENTORY_DELETE).Byte((int)InventoryType.MAIN).Int16(item.Index);
            }
            else p.Command(ServerPacket.INVENTORY_UPDATE).Byte((int)InventoryType.MAIN).Int16(item.Index).Int16(item.Amount);
            c.Hp = Math.Min(c.MaxHp, c.Hp + PotionHeal);
            Send(p.Command(ServerPacket.PLAYER_STATUS_INT).Int16((int)StatusID.HP).Int32(c.Hp)
                .Command(ServerPacket.ITEM_COOLDOWN).Int32(itemId).Int32(ItemCooldownMs));
            SendPartyStatus();
        }

        //////////////// skills ////////////////

        /// <summary>One level up for one skill point, up to the maximum level.</summary>
        void OnUpdateSkillLevel(int jobType, int job, int stance, int slot)
        {
            Character c = mCharacter;
            int level = SkillLevel(stance, slot);
            if (job != c.Job || SkillId(job, stance, slot) == 0 || level >= SkillMaxLevel || c.JobPoint < 1) return;
            lock (mServer.Store)
            {
                c.SkillLevels[stance * 100 + slot] = ++level;
                c.JobPoint--;
            }
            Send(new PacketWriter().Command(ServerPacket.UPDATE_SKILL_LEVEL).Byte(jobType).Int32(job).Byte(stance).Byte(slot).Byte(level)
                .Command(ServerPacket.PLAYER_STATUS_INT).Int16((int)StatusID.JOB_POINT).Int32(c.JobPoint));
        }

        /// <summary>The skill's id, level, maximum and the points the next level costs.</summary>
        void SendSkillDetail(int jobType, int job, int stance, int slot)
        {
            int id = SkillId(job, stance, slot), level = SkillLevel(stance, slot);
            if (id == 0) return;
            Send(new PacketWriter().Command(ServerPacket.SKILL_DETAIL).Byte(jobType).Int32(job).Byte(stance).Byte(slot)
                .Int32(id).Byte(level).Byte(SkillMaxLevel).Byte(level < SkillMaxLevel ? 1 : 0));
        }

        /// <summary>
        /// byte job type, job, stance, slot, float angle, Int32 target type, Int32 target id, arguments. A learned skill
        /// casts (UNIT_CAST_BEGIN), then ends, strikes the monster target and cools down.
        /// </summary>
        void OnUseSkill(byte[] body)
        {
            Character c = mCharacter;
            int jobType = body[0], job = body[1], stance = body[2], slot = body[3];
            int targetType = BitConverter.ToInt32(body, 8), targetId = BitConverter.ToInt32(body, 12);
            int level = SkillLevel(stance, slot), id = SkillId(job, stance, slot);
            if (job != c.Job || id == 0 || level == 0 || c.Hp <= 0) return;
            Send(new PacketWriter().Command(ServerPacket.UNIT_CAST_BEGIN).BeginLength().Int32((int)UnitType.PLAYER).Int32(c.Id)
                .Int32(SkillCastMs).Int32(0).Float(BitConverter.ToSingle(body, 4)).Byte(0).Int16(0).Int16(0).Int16(0).Int16(0)
                .Int32(id).String16("Skill " + id).EndLength());
            mCastTimer = new System.Threading.Timer(state =>
            {
                PacketWriter p = new PacketWriter().Command(ServerPacket.UNIT_CAST_END).Int32((int)UnitType.PLAYER).Int32(c.Id)
                    .Command(ServerPacket.SKILL_COOLDOWN).Byte(jobType).Byte(job).Byte(stance).Byte(slot).Int32(SkillCooldownMs);
                if (targetType == (int)UnitType.MONSTER && Strike(p, targetId, 15 * level, false))
                {
                    lock (mMonsterBuff) mMonsterBuff[targetId] = new KeyValuePair<int, long>(1, Environment.TickCount64 + BuffTime);
                    p.Command(ServerPacket.BUFF_ADD).Int32((int)UnitType.MONSTER).Int32(targetId).Int16(1).Int32(BuffTime);
                }
                Send(p);
            }, null, SkillCastMs, System.Threading.Timeout.Infinite);
        }

        //////////////// combat ////////////////

        /// <summary>byte combo, float angle, Int32 target id: the main action hits the monster.</summary>
        void OnAttack(int targetId)
        {
            PacketWriter p = new PacketWriter();
            if (Strike(p, targetId, mCharacter.Equipment[2 * (int)PlayerEquipmentType.HAND_RIGHT] != 0 ? 20 : 10, true)) Send(p);
        }

        /// <summary>
        /// The player's hit on a live monster of this player's map: damage and the monster's HP (it unspawns at 0);
        /// a monster that lives strikes back at the attacker, and a player at 0 HP gets the resurrect choice.
        /// </summary>
        bool Strike(PacketWriter p, int monsterId, int damage, bool strikeBack)
        {
            Character c = mCharacter;
            WorldMonster monster = mServer.World.Monsters.FirstOrDefault(m => m.Id == monsterId);
            int hp;
            lock (mMonsterHp)
            {
                if (monster == null || c.Hp <= 0 || !mMonsterHp.TryGetValue(monsterId, out hp) || hp <= 0) return false;
                hp = mMonsterHp[monsterId] = Math.Max(0, hp - damage);
            }
            WriteDamage(p, UnitType.PLAYER, c.Id, UnitType.MONSTER, monsterId, damage);
            p.Command(ServerPacket.UNIT_STATUS_INT).Int32((int)UnitType.MONSTER).Int32(monsterId).Int16((int)StatusID.HP).Int32(hp)
                .Command(ServerPacket.FOCUS_TARGET_HIT).Int32((int)UnitType.MONSTER).Int32(monsterId);
            if (hp == 0)
            {
                p.Command(ServerPacket.UNSPAWN_UNIT).Int32((int)UnitType.MONSTER).Int32(monsterId);
                WriteDrop(p, monster);
                QuestKill(p, monster.MobId);
                return true;
            }
            if (!strikeBack) return true;
            c.Hp = Math.Max(0, c.Hp - monster.Attack);
            WriteDamage(p, UnitType.MONSTER, monsterId, UnitType.PLAYER, c.Id, monster.Attack);
            p.Command(ServerPacket.PLAYER_STATUS_INT).Int16((int)StatusID.HP).Int32(c.Hp);
            if (c.Hp == 0) p.Command(ServerPacket.PLAYER_RESURRECT_SELECTION).Bool(true).Int32(ReviveCrystal);
            SendPartyStatus();
            return true;
        }

        static void WriteDamage(PacketWriter p, UnitType srcType, int srcId, UnitType type, int id, int damage)
        {
            p.Command(ServerPacket.UNIT_DAMAGE).BeginLength().Int32((int)srcType).Int32(srcId).Int32((int)type).Int32(id)
                .Byte((int)DamageType.NORMAL).Int32(damage).Int32(0).Byte(0).EndLength();
        }

        /// <summary>The target's buffs that still last, with the time left.</summary>
        void OnBuffTarget(int type, int id)
        {
            KeyValuePair<int, long> buff;
            lock (mMonsterBuff)
                if (type != (int)UnitType.MONSTER || !mMonsterBuff.TryGetValue(id, out buff) || buff.Value <= Environment.TickCount64) return;
            Send(new PacketWriter().Command(ServerPacket.BUFF_TARGET).Int32(type).Int32(id).Int16(buff.Key).Int32((int)(buff.Value - Environment.TickCount64)));
        }

        /// <summary>
        /// A dead player's choice (0 last checkpoint, 1 revive here for crystal, 2 world checkpoint): full HP again
        /// and the death panel closes; a revive the account cannot pay for is refused.
        /// </summary>
        void OnResurrect(int type)
        {
            Character c = mCharacter;
            if (c.Hp > 0) return;
            PacketWriter p = new PacketWriter();
            if (type == 1)
            {
                lock (mServer.Store)
                {
                    if (mAccount.Crystal < ReviveCrystal) return;
                    mAccount.Crystal -= ReviveCrystal;
                }
                p.Command(ServerPacket.PLAYER_STATUS_INT).Int16((int)StatusID.CRYSTAL).Int32(mAccount.Crystal);
            }
            c.Hp = c.MaxHp;
            Send(p.Command(ServerPacket.PLAYER_STATUS_INT).Int16((int)StatusID.HP).Int32(c.Hp)
                .Command(ServerPacket.PLAYER_RESURRECT_SELECTION).Bool(false).Int32(0));
            SendPartyStatus();
        }
    }
}
