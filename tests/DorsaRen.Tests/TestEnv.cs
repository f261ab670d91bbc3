using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using TournamentServer;
using ValneTix.Common;
using ValneTix.Cyrano;
using Xunit;

// The program's singletons (AppState, the Cyrano port, the preferences) are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorsaRen.Tests
{
    /// <summary>
    /// What the program sets up at its start, set up once for the test run: a data folder of the
    /// run's own, one AppState whose DeviceList listens on the Cyrano port, and the stand-in
    /// tournament server that ServiceClient points at.
    /// </summary>
    internal static class TestEnv
    {
        /// <summary>
        /// Not 50100, so the tests can run beside a running program
        /// </summary>
        public const int CyranoPort = 50190;
        public const string LiveToken = "LIVE-TOKEN";

        public static readonly AppState State;
        public static StandInServer Server { get; private set; }
        public static int ServerPort { get; private set; }

        static TestEnv()
        {
            PathManager.AppDataPath = Path.Combine(Path.GetTempPath(), "DorsaRenTests-" + Guid.NewGuid().ToString("N"));
            State = AppState.Load();
            CyranoConnection.Create(State.Devices, CyranoPort);
            NewServer();
        }

        /// <summary>
        /// A fresh stand-in server (the data file as shipped) on a free port; ServiceClient and
        /// FTLiveURL point at it.
        /// </summary>
        public static void NewServer()
        {
            Server?.Stop();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            ServerPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new StandInServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tournament.json"), LiveToken);
            Server.Start(ServerPort);
            ServiceClient.SetServer("127.0.0.1:" + ServerPort);
            LiveScores.LiveScoresUploaderThread.FTLiveURL = "http://127.0.0.1:" + ServerPort;
        }

        /// <summary>
        /// A read-back route of the stand-in server ("stub/received", "api/livescores", ...), parsed
        /// </summary>
        public static JToken Read(string path)
        {
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
                return JToken.Parse(web.DownloadString("http://127.0.0.1:" + ServerPort + "/" + path));
        }

        /// <summary>
        /// What the server took on one route, e.g. "PUT /api/v1/poolbouts/4011/scores" (Status, Body)
        /// </summary>
        public static JToken[] Received(string methodAndRoute)
        {
            return Read("stub/received").Where(r => (string)r["Method"] + " " + (string)r["Route"] == methodAndRoute).ToArray();
        }

        /// <summary>
        /// Polls until the condition holds, up to 5 s (uploads, file watchers and replies run on
        /// threads of their own)
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100; i++, Thread.Sleep(50))
                if (condition())
                    return true;
            return false;
        }

        /// <summary>
        /// Writes a Mask file over in place, as the README describes: padded to one length and not
        /// truncated first, since the watcher drops a write that comes right after a truncation
        /// </summary>
        public static void WriteInPlace(string file, string text)
        {
            using (var f = new FileStream(file, FileMode.OpenOrCreate, FileAccess.Write))
            {
                byte[] bytes = Encoding.Default.GetBytes(text.PadRight(2000) + "\n");
                f.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// The shared AppState as at a first start: no devices, no tournament, default switches.
        /// </summary>
        public static AppState Reset()
        {
            typeof(AppState).GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, State);
            foreach (ScoringDevice dev in State.Devices.ToList())
            {
                dev.Shutdown();
                State.Devices.RemoveDevice(dev);
            }
            State.CurTournID = 0;
            State.CurTournName = State.CurTournGuid = State.CurTournAuth = "";
            State.UseFIEIDs = false;
            State.NoUnassignedHello = false;
            State.EnableLogging = false;
            State.SwapBehavior = true;
            State.TranslateChars = false;
            File.Delete(Path.Combine(PathManager.AppDataPath, "DorsaRen.xml"));
            return State;
        }
    }
}
