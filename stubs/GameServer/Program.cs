// Stand-in backend: the console program (dotnet run --project stubs/GameServer -- --data 002_Game/data).
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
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
                    default:
                        Console.Error.WriteLine("usage: GameServer [--data FOLDER] [--address IP] [--web-port N] [--game-port N]");
                        return 2;
                }
            }
            backend.Start(data);
            Console.WriteLine("GameServer: web http://" + backend.Address + ":" + backend.WebPort + "/, game " + backend.Address + ":" + backend.GamePort + ", data " + data);
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.WaitOne();
            backend.Stop();
            return 0;
        }
    }
}
