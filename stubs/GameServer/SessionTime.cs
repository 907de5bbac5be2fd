// Stand-in backend: the time of day and the day's weather, on the server's clock.
using System;
using Game.GameBundle.Map;
using Game.GameBundle.Network;
using Game.OtherBundle.DataModel;

namespace GameServer
{
    public partial class Session
    {
        /// <summary>The climate last started for the player (NONE: none or stopped).</summary>
        MapClimate mClimate;

        /// <summary>The map's lighting at the hour: dawn 4-5, morning 6-9, noon 10-15, evening 16-18, night 19-22, midnight 23-3.</summary>
        static MapEnvironment EnvironmentAt(int hour)
        {
            return hour < 4 ? MapEnvironment.MIDNIGHT : hour < 6 ? MapEnvironment.DAWN : hour < 10 ? MapEnvironment.MORNING
                : hour < 16 ? MapEnvironment.NOON : hour < 19 ? MapEnvironment.EVENING : hour < 23 ? MapEnvironment.NIGHT : MapEnvironment.MIDNIGHT;
        }

        /// <summary>
        /// The day's climate of the calendar (its 6th table, one byte per two days, as the client's calendar reads it):
        /// a new one starts (MAP_CLIMATE_START, byte climate), back to NONE stops it (MAP_CLIMATE_STOP).
        /// </summary>
        void WriteClimate(PacketWriter p, DateTime now)
        {
            MapClimate climate = (MapClimate)mServer.World.Climate[5][Math.Min((now.Day - 1) / 2, 14)];
            if (climate == mClimate) return;
            mClimate = climate;
            if (climate == MapClimate.NONE) p.Command(ServerPacket.MAP_CLIMATE_STOP);
            else p.Command(ServerPacket.MAP_CLIMATE_START).Byte((int)climate);
        }
    }
}
