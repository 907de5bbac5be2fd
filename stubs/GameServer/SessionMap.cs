// Stand-in backend: checkpoints and the world map, item drops and their pick-up, guilds and job switches of one connection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Network;

namespace GameServer
{
    public partial class Session
    {
        /// <summary>The world map, checkpoint and pick-up commands; false when the command is not one of them.</summary>
        bool OnMapCommand(int command, byte[] body)
        {
            if (command == Commands.Game("CHECKPOINT_REQUEST")) OnCheckpointRequest(BitConverter.ToInt16(body, 0));
            else if (command == Commands.Game("MAPICON_SPAWN")) OnMapIconSpawn(Encoding.UTF8.GetString(body, 4, BitConverter.ToInt16(body, 2)));
            else if (command == Commands.Game("MAPICON_SPAWN_FROM_CHECKPOINT")) OnMapIconSpawn(CheckpointMap(BitConverter.ToInt16(body, 0)));
            else if (command == Commands.Game("MAPWORLD_QUEST")) { }
            else if (command == Commands.Game("PICK_ITEM")) OnPickItem(BitConverter.ToInt32(body, 0));
            else return false;
            return true;
        }

        //////////////// checkpoints: the map JSON's "checkpoints" [{id,x,y,cost}], ids of db/check_point_db.json ////////////////

        /// <summary>Whether this world entry had its first spawn: the bag and the CHECKPOINT list (the world map builds its spots from the first one only).</summary>
        bool mCheckpointsSent;

        /// <summary>The checkpoint the player stands on (0: none), so that a checkpoint activates once per visit.</summary>
        int mOnCheckpoint;

        /// <summary>The map's checkpoints (SPAWN_UNIT: bool activated), and on the first spawn the activated ones (CHECKPOINT: len, n × Int16 id).</summary>
        void WriteCheckpoints(PacketWriter p)
        {
            int[] active;
            lock (mServer.Store) active = mCharacter.Checkpoints.ToArray();
            foreach (WorldUnit checkpoint in Here.Checkpoints)
                BeginSpawnUnit(p, UnitType.CHECKPOINT, checkpoint.Id, checkpoint.X, checkpoint.Y, 0).Bool(active.Contains(checkpoint.Id)).EndLength();
            if (mCheckpointsSent) return;
            mCheckpointsSent = true;
            p.Command(ServerPacket.CHECKPOINT).BeginLength();
            foreach (int id in active) p.Int16(id);
            p.EndLength();
        }

        /// <summary>
        /// The player walks over a point of the map: on a checkpoint's tile the checkpoint is activated and the world map opens on it
        /// (CHECKPOINT_ACTIVE: Int16 id), listing the other activated checkpoints (CHECKPOINT_INFO: Int16 id, Int32 cost, bool).
        /// </summary>
        void StepAt(float px, float py)
        {
            float sum = -(py + 16f) / 16f, diff = px / 32f;
            int x = (int)Math.Round((sum - diff) / 2f), y = (int)Math.Round((sum + diff) / 2f);
            WorldUnit here = Here.Checkpoints.FirstOrDefault(c => c.X == x && c.Y == y);
            if (here == null || here.Id == mOnCheckpoint)
            {
                if (here == null) mOnCheckpoint = 0;
                return;
            }
            mOnCheckpoint = here.Id;
            int[] active;
            lock (mServer.Store)
            {
                mCharacter.Checkpoints.Add(here.Id);
                active = mCharacter.Checkpoints.OrderBy(id => id).ToArray();
            }
            PacketWriter p = new PacketWriter().Command(ServerPacket.CHECKPOINT_ACTIVE).Int16(here.Id);
            foreach (int id in active)
            {
                WorldUnit checkpoint = Checkpoint(id);
                if (id != here.Id && checkpoint != null) p.Command(ServerPacket.CHECKPOINT_INFO).Int16(id).Int32(checkpoint.Cost).Bool(true);
            }
            Send(p);
        }

        /// <summary>The checkpoint of that id on any map, or null.</summary>
        WorldUnit Checkpoint(int id)
        {
            return mServer.World.Maps.Values.SelectMany(w => w.Checkpoints).FirstOrDefault(c => c.Id == id);
        }

        /// <summary>The name of the map the checkpoint is on, or null.</summary>
        string CheckpointMap(int id)
        {
            return mServer.World.Maps.Values.Where(w => w.Checkpoints.Any(c => c.Id == id)).Select(w => w.Map).FirstOrDefault();
        }

        /// <summary>A warp to an activated checkpoint for its cost in gold (PLAYER_STATUS_INT GOLD, then WARP to its map).</summary>
        void OnCheckpointRequest(int id)
        {
            WorldUnit checkpoint = Checkpoint(id);
            lock (mServer.Store)
            {
                if (checkpoint == null || !mCharacter.Checkpoints.Contains(id) || mCharacter.Gold < checkpoint.Cost) return;
                mCharacter.Gold -= checkpoint.Cost;
            }
            Send(WriteGold(new PacketWriter(), mCharacter));
            WarpTo(CheckpointMap(id));
        }

        /// <summary>The world map's icons of the named map: MAPICON_SPAWN (len, Int32 id, Int32 type, Int16 x, y, NPC: byte icon, byte state).</summary>
        void OnMapIconSpawn(string map)
        {
            World world;
            if (map == null || !mServer.World.Maps.TryGetValue(map, out world)) return;
            PacketWriter p = new PacketWriter();
            foreach (WorldUnit npc in world.Npcs) WriteNpcIcon(p, ServerPacket.MAPICON_SPAWN, world, npc);
            foreach (WorldUnit unit in world.Warps.Concat(world.Checkpoints))
                p.Command(ServerPacket.MAPICON_SPAWN).BeginLength().Int32(unit.Id).Int32((int)(unit.NextMap != null ? UnitType.WARP : UnitType.CHECKPOINT))
                    .Int16(unit.X).Int16(unit.Y).EndLength();
            if (p.Length > 0) Send(p);
        }

        //////////////// item drops ////////////////

        /// <summary>The items on the ground of this player's map: drop unit id → item id.</summary>
        readonly Dictionary<int, int> mDrops = new Dictionary<int, int>();
        int mNextDrop;

        /// <summary>A killed monster with a "drop" leaves that item on its tile (SPAWN_UNIT ITEM: Int32 item id).</summary>
        void WriteDrop(PacketWriter p, WorldMonster monster)
        {
            if (monster.Drop == 0 || Loot(monster.Drop)) return;
            int id;
            lock (mDrops) mDrops[id = ++mNextDrop] = monster.Drop;
            BeginSpawnUnit(p, UnitType.ITEM, id, monster.X, monster.Y, 0).Int32(monster.Drop).EndLength();
        }

        /// <summary>
        /// The drop picked up: it goes into the bag, the map loses it (KEEP_ITEM: Int32 char id, Int32 drop id, Int16 item id,
        /// Int16 amount) and the player gets the pick-up notice (ANNOUNMENT_PICK_ITEM: Int32 item id).
        /// </summary>
        void OnPickItem(int dropId)
        {
            int itemId;
            lock (mDrops)
                if (!mDrops.TryGetValue(dropId, out itemId) || !mDrops.Remove(dropId)) return;
            PacketWriter p = new PacketWriter();
            GiveItem(p, itemId, 1);
            QuestCollect(p, itemId);
            Send(p.Command(ServerPacket.KEEP_ITEM).Int32(mCharacter.Id).Int32(dropId).Int16(itemId).Int16(1)
                .Command(ServerPacket.ANNOUNMENT_PICK_ITEM).Int32(itemId));
        }

        //////////////// guilds and jobs ////////////////

        const int GroupGuild = 3;

        /// <summary>The guild's other members (GROUP_MEMBER of type GUILD, online when in the world); none without a guild.</summary>
        int WriteGuild(PacketWriter p, int loadId, int type)
        {
            Character[] members = mServer.Store.Guild(mCharacter.Guild).Where(c => c != mCharacter).ToArray();
            foreach (Character member in members) WriteMember(p, loadId, type, member, InWorldSession(member.Id) != null);
            return members.Length;
        }

        /// <summary>The character joined its guild: it gets the members it has not had (load id 0), the members in the world get it.</summary>
        public void JoinedGuild()
        {
            PacketWriter p = new PacketWriter();
            WriteGuild(p, 0, GroupGuild);
            if (p.Length > 0) Send(p);
            byte[] me = WriteMember(new PacketWriter(), 0, GroupGuild, mCharacter, true).ToArray();
            foreach (Character member in mServer.Store.Guild(mCharacter.Guild).Where(c => c != mCharacter))
            {
                Session session = InWorldSession(member.Id);
                if (session != null) session.Send(me);
            }
        }

        /// <summary>The character's job changes: its status (PLAYER_STATUS_INT JOB) and the job-switch announcement (ANNOUNMENT_SWITCH_JOB: byte job).</summary>
        public void SwitchJob(int job)
        {
            lock (mServer.Store) mCharacter.Job = job;
            Send(new PacketWriter().Command(ServerPacket.PLAYER_STATUS_INT).Int16((int)Game.GameBundle.DataModel.MMO.StatusID.JOB).Int32(job)
                .Command(ServerPacket.ANNOUNMENT_SWITCH_JOB).Byte(job));
        }

        /// <summary>The main inventory gets the size: INVENTORY_UPDATE_SIZE.</summary>
        public void GrowBag(int size)
        {
            lock (mServer.Store) mCharacter.BagSize = size;
            Send(new PacketWriter().Command(ServerPacket.INVENTORY_UPDATE_SIZE).Byte((int)Game.GameBundle.DataModel.InventoryType.MAIN).Int16(size));
        }
    }
}
