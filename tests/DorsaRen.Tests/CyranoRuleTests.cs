/*
 * Drives simulated strips through bout exchanges and checks the replies against the server state
 * that TestEnv sets up. Each test starts from TestEnv.Reset, most also call TestEnv.NewServer, and
 * each wraps a Machine bound to a strip and to a pool, DE bout or team bout. Its Next, Prev, End
 * and Send calls return the reply, which is read here through ?. so a missing reply fails an
 * assertion instead of throwing. A refusal is checked three ways: a NAK reply, the device's
 * ErrorMessage formatted from Strings, and no score PUT listed by TestEnv.Received.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DorsaRen.Properties;
using ValneTix.Cyrano;
using Xunit;

namespace DorsaRen.Tests
{
    /// <summary>
    /// The rules the Cyrano exchanges rest on: bout order edges, the checks at END, ID translation and
    /// the team score carried from encounter to encounter
    /// </summary>
    public class CyranoRuleTests
    {
        /// <summary>
        /// Short names for the two reply commands that the End checks compare against.
        /// </summary>
        private static readonly CyranoCommand ACK = CyranoCommand.Acknowledge, NAK = CyranoCommand.NotAcknowledge;

        [Fact]
        public void PoolSequenceEdges()
        {
            AppState state = TestEnv.Reset();
            using (var m = new Machine(state, "1", Machine.UsePool(201, 301)))
            using (var vsm = new Machine(state, "2", Machine.UsePool(201, 301), d => d.DeviceType = DeviceType.VSM))
            {
                // PREV at bout 1 stays at bout 1
                m.Next();
                // PREV from the first bout returns that same bout, competitors 1001 and 1004, and
                // the sequence number does not drop below 1.
                Machine.AssertDisp(m.Prev(), 1001, 1004);
                Assert.Equal(1, m.Bout.SequenceNum);

                // the machine's bout number counts: NEXT from the last bout clears a machine, a VSM gets the last bout again
                Assert.Equal(CyranoMachineState.WaitingForNewBout, m.Send(CyranoCommand.Next, x => x.SequenceNum = 6)?.State);
                Machine.AssertDisp(vsm.Send(CyranoCommand.Next, x => x.SequenceNum = 6), 1001, 1002);
                Assert.Equal(6, vsm.Bout.SequenceNum);
            }
        }

        [Fact]
        public void PoolEndIsCheckedForPoolBoutAndWdx()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            using (var m = new Machine(state, "1", Machine.UsePool(201, 301)))
            {
                m.Next();
                // A pool number that differs from the assigned pool is refused, and the message
                // names both the received 2 and the expected 1.
                Assert.Equal(NAK, m.End(5, 3, x => x.PoolTableNum = "P2")?.Command);
                Assert.Equal(string.Format(Strings.Error_PoolNumMismatch, "2", 1), m.Device.ErrorMessage);
                // A sequence number of 9 is refused as an invalid pool bout number.
                Assert.Equal(NAK, m.End(5, 3, x => x.SequenceNum = 9)?.Command);
                Assert.Equal(Strings.Error_InvalidPoolSequenceNum, m.Device.ErrorMessage);

                // a withdrawal (A) or an exclusion (E) on either side is refused
                m.Device.ErrorMessage = "";
                Assert.Equal(NAK, m.End(5, 3, x => x.LeftFencer.ScoreState = CyranoScoreState.Withdrawal)?.Command);
                Assert.Equal(Strings.Error_WDXNotSupported, m.Device.ErrorMessage);
                m.Device.ErrorMessage = "";
                Assert.Equal(NAK, m.End(5, 3, x => x.RightFencer.ScoreState = CyranoScoreState.Exclusion)?.Command);
                Assert.Equal(Strings.Error_WDXNotSupported, m.Device.ErrorMessage);
                // None of the refused ENDs sent a score for the pool bout to the server.
                Assert.Empty(TestEnv.Received("PUT /api/v1/poolbouts/4011/scores"));
            }
        }

        [Fact]
        public void DEEndIsCheckedForTableAndBoutNumber()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            using (var m = new Machine(state, "1", Machine.UseDEBout(203, 5031)))
            {
                m.Next();
                // A table of 16 against an assigned table of 8 is refused, and both sizes appear
                // in the message.
                Assert.Equal(NAK, m.End(15, 9, x => x.PoolTableNum = "T16")?.Command);
                Assert.Equal(string.Format(Strings.Error_TableSizeMismatch, "16", 8), m.Device.ErrorMessage);
                // A table given as a bare 8, without the T, is refused as invalid rather than
                // compared.
                Assert.Equal(NAK, m.End(15, 9, x => x.PoolTableNum = "8")?.Command);
                Assert.Equal(Strings.Error_InvalidTable, m.Device.ErrorMessage);
                // Sequence 2 on a DE bout that expects 1 is refused, and both numbers appear in
                // the message.
                Assert.Equal(NAK, m.End(15, 9, x => x.SequenceNum = 2)?.Command);
                Assert.Equal(string.Format(Strings.Error_DESequenceMismatch, 2, 1), m.Device.ErrorMessage);
                Assert.Empty(TestEnv.Received("PUT /api/v1/elimbouts/5031/scores"));
                // After three refusals the unchanged END is still accepted, so a NAK leaves the
                // bout open for a correct retry.
                Assert.Equal(ACK, m.End(15, 9)?.Command);
            }
        }

        [Fact]
        public void IncomingIdsAreTranslatedBackAndUnknownOnesRefused()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            using (var m = new Machine(state, "1", Machine.UsePool(201, 301)))
            {
                // base 36 of the competitor ID
                Assert.Equal("RT", m.Next()?.LeftFencer.IncomingID);
                // A competitor ID that was not among those sent is refused with Error_WrongComps.
                Assert.Equal(NAK, m.End(5, 3, x => x.LeftFencer.IncomingID = "ZZ")?.Command);
                Assert.Equal(Strings.Error_WrongComps, m.Device.ErrorMessage);
                // The unchanged END is accepted, which produces the first score PUT.
                Assert.Equal(ACK, m.End(5, 3)?.Command);

                // FIE IDs: an FIE ID that was never sent becomes 0
                state.UseFIEIDs = true;
                // With UseFIEIDs on, PREV resends the bout and the ID goes out as decimal text
                // instead of base 36.
                Assert.Equal("3926920", m.Prev()?.LeftFencer.IncomingID);
                m.Device.ErrorMessage = "";
                Assert.Equal(NAK, m.End(5, 3, x => x.LeftFencer.IncomingID = "1234567")?.Command);
                Assert.Equal(Strings.Error_WrongComps, m.Device.ErrorMessage);
                Assert.Equal(ACK, m.End(5, 3)?.Command);
                // Two accepted ENDs gave two score PUTs; the refused ones sent none.
                Assert.Equal(2, TestEnv.Received("PUT /api/v1/poolbouts/4011/scores").Length);
            }
        }

        [Fact]
        public void ClearingTheMaskScreenWithoutAScreenFileDoesNothing()
        {
            // Each mask INFO clears the screen on a pool thread (ClearMaskScreen), where an exception
            // ends the program; the thread's work is run here directly
            string dir = Path.Combine(Path.GetTempPath(), "DorsaRenMask-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var mask = new MaskManager { MaskPath = dir };
            // The private thread function is fetched by name and invoked with a null argument.
            MethodInfo work = typeof(MaskManager).GetMethod("ClearMaskScreenThreadFunc", BindingFlags.Instance | BindingFlags.NonPublic);
            Exception thrown = Record.Exception(() => work.Invoke(mask, new object[] { null }));
            // MethodInfo.Invoke wraps an exception thrown by the method in a
            // TargetInvocationException, so the inner exception is checked when there is one.
            Assert.Null(thrown?.InnerException ?? thrown);
            // Clearing must not create the screen file either.
            Assert.False(File.Exists(Path.Combine(dir, "aparat.ini.screen.ini")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void AnUnscoredEncounterShowsTheLatestScoredTotals()
        {
            AppState state = TestEnv.Reset();
            TestEnv.NewServer();
            // Team match 6021 gets scores for its first two encounters only, and the write has to
            // succeed before the strip reads them.
            var match = ServiceClient.GetTeamMatch(6021);
            match.Encounters[0].ScoreLeft = 5;
            match.Encounters[0].ScoreRight = 3;
            match.Encounters[1].ScoreLeft = 10;
            match.Encounters[1].ScoreRight = 7;
            Assert.True(ServiceClient.SetTeamMatchScores(match));
            // Strip 2 is bound to team pool bout 4021; each Next below moves it on by one
            // encounter.
            using (var m = new Machine(state, "2", Machine.UseTeamPoolBout(4021)))
            {
                // encounters 1 and 2 show their own scores, 3 and 4 (unscored) those of 2
                foreach (int[] shown in new[] { new[] { 5, 3 }, new[] { 10, 7 }, new[] { 10, 7 }, new[] { 10, 7 } })
                {
                    CyranoMessage disp = m.Next();
                    // Score is nullable, so .Value fails the test if a DISP arrives without a
                    // score.
                    Assert.Equal(shown, new[] { disp.LeftFencer.Score.Value, disp.RightFencer.Score.Value });
                }
            }
        }
    }
}
