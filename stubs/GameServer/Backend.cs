// Stand-in backend: the whole of it in one object that a test or Program starts and stops.
using System;
using System.IO;
using System.Linq;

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

        /// <summary>The game server's clock: the calendar, the time of day and the day's climate follow it (tests set it).</summary>
        public static Func<DateTime> Clock = () => DateTime.Now;

        public void Start(string dataFolder)
        {
            if (mGame != null) throw new InvalidOperationException("already started");
            if (!Directory.Exists(dataFolder)) throw new DirectoryNotFoundException(dataFolder);
            Store = new Store();
            GameListener game = new GameListener(Store, World.Load(dataFolder), Appearances.Load(dataFolder), Address, GamePort);
            game.Casual = CasualData.Load(dataFolder);
            game.ItemBonus = ItemBonuses.Load(dataFolder);
            game.ItemJob = ItemBonuses.Jobs(dataFolder);
            WebServer web = new WebServer(Store, dataFolder, Address, WebPort);
            web.Start();
            try { game.Start(); }
            catch (Exception) { web.Stop(); throw; }
            mWeb = web;
            mGame = game;
        }

        /// <summary>The session of the named character's player in the world, or null.</summary>
        Session Player(string character)
        {
            return mGame.Sessions().FirstOrDefault(s => s.InWorld && s.Character.Name == character);
        }

        /// <summary>Sends the named character's player to a land map of the data set (a map with a "landType").</summary>
        public bool WarpToLand(string character, string map)
        {
            Session session = Player(character);
            return session != null && session.WarpToLand(map);
        }

        /// <summary>The server opens the named character's land for decorating (LAND_ACTION EDIT); false when the player is not on a land map.</summary>
        public bool EditLand(string character)
        {
            Session session = Player(character);
            return session != null && session.EditLand();
        }

        /// <summary>Puts the named character in the named guild, as the server's own state; a player in the world gets its members pushed. False for no such character.</summary>
        public bool JoinGuild(string character, string guild)
        {
            Character c = Store.Find(character);
            if (c == null) return false;
            lock (Store) c.Guild = guild;
            Session session = mGame.Sessions().FirstOrDefault(s => s.InWorld && s.Character == c);
            if (session != null) session.JoinedGuild();
            return true;
        }

        /// <summary>The named character's player switches to the job (JobID): the server announces it to that player.</summary>
        public bool SwitchJob(string character, int job)
        {
            Session session = Player(character);
            if (session != null) session.SwitchJob(job);
            return session != null;
        }

        /// <summary>The named character's main inventory gets the size; its player in the world is told.</summary>
        public bool GrowBag(string character, int size)
        {
            Session session = Player(character);
            if (session != null) session.GrowBag(size);
            return session != null;
        }

        /// <summary>A system line of the server in the named character's chat, with a notification (CHAT_ALERT).</summary>
        public bool Alert(string character, string text)
        {
            Session session = Player(character);
            if (session != null) session.Alert(text);
            return session != null;
        }

        /// <summary>Closes the game connection of the named character's player, as a server going away does.</summary>
        public bool Disconnect(string character)
        {
            Session session = mGame.Sessions().FirstOrDefault(s => s.Character != null && s.Character.Name == character);
            if (session != null) session.Close();
            return session != null;
        }

        /// <summary>Whether the named character's player is in the world (spawned, seen by the others).</summary>
        public bool InWorld(string character) { return Player(character) != null; }

        /// <summary>The players on the channel, as the channel list counts them.</summary>
        public int Online(int channel) { return mGame.Online(channel); }

        /// <summary>A screen announcement of the server to every player in the world (tick in ms; -1: the quest banner).</summary>
        public void Announce(string title, string message, int tick)
        {
            foreach (Session session in mGame.Sessions().Where(s => s.InWorld)) session.Announce(title, message, tick);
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
