/*
 * Runs the program's Cyrano exchanges end to end. Each test resets state through TestEnv and makes
 * Machine objects, each binding a loopback UDP socket and registering a ScoringDevice for it. The
 * test then sends Cyrano messages to the program's port and checks the replies, along with the
 * requests the program made to the server behind ServiceClient. A Machine keeps the last DISP it
 * received as its loaded bout, so each Next, Info or End sends back the bout the program last
 * displayed. Tests that change server data call TestEnv.NewServer first.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using DorsaRen.LiveScores;
using DorsaRen.Properties;
using Newtonsoft.Json.Linq;
using ValneTix.Cyrano;
using Xunit;

namespace DorsaRen.Tests
{
    /// <summary>
    /// A scoring machine as the program meets it: a UDP socket on a loopback address of its own that
    /// talks to the program's Cyrano port. Like a machine it loads each DISP it gets and sends that
    /// bout back, the fencer IDs as the text it received (IncomingID).
    /// </summary>
    internal sealed class Machine : IDisposable
    {
        /// <summary>
        /// Shared by all machines in the process; it starts at -1, so the first increment gives 0
        /// and the first machine binds 127.0.0.2.
        /// </summary>
        private static int s_host = -1;
        private readonly UdpClient m_udp;
        private readonly string m_strip;
        public readonly ScoringDevice Device;
        /// <summary>
        /// The bout as the machine holds it: replaced by each DISP received, and copied into every
        /// later command it sends.
        /// </summary>
        public CyranoMessage Bout;

        /// <summary>
        /// The machine and its device, added as EditDeviceForm adds one, then given its use (one of
        /// UsePool, UseDEBout, UseTeamPoolBout, UseStrip; none: unassigned)
        /// </summary>
        public Machine(AppState state, string strip, Action<ScoringDevice> use = null, Action<ScoringDevice> setup = null)
        {
            m_strip = strip;
            // Each machine gets its own loopback host, 127.0.0.(2 + n mod 250), where n counts the
            // machines made; port 0 lets the system choose a free port. For example, the third
            // machine made binds 127.0.0.4.
            m_udp = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0." + (2 + Interlocked.Increment(ref s_host) % 250)), 0));
            // Until a DISP arrives, the machine holds an empty INFO: version 1.0, no weapon, event
            // 0, a 3:00 clock, waiting for a new bout.
            Bout = new CyranoMessage(CyranoVersion.Cyrano10, CyranoCommand.Info, strip, "", 0)
                { Stopwatch = new CyranoTime(3, 0), State = CyranoMachineState.WaitingForNewBout };
            Device = new ScoringDevice(state) { StripNumber = strip };
            // setup runs before the device joins the list; use runs only after the device has the
            // socket's address and port.
            setup?.Invoke(Device);
            state.Devices.AddDevice(Device);
            var ep = (IPEndPoint)m_udp.Client.LocalEndPoint;
            Device.Address = ep.Address;
            Device.Port = ep.Port;
            use?.Invoke(Device);
        }

        public CyranoMessage Next() => Send(CyranoCommand.Next);
        public CyranoMessage Prev() => Send(CyranoCommand.Previous);

        /// <summary>
        /// INFO with the machine's state and score; most get no reply, so the wait is short
        /// </summary>
        public CyranoMessage Info(CyranoMachineState state, int left, int right, Action<CyranoMessage> change = null, int wait = 300)
        {
            // The state and scores are stored in Bout itself, so later messages, End included,
            // carry them too.
            Bout.State = state;
            Bout.LeftFencer.Score = left;
            Bout.RightFencer.Score = right;
            return Send(CyranoCommand.Info, change, wait);
        }

        /// <summary>
        /// END: an INFO in state E, V for the higher score (a tie: for the side with priority)
        /// </summary>
        public CyranoMessage End(int left, int right, Action<CyranoMessage> change = null)
        {
            // d > 0 means the left fencer wins. For example, End(4, 4) with priority right gives d
            // = -1, so left is Defeat and right is Victory; a tie with no priority gives 0 and
            // both sides Undefined.
            int d = left != right ? left - right : Bout.Priority == CyranoPriority.Left ? 1 : Bout.Priority == CyranoPriority.Right ? -1 : 0;
            Bout.LeftFencer.ScoreState = d > 0 ? CyranoScoreState.Victory : d < 0 ? CyranoScoreState.Defeat : CyranoScoreState.Undefined;
            Bout.RightFencer.ScoreState = d < 0 ? CyranoScoreState.Victory : d > 0 ? CyranoScoreState.Defeat : CyranoScoreState.Undefined;
            // Waits 3 s instead of 300 ms, since the program answers an END with ACK or NAK.
            return Info(CyranoMachineState.EndingBout, left, right, change, 3000);
        }

        /// <summary>
        /// Sends the loaded bout with this command (changed as given) and returns the reply, or null
        /// </summary>
        public CyranoMessage Send(CyranoCommand cmd, Action<CyranoMessage> change = null, int wait = 3000)
        {
            // A new message with the loaded bout's version, weapon and event, this machine's strip
            // and the given command. The bout's settable properties, then each fencer's, are
            // copied onto it.
            var msg = new CyranoMessage(Bout.Version, cmd, m_strip, Bout.Weapon, Bout.EventID);
            Copy(Bout, msg);
            Copy(Bout.LeftFencer, msg.LeftFencer);
            Copy(Bout.RightFencer, msg.RightFencer);
            // Set after the copy, so the machine reports 99 whatever the loaded bout held; change
            // runs later and can still override it.
            msg.NameMaxLen = 99;
            change?.Invoke(msg);
            byte[] bytes = Encoding.ASCII.GetBytes(msg.ToString());
            // Sent as ASCII to the program's Cyrano port on loopback; the reply comes back to this
            // machine's own socket.
            m_udp.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, TestEnv.CyranoPort));
            return Receive(wait);
        }

        public CyranoMessage Receive(int wait = 3000)
        {
            // With the timeout set, Receive throws a SocketException when nothing arrives in time,
            // and that becomes a null reply.
            m_udp.Client.ReceiveTimeout = wait;
            try
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                // Single: each datagram must hold exactly one message. Only a DISP replaces the
                // loaded bout; any other reply leaves it as it was.
                CyranoMessage msg = CyranoMessage.Parse(Encoding.ASCII.GetString(m_udp.Receive(ref from)), from.Address.ToString()).Single();
                if (msg.Command == CyranoCommand.Display)
                    Bout = msg;
                return msg;
            }
            catch (SocketException)
            {
                return null;
            }
        }

        private static void Copy<T>(T from, T to)
        {
            // Only properties of the static type T that have a public setter are copied; the rest
            // are skipped.
            foreach (PropertyInfo p in typeof(T).GetProperties().Where(p => p.GetSetMethod() != null))
                p.SetValue(to, p.GetValue(from));
        }

        public void Dispose() => m_udp.Close();

        // (the stand-in server compiles the API classes too, so the tests do not name them)
        public static Action<ScoringDevice> UsePool(long eventID, long poolID) => d => d.SetEventAndUsage(ServiceClient.GetEvent(eventID),
            ServiceClient.GetCurrentRoundPools(eventID).Single(p => p.ID == poolID), null, null);
        /// <summary>
        /// Each Use helper returns an action for the Machine constructor. The action fetches the
        /// event, plus a pool, an elimination bout or a team pool bout, through ServiceClient and
        /// passes them to SetEventAndUsage, with null for the others.
        /// </summary>
        public static Action<ScoringDevice> UseDEBout(long eventID, long boutID) => d => d.SetEventAndUsage(ServiceClient.GetEvent(eventID),
            null, ServiceClient.GetElimBout(boutID), null);
        /// <summary>
        /// The team pool bout is always looked up in event 202, pool 302.
        /// </summary>
        public static Action<ScoringDevice> UseTeamPoolBout(long boutID) => d => d.SetEventAndUsage(ServiceClient.GetEvent(202),
            null, null, ServiceClient.GetPoolBouts(302).Single(b => b.BoutID == boutID));
        /// <summary>
        /// With no pool or bout, the device has only an event; the SmartNext test uses this so the
        /// program picks bouts by strip.
        /// </summary>
        public static Action<ScoringDevice> UseStrip(long eventID) => d => d.SetEventAndUsage(ServiceClient.GetEvent(eventID), null, null, null);

        /// <summary>
        /// A DISP of these two fencers (competitor IDs, sent in base 36)
        /// </summary>
        public static void AssertDisp(CyranoMessage disp, long left, long right)
        {
            // disp?.Command makes a missing reply fail on this assert instead of raising a
            // NullReferenceException below.
            Assert.Equal(CyranoCommand.Display, disp?.Command);
            Assert.Equal(Base36.NumberToBase36(left), disp.LeftFencer.IncomingID);
            Assert.Equal(Base36.NumberToBase36(right), disp.RightFencer.IncomingID);
        }

        public static JToken Body(string methodAndRoute)
        {
            // Exactly one such request must have been recorded, and it must have been answered
            // with status 200.
            JToken received = Assert.Single(TestEnv.Received(methodAndRoute));
            Assert.Equal(200, (int)received["Status"]);
            return received["Body"];
        }
    }

    /// <summary>
    /// The Cyrano exchanges, each through DeviceList and CyranoConnection over UDP on loopback, with the
    /// stand-in server behind ServiceClient
    /// </summary>
    public class CyranoExchangeTests
    {
        private const string kTournGuid = "6f1c2d3e-4b5a-4c7d-8e9f-0a1b2c3d4e5f";
        /// <summary>
        /// Short names for the two replies an END can get.
        /// </summary>
        private static readonly CyranoCommand ACK = CyranoCommand.Acknowledge, NAK = CyranoCommand.NotAcknowledge;

        [Fact]
        public void HelloReachesEveryEnabledAssignedDevice()
        {
            AppState state = TestEnv.Reset();
            using (var assigned = new Machine(state, "1", Machine.UsePool(201, 301)))
            using (var disabled = new Machine(state, "2", Machine.UseDEBout(203, 5032), d => d.Disabled = true))
            using (var unassigned = new Machine(state, "9"))
            {
                // The assigned and unassigned devices both get a HELLO; the disabled one gets
                // none, shown by a 300 ms wait that returns null.
                state.Devices.SendHello();
                CyranoMessage hello = assigned.Receive();
                Assert.Equal(CyranoCommand.Hello, hello?.Command);
                Assert.Equal("1", hello.StripNum);
                Assert.Equal(201, hello.EventID);
                // The HELLO carries the assigned event's ID and weapon.
                Assert.Equal("F", hello.Weapon);
                Assert.Equal(CyranoCommand.Hello, unassigned.Receive()?.Command);
                Assert.Null(disabled.Receive(300));

                // With this switch on, only the assigned device is greeted.
                state.NoUnassignedHello = true;
                state.Devices.SendHello();
                Assert.Equal(CyranoCommand.Hello, assigned.Receive()?.Command);
                Assert.Null(unassigned.Receive(300));
            }
        }

        [Fact]
        public void NextAndPrevWalkThePoolBoutsInOrder()
        {
            AppState state = TestEnv.Reset();
            using (var m = new Machine(state, "1", Machine.UsePool(201, 301)))
            {
                // Pool 301 has four fencers, 1001 to 1004, and so six bouts; the first DISP is
                // bout 1 of table P1.
                Machine.AssertDisp(m.Next(), 1001, 1004);
                Assert.Equal(201, m.Bout.EventID);
                Assert.Equal("P1", m.Bout.PoolTableNum);
                Assert.Equal(1, m.Bout.SequenceNum);
                Machine.AssertDisp(m.Next(), 1002, 1003);
                // Prev steps back to bout 1, so the loop's Next calls give bouts 2 to 6.
                Machine.AssertDisp(m.Prev(), 1001, 1004);
                for (int seq = 2; seq <= 6; seq++)
                    Assert.Equal(seq, m.Next()?.SequenceNum);
                Machine.AssertDisp(m.Bout, 1001, 1002);

                // none after the last: the reply clears the machine
                CyranoMessage cleared = m.Next();
                Assert.Equal(CyranoMachineState.WaitingForNewBout, cleared?.State);
                // Cleared means neither side has an ID, whether empty or absent.
                Assert.True(string.IsNullOrEmpty(cleared.LeftFencer.IncomingID) && string.IsNullOrEmpty(cleared.RightFencer.IncomingID));
            }
        }

        [Fact]
        public void NextGivesATeamPoolMatchsEncounters()
        {
            AppState state = TestEnv.Reset();
            using (var m = new Machine(state, "2", Machine.UseTeamPoolBout(4021)))
            {
                // Team pool bout 4021 opens with encounter 1, and each Next gives the encounter
                // after it.
                CyranoMessage disp = m.Next();
                Machine.AssertDisp(disp, 2213, 2223);
                Assert.True(disp.IsTeam);
                Assert.Equal(1, disp.EncounterNum);
                disp = m.Next();
                Machine.AssertDisp(disp, 2211, 2222);
                Assert.Equal(2, disp.EncounterNum);
            }
        }

        [Fact]
        public void NextGivesTheChosenDEBoutAndEndSendsItsResult()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            using (var m = new Machine(state, "1", Machine.UseDEBout(203, 5031)))
            {
                CyranoMessage disp = m.Next();
                Machine.AssertDisp(disp, 1031, 1038);   // the left-hander on strip left
                Assert.Equal("T8", disp.PoolTableNum);
                Assert.Equal(1, disp.SequenceNum);
                // 15-9 makes the left fencer, 1031, the winner.
                Assert.Equal(ACK, m.End(15, 9)?.Command);

                JToken body = Machine.Body("PUT /api/v1/elimbouts/5031/scores");
                // The result is sent as winner, loser and their two scores.
                Assert.Equal(new long[] { 1031, 1038, 15, 9 }, new[] { "WinnerID", "LoserID", "WinnerScore", "LoserScore" }.Select(k => (long)body[k]));
                // Once scored, the bout is no longer among event 203's unfenced bouts.
                Assert.DoesNotContain(ServiceClient.GetUnfencedElimBouts(203, false, 2), b => b.BoutID == 5031);
            }
        }

        [Fact]
        public void SmartNextGivesTheStripsDEBoutsInStartTimeOrderAcrossEvents()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            state.CurTournID = 2;
            // Strip 3 has only event 203 as its use; with SmartNext on, the program chooses each
            // next bout itself.
            using (var m = new Machine(state, "3", Machine.UseStrip(203), d => d.SmartNext = true))
            {
                Machine.AssertDisp(m.Next(), 1036, 1033);
                // By start time, the strip's first bout is sequence 3, not 1.
                Assert.Equal(3, m.Bout.SequenceNum);
                Assert.Equal(ACK, m.End(15, 10)?.Command);
                Machine.AssertDisp(m.Next(), 1037, 1032);
                Assert.Equal(ACK, m.End(15, 11)?.Command);

                // next is event 204's bout on this strip
                Machine.AssertDisp(m.Next(), 1041, 1044);
                // Moving to the other event changes both the DISP's event and the device's own
                // EventID.
                Assert.Equal(204, m.Bout.EventID);
                Assert.Equal(204, m.Device.EventID);
                Assert.Equal(ACK, m.End(15, 12)?.Command);
                Assert.Equal(1041, (long)Machine.Body("PUT /api/v1/elimbouts/5041/scores")["WinnerID"]);
                // With no bouts left on the strip, the reply clears the machine.
                Assert.Equal(CyranoMachineState.WaitingForNewBout, m.Next()?.State);
            }
        }

        [Fact]
        public void TeamDEMatchRunsItsEncountersWithTheRunningScoreToTheFinalResult()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            // The match's nine encounters as the server holds them, read before any is fenced.
            var encounters = ServiceClient.GetTeamMatch(6051).Encounters;
            using (var m = new Machine(state, "4", Machine.UseDEBout(205, 5051)))
            {
                for (int k = 1; k <= 9; k++)
                {
                    CyranoMessage disp = m.Next();
                    Machine.AssertDisp(disp, encounters[k - 1].FencerIDLeft, encounters[k - 1].FencerIDRight);
                    Assert.True(disp.IsTeam);
                    Assert.Equal(k, disp.EncounterNum);
                    // Each DISP opens at the running score of the match: encounter k shows 5(k-1)
                    // to 3(k-1) and ends at 5k to 3k. For example, encounter 3 opens at 10-6 and
                    // closes at 15-9.
                    Assert.Equal(new[] { 5 * (k - 1), 3 * (k - 1) }, new[] { disp.LeftFencer.Score.Value, disp.RightFencer.Score.Value });
                    Assert.Equal(ACK, m.End(5 * k, 3 * k)?.Command);
                }
            }
            // Each encounter's stored score is the running total: 5, 10 and so on up to 45 on the
            // left.
            Assert.Equal(Enumerable.Range(1, 9).Select(k => 5 * k), ServiceClient.GetTeamMatch(6051).Encounters.Select(e => e.ScoreLeft));
            JToken final = Machine.Body("PUT /api/v1/elimbouts/5051/scores");
            // The final result is the last running score, 45-27, and the winner is the team entry
            // 7051.
            Assert.Equal(45, (int)final["WinnerScore"]);
            Assert.Equal(27, (int)final["LoserScore"]);
            Assert.Equal(7051, ServiceClient.GetElimBout(5051).Winner.ID);
        }

        [Fact]
        public void FieIdsAndTranslateOptionsShapeTheDispAndTheEndStillMatches()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            // With both options on, the DISP carries FIE IDs in place of competitor IDs and names
            // without accents.
            state.UseFIEIDs = true;
            state.TranslateChars = true;
            using (var m = new Machine(state, "1", Machine.UsePool(201, 301)))
            {
                CyranoMessage disp = m.Next();
                Assert.Equal("3926920", disp?.LeftFencer.IncomingID);
                Assert.Equal("3950677", disp.RightFencer.IncomingID);
                Assert.Equal("MULLER Jorg", disp.LeftFencer.Name);
                Assert.Equal("NAGY David", disp.RightFencer.Name);
                Assert.Equal(ACK, m.End(5, 2)?.Command);
                // The END carries the FIE IDs back, yet the posted result names competitor 1001.
                Assert.Equal(1001, (long)Machine.Body("PUT /api/v1/poolbouts/4011/scores")["WinnerID"]);
            }
            using (var de = new Machine(state, "3", Machine.UseDEBout(203, 5033)))
            {
                CyranoMessage disp = de.Next();
                Assert.Equal("OZDEMIR Kerem", disp?.RightFencer.Name);
                // The referee's name is translated as well.
                Assert.Equal("CHATEAU Helene", disp.RefereeName);
            }
        }

        [Fact]
        public void SwappedFencersStaySwappedInTheNextEncounter()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            using (var m = new Machine(state, "2", Machine.UseTeamPoolBout(4021)))
            {
                Machine.AssertDisp(m.Next(), 2213, 2223);
                // The machine swaps sides and an INFO reports it; LastSwapped is polled because it
                // is set some time after the INFO arrives.
                m.Bout.SwapFencers();
                m.Info(CyranoMachineState.Fencing, 0, 0);
                Assert.True(TestEnv.WaitFor(() => m.Device.LastSwapped));
                // 3-5 with the sides swapped is stored as 5-3 in the match's own order.
                Assert.Equal(ACK, m.End(3, 5)?.Command);
                var first = ServiceClient.GetTeamMatch(6021).Encounters[0];
                Assert.Equal(new[] { 5, 3 }, new[] { first.ScoreLeft, first.ScoreRight });

                CyranoMessage disp = m.Next();
                // The next encounter comes out swapped as well, both the fencers and the running
                // score.
                Machine.AssertDisp(disp, 2222, 2211);
                Assert.Equal(new[] { 3, 5 }, new[] { disp.LeftFencer.Score.Value, disp.RightFencer.Score.Value });
            }
        }

        [Fact]
        public void EndSendsThePoolResultAndAcks()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            using (var m = new Machine(state, "1", Machine.UsePool(201, 301)))
            {
                m.Next();
                // 3-5 makes the right fencer, 1004, the winner.
                Assert.Equal(ACK, m.End(3, 5)?.Command);
                JToken body = Machine.Body("PUT /api/v1/poolbouts/4011/scores");
                Assert.Equal(new long[] { 1004, 1001, 5, 3 }, new[] { "WinnerID", "LoserID", "WinnerScore", "LoserScore" }.Select(k => (long)body[k]));
                // The first bout of pool 301 now shows a victory with 5 on the right.
                Assert.Equal("V5", ServiceClient.GetPoolBouts(301).First().RightScore);
            }
        }

        [Fact]
        public void TiedEndWithoutPriorityIsRefusedWithTheNoPriorityError()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            using (var m = new Machine(state, "1", Machine.UsePool(201, 301)))
            {
                m.Next();
                // A 4-4 END with no priority is refused: the error is kept on the device and
                // nothing is sent to the server.
                Assert.Equal(NAK, m.End(4, 4)?.Command);
                Assert.Equal(Strings.Error_NoPriority, m.Device.ErrorMessage);
                Assert.Empty(TestEnv.Received("PUT /api/v1/poolbouts/4011/scores"));

                // With priority on the right, End marks the right fencer the winner of the same
                // 4-4.
                m.Bout.Priority = CyranoPriority.Right;
                Assert.Equal(ACK, m.End(4, 4)?.Command);
                Assert.Equal(1004, (long)Machine.Body("PUT /api/v1/poolbouts/4011/scores")["WinnerID"]);
            }
        }

        [Fact]
        public void FaveroReserveFlagAtEndPutsTheReserveIntoTheLaterEncounters()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            // With this device type, a reserve flag carried by the END is taken as a substitution.
            using (var m = new Machine(state, "4", Machine.UseDEBout(205, 5051), d => d.DeviceType = DeviceType.FaveroFA07))
            {
                Machine.AssertDisp(m.Next(), 2513, 2523);
                // The flag is set on the loaded bout, so the End below sends it.
                m.Bout.LeftFencer.IntroReserve = "R";
                Assert.Equal(ACK, m.End(5, 3)?.Command);
                JToken body = Machine.Body("POST /api/v1/teammatches/6051/reserve");
                Assert.Equal(2513, (long)body["FencerID"]);
                Assert.Equal(1, (int)body["EncounterNum"]);
                // Takes every fourth encounter, at indexes 0, 4 and 8. The first, already fenced,
                // keeps 2513; the later two now have the reserve 2514.
                Assert.Equal(new long[] { 2513, 2514, 2514 }, ServiceClient.GetTeamMatch(6051).Encounters.Where((e, i) => i % 4 == 0).Select(e => e.FencerIDLeft));
            }
        }

        /// <summary>
        /// Records every state the device pushes to its mini strip view.
        /// </summary>
        private class ViewSpy : IMiniStripView
        {
            public readonly ConcurrentQueue<CyranoMessage> States = new ConcurrentQueue<CyranoMessage>();
            public void UpdateState(CyranoMessage inMsg) => States.Enqueue(inMsg);
            public void SetLocation(int x, int y) { }
            public bool ShowInTaskbar { get; set; }
        }

        [Fact]
        public void InfoReachesStatusLiveViewLiveScoresBoutActionsAndForwarders()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            state.CurTournID = 2;
            state.CurTournGuid = kTournGuid;
            // The live-scores settings are static, so they are saved here and put back in finally.
            string token = LiveScoresUploadMgr.FTLiveToken;
            bool enabled = LiveScoresUploadMgr.LiveScoresEnabled;
            var view = new ViewSpy();
            var listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            // Forwards strip 1 to a UDP listener on a free loopback port; it is added only after
            // the first DISP.
            var fwd = new ForwardData("1", "127.0.0.1", ((IPEndPoint)listener.Client.LocalEndPoint).Port.ToString(), "note");
            try
            {
                LiveScoresUploadMgr.LiveScoresEnabled = true;
                LiveScoresUploadMgr.FTLiveToken = TestEnv.LiveToken;
                using (var m = new Machine(state, "1", Machine.UsePool(201, 301), d => { d.LiveStripNumber = "L1"; d.PostBoutActions = true; d.View = view; }))
                {
                    m.Next();
                    Assert.True(ForwardMgr.Add(fwd));
                    m.Info(CyranoMachineState.Fencing, 0, 0);
                    m.Info(CyranoMachineState.Fencing, 1, 0);

                    // Both INFOs reached the view; the last carries the left fencer's ID and a
                    // score of 1.
                    Assert.True(TestEnv.WaitFor(() => view.States.Count == 2));
                    Assert.Equal(1001, view.States.Last().LeftFencer.ID);
                    Assert.Equal(1, view.States.Last().LeftFencer.Score);
                    Assert.Equal(Strings.ScoringDevice_Fencing, m.Device.StatusMessage);
                    // The bout-action and live-score uploads are not done by the time Info
                    // returns, so each is polled until it appears.
                    Assert.True(TestEnv.WaitFor(() => TestEnv.Read("api/v1/bouts/4011/actions").Any(a => (string)a["Action"] == "ScoreChanged" && (int)a["Score2"] == 1)));
                    Assert.True(TestEnv.WaitFor(() => (int?)TestEnv.Read("api/livescores").SelectToken("L1.Left.Score") == 1));
                    // Live scores carry the fencer's FIE ID, not the competitor ID.
                    Assert.Equal(3926920, (long)TestEnv.Read("api/livescores").SelectToken("L1.Left.ID"));

                    listener.Client.ReceiveTimeout = 3000;
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    // The forwarded datagram is the INFO itself, strip included.
                    CyranoMessage forwarded = CyranoMessage.Parse(Encoding.ASCII.GetString(listener.Receive(ref from)), "").Single();
                    Assert.Equal(CyranoCommand.Info, forwarded.Command);
                    Assert.Equal("1", forwarded.StripNum);
                }
            }
            finally
            {
                // This cleanup runs even when an assert above fails.
                ForwardMgr.Delete(fwd);
                listener.Close();
                LiveScoresUploadMgr.LiveScoresEnabled = enabled;
                LiveScoresUploadMgr.FTLiveToken = token;
            }
        }

        [Fact]
        public void ReserveRequestInATeamMatchIsAnsweredWithTheReserveOnThatSide()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            using (var m = new Machine(state, "4", Machine.UseDEBout(205, 5051), d => d.DeviceType = DeviceType.AllstarFMA21))
            {
                Machine.AssertDisp(m.Next(), 2513, 2523);
                // The reserve request is set through change, on this outgoing INFO only, and the
                // wait is raised to 3 s because a DISP comes back.
                CyranoMessage disp = m.Info(CyranoMachineState.Halted, 0, 0, x => x.LeftFencer.IntroReserve = "R", 3000);
                // The reply puts the reserve 2514 on the left with the reserve flag; as a DISP, it
                // also becomes the loaded bout.
                Machine.AssertDisp(disp, 2514, 2523);
                Assert.Equal("R", disp.LeftFencer.IntroReserve);
                Assert.Equal(ACK, m.End(5, 3)?.Command);   // the encounter goes on with the reserve
            }
        }

        [Fact]
        public void SendDataPutsNamesOrTheClockOnTheMachine()
        {
            AppState state = TestEnv.Reset();
            using (var m = new Machine(state, "5"))
            {
                // An unassigned device can still be given names and countries, which the program
                // sends as a DISP.
                m.Device.SetData(CyranoVersion.Cyrano10, "LEFT Anna", "FRA", "RIGHT Bob", "GER", null);
                CyranoMessage disp = m.Receive();
                Assert.Equal(CyranoCommand.Display, disp?.Command);
                Assert.Equal(new[] { "LEFT Anna", "FRA", "RIGHT Bob", "GER" }, new[] { disp.LeftFencer.Name, disp.LeftFencer.Country, disp.RightFencer.Name, disp.RightFencer.Country });

                // With empty names and a 1:30 clock, the DISP carries the clock as 90 seconds.
                m.Device.SetData(CyranoVersion.Cyrano10, "", "", "", "", new CyranoTime(1, 30));
                disp = m.Receive();
                Assert.Equal(CyranoCommand.Display, disp?.Command);
                Assert.Equal(90, disp.Stopwatch?.TotalSeconds);
            }
        }

        [Fact]
        public void MaskFileChangesShowInStatusAndAValidResultReachesTheServer()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            string dir = Path.Combine(Path.GetTempPath(), "DorsaRenMask-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Rewrites the device's ini file in place with a status, a 02:10 clock, both fencers'
            // licence IDs and any extra keys.
            void Write(string status, string more) => TestEnv.WriteInPlace(Path.Combine(dir, "aparat.ini"),
                "[Stan]\nFightStatus=" + status + "\nTime=02:10\nLPlayerLicense=1001\nRPlayerLicense=1004\n" + more);
            Write("Ready", "");
            string screen = Path.Combine(dir, "aparat.ini.screen.ini");
            // Fencing starting should clear this screen image, which is checked below.
            File.WriteAllText(screen, "[Screen1]\nModeName=aparat\nImage=touch.png\n");
            var dev = new ScoringDevice(state) { StripNumber = "1", DeviceType = DeviceType.InspirationPoint, MaskPath = dir };
            state.Devices.AddDevice(dev);
            // The device has no address; the watcher on its folder feeds it instead of UDP.
            MaskFileWatcher.AddOrUpdateDevice(dev);

            Thread.Sleep(300);
            Write("Fight", "Time=1:02:10\nLScore=1\nRScore=0\n");   // a clock not as MM:SS reads as 0:00
            Assert.True(TestEnv.WaitFor(() => dev.StatusMessage == Strings.ScoringDevice_Fencing));
            Assert.True(TestEnv.WaitFor(() => File.ReadAllText(screen).Contains("Image=\n")));   // the double-touch image cleared
            Thread.Sleep(300);   // the watcher takes a write only 250 ms after the last one
            // A valid result for pool bout 4011, 5-2, with the licence IDs of 1001 and 1004.
            Write("Valid", "FightMode=Poule\nFightID=4011\nLScore=5\nRScore=2\n");
            Assert.True(TestEnv.WaitFor(() => TestEnv.Received("PUT /api/v1/poolbouts/4011/scores").Any()));
            // Once the result is posted, the status shows the bout ending.
            Assert.Equal(Strings.ScoringDevice_Ending_bout, dev.StatusMessage);
            JToken body = Machine.Body("PUT /api/v1/poolbouts/4011/scores");
            Assert.Equal(new long[] { 1001, 1004, 5, 2 }, new[] { "WinnerID", "LoserID", "WinnerScore", "LoserScore" }.Select(k => (long)body[k]));
            dev.Shutdown();
            Directory.Delete(dir, true);
        }

        [Fact]
        public void DeviceListFileKeepsTheDevicesButNotTheirUse()
        {
            AppState state = TestEnv.Reset();
            const string ns = "https://www.scoring-vendor.example";
            var dev = new ScoringDevice(state)
            {
                StripNumber = "7", Address = IPAddress.Parse("127.0.0.7"), Port = 50107, DeviceType = DeviceType.VSM,
                CyranoVersion = CyranoVersion.Cyrano11, LiveStripNumber = "L7", SmartNext = false, Tags = "finals", NameMaxLen = 15
            };
            // The device is given a pool so the test can show that Save leaves its use out.
            Machine.UsePool(201, 301)(dev);
            string file = Path.GetTempFileName();
            // Both devices are written under one namespaced root element, as in a device list
            // file.
            using (var w = new XmlTextWriter(file, Encoding.Default))
            {
                w.WriteStartDocument();
                w.WriteStartElement("ScoringDevices", ns);
                dev.Save(w, false);
                new ScoringDevice(state) { StripNumber = "8" }.Save(w, false);
                w.WriteEndElement();
            }

            var doc = new XmlDocument();
            doc.Load(file);
            var mgr = new XmlNamespaceManager(doc.NameTable);
            mgr.AddNamespace("ft", ns);
            // Each ScoringDevice element is read back through ScoringDevice.Load, in document
            // order.
            ScoringDevice[] back = doc.SelectNodes("/ft:ScoringDevices/ft:ScoringDevice", mgr).Cast<XmlNode>().Select(n => ScoringDevice.Load(state, n)).ToArray();
            Assert.Collection(back,
                d =>
                {
                    Assert.Equal(new object[] { "7", IPAddress.Parse("127.0.0.7"), 50107, DeviceType.VSM, CyranoVersion.Cyrano11, "L7", false, "finals", 15 },
                        new object[] { d.StripNumber, d.Address, d.Port, d.DeviceType, d.CyranoVersion, d.LiveStripNumber, d.SmartNext, d.Tags, d.NameMaxLen });
                    // The use is not kept: no event, no pool, and the device reads as unassigned.
                    Assert.Equal(0, d.EventID);
                    Assert.Equal(0, d.CurBout.PoolID);
                    Assert.Equal(Strings.ScoringDevice_Unassigned, d.UseDescription);
                },
                d => Assert.Equal("8", d.StripNumber));
            File.Delete(file);
        }
    }
}
