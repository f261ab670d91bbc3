/*
 * Watches the aparat.ini mask file of each InspirationPoint scoring device and turns its contents
 * into Cyrano Info messages for that device. AddOrUpdateDevice creates or repoints one
 * FileSystemWatcher per device and stores it in a shared dictionary alongside a MaskDeviceState.
 * RemoveDevice detaches the watcher, removes it from the dictionary and disposes it. On each write
 * event, OnFileChanged finds the state, drops bursts of events, loads the INI and, if it changed
 * beyond ignored fields, converts it with INIToCyrano and hands it to the device. When the fight
 * status turns "valid", the scores are posted through ServiceClient as a pool or elimination bout
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using ValneTix.Cyrano;
using log4net;

namespace DorsaRen {
    /// <summary>
    /// Per-device memory kept between events: the write time last processed, the last fight status
    /// seen, and the last INI accepted as a significant change.
    /// </summary>
    internal class MaskDeviceState {
        /// <summary>
        /// Keys left out of the comparison, so a file whose only change is the Watchdog value does
        /// not count as changed.
        /// </summary>
        private readonly string[] kIgnoreFields = { "Watchdog" };
        /// <summary>
        /// Null until the first comparison, then replaced only when a significant change is found,
        /// so each new file is compared with the last accepted one rather than the last one read.
        /// </summary>
        private IniFile m_lastIni;

        public MaskDeviceState(ScoringDevice dev) {
            Device = dev;
            // MinValue makes the first event's write time always pass the 250 ms throttle in
            // OnFileChanged.
            LastUpdate = DateTime.MinValue;
            LastStatus = null;
        }

        public ScoringDevice Device {
            get;
            private set;
        }

        public DateTime LastUpdate {
            get;
            set;
        }

        public string LastStatus {
            get;
            set;
        }

        /// <summary>
        /// Returns true on the first call and otherwise returns what CompareFiles reports for the
        /// new file against the stored one.
        /// </summary>
        public bool HasSignificantChange(IniFile newIni) {
            if (m_lastIni == null) { // First time
                m_lastIni = newIni;
                return true;
            }
            bool signifChanges = m_lastIni.CompareFiles(newIni, kIgnoreFields);
            if (signifChanges) {
                m_lastIni = newIni;
            }
            return signifChanges;
        }
    }

    internal static class MaskFileWatcher {
        private static Dictionary<FileSystemWatcher, MaskDeviceState> m_fsWatchers = new Dictionary<FileSystemWatcher, MaskDeviceState>();
        private static ILog s_log = LogManager.GetLogger(typeof(MaskFileWatcher));

        public static void AddOrUpdateDevice(ScoringDevice dev) {
            // Only InspirationPoint devices are watched; any other device type is ignored.
            if (dev.DeviceType != DeviceType.InspirationPoint) {
                return;
            }
            string maskFile = Path.Combine(dev.MaskPath, "aparat.ini");
            var watcher = GetWatcher(dev);
            // A watcher is created only if aparat.ini already exists; otherwise nothing is
            // registered and a later call tries again.
            if (watcher == null) { // New device
                try {
                    if (File.Exists(maskFile)) {
                        watcher = new FileSystemWatcher(dev.MaskPath, "aparat.ini");
                        // Only LastWrite changes raise Changed, so renames and attribute changes
                        // are not reported.
                        watcher.NotifyFilter = NotifyFilters.LastWrite;
                        watcher.Changed += OnFileChanged;
                        watcher.Error += OnFileError;
                        // The state is registered before raising is enabled, so the first event
                        // already finds it in the dictionary.
                        lock (m_fsWatchers) m_fsWatchers.Add(watcher, new MaskDeviceState(dev));
                        watcher.EnableRaisingEvents = true;
                        s_log.Info($"Watching {maskFile}");
                    }
                }
                catch (Exception ex) {
                    s_log.Error($"Error setting up FSW for {maskFile}", ex);
                }
            }
            else { // Existing device
                // Raising stays off while Path and Filter change; if the directory is missing or
                // setting them throws, the watcher is left disabled until a later call succeeds.
                watcher.EnableRaisingEvents = false;
                try {
                    if (Directory.Exists(dev.MaskPath)) {
                        watcher.Path = dev.MaskPath;
                        watcher.Filter = "aparat.ini";
                        watcher.EnableRaisingEvents = true;
                    }
                }
                catch (Exception ex) {
                    s_log.Error($"Error updating up FSW for {maskFile}", ex);
                }
            }
        }

        /// <summary>
        /// Events are stopped and handlers detached before the entry is removed and the watcher
        /// disposed; an event already in flight is dropped by the handler's TryGetValue check.
        /// </summary>
        public static void RemoveDevice(ScoringDevice dev) {
            var watcher = GetWatcher(dev);
            if (watcher == null) {
                return;
            }
            watcher.EnableRaisingEvents = false;
            watcher.Changed -= OnFileChanged;
            watcher.Error -= OnFileError;
            lock (m_fsWatchers) m_fsWatchers.Remove(watcher);
            watcher.Dispose();
        }

        /// <summary>
        /// Only logs the error with the strip number; the watcher is not restarted here.
        /// </summary>
        private static void OnFileError(object sender, ErrorEventArgs eventArgs) {
            var watcher = (FileSystemWatcher)sender;
            MaskDeviceState state;
            // An event still on its way when the device is removed finds no state.
            lock (m_fsWatchers) if (!m_fsWatchers.TryGetValue(watcher, out state)) return;
            s_log.ErrorFormat("File watcher for strip {0} error: {1}", state.Device.StripNumber, eventArgs.GetException().Message);
        }

        private static void OnFileChanged(object sender, FileSystemEventArgs eventArgs) {
            var watcher = (FileSystemWatcher)sender;
            MaskDeviceState state;
            lock (m_fsWatchers) if (!m_fsWatchers.TryGetValue(watcher, out state)) return;
            var lastWrite = File.GetLastWriteTime(eventArgs.FullPath);
            // One save often raises several Changed events, so writes within 250 ms of the last
            // processed one are dropped. E.g. LastUpdate 10:00:00.100 and a write at 10:00:00.300
            // gives 200 ms and is skipped; one at 10:00:00.400 gives 300 ms and is processed.
            // LastUpdate is set before loading, so a failed load also counts.
            if ((lastWrite - state.LastUpdate).TotalMilliseconds > 250) {
                state.LastUpdate = lastWrite;
                var ini = new IniFile();
                // A file gone or unreadable by the time the event is handled is skipped: the
                // exception would otherwise end the watcher's callback thread.
                try {
                    ini.Load(eventArgs.FullPath, true);
                }
                catch (Exception ex) {
                    s_log.Error($"Error reading {eventArgs.FullPath}", ex);
                    return;
                }
                if (state.HasSignificantChange(ini)) {
                    s_log.DebugFormat("File {0} for strip {1} changed", eventArgs.FullPath, state.Device.StripNumber);
                    // A null message means FightStatus was blank; nothing is sent and LastStatus
                    // keeps its old value.
                    var cyMsg = INIToCyrano(ini, state.Device);
                    if (cyMsg != null) {
                        state.Device.OnCyranoReceiveInfo(cyMsg);
                        state.Device.ClearMaskScreen(); // Clear double touch string
                        // A non-null message means FightStatus was non-blank, so it has a value to
                        // lower-case here.
                        string status = ini.GetValue("Stan", "FightStatus").ToLower();
                        // Scores are posted only on a change into "valid" from a known, different
                        // status. The first status seen (LastStatus null) never posts, so a file
                        // already showing "valid" when watching starts is not posted.
                        if (status != state.LastStatus && state.LastStatus != null && status == "valid") { // Valid light on: update scores
                            if (cyMsg.LeftFencer.ScoreState != null  && cyMsg.RightFencer.ScoreState != null 
                                && cyMsg.LeftFencer.Score != null && cyMsg.RightFencer.Score != null) {
                                // Determine winner and its score
                                long winnerID;
                                int winnerScore;
                                long loserID;
                                int loserScore;
                                // Anything other than Victory on the left, including a tie marked
                                // on the right, makes the right fencer the winner.
                                if (cyMsg.LeftFencer.ScoreState == CyranoScoreState.Victory) {
                                    winnerID = cyMsg.LeftFencer.ID;
                                    winnerScore = (int)cyMsg.LeftFencer.Score;
                                    loserID = cyMsg.RightFencer.ID;
                                    loserScore = (int)cyMsg.RightFencer.Score;
                                }
                                else {
                                    winnerID = cyMsg.RightFencer.ID;
                                    winnerScore = (int)cyMsg.RightFencer.Score;
                                    loserID = cyMsg.LeftFencer.ID;
                                    loserScore = (int)cyMsg.LeftFencer.Score;
                                }
                                // FightID is passed as the bout id, and a missing or non-numeric
                                // value gives 0.
                                long boutID = ParseLongWithDefault(ini.GetValue("Stan", "FightID"), 0);
                                // Only "poule" and "tableau" post results; any other mode, or a
                                // missing one, posts nothing.
                                string fightMode = ini.GetValue("Stan", "FightMode").ToLower();
                                if (fightMode == "poule") {
                                    ServiceClient.SetPoolBoutScores(boutID, winnerID, loserID, winnerScore, loserScore);
                                }
                                else if (fightMode == "tableau" && ServiceClient.SetElimBoutScores(boutID, winnerID, loserID, winnerScore, loserScore)) {
                                    // Get next fencers ID
                                    if (state.Device.IsTeamEvent) {
                                        // For team events the encounter scores are updated before
                                        // the next bout is sent to the mask.
                                        state.Device.SetEncounterScoresFromMask(boutID);
                                    }
                                    state.Device.SendNextDEBoutToMask(state.Device.DispIndex);
                                }
                            }
                        }
                        // Updated after every converted message, even when nothing was posted, so
                        // the next change into "valid" is measured against the latest status.
                        state.LastStatus = status;
                    }
                    else {
                        // Reached when the file shows no difference outside the ignored fields.
                        s_log.DebugFormat("File {0} for strip {1}: No significant change", eventArgs.FullPath, state.Device.StripNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Linear search comparing each state's Device with ==; returns null when the device has no
        /// watcher.
        /// </summary>
        private static FileSystemWatcher GetWatcher(ScoringDevice dev) {
            foreach (var kvp in m_fsWatchers) {
                if (kvp.Value.Device == dev) {
                    return kvp.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds an Info message from the "Stan" section. Returns null when FightStatus is blank;
        /// any other missing value falls back to a default.
        /// </summary>
        private static CyranoMessage INIToCyrano(IniFile ini, ScoringDevice dev) {
            string fightStatus = ini.GetValue("Stan", "FightStatus");
            if (string.IsNullOrWhiteSpace(fightStatus)) {
                return null;
            }
            var cyMsg = new CyranoMessage(dev.CyranoVersion, CyranoCommand.Info, dev.StripNumber, dev.EventWeapon, dev.EventID);
            // Convert from mask status
            switch (fightStatus.ToLower()) {
                case "ready": cyMsg.State = CyranoMachineState.Halted; break;
                case "fight": cyMsg.State = CyranoMachineState.Fencing; break;
                case "valid": cyMsg.State = CyranoMachineState.EndingBout; break;
                default: break;
            }
            ParseTime(ini.GetValue("Stan", "Time"), out var minutes, out var seconds);
            cyMsg.Stopwatch = new CyranoTime(minutes, seconds, null);
            cyMsg.EncounterNum = ParseIntWithDefault(ini.GetValue("Stan", "Runda"), 1);
            // Only a positive pool number sets the table and sequence, e.g. 3 gives "P3"; a
            // missing value gives -1, so neither is set.
            int poolNum = ParseIntWithDefault(ini.GetValue("Stan", "Poule"), -1);
            if (poolNum > 0) {
                cyMsg.PoolTableNum = "P" + poolNum;
                cyMsg.SequenceNum = ParseIntWithDefault(ini.GetValue("Stan", "CurrentPouleBout"), 0);
            }
            // 1 maps to Right and 2 to Left; any other or missing value gives None.
            int priority = ParseIntWithDefault(ini.GetValue("Stan", "Priority"), 0);
            if (priority == 1) {
                cyMsg.Priority = CyranoPriority.Right;
            }
            else if (priority == 2) {
                cyMsg.Priority = CyranoPriority.Left;
            }
            else {
                cyMsg.Priority = CyranoPriority.None;
            }
            cyMsg.LeftFencer.ID = ParseLongWithDefault(ini.GetValue("Stan", "LPlayerLicense"), 0);
            cyMsg.LeftFencer.Name = ini.GetValue("Stan", "LPlayerName");
            cyMsg.LeftFencer.Country = ini.GetValue("Stan", "LCountryName");
            cyMsg.LeftFencer.Score = ParseIntWithDefault(ini.GetValue("Stan", "LScore"), 0);
            // The card count maps to at most one yellow with the rest as red: 0 gives 0/0, 1 gives
            // one yellow, 3 gives one yellow and two red.
            int leftCards = ParseIntWithDefault(ini.GetValue("Stan", "LCards"), 0);
            cyMsg.LeftFencer.NumYellowCards = leftCards == 0 ? 0 : 1;
            cyMsg.LeftFencer.NumRedCards = leftCards < 2 ? 0 : leftCards - 1;
            // Left lights read the red keys and right lights the green ones; any value other than
            // "0", including a missing key, counts as on.
            cyMsg.LeftFencer.ScoreLightOn = ini.GetValue("Stan", "RedLight") != "0";
            cyMsg.LeftFencer.WhiteLightOn = ini.GetValue("Stan", "WhiteRedLight") != "0";
            cyMsg.RightFencer.ID = ParseLongWithDefault(ini.GetValue("Stan", "RPlayerLicense"), 0);
            cyMsg.RightFencer.Name = ini.GetValue("Stan", "RPlayerName");
            cyMsg.RightFencer.Country = ini.GetValue("Stan", "RCountryName");
            cyMsg.RightFencer.Score = ParseIntWithDefault(ini.GetValue("Stan", "RScore"), 0);
            int rightCards = ParseIntWithDefault(ini.GetValue("Stan", "RCards"), 0);
            cyMsg.RightFencer.NumYellowCards = rightCards == 0 ? 0 : 1;
            cyMsg.RightFencer.NumRedCards = rightCards < 2 ? 0 : rightCards - 1;
            cyMsg.RightFencer.ScoreLightOn = ini.GetValue("Stan", "GreenLight") != "0";
            cyMsg.RightFencer.WhiteLightOn = ini.GetValue("Stan", "WhiteGreenLight") != "0";
            // Victory and Defeat are set only in "valid" status. E.g. 4 to 5 makes the right
            // fencer win; an equal score gives the left fencer Victory.
            if (fightStatus.ToLower() == "valid") {
                if (cyMsg.LeftFencer.Score < cyMsg.RightFencer.Score) {
                    cyMsg.LeftFencer.ScoreState = CyranoScoreState.Defeat;
                    cyMsg.RightFencer.ScoreState = CyranoScoreState.Victory;
                }
                else if (cyMsg.LeftFencer.Score > cyMsg.RightFencer.Score) {
                    cyMsg.LeftFencer.ScoreState = CyranoScoreState.Victory;
                    cyMsg.RightFencer.ScoreState = CyranoScoreState.Defeat;
                }
                else { // Tie, just assume this is the valid scoring, as responsibility for correct updating has passed to Cyrano
                    cyMsg.LeftFencer.ScoreState = CyranoScoreState.Victory;
                    cyMsg.RightFencer.ScoreState = CyranoScoreState.Defeat;
                }
            }
            else {
                cyMsg.LeftFencer.ScoreState = CyranoScoreState.Undefined;
                cyMsg.RightFencer.ScoreState = CyranoScoreState.Undefined;
            }
            return cyMsg;
        }

        /// <summary>
        /// Null becomes an empty string, which fails to parse; empty, non-numeric or out-of-range
        /// text returns defVal.
        /// </summary>
        private static int ParseIntWithDefault(string val, int defVal) {
            return int.TryParse(val ?? "", out var parsed) ? parsed : defVal;
        }

        private static long ParseLongWithDefault(string val, long defVal) {
            return long.TryParse(val ?? "", out var parsed) ? parsed : defVal;
        }

        static void ParseTime(string time, out int min, out int sec) {
            // Both outputs start at zero so they are assigned even when the text doesn't match.
            min = 0;
            sec = 0;
            var regex = new Regex(@"^\d\d:\d\d");
            if (regex.Match(time).Success) {
                // Time is read from fixed positions as "MM:SS", e.g. "02:45" gives 2 minutes and
                // 45 seconds. Text that doesn't start with the pattern gives 0:00.
                min = int.Parse(time.Substring(0, 2));
                sec = int.Parse(time.Substring(3, 2));
            }
        }
    }
}
