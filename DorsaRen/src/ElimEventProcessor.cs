using System;
using System.Linq;
using log4net;

using ValneTix.Cyrano;
using ValneTix.Api.v1;
using Fencer = ValneTix.Api.v1.Fencer;

namespace DorsaRen
{
    internal class ElimEventProcessor : EventProcessorBase
    {
        public ElimEventProcessor(ScoringDevice dev) :
            base(dev)
        {
            m_device = dev;
        }

        /// <summary>
        /// Picks the bout or team encounter that follows the current one and fills dispMsg for it.
        /// It returns true only when no bout could be loaded and CurBout was cleared. It returns
        /// false when dispMsg was filled, and also when the early team-encounter lookups fail.
        /// </summary>
        public bool OnNextBout(CyranoMessage dispMsg)
        {
            // Is it the next encounter within a team bout?
            int curEnc = m_device.CurBout.TeamEncounterNum;
            int totalEnc = GetNumEncounters(m_device.TeamType);
            // Stays inside the same team match only while an encounter is in progress and it is
            // not the last one. For example, with 9 encounters, curEnc 1 to 8 qualifies, and 0 or
            // 9 moves on to the next bout.
            if ((m_device.IsTeamEvent) && (curEnc > 0) && (curEnc < totalEnc))
            {
                // Get the current individual bout
                ElimBout indivBout = ServiceClient.GetElimBout(m_device.CurBout.ID);
                if (indivBout == null)
                {
                    m_device.ErrorMessage = Properties.Strings.Error_CantGetNextDEBout;
                    s_log.ErrorFormat(
                        "Next failed: Couldn't get bout ID {0} (strip {1})",
                        m_device.CurBout.ID, m_device.StripNumber);
                    return false;
                }
                // A winner may have been determined locally before the event service 
                // had a chance to determine the winner after an encounter.  To avoid 
                // crossing wires, make sure the winner has been received for the CURRENT
                // encounter.
                if ((indivBout.Winner == null) || indivBout.WinnerBye)
                {
                    TeamMatch teamMatch = ServiceClient.GetTeamMatch(indivBout.TeamMatchID);
                    if (teamMatch == null)
                    {
                        m_device.ErrorMessage = Properties.Strings.Error_UnableToGetTeamMatch;
                        s_log.ErrorFormat(
                            "Next failed: Unable to get team match for bout ID {0} (strip {1})",
                            m_device.CurBout.ID, m_device.StripNumber);
                        return false;
                    }
                    // This path returns false without changing bouts, so the next encounter is
                    // shown from the same individual bout ID.
                    int nextEnc = curEnc + 1;
                    // Save info for response to GetBoutInfo
                    SaveBoutInfo(indivBout, teamMatch, nextEnc);
                    // Fill in all fields of the 'next bout' msg we will send to Cyrano
                    PopulateDispMessage(indivBout, teamMatch, nextEnc, dispMsg);

                    // Are we in coach mode and getting ready to advance to the next bout?
                    if (AppState.Instance.SwapBehavior && m_device.LastSwapped)
                    {
                        // Keeps the fencers on the sides they ended on after a swap, so advancing
                        // does not flip them back.
                        dispMsg.SwapFencers();
                    }
                    return false;
                }
                // else, winner does indicate this encounter is over. Fall thru...
            }

            ElimBout bout = null;

            // Searches the whole event for this strip. Otherwise it just reloads the current bout
            // ID.
            if (m_device.AllBoutsOnStrip)
            {
                try
                {
                    // Find the next bout with a strip match, a start time assigned,
                    // no score recorded yet, and a start time. Note that if there a
                    // deferred bouts, we find those after all non-deferred bouts.
                    //
                    var nextBouts = ServiceClient.GetUnfencedElimBouts(
                        m_device.EventID, m_device.SmartNext, AppState.Instance.CurTournID)
                        .Where(b => !String.IsNullOrWhiteSpace(b.StartTime) &&
                                    String.Compare(b.Strip, m_device.StripNumber,
                                        StringComparison.OrdinalIgnoreCase) == 0)
                        .OrderBy(b => DateTime.Parse(b.StartTime.Replace(".", ":")));

                    bout = nextBouts.FirstOrDefault();

                    // Getting back the bout already on the strip counts as no next bout, so the
                    // machine does not repeat it.
                    if ((bout == null) || (bout.BoutID == m_device.CurBout.ID))
                    {
                        m_device.ErrorMessage = Properties.Strings.Error_NoDEBouts;
                        bout = null;
                    }

                    // The next bout might have different event ID thant the current, so if
                    // that's the case re-set the event on the device to match.
                    if ((bout != null) && (bout.EventID != m_device.EventID))
                    {
                        ValneTix.Api.v1.Event evt = ServiceClient.GetEvent(bout.EventID);
                        if (evt != null)
                        {
                            m_device.SetEventAndUsage(evt, null, null, null);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the search, including a bad start time, leaves bout null.
                    // CurBout is then cleared below.
                    s_log.Error(ex.Message);
                    m_device.ErrorMessage = Properties.Strings.Error_CantGetNextDEBout;
                }
            }
            else
            {
                // Just get the next bout for the same event, regardless of strip assignment
                bout = ServiceClient.GetElimBout(m_device.CurBout.ID);
            }

            if (bout == null)
            {
                m_device.CurBout.Clear();
            }
            else
            {
                // Get team match for team events
                TeamMatch match = null;
                if (m_device.IsTeamEvent)
                {
                    match = ServiceClient.GetTeamMatch(bout.TeamMatchID);
                    if (match == null)
                    {
                        m_device.ErrorMessage = Properties.Strings.Error_NoDEBouts;
                        m_device.CurBout.Clear();
                        return true;
                    }

                    // A team match cannot start until the first encounter has both fencers
                    // assigned. A zero ID means the order has not been set yet.
                    TeamEncounter firstEnc = match.Encounters.FirstOrDefault();

                    if ((firstEnc == null) || (firstEnc.FencerIDLeft == 0)
                                         || (firstEnc.FencerIDRight == 0))
                    {
                        m_device.ErrorMessage = Properties.Strings.Error_FencerOrderNotSet;
                        m_device.CurBout.Clear();
                        return true;
                    }
                }
                else
                {
                    // Must run before SaveBoutInfo and PopulateDispMessage so that both see the
                    // same left/right orientation.
                    HandleLeftySwap(bout);
                }

                // Save info for response to GetBoutInfo
                SaveBoutInfo(bout, match, 1);
                // Fill in all fields of the 'next bout' msg we will send to Cyrano
                PopulateDispMessage(bout, match, 1, dispMsg);
            }

            // True means nothing is loaded on the strip.
            return bout == null;
        }

        /// <summary>
        /// Swaps the competitors in the local object only, when TopCompetitor has more lefties.
        /// Bottom is later mapped to strip left, so the competitor with more lefties ends up on the
        /// left. Equal counts leave the order unchanged.
        /// </summary>
        private void HandleLeftySwap(ElimBout bout)
        {
            // Only valid for individual de events
            if ((bout.TopCompetitor == null) || (bout.BottomCompetitor == null))
                return;

            // Put lefty on strip left
            if (bout.TopCompetitor.NumLeftys > bout.BottomCompetitor.NumLeftys)
            {
                // Swaps only the fetched copy of the bout. Nothing here is written back to the
                // service.
                ElimCompetitor tmp = bout.TopCompetitor;
                bout.TopCompetitor = bout.BottomCompetitor;
                bout.BottomCompetitor = tmp;
            }
        }

        /// <summary>
        /// Moves back one encounter within a team match, or reloads the current bout from encounter
        /// 1. On a failed lookup it sets ErrorMessage and leaves dispMsg unfilled.
        /// </summary>
        public void OnPrevBout(CyranoMessage dispMsg)
        {
            // Is it the previous encounter within a team bout
            // that we need to return to?
            int curEnc = m_device.CurBout.TeamEncounterNum;
            // Only encounters 2 and up have a previous encounter to return to. Encounter 1 or 0
            // falls through to reloading the bout.
            if ((m_device.IsTeamEvent) && (curEnc > 1))
            {
                // Get the current individual bout* (*since CurBout.ID is always 
                // set to an individual bout ID within a tean match)
                ElimBout indivBout = ServiceClient.GetElimBout(m_device.CurBout.ID);
                if (indivBout == null)
                {
                    m_device.ErrorMessage = Properties.Strings.Error_CantGetPrevBout;
                    s_log.ErrorFormat(
                        "Prev failed: Couldn't get bout ID {0}  (strip {1})",
                        m_device.CurBout.ID, m_device.StripNumber);
                    return;
                }
                TeamMatch teamMatch = ServiceClient.GetTeamMatch(indivBout.TeamMatchID);
                if (teamMatch == null)
                {
                    m_device.ErrorMessage = Properties.Strings.Error_UnableToGetTeamMatch;
                    s_log.ErrorFormat(
                        "Prev failed: Unable to get team match for bout ID {0} (strip {1})",
                        m_device.CurBout.ID, m_device.StripNumber);
                    return;
                }

                // Go to previous encounter
                int prevEnc = curEnc - 1;
                // Save info for response to GetBoutInfo
                SaveBoutInfo(indivBout, teamMatch, prevEnc);
                // Fill in all fields of the 'prev' bout msg we will send to Cyrano
                PopulateDispMessage(indivBout, teamMatch, prevEnc, dispMsg);
            }
            else
            {
                // Just go to the previous bout, regardless of strip assignment
                ElimBout bout = ServiceClient.GetElimBout(m_device.CurBout.ID);
                if (bout == null)
                {
                    m_device.CurBout.Clear();
                }
                else
                {
                    TeamMatch match = null;
                    if (m_device.IsTeamEvent)
                    {
                        // A null match here is passed on as is, so the bout is then handled as an
                        // individual one.
                        match = ServiceClient.GetTeamMatch(bout.TeamMatchID);
                    }
                    else
                    {
                        HandleLeftySwap(bout);
                    }

                    // Save info for response to GetBoutInfo
                    SaveBoutInfo(bout, match, 1);
                    // Fill in all fields of the 'prev' bout msg we will send to Cyrano
                    PopulateDispMessage(bout, match, 1, dispMsg);

                    // Are we in coach mode and getting ready to advance to the next bout?
                    if (AppState.Instance.SwapBehavior && m_device.LastSwapped)
                    {
                        dispMsg.SwapFencers();
                    }
                }
            }
        }

        /// <summary>
        /// Checks a finished bout from the machine against CurBout, records team encounter scores,
        /// and sends the final bout score. bBoutEnded is true only when the bout score was
        /// accepted. A non-final team encounter returns true with bBoutEnded false.
        /// </summary>
        public bool OnEndBout(CyranoMessage endMsg, out bool bBoutEnded)
        {
            bBoutEnded = false;

            // The table field must look like "T" followed by the table size, for example "T32".
            // Anything else is rejected before any service call.
            if ((String.IsNullOrEmpty(endMsg.PoolTableNum) == true) ||
                (endMsg.PoolTableNum.StartsWith("T", StringComparison.Ordinal) == false))
            {
                m_device.ErrorMessage = Properties.Strings.Error_InvalidTable;
                s_log.ErrorFormat(
                    "EndBout failed: DE table '{0}' missing or invalid (strip {1})",
                    endMsg.PoolTableNum ?? "none", endMsg.StripNum);
                return false;
            }

            // For "T32" this gives "32". That is compared as a string, so "T032" would not match a
            // table size of 32.
            string tableText = endMsg.PoolTableNum.Substring(1);

            // Check the table size against that in the bout info
            if (m_device.CurBout.DETableSize.ToString() != tableText)
            {
                m_device.ErrorMessage = String.Format(
                    Properties.Strings.Error_TableSizeMismatch,
                    tableText, m_device.CurBout.DETableSize);

                s_log.ErrorFormat(
                    "EndBout failed: DE table mismatch (SDMgr={0}, Cyrano={1}, strip={2})",
                    m_device.CurBout.DETableSize, tableText, endMsg.StripNum);
                return false;
            }

            // Check the sequence number against that in the individual bout info
            if (m_device.CurBout.SequenceNum != endMsg.SequenceNum)
            {
                m_device.ErrorMessage = String.Format(
                    Properties.Strings.Error_DESequenceMismatch,
                    endMsg.SequenceNum, m_device.CurBout.SequenceNum);

                s_log.ErrorFormat(
                    "EndBout failed: DE sequence number mismatch (SDMgr={0}, Cyrano={1}, strip={2})",
                    m_device.CurBout.SequenceNum, endMsg.SequenceNum, endMsg.StripNum);
                return false;
            }

            ElimBout bout = ServiceClient.GetElimBout(m_device.CurBout.ID);

            if (bout == null)
            {
                m_device.ErrorMessage = Properties.Strings.Error_CantGetDEBout;
                s_log.ErrorFormat(
                    "End bout failed: Invalid bout ID {0}  (strip {1})",
                    m_device.CurBout.ID, endMsg.StripNum);
                return false;
            }

            // Get team match if it is a team event
            TeamMatch match = null;
            TeamEncounter encounter = null;

            if (m_device.IsTeamEvent)
            {
                match = ServiceClient.GetTeamMatch(bout.TeamMatchID);
                if (match == null)
                {
                    m_device.ErrorMessage = Properties.Strings.Error_UnableToGetTeamMatch;
                    s_log.ErrorFormat(
                        "End bout failed: Unable to get team match for bout ID {0}  (strip {1})",
                        m_device.CurBout.ID, endMsg.StripNum);
                    return false;
                }

                // The encounter numbers returned my Manager/Cyrano will always be "one-up systems"
                int entryNum = m_device.CurBout.TeamEncounterNum - 1;

                // Support backwards com. (i.e. 1.2 TMs that didn't interact with strip Mgr
                // would result in CurBout.EncounterNum being 0)
                int safeEntryNum = Math.Min(Math.Max(0, entryNum), match.Encounters.Length - 1);

                encounter = match.Encounters[safeEntryNum];

                // Fencers are oriented via the team encounter... if mis-orientation is detected 
                // on a team event, swap the fencers here.
                if (endMsg.LeftFencer.ID == encounter.FencerIDRight)
                {
                    endMsg.SwapFencers();
                }
            }

            // Validate left and right competitor IDs. For backward compatibility
            // (i.e. 1.2 TMs), FencerIDLeft/FencerIDRight were not always set. If
            // they happen to be uninitialized, trust the Cyrano TM... but if they 
            // are initialized and don't match this is a problem and we can't proceed.
            if (!ValidateCompetitors(endMsg, encounter))
                return false;

            if (m_device.IsTeamEvent && (encounter != null))
            {
                // A missing score is recorded as 0.
                encounter.ScoreLeft = endMsg.LeftFencer.Score.HasValue
                    ? endMsg.LeftFencer.Score.Value : 0;

                encounter.ScoreRight = endMsg.RightFencer.Score.HasValue
                    ? endMsg.RightFencer.Score.Value : 0;

                // Encounter scores are saved to the service on every team encounter, not only the
                // last one.
                if (!ServiceClient.SetTeamMatchScores(match))
                {
                    m_device.ErrorMessage = Properties.Strings.Error_CantSetTeamMatchScores;

                    s_log.ErrorFormat(
                        "End bout failed: Unable to set team match scores for bout ID {0}  (strip {1})",
                        m_device.CurBout.ID, endMsg.StripNum);
                    return false;
                }

                // Set reserve info. for 'next encounter' if set on FA-07 display
                if (m_device.DeviceType == DeviceType.FaveroFA07)
                {
                    // Only the exact value "R" requests a reserve substitution.
                    bool bSetLeftReserve = (endMsg.LeftFencer.IntroReserve == "R");
                    bool bSetRightReserve = (endMsg.RightFencer.IntroReserve == "R");

                    // Both fencers use the current teamBout.EncounterNumber for their 'next'
                    // entry in the team match array. For example, if the encounter just
                    // ended was the 2nd, they are retrieved the team match array at Encounters[1]
                    // and reserve info. is set in encounter[2] of the array (the 3rd encounter)
                    if (bSetLeftReserve)
                    {
                        // Gets endMsg.EncounterNum, the one-based number of the encounter that
                        // just ended, which is why the log reports it plus one. A failure is only
                        // logged and does not stop the bout from ending.
                        if (!ServiceClient.SetReserveInNextEncounter(
                                match.TeamMatchID, endMsg.LeftFencer.ID, endMsg.EncounterNum))
                        {
                            s_log.ErrorFormat(
                                "Unable to set left reserve in next encounter ({0}) on strip {1}",
                                endMsg.EncounterNum + 1, endMsg.StripNum);
                        }
                    }

                    if (bSetRightReserve)
                    {
                        if (!ServiceClient.SetReserveInNextEncounter(
                                match.TeamMatchID, endMsg.RightFencer.ID, endMsg.EncounterNum))
                        {
                            s_log.ErrorFormat(
                                "Unable to set right reserve in next encounter ({0}) on strip {1}",
                                endMsg.EncounterNum + 1, endMsg.StripNum);
                        }
                    }
                }

                // Only push scores to ALT, report winner for 'last' encounter
                int totalEnc = GetNumEncounters(m_device.TeamType);
                // Only the final encounter goes on to report the bout score. Earlier encounters
                // return true here with bBoutEnded still false.
                if (encounter.EncounterNum != totalEnc)
                {
                    return true;
                }
            }

            // Prepare data fields for call to service
            long winnerID, loserID;
            int winnerScore;
            int loserScore;

            // A false result from ProcessScores ends the bout without sending anything to the
            // service.
            if (!ProcessScores(endMsg, out winnerID, out loserID,
                               out winnerScore, out loserScore))
            {
                return false;
            }

            bool bRet = ServiceClient.SetElimBoutScores(bout.BoutID,
                winnerID, loserID, winnerScore, loserScore);

            if (bRet)
            {
                // Bout ended, report winner.
                bBoutEnded = true;
            }

            return bRet;
        }

        /// <summary>
        /// Stores what GetBoutInfo reports. encNum is one-based, and a null match means an
        /// individual bout with all team fields set to 0.
        /// </summary>
        private void SaveBoutInfo(ElimBout bout, TeamMatch match, int encNum)
        {
            // Save info for response to GetBoutInfo
            //
            m_device.CurBout.ID = bout.BoutID;      // Always contains individual bout ID
            // These are later compared with the end-of-bout message in OnEndBout. Any change here
            // must match what PopulateDispMessage sends.
            m_device.CurBout.SequenceNum = bout.BoutNum;
            m_device.CurBout.DETableSize = bout.TableSize;

            // If a team match provided, save team context info
            if (match == null)
            {
                m_device.CurBout.TeamEncounterNum = 0;
                m_device.CurBout.TeamMatchID = 0;
                m_device.CurBout.TeamIDLeft = 0;
                m_device.CurBout.TeamIDRight = 0;

                // For individual bouts, all info comes from ElimBout object
                m_device.CurBout.NameLeft = bout.BottomCompetitor.Name;
                m_device.CurBout.NameRight = bout.TopCompetitor.Name;
                m_device.CurBout.FencerIDLeft = bout.BottomCompetitor.ID;
                m_device.CurBout.FencerIDRight = bout.TopCompetitor.ID;
                m_device.CurBout.FencerFIEIDLeft = bout.BottomCompetitor.FIEID;
                m_device.CurBout.FencerFIEIDRight = bout.TopCompetitor.FIEID;
                m_device.CurBout.CountryLeft = bout.BottomCompetitor.CountryAbbr;
                m_device.CurBout.CountryRight = bout.TopCompetitor.CountryAbbr;
            }
            else
            {
                // Support backwards com. (i.e. 1.2 TMs that didn't interact with strip Mgr
                // would result in CurBout.EncounterNumber being 0)
                int safeEncNum = Math.Min(Math.Max(0, encNum - 1), match.Encounters.Length - 1);
                TeamEncounter encounter = match.Encounters[safeEncNum];

                m_device.CurBout.TeamEncounterNum = encNum;
                m_device.CurBout.TeamMatchID = match.TeamMatchID;
                m_device.CurBout.TeamIDLeft = match.TeamLeftID;
                m_device.CurBout.TeamIDRight = match.TeamRightID;

                // For team bouts, get info from Encounter objects
                m_device.CurBout.NameLeft = encounter.FencerNameLeft;
                m_device.CurBout.NameRight = encounter.FencerNameRight;
                m_device.CurBout.FencerIDLeft = encounter.FencerIDLeft;
                m_device.CurBout.FencerIDRight = encounter.FencerIDRight;
                m_device.CurBout.FencerFIEIDLeft = encounter.FencerFIEIDLeft;
                m_device.CurBout.FencerFIEIDRight = encounter.FencerFIEIDRight;
                m_device.CurBout.CountryLeft = encounter.CountryLeft;
                m_device.CurBout.CountryRight = encounter.CountryRight;
            }
        }

        /// <summary>
        /// Builds the display message for the first showing of a bout or encounter. Fencer scores
        /// and cards start from zero, except in team matches, which carry over the running score.
        /// </summary>
        private void PopulateDispMessage(
            ElimBout bout, TeamMatch match, int encNum, CyranoMessage dispMsg)
        {
            // NOTE: This method is only called for the first display of 
            // a bout. After that, Cyrano keeps the info current

            // For de events, round should by default be 1
            // unless user has explicitly assigned using command line 
            // argument.
            dispMsg.RoundNum = Math.Max(1, m_device.EventRoundNum);

            // Table is the current direct elim table size (e.g. 16, 32, 128)
            dispMsg.PoolTableNum = "T" + bout.TableSize;
            // Always the sequence number in this table
            dispMsg.SequenceNum = bout.BoutNum;
            // Always constant per EGA rule
            dispMsg.Stopwatch = new CyranoTime(3, 0);
            // Always constant per current scoring rule
            dispMsg.Priority = CyranoPriority.None;
            dispMsg.RefereeID = bout.Referee1 != null ? bout.Referee1.ID : 0;
            dispMsg.RefereeName = bout.Referee1 != null ? Utils.TranslateChars(bout.Referee1.Name) : null;
            dispMsg.RefereeCountry = bout.Referee1 != null ? bout.Referee1.CountryAbbr : null;

            // Start time is when the strip becomes active
            DateTime startTime;
            // A start time that cannot be parsed sends no start time rather than failing. Unlike
            // the search in OnNextBout, '.' is not replaced here.
            if (DateTime.TryParse(bout.StartTime, out startTime))
            {
                dispMsg.StartTime = new CyranoTime(startTime.Hour, startTime.Minute);
            }
            else
            {
                dispMsg.StartTime = null;
            }

            // Remaining fields require knowledge of team vs. individual
            if (match == null)
            {
                // For individual bout, always first time in team match - Note that for 
                // a purly individual bout, encNum always passed in as 1
                dispMsg.EncounterNum = 1;
                dispMsg.IsTeam = false;

                dispMsg.LeftFencer.ID = bout.BottomCompetitor.ID;
                dispMsg.LeftFencer.FIEID = bout.BottomCompetitor.FIEID;
                dispMsg.LeftFencer.Name = Utils.TranslateChars(bout.BottomCompetitor.Name);
                dispMsg.LeftFencer.Country = bout.BottomCompetitor.CountryAbbr;
                dispMsg.LeftFencer.Score = 0;
                dispMsg.LeftFencer.ScoreState = CyranoScoreState.Undefined;
                dispMsg.LeftFencer.NumYellowCards = 0;
                dispMsg.LeftFencer.NumRedCards = 0;
                dispMsg.LeftFencer.NumMedicals = 0;
                dispMsg.LeftFencer.NumPCards = 0;

                dispMsg.RightFencer.ID = bout.TopCompetitor.ID;
                dispMsg.RightFencer.FIEID = bout.TopCompetitor.FIEID;
                dispMsg.RightFencer.Name = Utils.TranslateChars(bout.TopCompetitor.Name);
                dispMsg.RightFencer.Country = bout.TopCompetitor.CountryAbbr;
                dispMsg.RightFencer.Score = 0;
                dispMsg.RightFencer.ScoreState = CyranoScoreState.Undefined;
                dispMsg.RightFencer.NumYellowCards = 0;
                dispMsg.RightFencer.NumRedCards = 0;
                dispMsg.RightFencer.NumMedicals = 0;
                dispMsg.RightFencer.NumPCards = 0;
            }
            else
            {
                // Support backwards com. (i.e. 1.2 TMs that didn't interact with strip Mgr
                // would result in CurBout.EncounterNumber being 0)
                int safeEncNum = Math.Min(Math.Max(0, encNum - 1), match.Encounters.Length - 1);
                TeamEncounter encounter = match.Encounters[safeEncNum];

                // Sends the unclamped number so that the machine's EncounterNum matches
                // CurBout.TeamEncounterNum.
                dispMsg.EncounterNum = encNum;
                dispMsg.IsTeam = true;

                dispMsg.LeftFencer.ID = encounter.FencerIDLeft;
                dispMsg.LeftFencer.FIEID = encounter.FencerFIEIDLeft;
                dispMsg.RightFencer.ID = encounter.FencerIDRight;
                dispMsg.RightFencer.FIEID = encounter.FencerFIEIDRight;
                dispMsg.LeftFencer.Name = Utils.TranslateChars(encounter.FencerNameLeft);
                dispMsg.RightFencer.Name = Utils.TranslateChars(encounter.FencerNameRight);
                dispMsg.LeftFencer.Country = encounter.CountryLeft;
                dispMsg.RightFencer.Country = encounter.CountryRight;

                // Encounter score personalization. If score has already been assigned for
                // this encounter, display it. If score unassigned, retrieve score from the
                // previously occurring encounter, if there is one. NOTE: i could have used
                // Core.Logic.TeamMatch.EncScoreLeft/Right, but it's not reliable since model
                // isn't loaded by "SetTeamMatchScores" ws call.

                // If 'this next encounter' has not been scored, get the score from the last one
                int lastRScore = 0;
                int lastLScore = 0;
                // A score of -1 means the encounter is unscored. If either side is unscored, the
                // display carries over the running total from the latest earlier encounter that
                // has both scores set.
                if ((encounter.ScoreRight == -1) || (encounter.ScoreLeft == -1))
                {
                    // If there is a previous encounter, extract last score from that one
                    if (safeEncNum > 0)
                    {
                        // For example, if encounters 3 and 4 are unscored and encounter 2 ended 10
                        // to 8, showing encounter 4 starts at 10 to 8. If no earlier encounter is
                        // scored, it starts at 0 to 0.
                        for (int i = safeEncNum - 1; i >= 0; i--)
                        {
                            if ((match.Encounters[i].ScoreRight != -1) &&
                                (match.Encounters[i].ScoreLeft != -1))
                            {
                                lastRScore = match.Encounters[i].ScoreRight;
                                lastLScore = match.Encounters[i].ScoreLeft;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // An encounter that is already scored is shown with its own saved score, for
                    // instance when returning to it with previous.
                    lastRScore = encounter.ScoreRight;
                    lastLScore = encounter.ScoreLeft;
                }

                dispMsg.LeftFencer.Score = lastLScore;
                dispMsg.RightFencer.Score = lastRScore;
            }
        }

        private static readonly ILog s_log =
            LogManager.GetLogger(typeof(ElimEventProcessor));
    }
}
