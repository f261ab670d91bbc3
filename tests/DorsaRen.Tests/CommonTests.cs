/*
 * Checks settings that outlive a run, and the worker thread base class. The live-scores and
 * broadcast preferences go through Preferences.Save and Load. AppState goes through Save and Load
 * together with its device list. FTWorkerThread is driven through Startup and Shutdown. Tests that
 * touch shared state call TestEnv.Reset first and change the AppState it returns.
 */
using System.Net;
using System.Threading;
using DorsaRen.LiveScores;
using ValneTix.Common;
using ValneTix.Cyrano;
using Xunit;

namespace DorsaRen.Tests
{
    public class CommonTests
    {
        [Fact]
        public void PreferencesOfTwoSectionsAreSavedAndLoadedBack()
        {
            TestEnv.Reset();
            // Every field gets a value unlike the one it is cleared to below, so a field that Load
            // failed to read back would fail its assert.
            LiveScoresUploadMgr.FTLiveToken = "TOKEN1";
            LiveScoresUploadMgr.LiveScoresEnabled = true;
            BroadcastConfigForm.BroadcastPort = 50555;
            BroadcastConfigForm.BroadcastAdapter = "eth7";
            Preferences.Save();

            // Each field is overwritten before Load, which proves the asserted values come from
            // the saved preferences and not from memory.
            LiveScoresUploadMgr.FTLiveToken = "";
            LiveScoresUploadMgr.LiveScoresEnabled = false;
            BroadcastConfigForm.BroadcastPort = 1;
            BroadcastConfigForm.BroadcastAdapter = "";
            Preferences.Load();

            Assert.Equal("TOKEN1", LiveScoresUploadMgr.FTLiveToken);
            Assert.True(LiveScoresUploadMgr.LiveScoresEnabled);
            Assert.Equal(50555, BroadcastConfigForm.BroadcastPort);
            Assert.Equal("eth7", BroadcastConfigForm.BroadcastAdapter);

            // Saves the preferences again with live scores off, the multicast broadcaster's
            // default port and no adapter; the token keeps the value set above.
            LiveScoresUploadMgr.LiveScoresEnabled = false;
            BroadcastConfigForm.BroadcastPort = CyranoMulticastBroadcaster.kBroadcastPort;
            BroadcastConfigForm.BroadcastAdapter = "";
            Preferences.Save();
        }

        /// <summary>
        /// Counts the updates made on the worker's own thread; the test thread reads Updates and
        /// ShutDown once Shutdown has returned.
        /// </summary>
        private class CountingThread : FTWorkerThread
        {
            public int Updates;
            public bool ShutDown;
            protected override bool OnThreadStartup(object stateInfo) => true;
            protected override bool OnThreadUpdate(object stateInfo)
            {
                // Interlocked, because this runs on the worker thread while the test thread reads
                // the field.
                Interlocked.Increment(ref Updates);
                return true;   // at once: the worker thread's own pause keeps it from spinning
            }
            protected override void OnThreadShutdown(object stateInfo) => ShutDown = true;
        }

        [Fact]
        public void WorkerThreadUpdatesWithAPauseUntilShutdown()
        {
            var worker = new CountingThread();
            worker.Startup();
            Thread.Sleep(300);
            worker.Shutdown();

            int count = worker.Updates;
            // Over 300 ms, 3 to 60 updates means roughly one update every 5 to 100 ms. A count
            // above that means the worker did not pause; a count below it means the loop stalled.
            Assert.InRange(count, 3, 60);
            Assert.True(worker.ShutDown);
            // After Shutdown the count must not move: 100 ms later it is read again and must be
            // unchanged.
            Thread.Sleep(100);
            Assert.Equal(count, worker.Updates);
        }

        [Fact]
        public void TranslateCharsOnlyWhenTheOptionIsOn()
        {
            AppState state = TestEnv.Reset();
            // With the option off the text passes through unchanged, accents included.
            state.TranslateChars = false;
            Assert.Equal("MÜLLER Jörg", Utils.TranslateChars("MÜLLER Jörg"));

            state.TranslateChars = true;
            Assert.Equal("MULLER Jorg", Utils.TranslateChars("MÜLLER Jörg"));
            // A letter with no single ASCII form is spelled out: the sharp s becomes "ss".
            Assert.Equal("OZDEMIR Sule WEIss LOPEZ", Utils.TranslateChars("ÖZDEMIR Şule WEIß ŁÓPEZ"));
        }

        [Fact]
        public void AppStateIsSavedAndLoadedWithItsDevicesAndSwitches()
        {
            AppState state = TestEnv.Reset();
            state.CurTournID = 2;
            state.CurTournName = "Spring";
            state.UseFIEIDs = true;
            state.NoUnassignedHello = true;
            state.TranslateChars = true;
            state.SwapBehavior = false;
            // Every device field is set away from its default, so each read-back below is a real
            // check.
            var dev = new ScoringDevice(state)
            {
                StripNumber = "Red 2", Address = IPAddress.Parse("127.0.0.5"), Port = 50111, DeviceType = DeviceType.AllstarFMA21,
                CyranoVersion = CyranoVersion.Cyrano11, LiveStripNumber = "R2", NameMaxLen = 12, PostBoutActions = true, Disabled = true
            };
            // The device's current pool and sequence number are saved with it as well.
            dev.CurBout.PoolID = 301;
            dev.CurBout.SequenceNum = 4;
            state.Devices.AddDevice(dev);
            // A second, mostly default device shows that the list keeps its order.
            state.Devices.AddDevice(new ScoringDevice(state) { StripNumber = "3", Address = IPAddress.Parse("127.0.0.6") });
            state.Save();

            AppState back = AppState.Load();
            Assert.Equal(2, back.CurTournID);
            Assert.Equal("Spring", back.CurTournName);
            Assert.True(back.UseFIEIDs);
            Assert.True(back.NoUnassignedHello);
            Assert.True(back.TranslateChars);
            Assert.False(back.SwapBehavior);
            Assert.Collection(back.Devices,
                d =>
                {
                    Assert.Equal("Red 2", d.StripNumber);
                    Assert.Equal(IPAddress.Parse("127.0.0.5"), d.Address);
                    Assert.Equal(50111, d.Port);
                    Assert.Equal(DeviceType.AllstarFMA21, d.DeviceType);
                    Assert.Equal(CyranoVersion.Cyrano11, d.CyranoVersion);
                    Assert.Equal("R2", d.LiveStripNumber);
                    Assert.Equal(12, d.NameMaxLen);
                    Assert.True(d.PostBoutActions);
                    Assert.True(d.Disabled);
                    // This was never set on the device, yet it reads back true; the state saved
                    // UseFIEIDs as true.
                    Assert.True(d.UseFencerFIEID);
                    Assert.Equal(301, d.CurBout.PoolID);
                    Assert.Equal(4, d.CurBout.SequenceNum);
                },
                d => Assert.Equal("3", d.StripNumber));
        }
    }
}
