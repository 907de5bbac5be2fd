// Stand-in backend: the console program (dotnet run --project stubs/GameServer -- --data 002_Game/data); its standard input is the operator's console.
using System;
using System.Globalization;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        /// <summary>How long an operator's screen announcement shows, in milliseconds.</summary>
        const int AnnounceMs = 5000;

        const string Commands = "bag <character> <size> | announce <title> <message> | alert <character> <text> | guild <character> <guild>";

        public static int Main(string[] args)
        {
            Backend backend = new Backend();
            string data = "002_Game/data";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--data": data = args[i + 1]; break;
                    case "--address": backend.Address = args[i + 1]; break;
                    case "--web-port": backend.WebPort = int.Parse(args[i + 1]); break;
                    case "--game-port": backend.GamePort = int.Parse(args[i + 1]); break;
                    case "--clock":
                        {
                            // The clock starts at that time and runs on from there.
                            DateTime start = DateTime.ParseExact(args[i + 1], "yyyy-MM-ddTHH:mm", CultureInfo.InvariantCulture), began = DateTime.Now;
                            Backend.Clock = () => start + (DateTime.Now - began);
                            break;
                        }
                    default:
                        Console.Error.WriteLine("usage: GameServer [--data FOLDER] [--address IP] [--web-port N] [--game-port N] [--clock yyyy-MM-ddTHH:mm]");
                        return 2;
                }
            }
            backend.Start(data);
            Console.WriteLine("GameServer: web http://" + backend.Address + ":" + backend.WebPort + "/, game " + backend.Address + ":" + backend.GamePort + ", data " + data
                + ", clock " + Backend.Clock().ToString("yyyy-MM-ddTHH:mm", CultureInfo.InvariantCulture));
            Console.WriteLine("GameServer: operator commands, one a line: " + Commands);
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    if (line.Trim().Length > 0) Console.WriteLine("GameServer: " + Operate(backend, line));
            }) { IsBackground = true, Name = "GameServer.Console" }.Start();
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.WaitOne();
            backend.Stop();
            return 0;
        }

        /// <summary>One operator command: what it did, or the commands' usage.</summary>
        static string Operate(Backend backend, string line)
        {
            string[] word = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            int size;
            bool done;
            if (word.Length < 3) return "usage: " + Commands;
            switch (word[0])
            {
                case "bag":
                    if (!int.TryParse(word[2], out size)) return "usage: " + Commands;
                    done = backend.GrowBag(word[1], size);
                    break;
                case "announce":
                    backend.Announce(word[1], word[2], AnnounceMs);
                    return "announced to every player in the world";
                case "alert": done = backend.Alert(word[1], word[2]); break;
                case "guild": done = backend.JoinGuild(word[1], word[2]); break;
                default: return "usage: " + Commands;
            }
            return done ? "done" : "no character " + word[1] + (word[0] == "guild" ? "" : " in the world");
        }
    }
}
