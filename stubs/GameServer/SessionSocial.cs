// Stand-in backend: maps (warps, minimap), quests, groups (friends, party) and announcements of one connection.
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
        /// <summary>The world map the character is on (a name of World.Maps), null for the start map.</summary>
        string mMap;

        /// <summary>The world map the character is on.</summary>
        World Here
        {
            get
            {
                World world;
                return mMap != null && mServer.World.Maps.TryGetValue(mMap, out world) ? world : mServer.World;
            }
        }

        /// <summary>The map, group and quest commands; false when the command is not one of them (or others handle it too).</summary>
        bool OnSocialCommand(int command, byte[] body)
        {
            if (command == Commands.Game("SYNC_WAYPOINT")) { OnWalkTo(body); return !InWorld; }
            if (command == Commands.Game("MINIMAP_SPAWN")) OnMinimapSpawn(Encoding.UTF8.GetString(body, 4, BitConverter.ToInt16(body, 2)));
            else if (command == Commands.Game("MINIMAP_END")) { }
            else if (command == Commands.Game("GROUP_MEMBER")) OnGroupMember(BitConverter.ToInt32(body, 0), body[4]);
            else if (command == Commands.Game("GROUP_INVITE")) OnGroupInvite(body[2], Encoding.UTF8.GetString(body, 5, BitConverter.ToInt16(body, 3)));
            else if (command == Commands.Game("GROUP_ACCEPT")) OnGroupAccept(body[0], BitConverter.ToInt32(body, 1), body[5] != 0);
            else if (command == Commands.Game("GROUP_DELETE")) OnGroupDelete(body[0], BitConverter.ToInt32(body, 1));
            else return false;
            return true;
        }

        //////////////// maps ////////////////

        /// <summary>
        /// A walk (Int16 size, byte n, n × {byte dir, float x, float y, float time, float scale, byte action}): a
        /// walk over a warp's tile, from the last point to each waypoint, takes the player to the warp's map.
        /// </summary>
        void OnWalkTo(byte[] body)
        {
            if (!InWorld || LandType() != 0) return;
            float fromX = 32f * (mCharacter.Y - mCharacter.X), fromY = -16f * (mCharacter.X + mCharacter.Y) - 16f;
            if (mWalked) { fromX = mWalkX; fromY = mWalkY; }
            for (int i = 0, at = 3; i < body[2]; i++, at += 18)
            {
                float toX = BitConverter.ToSingle(body, at + 1), toY = BitConverter.ToSingle(body, at + 5);
                int steps = 1 + (int)(Math.Max(Math.Abs(toX - fromX), Math.Abs(toY - fromY)) / 4f);
                for (int k = 1; k <= steps; k++)
                {
                    WorldUnit warp = WarpAt(fromX + (toX - fromX) * k / steps, fromY + (toY - fromY) * k / steps);
                    if (warp != null && WarpTo(warp.NextMap)) return;
                }
                fromX = mWalkX = toX;
                fromY = mWalkY = toY;
                mWalked = true;
            }
        }

        float mWalkX, mWalkY;
        bool mWalked;

        /// <summary>The warp on the tile of a point of the map: tile (x, y) is at (32 (y - x), -16 (x + y) - 16).</summary>
        WorldUnit WarpAt(float px, float py)
        {
            float sum = -(py + 16f) / 16f, diff = px / 32f;
            int x = (int)Math.Round((sum - diff) / 2f), y = (int)Math.Round((sum + diff) / 2f);
            return Here.Warps.FirstOrDefault(w => w.X == x && w.Y == y);
        }

        /// <summary>The player leaves this map for the named world map's start tile (WARP); false when there is no such map.</summary>
        public bool WarpTo(string map)
        {
            World world;
            if (!mServer.World.Maps.TryGetValue(map, out world)) return false;
            LeaveWorld();
            lock (mServer.Store)
            {
                mMap = map;
                mWalked = false;
                mCharacter.X = world.StartX;
                mCharacter.Y = world.StartY;
            }
            Send(new PacketWriter().Command(ServerPacket.WARP).Fixed(map, 50));
            return true;
        }

        /// <summary>The icons of the named map: MINIMAP_SPAWN for each NPC (icon, quest state) and warp (next map).</summary>
        void OnMinimapSpawn(string map)
        {
            World world;
            if (!mServer.World.Maps.TryGetValue(map, out world)) return;
            PacketWriter p = new PacketWriter();
            foreach (WorldUnit npc in world.Npcs)
                p.Command(ServerPacket.MINIMAP_SPAWN).BeginLength().Int32(npc.Id).Int32((int)UnitType.NPC).Int16(npc.X).Int16(npc.Y)
                    .Byte(0).Byte(0).EndLength();
            foreach (WorldUnit warp in world.Warps)
                p.Command(ServerPacket.MINIMAP_SPAWN).BeginLength().Int32(warp.Id).Int32((int)UnitType.WARP).Int16(warp.X).Int16(warp.Y)
                    .String16(warp.NextMap).EndLength();
            if (p.Length > 0) Send(p);
        }

        //////////////// groups: 0 all (the players in the world), 1 friends ////////////////

        const int GroupAll = 0, GroupFriend = 1;

        /// <summary>The group invites this player has had and not answered: group type → the inviter's character id.</summary>
        readonly Dictionary<int, int> mInvites = new Dictionary<int, int>();

        Session InWorldSession(int characterId)
        {
            return mServer.InWorld(Channel, this).FirstOrDefault(s => s.Character.Id == characterId);
        }

        /// <summary>GROUP_MEMBER: len, Int32 loadId, byte type, Int32 id, s16 name, Int16 level, byte job, bool online.</summary>
        static PacketWriter WriteMember(PacketWriter p, int loadId, int type, Character c, bool online)
        {
            return p.Command(ServerPacket.GROUP_MEMBER).BeginLength().Int32(loadId).Byte(type).Int32(c.Id).String16(c.Name)
                .Int16(c.Level).Byte(c.Job).Bool(online).EndLength();
        }

        /// <summary>The members of the group, then GROUP_MEMBER_COUNT (Int32 loadId, byte type, Int16 count).</summary>
        void OnGroupMember(int loadId, int type)
        {
            PacketWriter p = new PacketWriter();
            int count = 0;
            if (type == GroupAll)
                foreach (Session other in mServer.InWorld(Channel, this)) { WriteMember(p, loadId, type, other.Character, true); count++; }
            else if (type == GroupFriend)
            {
                int[] friends;
                lock (mServer.Store) friends = mCharacter.Friends.ToArray();
                foreach (int id in friends)
                {
                    Character friend = mServer.Store.CharacterById(id);
                    if (friend == null) continue;
                    WriteMember(p, loadId, type, friend, InWorldSession(id) != null);
                    count++;
                }
            }
            Send(p.Command(ServerPacket.GROUP_MEMBER_COUNT).Int32(loadId).Byte(type).Int16(count));
        }

        /// <summary>The named player in the world gets GROUP_INVITE (len, byte type, Int32 id, s16 name, byte job, Int16 level).</summary>
        void OnGroupInvite(int type, string name)
        {
            Session target = mServer.InWorld(Channel, this).FirstOrDefault(s => string.Equals(s.Character.Name, name, StringComparison.OrdinalIgnoreCase));
            if (target == null || type != GroupFriend) return;
            lock (mServer.Store) if (mCharacter.Friends.Contains(target.Character.Id)) return;
            lock (target.mInvites) target.mInvites[type] = mCharacter.Id;
            target.Send(new PacketWriter().Command(ServerPacket.GROUP_INVITE).BeginLength().Byte(type).Int32(mCharacter.Id)
                .String16(mCharacter.Name).Byte(mCharacter.Job).Int16(mCharacter.Level).EndLength());
        }

        /// <summary>An invite answered: accepted, the two are friends and each gets the other as a member (load id 0).</summary>
        void OnGroupAccept(int type, int id, bool accept)
        {
            int from;
            lock (mInvites)
            {
                if (!mInvites.TryGetValue(type, out from) || from != id) return;
                mInvites.Remove(type);
            }
            Session inviter = InWorldSession(id);
            if (!accept || inviter == null) return;
            lock (mServer.Store)
            {
                mCharacter.Friends.Add(id);
                inviter.Character.Friends.Add(mCharacter.Id);
            }
            Send(WriteMember(new PacketWriter(), 0, type, inviter.Character, true));
            inviter.Send(WriteMember(new PacketWriter(), 0, type, mCharacter, true));
        }

        /// <summary>A friend removed on both sides: GROUP_DELETE (byte type, Int32 id) to each.</summary>
        void OnGroupDelete(int type, int id)
        {
            if (type != GroupFriend) return;
            Character friend = mServer.Store.CharacterById(id);
            lock (mServer.Store)
            {
                if (friend == null || !mCharacter.Friends.Remove(id)) return;
                friend.Friends.Remove(mCharacter.Id);
            }
            Send(new PacketWriter().Command(ServerPacket.GROUP_DELETE).Byte(type).Int32(id));
            Session other = InWorldSession(id);
            if (other != null) other.Send(new PacketWriter().Command(ServerPacket.GROUP_DELETE).Byte(type).Int32(mCharacter.Id));
        }

        //////////////// announcements ////////////////

        /// <summary>ANNOUNMENT: len, s16 title, s16 message, Int32 tick.</summary>
        public void Announce(string title, string message, int tick)
        {
            Send(new PacketWriter().Command(ServerPacket.ANNOUNMENT).BeginLength().String16(title).String16(message).Int32(tick).EndLength());
        }
    }
}
