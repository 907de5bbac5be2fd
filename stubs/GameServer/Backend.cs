// Stand-in backend: the whole of it in one object that a test or Program starts and stops.
using System;
using System.IO;

namespace GameServer
{
    /// <summary>
    /// The stand-in of the game's servers, on loopback only: the web side (login, Facebook register,
    /// patch files from the data folder) on WebPort and the game server on GamePort.
    /// </summary>
    public class Backend
    {
        public string Address = "127.0.0.1";
        public int WebPort = 80;
        public int GamePort = 13000;

        WebServer mWeb;
        GameListener mGame;

        public Store Store { get; private set; }

        public void Start(string dataFolder)
        {
            if (mGame != null) throw new InvalidOperationException("already started");
            if (!Directory.Exists(dataFolder)) throw new DirectoryNotFoundException(dataFolder);
            Store = new Store();
            GameListener game = new GameListener(Store, World.Load(dataFolder), Appearances.Load(dataFolder), Address, GamePort);
            WebServer web = new WebServer(Store, dataFolder, Address, WebPort);
            web.Start();
            try { game.Start(); }
            catch (Exception) { web.Stop(); throw; }
            mWeb = web;
            mGame = game;
        }

        public void Stop()
        {
            if (mGame == null) return;
            mGame.Stop();
            mWeb.Stop();
            mGame = null;
            mWeb = null;
        }
    }
}
