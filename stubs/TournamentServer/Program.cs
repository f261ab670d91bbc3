// Stand-in for the tournament server and ValneTix Live, used for runs and tests.
using System;
using System.IO;
using System.Threading;

namespace TournamentServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 8123;
            string token = "", data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tournament.json");
            for (int i = 0; i < args.Length; i += 2)
            {
                string val = i + 1 < args.Length ? args[i + 1] : null;
                if (args[i] == "--port" && int.TryParse(val, out port)) continue;
                if (args[i] == "--token" && val != null) { token = val; continue; }
                if (args[i] == "--data" && val != null) { data = val; continue; }
                Console.Error.WriteLine("usage: TournamentServer.exe [--port 8123] [--token TOKEN] [--data tournament.json]");
                return 2;
            }
            // All data come from the one JSON file and every change stays in memory; nothing is
            // written back.
            var server = new StandInServer(data, token);
            server.Start(port);
            Console.WriteLine("Stand-in tournament server and ValneTix Live on http://127.0.0.1:{0}/ and http://localhost:{0}/ (data {1}, token \"{2}\")",
                port, data, token);
            Thread.Sleep(Timeout.Infinite); // until Ctrl+C or kill
            return 0;
        }
    }
}
