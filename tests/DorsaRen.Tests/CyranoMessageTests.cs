/*
 * Checks CyranoMessage's text form by writing messages with ToString and reading them back with
 * Parse, along with the Base36, CyranoTime and SwapFencers helpers those messages use. The
 * round-trip test builds one filled DISP through Disp and runs it once per protocol version, so a
 * field lost by either the writer or the reader shows up as a mismatch. Other tests pin exact wire
 * strings for ACK, NAK and header prefixes, and check that several messages concatenated into one
 * string are all parsed.
 */
using System.Linq;
using ValneTix.Cyrano;
using Xunit;

namespace DorsaRen.Tests
{
    public class CyranoMessageTests
    {
        /// <summary>
        /// Builds a DISP for strip 7, weapon E and event 4242, with header, referee and fencer
        /// fields set away from their defaults and different values on each side, so a field
        /// swapped or dropped in the round trip cannot match by chance.
        /// </summary>
        private static CyranoMessage Disp(CyranoVersion ver)
        {
            var msg = new CyranoMessage(ver, CyranoCommand.Display, "7", "E", 4242);
            msg.RoundNum = 2;
            msg.PoolTableNum = "T32";
            msg.SequenceNum = 5;
            msg.EncounterNum = 3;
            msg.StartTime = new CyranoTime(14, 30);
            // The third argument is hundredths: under 1.1 it prints as 2:59.45, under 1.0 as 2:59.
            msg.Stopwatch = new CyranoTime(2, 59, 45);
            msg.IsTeam = true;
            msg.Priority = CyranoPriority.Left;
            msg.State = CyranoMachineState.Halted;
            msg.RefereeID = 999;
            msg.RefereeName = "REF Anna";
            msg.RefereeCountry = "SWE";
            msg.LeftFencer.ID = 1001;
            msg.LeftFencer.Name = "LEFT Lea";
            msg.LeftFencer.Country = "FRA";
            msg.LeftFencer.Score = 4;
            msg.LeftFencer.ScoreState = CyranoScoreState.Victory;
            msg.LeftFencer.NumYellowCards = 1;
            msg.LeftFencer.NumRedCards = 2;
            msg.LeftFencer.ScoreLightOn = true;
            msg.LeftFencer.IntroReserve = "R";
            msg.LeftFencer.NumPCards = 3;
            msg.RightFencer.ID = 1002;
            msg.RightFencer.Name = "RIGHT Rob";
            msg.RightFencer.Country = "GER";
            msg.RightFencer.Score = 2;
            msg.RightFencer.ScoreState = CyranoScoreState.Defeat;
            msg.RightFencer.WhiteLightOn = true;
            msg.RightFencer.NumMedicals = 1;
            return msg;
        }

        [Fact]
        public void DispWrittenAndReadBackKeepsItsFieldsInBothVersions()
        {
            // Both versions go through the same build, write and parse steps; they differ only in
            // the header tag, the stopwatch's hundredths and the p-card field.
            foreach (CyranoVersion ver in new[] { CyranoVersion.Cyrano10, CyranoVersion.Cyrano11 })
            {
                string text = Disp(ver).ToString();
                // After the version tag, command and strip comes the event ID in base 36: 4242 =
                // 3·1296 + 9·36 + 30, giving the digits 3, 9 and U.
                Assert.StartsWith(ver == CyranoVersion.Cyrano11 ? "|EFP1.1|DISP|7|39U|" : "|EFP1|DISP|7|39U|", text);

                // Assert.Single returns the message, and it fails if Parse splits the text into
                // zero messages or into several.
                CyranoMessage back = Assert.Single(CyranoMessage.Parse(text, "test"));
                Assert.Equal(ver, back.Version);
                Assert.Equal(CyranoCommand.Display, back.Command);
                Assert.Equal("7", back.StripNum);
                Assert.Equal(4242, back.EventID);
                Assert.Equal(2, back.RoundNum);
                Assert.Equal("T32", back.PoolTableNum);
                Assert.Equal(5, back.SequenceNum);
                Assert.Equal(3, back.EncounterNum);
                Assert.Equal("14:30", back.StartTime.ToString());
                // Version 1.0 carries no hundredths, so 2:59.45 comes back as 2:59.
                Assert.Equal(ver == CyranoVersion.Cyrano11 ? "2:59.45" : "2:59", back.Stopwatch.ToString());
                Assert.True(back.IsTeam);
                Assert.Equal("E", back.Weapon);
                Assert.Equal(CyranoPriority.Left, back.Priority);
                Assert.Equal(CyranoMachineState.Halted, back.State);
                Assert.Equal(999, back.RefereeID);
                Assert.Equal("REF Anna", back.RefereeName);
                Assert.Equal("SWE", back.RefereeCountry);

                // IDs come back as the text that was sent (base 36), not decoded
                Assert.Equal("RT", back.LeftFencer.IncomingID);
                Assert.Equal(0, back.LeftFencer.ID);
                Assert.Equal("LEFT Lea", back.LeftFencer.Name);
                Assert.Equal("FRA", back.LeftFencer.Country);
                Assert.Equal(4, back.LeftFencer.Score);
                Assert.Equal(CyranoScoreState.Victory, back.LeftFencer.ScoreState);
                Assert.Equal(1, back.LeftFencer.NumYellowCards);
                Assert.Equal(2, back.LeftFencer.NumRedCards);
                Assert.True(back.LeftFencer.ScoreLightOn);
                Assert.False(back.LeftFencer.WhiteLightOn);
                Assert.Equal("R", back.LeftFencer.IntroReserve);
                // 1002 = 27·36 + 30 is written as RU, one digit above the left fencer's RT.
                Assert.Equal("RU", back.RightFencer.IncomingID);
                Assert.Equal("RIGHT Rob", back.RightFencer.Name);
                Assert.Equal(CyranoScoreState.Defeat, back.RightFencer.ScoreState);
                Assert.True(back.RightFencer.WhiteLightOn);
                Assert.Equal(1, back.RightFencer.NumMedicals);

                // the p-card field exists only in 1.1
                if (ver == CyranoVersion.Cyrano11)
                    Assert.Equal(3, back.LeftFencer.NumPCards);
                else
                    Assert.Null(back.LeftFencer.NumPCards);
            }
        }

        [Fact]
        public void SeveralMessagesInOnePacketAreAllRead()
        {
            // Two messages with different commands, strips and weapons are joined into one string;
            // the checks confirm that Parse returns them in the order written, each with its own
            // fields.
            var info = new CyranoMessage(CyranoVersion.Cyrano10, CyranoCommand.Info, "1", "F", 10);
            info.State = CyranoMachineState.Fencing;
            info.LeftFencer.Score = 3;
            var next = new CyranoMessage(CyranoVersion.Cyrano10, CyranoCommand.Next, "2", "S", 11);

            CyranoMessage[] msgs = CyranoMessage.Parse(info.ToString() + next.ToString(), "test");

            Assert.Equal(new[] { CyranoCommand.Info, CyranoCommand.Next }, msgs.Select(m => m.Command).ToArray());
            Assert.Equal(new[] { "1", "2" }, msgs.Select(m => m.StripNum).ToArray());
            Assert.Equal(3, msgs[0].LeftFencer.Score);
            Assert.Equal("S", msgs[1].Weapon);
        }

        [Fact]
        public void MedicalBreakIsWrittenOutAndAWaitWithoutAClockIsNoClearedMachine()
        {
            // The MedicalBreak state is written and read back unchanged.
            var info = new CyranoMessage(CyranoVersion.Cyrano10, CyranoCommand.Info, "1", "F", 10) { State = CyranoMachineState.MedicalBreak };
            Assert.Equal(CyranoMachineState.MedicalBreak, Assert.Single(CyranoMessage.Parse(info.ToString(), "test")).State);

            // A waiting message with an empty weapon, event 0 and no stopwatch set parses with a
            // null Stopwatch, and IsClearedMachine stays false.
            var wait = new CyranoMessage(CyranoVersion.Cyrano10, CyranoCommand.Info, "1", "", 0) { State = CyranoMachineState.WaitingForNewBout };
            CyranoMessage back = Assert.Single(CyranoMessage.Parse(wait.ToString(), "test"));
            Assert.Null(back.Stopwatch);
            Assert.False(back.IsClearedMachine);
        }

        [Fact]
        public void AckAndNakHaveOnlyTheRequiredSection()
        {
            // Event 36 is written as 10 in base 36. The left fencer's name set on this ACK does
            // not appear in the expected text, which ends after the header with %.
            var ack = new CyranoMessage(CyranoVersion.Cyrano10, CyranoCommand.Acknowledge, "3", "F", 36);
            ack.LeftFencer.Name = "left out";
            Assert.Equal("|EFP1|ACK|3|10|%|", ack.ToString());
            Assert.Equal("|EFP1.1|NAK|3|10|%|", new CyranoMessage(CyranoVersion.Cyrano11, CyranoCommand.NotAcknowledge, "3", "F", 36).ToString());

            // Parsing the short form still gives the command and decodes the event ID back to 36.
            CyranoMessage back = Assert.Single(CyranoMessage.Parse(ack.ToString(), "test"));
            Assert.Equal(CyranoCommand.Acknowledge, back.Command);
            Assert.Equal(36, back.EventID);
        }

        [Fact]
        public void Base36BothWays()
        {
            // Digits run 0–9 and then A–Z, so 35 is Z and 36 rolls over to 10; 1001 = 27·36 + 29
            // gives R (27) followed by T (29).
            Assert.Equal("0", Base36.NumberToBase36(0));
            Assert.Equal("Z", Base36.NumberToBase36(35));
            Assert.Equal("10", Base36.NumberToBase36(36));
            Assert.Equal("RT", Base36.NumberToBase36(1001));
            Assert.Equal(1001, Base36.Base36ToNumber("RT"));
            // Decoding ignores letter case.
            Assert.Equal(1001, Base36.Base36ToNumber("rt"));
            Assert.Equal(3926920, Base36.Base36ToNumber(Base36.NumberToBase36(3926920)));
            // Text containing characters that are not base-36 digits decodes to 0 instead of
            // throwing.
            Assert.Equal(0, Base36.Base36ToNumber("not base 36!"));
        }

        [Fact]
        public void ClockIsFormattedAndCapped()
        {
            // With no hundredths given, no fraction is printed, and the seconds always take two
            // digits.
            Assert.Equal("3:00", new CyranoTime(3, 0).ToString());
            Assert.Equal("0:05.45", new CyranoTime(0, 5, 45).ToString());
            // Seconds above 59 carry into the minutes: 2 minutes plus 75 seconds prints as 3:15.
            Assert.Equal("3:15", new CyranoTime(2, 75).ToString());
            // Times beyond the display are capped rather than wrapped, so 120 minutes is shown as
            // 99:59.
            Assert.Equal("99:59", new CyranoTime(120, 0).ToString());
            // Of the 150 hundredths passed in, Hundredths keeps only 50.
            Assert.Equal(50, new CyranoTime(1, 0, 150).Hundredths);
        }

        [Fact]
        public void SwapFencersMovesPriorityWithTheFencer()
        {
            // A swap moves both fencers and turns Left priority into Right; on the second swap a
            // None priority stays None.
            var msg = new CyranoMessage(CyranoVersion.Cyrano10, CyranoCommand.Display, "1", "F", 1);
            msg.LeftFencer.Name = "A";
            msg.RightFencer.Name = "B";
            msg.Priority = CyranoPriority.Left;

            msg.SwapFencers();
            Assert.Equal("B", msg.LeftFencer.Name);
            Assert.Equal("A", msg.RightFencer.Name);
            Assert.Equal(CyranoPriority.Right, msg.Priority);

            msg.Priority = CyranoPriority.None;
            msg.SwapFencers();
            Assert.Equal(CyranoPriority.None, msg.Priority);
        }
    }
}
