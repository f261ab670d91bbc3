using System.Linq;
using DorsaRen.LiveScores;
using DorsaRen.Properties;
using Newtonsoft.Json.Linq;
using ValneTix.Cyrano;
using Xunit;

namespace DorsaRen.Tests
{
    /// <summary>
    /// ServiceClient against the stand-in tournament server, one test per kind of call
    /// </summary>
    public class ServiceClientTests
    {
        [Fact]
        public void ListsAreReadBackFromTheServer()
        {
            TestEnv.Reset();
            // A fresh server reloads the data file, so bout 4011 is unfenced again even after
            // ScoresWrittenAreReadBackAsChanged has run.
            TestEnv.NewServer();
            // Assert.Collection needs exactly two tournaments, in this order.
            Assert.Collection(ServiceClient.GetTournaments(),
                t => Assert.True(t.ID == 1 && t.AllFinished),
                t => Assert.True(t.ID == 2 && !t.AllFinished && t.Name == "Spring Grand Prix 2025"));
            Assert.Equal("6f1c2d3e-4b5a-4c7d-8e9f-0a1b2c3d4e5f", ServiceClient.GetTournament(2).Guid);
            Assert.Equal(new long[] { 201, 202, 203, 204, 205, 206 }, ServiceClient.GetEvents(2).Select(e => e.ID));
            Assert.Equal("Team", ServiceClient.GetEvent(202).EventType);

            // Assert.Single fails unless event 201's current round has exactly one pool.
            var pool = Assert.Single(ServiceClient.GetCurrentRoundPools(201));
            Assert.Equal(301, pool.ID);
            Assert.Equal(4, pool.Competitors.Length);
            var bouts = ServiceClient.GetPoolBouts(301).ToArray();
            Assert.Equal(new long[] { 4011, 4012, 4013, 4014, 4015, 4016 }, bouts.Select(b => b.BoutID));
            Assert.Equal(3926920, bouts[0].LeftFencer.CompetitorFIEID);
            Assert.Equal("NAGY Dávid", bouts[0].RightFencer.Name);
            Assert.Equal(6021, ServiceClient.GetPoolBouts(302).First().TeamMatchID);

            // For event 203 the flag changes the count: false gives these four bouts and true
            // gives eight.
            Assert.Equal(new long[] { 5031, 5032, 5033, 5034 }, ServiceClient.GetUnfencedElimBouts(203, false, 2).Select(b => b.BoutID));
            Assert.Equal(8, ServiceClient.GetUnfencedElimBouts(203, true, 2).Count());
            var de = ServiceClient.GetElimBout(5051);
            Assert.Equal(6051, de.TeamMatchID);
            Assert.Null(de.Winner);

            var match = ServiceClient.GetTeamMatch(6051);
            Assert.Equal(9, match.Encounters.Length);
            Assert.Equal(2513, match.Encounters[0].FencerIDLeft);
            // All nine encounters of the unfenced match read back with -1 as the left score.
            Assert.All(match.Encounters, e => Assert.Equal(-1, e.ScoreLeft));
        }

        [Fact]
        public void WhatTheServerDoesNotHaveComesBackNull()
        {
            // No NewServer here, since each request names an event, match or round that the data
            // file lacks, so earlier writes cannot change the answers.
            TestEnv.Reset();
            Assert.Null(ServiceClient.GetCurrentRoundPools(203));
            Assert.Null(ServiceClient.GetEvent(999));
            Assert.Null(ServiceClient.GetTeamMatch(999));
            // An unknown event gives an empty sequence here, while the other calls give null.
            Assert.Empty(ServiceClient.GetUnfencedElimBouts(999, false, 2));
        }

        [Fact]
        public void ScoresWrittenAreReadBackAsChanged()
        {
            TestEnv.Reset();
            TestEnv.NewServer();
            // The score 5 goes with fencer 1004 and 3 with fencer 1001, and they read back as V5
            // on the right and D3 on the left.
            Assert.True(ServiceClient.SetPoolBoutScores(4011, 1004, 1001, 5, 3));
            var bout = ServiceClient.GetPoolBouts(301).First();
            Assert.Equal("D3", bout.LeftScore);
            Assert.Equal("V5", bout.RightScore);
            Assert.True(bout.IsCompleted);

            // Once 15 to 9 is written with 1038 first, 1038 becomes the winner and the bout leaves
            // the unfenced list.
            Assert.True(ServiceClient.SetElimBoutScores(5031, 1038, 1031, 15, 9));
            Assert.Equal(1038, ServiceClient.GetElimBout(5031).Winner.ID);
            Assert.DoesNotContain(ServiceClient.GetUnfencedElimBouts(203, false, 2), b => b.BoutID == 5031);

            // a write the server refuses (not the bout's fencers) is false
            Assert.False(ServiceClient.SetPoolBoutScores(4012, 1, 2, 5, 0));
        }

        [Fact]
        public void LiveUploadsReachLiveAndAWrongKeyIsReportedAsTheAccessKeyError()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            // PostStrips needs a tournament and a device with a live strip number, so both are set
            // here.
            state.CurTournID = 2;
            state.CurTournGuid = "6f1c2d3e-4b5a-4c7d-8e9f-0a1b2c3d4e5f";
            state.Devices.AddDevice(new ScoringDevice(state) { StripNumber = "1", LiveStripNumber = "L1" });
            // The token and switch are static and outlive this test, so they are saved here and
            // restored in finally.
            string token = LiveScoresUploadMgr.FTLiveToken;
            bool enabled = LiveScoresUploadMgr.LiveScoresEnabled;
            var mgr = new LiveScoresUploadMgr();
            try
            {
                LiveScoresUploadMgr.LiveScoresEnabled = true;
                LiveScoresUploadMgr.FTLiveToken = TestEnv.LiveToken;
                mgr.PostStrips(state);
                // The uploads run on another thread, so the test polls the server's read-back
                // route.
                Assert.True(TestEnv.WaitFor(() => (string)(TestEnv.Read("api/livescores/strips") as JObject)?["LiveStrips"] == "L1"));
                Assert.True(TestEnv.WaitFor(() => mgr.LastErrorMessage == ""));

                LiveScoresUploadMgr.FTLiveToken = "WRONG";
                var info = new CyranoMessage(CyranoVersion.Cyrano10, CyranoCommand.Info, "1", "F", 201) { Stopwatch = new CyranoTime(2, 0) };
                mgr.PostScores(state, info, "L1");
                // When the server refuses the key, the manager reports the access-key message and
                // the server stores no scores.
                Assert.True(TestEnv.WaitFor(() => mgr.LastErrorMessage == Strings.LiveScoresUploaderThread_Missing_or_invalid_ValneTix_Live_access_key_));
                Assert.Empty(TestEnv.Read("api/livescores"));
            }
            finally
            {
                // The manager is shut down before the statics are restored, so a pending upload
                // never runs with the restored token.
                mgr.Shutdown();
                LiveScoresUploadMgr.FTLiveToken = token;
                LiveScoresUploadMgr.LiveScoresEnabled = enabled;
            }
        }
    }
}
