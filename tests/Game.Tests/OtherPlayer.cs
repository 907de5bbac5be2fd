using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using GameServer;

namespace Game.Tests
{
    public abstract partial class GameTest
    {
        /// <summary>
        /// Another player in the world, on a raw connection as the client speaks it: the auth block, the channel
        /// join and the way into the world (it is there once made); it keeps what the server sends it.
        /// </summary>
        protected internal sealed class OtherPlayer : IDisposable
        {
            readonly TcpClient mClient = new TcpClient();
            readonly List<byte> mReceived = new List<byte>();
            public readonly int Id;

            public OtherPlayer(string email, string name)
            {
                Account account = Backend.Store.SignIn(email);
                Character c = new Character { Id = Backend.Store.NextCharacterId(), Name = name, Entered = true };
                lock (Backend.Store)
                {
                    account.Slots[0] = c;
                    account.SlotState[0] = 2;
                }
                Id = c.Id;
                mClient.Connect(Server, Backend.GamePort);
                Send(new PacketWriter().Fixed(account.Id.ToString(), 50).Fixed(account.AuthPassword, 50)
                    .Command(Commands.Channel("CHANNEL_JOIN")).Byte(0).Byte(0)
                    .Command(Commands.Game("ACTIVE_PLAYER")).Byte(0).Command(Commands.Game("WARP")).Command(Commands.Game("SPAWN_PLAYER_END")));
                new Thread(() =>
                {
                    byte[] buffer = new byte[4096];
                    int read;
                    try { while ((read = mClient.GetStream().Read(buffer, 0, buffer.Length)) > 0) lock (mReceived) mReceived.AddRange(buffer.Take(read)); }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
                SpinWait.SpinUntil(() => Backend.InWorld(name), 10000);
            }

            public void Send(PacketWriter packet) { mClient.GetStream().Write(packet.ToArray()); }

            /// <summary>Whether the server sent it these bytes in a row.</summary>
            public bool Received(PacketWriter bytes)
            {
                byte[] pattern = bytes.ToArray();
                lock (mReceived)
                    for (int i = 0; i + pattern.Length <= mReceived.Count; i++)
                        if (mReceived.Skip(i).Take(pattern.Length).SequenceEqual(pattern)) return true;
                return false;
            }

            public void Dispose() { mClient.Close(); }
        }
    }
}
