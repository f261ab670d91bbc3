/*
 * Models one strip's scoring device and answers its Cyrano messages. NEXT and PREV build a DISP
 * through the pool or DE processor chosen by the current bout. An end-of-bout sends the result and
 * answers ACK or NAK, and info messages update status, the swap flag, bout actions, live scores
 * and broadcast. SetEventAndUsage fills CurBout's pool and bout IDs, and those decide which
 * processor applies. A static map shared by all devices links FIE IDs to competitor IDs. It is
 * filled from outgoing DISPs and read when IDs come back. Mask-type devices get no network
 * messages and are driven through the mask manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using DorsaRen.LiveScores;
using DorsaRen.Properties;
using log4net;
using ValneTix.Api.v1;
using ValneTix.Cyrano;

namespace DorsaRen
{
    /// <summary>
    /// One scoring device, one per strip: its configuration, the event and bout it is used for,
    /// and what it last reported. It answers the Cyrano messages that DeviceList routes to it.
    /// </summary>
    internal class ScoringDevice
    {
        private static readonly ILog s_log = LogManager.GetLogger(typeof(ScoringDevice));

        /// <summary>
        /// FIE ID to competitor ID of every fencer sent in a DISP, so the IDs that come back can be
        /// turned into both again.
        /// </summary>
        private static readonly Dictionary<long, long> s_fencerIDMap = new Dictionary<long, long>();

        /// <summary>
        /// A device heard from less recently than this is shown as offline.
        /// </summary>
        private static readonly TimeSpan kOfflineAfter = TimeSpan.FromSeconds(60);

        private readonly AppState m_appState;
        private readonly PoolEventProcessor m_poolProc;
        private readonly ElimEventProcessor m_elimProc;
        private readonly BoutActionManager m_boutActions;
        private readonly MaskManager m_mask = new MaskManager();
        /// <summary>
        /// Created on the first info message that has a live strip number to post to, and dropped
        /// on Shutdown.
        /// </summary>
        private LiveScoresUploadMgr m_lsMgr;
        /// <summary>
        /// MinValue makes StatusMessage report Offline until the first message arrives, since the
        /// gap from now is far above kOfflineAfter.
        /// </summary>
        private DateTime m_lastHeard = DateTime.MinValue;
        /// <summary>
        /// The last info or end-of-bout message. StatusMessage reads its machine state, and
        /// OnCyranoReceiveInfo uses it to spot a reserve flag that has just turned on.
        /// </summary>
        private CyranoMessage m_lastInfo;

        public ScoringDevice(AppState appState)
        {
            m_appState = appState;
            m_poolProc = new PoolEventProcessor(this);
            m_elimProc = new ElimEventProcessor(this);
            m_boutActions = new BoutActionManager(this);
            // UseFencerFIEID is neither written by Save nor read by Load, so each device takes it
            // from AppState when built.
            UseFencerFIEID = appState.UseFIEIDs;
        }

        #region Configuration

        public DeviceType DeviceType { get; set; } = DeviceType.FaveroFA07;
        public string StripNumber { get; set; } = "";
        public IPAddress Address { get; set; }
        public int Port { get; set; } = CyranoConnection.kCyranoPort;
        public CyranoVersion CyranoVersion { get; set; }
        public bool Disabled { get; set; }
        public bool Swapped { get; set; }
        public int NameMaxLen { get; set; } = 20;
        public string Tags { get; set; } = "";
        public bool SmartNext { get; set; } = true;
        public bool PostBoutActions { get; set; }
        public string LiveStripNumber { get; set; } = "";
        public bool UseFencerFIEID { get; set; }
        /// <summary>
        /// Kept in the mask manager, so the mask file location and this setting are one value.
        /// </summary>
        public string MaskPath { get { return m_mask.MaskPath; } set { m_mask.MaskPath = value; } }
        public int ViewX { get; set; }
        public int ViewY { get; set; }
        public IMiniStripView View { get; set; }

        #endregion

        #region Event and usage

        public long EventID { get; private set; }
        public string EventName { get; private set; } = "";
        public string EventWeapon { get; private set; } = "";
        public bool IsTeamEvent { get; private set; }
        public string TeamType { get; private set; }
        public int DispIndex { get; private set; }
        public int EventRoundNum { get; set; }
        public bool AllBoutsOnStrip { get; private set; }
        public string UseDescription { get; private set; } = Strings.ScoringDevice_Unassigned;
        public BoutData CurBout { get; } = new BoutData();

        #endregion

        #region Status

        public string ErrorMessage { get; set; } = "";
        public string WarningMessage { get; set; } = "";
        public bool LastSwapped { get; private set; }
        /// <summary>
        /// Null while no live-score uploader has been created.
        /// </summary>
        public string LiveStripLastError => m_lsMgr?.LastErrorMessage;

        public string StatusMessage
        {
            get
            {
                if (Disabled)
                    return Strings.MainForm_Disabled;
                // Copied once, so the null check and the switch below see the same message even if
                // m_lastInfo is replaced meanwhile.
                CyranoMessage info = m_lastInfo;
                // A device last heard 61 seconds ago shows Offline whatever its last state was. So
                // does one that has sent nothing yet.
                if (DateTime.Now - m_lastHeard > kOfflineAfter || info == null)
                    return Strings.ScoringDevice_Offline;
                switch (info.State)
                {
                    case CyranoMachineState.Fencing: return Strings.ScoringDevice_Fencing;
                    case CyranoMachineState.Halted: return Strings.ScoringDevice_Halted;
                    case CyranoMachineState.OnBreak: return Strings.ScoringDevice_On_break;
                    case CyranoMachineState.EndingBout: return Strings.ScoringDevice_Ending_bout;
                    case CyranoMachineState.WaitingForNewBout: return Strings.ScoringDevice_Waiting_for_bout;
                    case CyranoMachineState.MedicalBreak: return Strings.MiniStripViewForm_Medical_Break;
                    // Machine states not listed here give an empty status.
                    default: return "";
                }
            }
        }

        #endregion

        /// <summary>
        /// Sets the event and what of it this strip runs: a pool, a DE bout, a team pool bout, or
        /// (none of the three) all DE bouts assigned to this strip. A null event clears the use.
        /// </summary>
        public void SetEventAndUsage(Event ev, Pool pool, ElimBout deBout, PoolBout poolBout)
        {
            // The old bout and pending actions are cleared first, so any field not set by the
            // branch below stays empty.
            CurBout.Clear();
            m_boutActions.Clear();
            AllBoutsOnStrip = false;
            LastSwapped = false;
            if (ev == null)
            {
                EventID = 0;
                EventName = "";
                EventWeapon = "";
                IsTeamEvent = false;
                TeamType = null;
                DispIndex = 0;
                UseDescription = Strings.ScoringDevice_Unassigned;
                // Only a mask device whose file exists has its mask reset.
                if (UsesMaskFile)
                    m_mask.ResetMask();
                return;
            }

            EventID = ev.ID;
            EventName = EventNameBuilder.BuildEventName(ev);
            // Only the first letter is kept, upper-cased: a weapon "sabre" gives "S", and a null
            // or empty weapon gives "".
            EventWeapon = string.IsNullOrEmpty(ev.Weapon) ? "" : ev.Weapon.Substring(0, 1).ToUpper();
            // Set before the branches below, because the DE description text depends on it.
            IsTeamEvent = ev.EventType == "Team";
            TeamType = ev.TeamType;
            DispIndex = ev.DispIndex;

            // The branches are checked in this order. A pool wins over a pool bout, and a pool
            // bout over a DE bout, when more than one is given.
            if (pool != null)
            {
                // The pool starts before its first bout, so the first NEXT loads bout 1
                CurBout.PoolID = pool.ID;
                CurBout.PoolNum = pool.PoolNum;
                CurBout.SequenceNum = 0;
                UseDescription = string.Format(Strings.ScoringDevice_PoolNum, pool.PoolNum);
                if (UsesMaskFile)
                    m_mask.WritePoolFile(pool, ev, false);
            }
            else if (poolBout != null)
            {
                CurBout.ID = poolBout.BoutID;
                CurBout.PoolID = poolBout.PoolID;
                CurBout.PoolNum = poolBout.PoolNum;
                CurBout.SequenceNum = poolBout.SequenceNum;
                // Marks a team match inside a pool, so NEXT, PREV and end-of-bout go to the pool
                // processor's team methods. No mask file is written for this use.
                CurBout.PoolTeamMatch = true;
                CurBout.TeamMatchID = poolBout.TeamMatchID;
                CurBout.PoolTeamNameLeft = poolBout.LeftTeamName;
                CurBout.PoolTeamNameRight = poolBout.RightTeamName;
                UseDescription = string.Format(Strings.ScoringDevice_PoolNum, poolBout.PoolNum) + ": " + poolBout.LeftTeamName + " - " + poolBout.RightTeamName;
            }
            else if (deBout != null)
            {
                // No PoolID is set here, so the message handlers send this use to the DE
                // processor.
                CurBout.ID = deBout.BoutID;
                CurBout.SequenceNum = deBout.BoutNum;
                CurBout.DETableSize = deBout.TableSize;
                UseDescription = string.Format(IsTeamEvent ? Strings.TeamBoutGroup_Table_of__0__Bout___1_ : Strings.ScoringDevice_TableAndBoutNum,
                    deBout.TableSize, deBout.BoutNum);
                // DispIndex was already set from the event above.
                if (UsesMaskFile)
                    SendNextDEBoutToMask(DispIndex);
            }
            else
            {
                // Neither a pool nor a bout ID is set, so this flag alone makes NEXT go to the DE
                // processor.
                AllBoutsOnStrip = true;
                UseDescription = Strings.ScoringDevice_BoutsOnStrip;
                if (UsesMaskFile)
                    SendNextDEBoutToMask(DispIndex);
            }
        }

        #region Cyrano

        public void Hello()
        {
            // Mask devices and devices without an address get no network message.
            if (Disabled || IsMaskDevice || Address == null)
                return;
            // EventID 0 means no event is assigned; with the NoUnassignedHello setting, such
            // strips are not greeted.
            if (EventID == 0 && m_appState.NoUnassignedHello)
                return;
            CyranoConnection.SendHello(CyranoVersion, Address, Port, StripNumber, EventWeapon, EventID);
        }

        /// <summary>
        /// Sets the names or (with a clock) the clock shown on the scoring machine
        /// </summary>
        public void SetData(CyranoVersion ver, string nameLeft, string countryLeft, string nameRight, string countryRight, CyranoTime clock)
        {
            if (Disabled || IsMaskDevice || Address == null)
                return;
            // Sends with the version the caller gives, not the device's CyranoVersion.
            CyranoConnection.SendData(ver, Address, Port, StripNumber, nameLeft, countryLeft, nameRight, countryRight, clock, 0, 0, IsTeamEvent);
        }

        public CyranoMessage OnCyranoNextBout(CyranoMessage inMsg)
        {
            // Recorded before the Disabled check, so a disabled device still counts as heard.
            m_lastHeard = DateTime.Now;
            if (Disabled)
                return null;
            // IDs are translated first, so the processors see competitor IDs.
            TranslateIncomingIDs(inMsg);

            CyranoMessage disp = NewDisp();
            bool bNoBout;
            // Pending bout actions are dropped when the machine moves to another bout.
            m_boutActions.Clear();
            // A PoolID routes to the pool processor, and a bout ID or the all-bouts flag to the DE
            // processor. With none of these there is no bout.
            if (CurBout.PoolID != 0)
                bNoBout = CurBout.PoolTeamMatch ? m_poolProc.OnNextTeamBout(disp) : m_poolProc.OnNextBout(inMsg, disp);
            else if (CurBout.ID != 0 || AllBoutsOnStrip)
                bNoBout = m_elimProc.OnNextBout(disp);
            else
                bNoBout = true;

            // Returned directly rather than through Outgoing, which would drop a DISP with no
            // fencers. This way the machine is told to wait instead of getting no answer.
            if (bNoBout && disp.LeftFencer.ID == 0 && disp.RightFencer.ID == 0)
            {
                // Nothing (more) to fence here: clear the machine
                disp.State = CyranoMachineState.WaitingForNewBout;
                disp.Stopwatch = new CyranoTime(3, 0);
                return disp;
            }
            // The next bout on the strip may be another event's: the DISP then carries that event
            disp.EventID = EventID;
            disp.Weapon = EventWeapon;
            return Outgoing(disp);
        }

        public CyranoMessage OnCyranoPreviousBout(CyranoMessage inMsg)
        {
            m_lastHeard = DateTime.Now;
            if (Disabled)
                return null;
            TranslateIncomingIDs(inMsg);

            CyranoMessage disp = NewDisp();
            m_boutActions.Clear();
            // PREV has no all-bouts case. With neither a PoolID nor a bout ID the DISP stays
            // empty, and Outgoing returns null.
            if (CurBout.PoolID != 0)
            {
                if (CurBout.PoolTeamMatch)
                    m_poolProc.OnPrevTeamBout(disp);
                else
                    m_poolProc.OnPrevBout(inMsg, disp);
            }
            else if (CurBout.ID != 0)
            {
                m_elimProc.OnPrevBout(disp);
            }
            return Outgoing(disp);
        }

        /// <summary>
        /// The end of a bout: the result goes to the server; ACK when it was taken, else NAK with
        /// the reason in ErrorMessage.
        /// </summary>
        public CyranoMessage OnCyranoEndBout(CyranoMessage inMsg)
        {
            m_lastHeard = DateTime.Now;
            if (Disabled)
                return null;
            TranslateIncomingIDs(inMsg);
            // An end-of-bout also updates status, live view, live scores and broadcast, just as an
            // info message does.
            OnInfo(inMsg);

            bool bOk = false;
            // A message without an event ID is accepted, and only a different non-zero ID is
            // refused. With device event 12, a message with 12 or 0 goes on, while 13 gets a NAK.
            if (inMsg.EventID != 0 && inMsg.EventID != EventID)
            {
                ErrorMessage = Strings.Error_EventMismatch;
                s_log.ErrorFormat("EndBout failed on strip {0}: event {1}, device has {2}", StripNumber, inMsg.EventID, EventID);
            }
            else if (CurBout.PoolID != 0)
            {
                // Team pool matches end through the team method, other pool bouts through the
                // single-bout method.
                bOk = CurBout.PoolTeamMatch ? m_poolProc.OnEndTeamBout(inMsg) : m_poolProc.OnEndBout(inMsg);
            }
            else if (CurBout.ID != 0)
            {
                bOk = m_elimProc.OnEndBout(inMsg, out _);
            }

            // With neither a pool nor a bout, the answer is a NAK, and no error message is set
            // here.
            return new CyranoMessage(inMsg.Version, bOk ? CyranoCommand.Acknowledge : CyranoCommand.NotAcknowledge, StripNumber, EventWeapon, EventID);
        }

        /// <summary>
        /// The machine's state: status, live view, bout actions, live scores and broadcast. A team
        /// reserve request is answered with a DISP holding the reserve.
        /// </summary>
        public CyranoMessage OnCyranoReceiveInfo(CyranoMessage inMsg)
        {
            m_lastHeard = DateTime.Now;
            if (Disabled)
                return null;
            TranslateIncomingIDs(inMsg);

            // Taken before OnInfo replaces m_lastInfo, so the old reserve flags can be compared
            // with the new ones.
            CyranoMessage lastInfo = m_lastInfo;
            OnInfo(inMsg);

            // A reserve request is the IntroReserve flag turning to "R"; FA-07 machines ask at the
            // end of the encounter instead.
            if (CurBout.TeamMatchID == 0 || DeviceType == DeviceType.FaveroFA07)
                return null;
            // True only on the change to "R", so a message repeating "R" does not ask again. With
            // no earlier message, any "R" counts.
            bool bLeft = inMsg.LeftFencer.IntroReserve == "R" && lastInfo?.LeftFencer.IntroReserve != "R";
            bool bRight = inMsg.RightFencer.IntroReserve == "R" && lastInfo?.RightFencer.IntroReserve != "R";
            if (!bLeft && !bRight)
                return null;
            EventProcessorBase proc = (CurBout.PoolID != 0) ? m_poolProc : m_elimProc;
            // When both sides ask at once, bLeft is true and only the left request is passed on.
            return Outgoing(proc.OnInsertReserve(inMsg, bLeft));
        }

        private void OnInfo(CyranoMessage inMsg)
        {
            m_lastInfo = inMsg;
            // Warns when the machine reports another strip, ignoring case: "a1" against "A1" gives
            // no warning. An empty strip number from the machine is not checked.
            if (!string.IsNullOrEmpty(inMsg.StripNum) && string.Compare(inMsg.StripNum, StripNumber, StringComparison.OrdinalIgnoreCase) != 0)
                WarningMessage = string.Format(Strings.Error_MachineStripDifferent, inMsg.StripNum, StripNumber);

            // Fencers reported on the other sides than they were sent
            long left = inMsg.LeftFencer.ID, right = inMsg.RightFencer.ID;
            // Needs two different non-zero IDs, or LastSwapped keeps its value. Sent left 5 and
            // right 7: reported 7 and 5 sets it, 5 and 7 clears it, and 5 and 9 leaves it as it
            // was.
            if (left != 0 && right != 0 && left != right)
            {
                if (left == CurBout.FencerIDRight && right == CurBout.FencerIDLeft)
                    LastSwapped = true;
                else if (left == CurBout.FencerIDLeft && right == CurBout.FencerIDRight)
                    LastSwapped = false;
            }

            View?.UpdateState(inMsg);
            m_boutActions.BoutChanged(inMsg);
            // Live scores need a live strip number plus either an event or the global setting for
            // posting without one.
            if (!string.IsNullOrEmpty(LiveStripNumber) && (EventID != 0 || LiveScoresUploadMgr.LiveScoresWithNoEvent))
            {
                if (m_lsMgr == null)
                    m_lsMgr = new LiveScoresUploadMgr();
                // Every qualifying info message is posted with the current app state.
                m_lsMgr.PostScores(m_appState, inMsg, LiveStripNumber);
            }
            if (BroadcastConfigForm.BroadcastEnabled)
                CyranoMulticastBroadcaster.Send(inMsg);
        }

        /// <summary>
        /// An empty DISP for this strip
        /// </summary>
        private CyranoMessage NewDisp()
        {
            CyranoMessage disp = new CyranoMessage(CyranoVersion, CyranoCommand.Display, StripNumber, EventWeapon, EventID);
            disp.NameMaxLen = NameMaxLen;
            disp.UseFencerFIEIDs = UseFencerFIEID;
            return disp;
        }

        /// <summary>
        /// A DISP with fencers is sent, its FIE IDs remembered; one without is not sent.
        /// </summary>
        private CyranoMessage Outgoing(CyranoMessage disp)
        {
            if (disp.LeftFencer.ID == 0 && disp.RightFencer.ID == 0)
                return null;
            // The map is static and shared by every device, so each access holds its lock.
            lock (s_fencerIDMap)
            {
                foreach (CyranoFencer f in new[] { disp.LeftFencer, disp.RightFencer })
                {
                    // FIE ID 0 means none and is never stored. A later DISP with the same FIE ID
                    // replaces the competitor ID.
                    if (f.FIEID != 0)
                        s_fencerIDMap[f.FIEID] = f.ID;
                }
            }
            return disp;
        }

        /// <summary>
        /// The IDs a machine sends back are text: base 36 of the competitor ID, or the FIE ID when
        /// the FIE ID option is on. Both become ID and FIEID again.
        /// </summary>
        private void TranslateIncomingIDs(CyranoMessage inMsg)
        {
            lock (s_fencerIDMap)
            {
                foreach (CyranoFencer f in new[] { inMsg.LeftFencer, inMsg.RightFencer })
                {
                    if (string.IsNullOrEmpty(f.IncomingID))
                        continue;
                    if (UseFencerFIEID)
                    {
                        // Text that doesn't parse gives FIEID 0, and ID 0 as well, since 0 is
                        // never a key in the map.
                        long.TryParse(f.IncomingID, out long fieID);
                        f.FIEID = fieID;
                        f.ID = s_fencerIDMap.TryGetValue(fieID, out long id) ? id : 0;
                    }
                    else
                    {
                        f.ID = Base36.Base36ToNumber(f.IncomingID);
                        // A reverse search over all entries. No match gives the default key 0, and
                        // when several FIE IDs map to one ID, the first one enumerated is taken.
                        f.FIEID = s_fencerIDMap.FirstOrDefault(kv => kv.Value == f.ID).Key;
                    }
                }
            }
        }

        /// <summary>
        /// Empties the map for every device at once.
        /// </summary>
        public static void ClearFencerIDMap()
        {
            lock (s_fencerIDMap)
            {
                s_fencerIDMap.Clear();
            }
        }

        #endregion

        #region Mask devices

        /// <summary>
        /// Only this device type is driven through the mask; Hello and SetData skip it.
        /// </summary>
        private bool IsMaskDevice => DeviceType == DeviceType.InspirationPoint;

        /// <summary>
        /// A mask device whose aparat.ini can be reached
        /// </summary>
        private bool UsesMaskFile => IsMaskDevice && m_mask.MaskFileExists;

        public void ClearMaskScreen()
        {
            m_mask.ClearMaskScreen();
        }

        /// <summary>
        /// Puts this strip's next DE bout (and a team bout's team list) on the mask
        /// </summary>
        public void SendNextDEBoutToMask(int dispIndex)
        {
            CyranoMessage disp = NewDisp();
            // OnNextBout returns true when there is no bout, as in OnCyranoNextBout. The mask then
            // shows a message instead of names.
            if (m_elimProc.OnNextBout(disp))
            {
                m_mask.ClearNamesAndSetMessage(Strings.Error_NoDEBouts);
                return;
            }
            m_mask.SendDEBoutToMask(disp, dispIndex, CurBout.ID, false);
            // The team list is sent only for a team event with a team match ID in CurBout; a
            // failed lookup skips it without an error.
            if (IsTeamEvent && CurBout.TeamMatchID != 0)
            {
                TeamMatch match = ServiceClient.GetTeamMatch(CurBout.TeamMatchID);
                if (match != null)
                    m_mask.SendTeamMatchToMask(match, StripNumber, false);
            }
        }

        /// <summary>
        /// Sends the encounter scores the mask holds for a team DE bout to the server
        /// </summary>
        public void SetEncounterScoresFromMask(long boutID)
        {
            ElimBout bout = ServiceClient.GetElimBout(boutID);
            // A missing bout also gives a null match, so both failures report the same error.
            TeamMatch match = (bout == null) ? null : ServiceClient.GetTeamMatch(bout.TeamMatchID);
            if (match == null)
            {
                ErrorMessage = Strings.Error_UnableToGetTeamMatch;
                return;
            }
            // The match is handed to the mask manager, and then that same object is sent to the
            // server.
            m_mask.GetTeamEncounterScores(match);
            // A refused update only sets the error message; nothing is retried here.
            if (!ServiceClient.SetTeamMatchScores(match))
                ErrorMessage = Strings.Error_CantSetTeamMatchScores;
        }

        #endregion

        /// <summary>
        /// After a change of device type, address, port or protocol
        /// </summary>
        public void OnChangedAddress()
        {
            // Resets the last-heard time, so the status shows Offline until the device is heard
            // again with its new settings.
            m_lastHeard = DateTime.MinValue;
            // Keeps file watching in step with the type: mask devices are registered, all others
            // removed.
            if (IsMaskDevice)
                MaskFileWatcher.AddOrUpdateDevice(this);
            else
                MaskFileWatcher.RemoveDevice(this);
            // Hello does nothing for mask devices or for a device without an address.
            Hello();
        }

        public void ClearUploadErrors()
        {
            m_lsMgr?.ClearUploadErrors();
        }

        /// <summary>
        /// Stops everything the device runs: mask watching, live-score uploads and its live view
        /// </summary>
        public void Shutdown()
        {
            MaskFileWatcher.RemoveDevice(this);
            // The uploader is stopped and dropped; a later info message would create a new one.
            m_lsMgr?.Shutdown();
            m_lsMgr = null;
            (View as Form)?.Close();
        }

        #region Persistence

        /// <summary>
        /// Writes a ScoringDevice element: the configuration, and with withState also the event use
        /// and the current bout.
        /// </summary>
        public void Save(XmlTextWriter writer, bool withState)
        {
            // Each value is written as text with ToString, which Load parses back; booleans become
            // "True" or "False".
            writer.WriteStartElement("ScoringDevice");
            writer.WriteElementString("DeviceType", DeviceType.ToString());
            writer.WriteElementString("StripNumber", StripNumber);
            // A null address is written as an empty element, which Load turns back into null.
            writer.WriteElementString("Address", Address?.ToString() ?? "");
            writer.WriteElementString("Port", Port.ToString());
            writer.WriteElementString("CyranoVersion", CyranoVersion.ToString());
            writer.WriteElementString("Disabled", Disabled.ToString());
            writer.WriteElementString("Swapped", Swapped.ToString());
            writer.WriteElementString("NameMaxLen", NameMaxLen.ToString());
            writer.WriteElementString("Tags", Tags);
            writer.WriteElementString("SmartNext", SmartNext.ToString());
            writer.WriteElementString("PostBoutActions", PostBoutActions.ToString());
            writer.WriteElementString("LiveStripNumber", LiveStripNumber);
            writer.WriteElementString("MaskPath", MaskPath ?? "");
            writer.WriteElementString("ViewX", ViewX.ToString());
            writer.WriteElementString("ViewY", ViewY.ToString());
            // Without state only the configuration is kept, so a device loaded from it starts
            // unassigned.
            if (withState)
            {
                writer.WriteElementString("EventID", EventID.ToString());
                writer.WriteElementString("EventName", EventName);
                writer.WriteElementString("EventWeapon", EventWeapon);
                writer.WriteElementString("IsTeamEvent", IsTeamEvent.ToString());
                writer.WriteElementString("TeamType", TeamType ?? "");
                writer.WriteElementString("DispIndex", DispIndex.ToString());
                writer.WriteElementString("AllBoutsOnStrip", AllBoutsOnStrip.ToString());
                writer.WriteElementString("UseDescription", UseDescription);
                // CurBout writes its own child elements. Load passes every element name it doesn't
                // know to CurBout.Load.
                CurBout.Save(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads a device written by Save, child elements by local name; null when it can't be read.
        /// </summary>
        public static ScoringDevice Load(AppState appState, XmlNode node)
        {
            ScoringDevice dev = new ScoringDevice(appState);
            try
            {
                // Elements may come in any order, and a missing one keeps the constructor or
                // property default.
                foreach (XmlElement child in node.ChildNodes.OfType<XmlElement>())
                {
                    string val = child.InnerText;
                    switch (child.LocalName)
                    {
                        case "DeviceType": dev.DeviceType = (DeviceType)Enum.Parse(typeof(DeviceType), val); break;
                        case "StripNumber": dev.StripNumber = val; break;
                        case "Address": dev.Address = (val.Length == 0) ? null : IPAddress.Parse(val); break;
                        case "Port": dev.Port = int.Parse(val); break;
                        case "CyranoVersion": dev.CyranoVersion = (CyranoVersion)Enum.Parse(typeof(CyranoVersion), val); break;
                        case "Disabled": dev.Disabled = bool.Parse(val); break;
                        case "Swapped": dev.Swapped = bool.Parse(val); break;
                        case "NameMaxLen": dev.NameMaxLen = int.Parse(val); break;
                        case "Tags": dev.Tags = val; break;
                        case "SmartNext": dev.SmartNext = bool.Parse(val); break;
                        case "PostBoutActions": dev.PostBoutActions = bool.Parse(val); break;
                        case "LiveStripNumber": dev.LiveStripNumber = val; break;
                        case "MaskPath": dev.MaskPath = val; break;
                        case "ViewX": dev.ViewX = int.Parse(val); break;
                        case "ViewY": dev.ViewY = int.Parse(val); break;
                        case "EventID": dev.EventID = long.Parse(val); break;
                        case "EventName": dev.EventName = val; break;
                        case "EventWeapon": dev.EventWeapon = val; break;
                        case "IsTeamEvent": dev.IsTeamEvent = bool.Parse(val); break;
                        case "TeamType": dev.TeamType = (val.Length == 0) ? null : val; break;
                        case "DispIndex": dev.DispIndex = int.Parse(val); break;
                        case "AllBoutsOnStrip": dev.AllBoutsOnStrip = bool.Parse(val); break;
                        case "UseDescription": dev.UseDescription = val; break;
                        default: dev.CurBout.Load(child.LocalName, val); break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any parse failure drops the whole device rather than loading part of it, and
                // only the message is logged.
                s_log.Warn("Error loading scoring device: " + ex.Message);
                return null;
            }

            // Mask devices are registered with the watcher here, as OnChangedAddress does after a
            // change.
            if (dev.IsMaskDevice)
                MaskFileWatcher.AddOrUpdateDevice(dev);
            return dev;
        }

        #endregion
    }
}
