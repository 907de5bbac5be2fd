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
    }
}
