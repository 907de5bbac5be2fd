// Stand-in backend: the TCP game server (auth handshake, channel phase, world entry), one thread per connection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public class GameListener
    {
        public const int MaxSessions = 64;
        public const int ChannelCount = 2;
        public const int ChannelPlayerMax = 100;

        readonly TcpListener mListener;
        readonly List<Session> mSessions = new List<Session>();
        Thread mThread;
        volatile bool mStopping;

        public GameListener(Store store, World world, Appearances appearances, string address, int port)
        {
            Store = store;
            World = world;
            Appearances = appearances;
            mListener = new TcpListener(IPAddress.Parse(address), port);
        }

        public Store Store { get; private set; }
        public World World { get; private set; }
        public Appearances Appearances { get; private set; }
        public CasualData Casual { get; set; }
        public Dictionary<int, Dictionary<int, int>> ItemBonus { get; set; }
        /// <summary>A class-changing weapon's job (JobID): item id → job.</summary>
        public Dictionary<int, int> ItemJob { get; set; }

        public void Start()
        {
            mListener.Start();
            mThread = new Thread(Accept) { IsBackground = true, Name = "GameServer.Accept" };
            mThread.Start();
        }

        public void Stop()
        {
            mStopping = true;
            mListener.Stop();
            if (mThread != null) mThread.Join(2000);
            Session[] sessions;
            lock (mSessions) sessions = mSessions.ToArray();
            foreach (Session s in sessions) s.Close();
            foreach (Session s in sessions) s.Join();
        }

        void Accept()
        {
            while (!mStopping)
            {
                Socket socket;
                try { socket = mListener.AcceptSocket(); }
                catch (Exception) { return; }   // stopped
                lock (mSessions)
                {
                    if (mSessions.Count >= MaxSessions)
                    {
                        socket.Close();
                        continue;
                    }
                    Session session = new Session(this, socket);
                    mSessions.Add(session);
                    session.Start();
                }
            }
        }

        internal void Remove(Session session)
        {
            lock (mSessions) mSessions.Remove(session);
        }

        /// <summary>The sessions in the world (game phase, player spawned) on that channel, the given one left out.</summary>
        internal List<Session> InWorld(int channel, Session except)
        {
            lock (mSessions) return mSessions.Where(s => s != except && s.InWorld && s.Channel == channel).ToList();
        }

        internal List<Session> Sessions()
        {
            lock (mSessions) return mSessions.ToList();
        }

        internal int Online(int channel)
        {
            lock (mSessions) return mSessions.Count(s => s.Channel == channel);
        }
    }
}
