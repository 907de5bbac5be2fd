// Stand-in backend: the wire helpers (command numbers taken from the client's enums, a little-endian packet writer).
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Game.GameBundle.Network;

namespace GameServer
{
    /// <summary>
    /// The command numbers, read from the client's own enums so that both sides share one numbering:
    /// ServerPacket (server to client, game phase), PacketCommand (client to server, game phase) and
    /// ServerController.ServerCommand (both ways, channel phase). The last two are internal to the
    /// game assembly, so they are looked up by name.
    /// </summary>
    public static class Commands
    {
        static readonly Assembly sGame = typeof(ServerPacket).Assembly;
        static readonly Type sPacketCommand = sGame.GetType("Game.GameBundle.Network.PacketCommand", true);
        static readonly Type sServerCommand = sGame.GetType("Game.GameBundle.Controller.ServerController+ServerCommand")
            ?? sGame.GetType("Game.GameBundle.Scene.ServerCommand", true);

        /// <summary>The PacketCommand number of a client-to-server game command.</summary>
        public static int Game(string name) { return Convert.ToInt32(Enum.Parse(sPacketCommand, name)); }

        /// <summary>The ServerCommand number of a channel-phase command.</summary>
        public static int Channel(string name) { return Convert.ToInt32(Enum.Parse(sServerCommand, name)); }
    }

    /// <summary>Builds one or more packets: Int16 command, then the body, little-endian.</summary>
    public sealed class PacketWriter
    {
        readonly MemoryStream mStream = new MemoryStream();
        readonly BinaryWriter mWriter;
        long mLengthAt = -1;

        public PacketWriter() { mWriter = new BinaryWriter(mStream, Encoding.UTF8); }

        public PacketWriter Command(int command) { mWriter.Write((short)command); return this; }
        public PacketWriter Command(ServerPacket command) { return Command((int)command); }
        public PacketWriter Byte(int value) { mWriter.Write((byte)value); return this; }
        public PacketWriter Bool(bool value) { mWriter.Write((byte)(value ? 1 : 0)); return this; }
        public PacketWriter Int16(int value) { mWriter.Write((short)value); return this; }
        public PacketWriter UInt16(int value) { mWriter.Write((ushort)value); return this; }
        public PacketWriter Int32(int value) { mWriter.Write(value); return this; }
        public PacketWriter UInt32(uint value) { mWriter.Write(value); return this; }
        public PacketWriter Int64(long value) { mWriter.Write(value); return this; }
        public PacketWriter Float(float value) { mWriter.Write(value); return this; }
        public PacketWriter Bytes(byte[] value) { mWriter.Write(value); return this; }

        /// <summary>A UTF-8 string in a field of exactly size bytes, zero padded (cut when longer).</summary>
        public PacketWriter Fixed(string value, int size)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            byte[] field = new byte[size];
            Array.Copy(bytes, field, Math.Min(bytes.Length, size));
            mWriter.Write(field);
            return this;
        }

        /// <summary>A UTF-8 string after its Int16 byte length.</summary>
        public PacketWriter String16(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            mWriter.Write((short)bytes.Length);
            mWriter.Write(bytes);
            return this;
        }

        /// <summary>Starts an Int16 length field that EndLength fills with the count of bytes written after it.</summary>
        public PacketWriter BeginLength() { mWriter.Flush(); mLengthAt = mStream.Position; mWriter.Write((short)0); return this; }

        public PacketWriter EndLength()
        {
            mWriter.Flush();
            long end = mStream.Position;
            mStream.Position = mLengthAt;
            mWriter.Write((short)(end - mLengthAt - 2));
            mWriter.Flush();
            mStream.Position = end;
            mLengthAt = -1;
            return this;
        }

        public int Length { get { mWriter.Flush(); return (int)mStream.Length; } }

        public byte[] ToArray() { mWriter.Flush(); return mStream.ToArray(); }
    }
}
