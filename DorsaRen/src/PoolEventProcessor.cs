/*
 * Moves a scoring device through the bouts of a pool, or through the encounters of a team match in
 * a pool, and reports finished results to the service. Next and Prev handlers fetch the pool's
 * bouts or the team match through ServiceClient and pick the neighbour of the current position.
 * They copy it into the device's CurBout with the Save helpers and fill the outgoing display
 * message with the Populate helpers. CurBout is the shared state: its SequenceNum,
 * TeamEncounterNum, PoolID and TeamMatchID drive every later call, so each step depends on what
 * the previous Save stored. End handlers validate the finished message and send scores; a team
 * match sends a pool result only after its last encounter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using ValneTix.Api.v1;
using ValneTix.Cyrano;
using DorsaRen.Properties;

namespace DorsaRen
{
	class PoolEventProcessor : EventProcessorBase
	{
		public PoolEventProcessor(ScoringDevice dev) : base(dev)
		{
			m_device = dev;
		}

		/// <summary>
		/// Returns false when dispMsg was filled with a different bout to move to. Returns true
		/// when nothing was loaded (no bouts returned, or the last bout passed on a non-VSM device)
		/// and when a VSM device is shown its last bout again.
		/// </summary>
		public bool OnNextBout(CyranoMessage nextMsg, CyranoMessage dispMsg)
		{
			bool bRes = true;

			List<PoolBout> bouts = ServiceClient.GetPoolBouts(m_device.CurBout.PoolID)?.ToList();
			if (bouts != null && bouts.Any())
			{
				var boutArr = bouts.ToArray();

				// SequenceNum is 1-based; the message's value wins and CurBout's is the fallback.
				// For example, sequence 3 of 5 gives index 2, so the next bout is boutArr[3],
				// sequence 4. Zero in both gives -1 and starts at the first bout.
				int boutIdx = (nextMsg.SequenceNum != 0) ? nextMsg.SequenceNum - 1 : m_device.CurBout.SequenceNum - 1;

				PoolBout nextBout;
				if (boutIdx == -1)
				{
					nextBout = boutArr[0];
					bRes = false;
				}
				else if (boutIdx == boutArr.Length - 1)
				{
					// On the last bout a VSM device gets the same bout again; other devices get
					// nothing, and CurBout is cleared.
					if (m_device.DeviceType == DeviceType.VSM)
						nextBout = boutArr[boutIdx];
					else
					{
						nextBout = null;	// No more bouts
						m_device.CurBout.Clear();
					}
				}
				else
				{
					nextBout = boutArr[boutIdx + 1];
					bRes = false;
				}

				if (nextBout != null)
				{
					SaveBoutInfo(nextBout);
					PopulateDispMessage(nextBout, dispMsg);
				}
			}
			return bRes;
		}

		/// <summary>
		/// Returns false both when an encounter was loaded into dispMsg and when the first
		/// encounter lacks fencers (with ErrorMessage set). Returns true when the match could not
		/// be fetched or when the last encounter is already current.
		/// </summary>
		public bool OnNextTeamBout(CyranoMessage dispMsg)
		{
			TeamMatch match = ServiceClient.GetTeamMatch(m_device.CurBout.TeamMatchID);
			if (match == null)
			{
				s_log.ErrorFormat("Next failed: Unable to get team match for pool bout ID {0} (strip {1})",
								m_device.CurBout.ID, m_device.StripNumber);
				m_device.ErrorMessage = "Unable to get match";
				m_device.CurBout.Clear();
				return true;
			}

			int curEncNum = m_device.CurBout.TeamEncounterNum;
			int numEncounters = GetNumEncounters(m_device.TeamType);
			bool bRes = true;
			// TeamEncounterNum 0 means no encounter has started yet; encounter 1 can start only
			// when both of its fencer IDs are set.
			if (curEncNum == 0)
			{
				TeamEncounter firstEnc = match.Encounters.FirstOrDefault();
				if (firstEnc == null ||
					firstEnc.FencerIDLeft == 0 ||
					firstEnc.FencerIDRight == 0)
				{
					m_device.ErrorMessage = Strings.Error_FencerOrderNotSet;
					return false;
				}
				SaveTeamMatchBoutInfo(match, 1);
				PopulateTeamMatchDispMessage(match, 1, dispMsg);
				bRes = false;
			}
			else if (curEncNum < numEncounters)
			{
				int nextEncNum = curEncNum + 1;	
				SaveTeamMatchBoutInfo(match, nextEncNum);
				PopulateTeamMatchDispMessage(match, nextEncNum, dispMsg);
				bRes = false;

				// Swapping applies only to forward moves past the first encounter; starting
				// encounter 1 and OnPrevTeamBout never swap.
				if (AppState.Instance.SwapBehavior && m_device.LastSwapped)
					dispMsg.SwapFencers();
			}
			return bRes;
		}

		public void OnPrevBout(CyranoMessage prevMsg, CyranoMessage dispMsg)
		{
			List<PoolBout> bouts = ServiceClient.GetPoolBouts(m_device.CurBout.PoolID)?.ToList();
			if (bouts != null && bouts.Any())
			{
				var boutArr = bouts.ToArray();

				// For example, sequence 4 gives index 3 and shows boutArr[2], which is sequence 3.
				// Sequences 1 and 0 (index 0 or -1) stay on the first bout.
				int boutIdx = (prevMsg.SequenceNum != 0) ? prevMsg.SequenceNum - 1 : m_device.CurBout.SequenceNum - 1;

				PoolBout prevBout;
				if (boutIdx < 1)
				{
					prevBout = boutArr[0];
				}
				else
				{
					prevBout = boutArr[boutIdx - 1];
				}

				SaveBoutInfo(prevBout);
				PopulateDispMessage(prevBout, dispMsg);
			}
		}

		public void OnPrevTeamBout(CyranoMessage dispMsg)
		{
			int curEncNum = m_device.CurBout.TeamEncounterNum;
			// Does nothing at encounter 1, or before any encounter has started.
			if (curEncNum > 1)
			{
				TeamMatch match = ServiceClient.GetTeamMatch(m_device.CurBout.TeamMatchID);
				if (match == null)
				{
					s_log.ErrorFormat("Prev failed: Unable to get team match for pool bout ID {0} (strip {1})",
									m_device.CurBout.ID, m_device.StripNumber);
					m_device.ErrorMessage = "Unable to get match";
					m_device.CurBout.Clear();
					return;
				}

				int newEncNum = curEncNum - 1;
				SaveTeamMatchBoutInfo(match, newEncNum);
				PopulateTeamMatchDispMessage(match, newEncNum, dispMsg);
			}
		}

		/// <summary>
		/// Checks run in order: pool number, bout list, sequence number, competitors, then WDX. The
		/// first failure sets ErrorMessage and returns false, and scores are sent only after all
		/// pass.
		/// </summary>
		public bool OnEndBout(CyranoMessage endMsg)
		{
			if (endMsg.PoolTableNum == null)
			{
				m_device.ErrorMessage = Strings.Error_InvalidPoolNum;
				s_log.ErrorFormat("EndBout failed: Pool number missing");
				return false;
			}

			// A leading "P" is stripped, so "P3" and "3" both match pool number 3.
			string boutPoolNum = endMsg.PoolTableNum.StartsWith("P", StringComparison.Ordinal) ? endMsg.PoolTableNum.Substring(1) : endMsg.PoolTableNum;
			if (m_device.CurBout.PoolNum.ToString() != boutPoolNum)
			{
				m_device.ErrorMessage = string.Format(Strings.Error_PoolNumMismatch, boutPoolNum, m_device.CurBout.PoolNum);
				s_log.ErrorFormat("EndBout failed: Pool number mismatch (SDMgr={0}, Cyrano={1})", m_device.CurBout.PoolNum, boutPoolNum);
				return false;
			}

			List<PoolBout> bouts = ServiceClient.GetPoolBouts(m_device.CurBout.PoolID)?.ToList();
			if (bouts == null || !bouts.Any())
			{
				m_device.ErrorMessage = Strings.Error_CantGetPoolBouts;
				s_log.Error("End bout failed: Unable to get pool bout list");
				return false;
			}

			// Sequence 1 maps to the first listed bout; out-of-range numbers yield null.
			PoolBout curBout = bouts.ElementAtOrDefault(endMsg.SequenceNum - 1);
				if (curBout == null)
				{
					m_device.ErrorMessage = Strings.Error_InvalidPoolSequenceNum;
					s_log.Error("EndBout failed: Invalid bout sequence number");
					return false;
				}

			if (!ValidateCompetitors(endMsg, null))
			{
				return false;
			}
			
			// Reject if WDXs
			if (endMsg.LeftFencer.ScoreState == CyranoScoreState.Exclusion ||
			    endMsg.LeftFencer.ScoreState == CyranoScoreState.Withdrawal ||
			    endMsg.RightFencer.ScoreState == CyranoScoreState.Exclusion ||
			    endMsg.RightFencer.ScoreState == CyranoScoreState.Withdrawal
			)
			{
				m_device.ErrorMessage = Strings.Error_WDXNotSupported;
				s_log.Error("EndBout failed: WDX present");
				return false;
			}

			long winnerID, loserID;
			int winnerScore, loserScore;
			if (!ProcessScores(endMsg, out winnerID, out loserID, out winnerScore, out loserScore))
			{
				return false;
			}
			// Uses the BoutID from the fetched list for this sequence, not CurBout.ID.
			return ServiceClient.SetPoolBoutScores(curBout.BoutID, winnerID, loserID, winnerScore, loserScore);
		}

		public bool OnEndTeamBout(CyranoMessage endMsg)
		{
			// Get the current encounter
			TeamMatch curMatch = ServiceClient.GetTeamMatch(m_device.CurBout.TeamMatchID);
			if (curMatch == null)
			{
				m_device.ErrorMessage = Strings.Error_UnableToGetTeamMatch;
				s_log.ErrorFormat("End bout failed: Unable to get team match for pool bout ID {0}  (strip {1})",
								m_device.CurBout.ID, endMsg.StripNum);
				return false;
			}
			
			// The index is clamped into the array: TeamEncounterNum 0 reads index 0, and 12 in a
			// 9-encounter match reads index 8.
			int encIdx = m_device.CurBout.TeamEncounterNum - 1;
			encIdx = Math.Min(Math.Max(0, encIdx), curMatch.Encounters.Length - 1);

			TeamEncounter curEncounter = curMatch.Encounters[encIdx];
			// If the device reports the sides reversed, the message is swapped so left and right
			// match the stored encounter before validation and scoring.
			if (endMsg.LeftFencer.ID == curEncounter.FencerIDRight)
			{
				endMsg.SwapFencers();
			}

			if (!ValidateCompetitors(endMsg, curEncounter))
			{
				return false;
			}
			
			// Set this encounter's scores
			curEncounter.ScoreLeft = endMsg.LeftFencer.Score.HasValue ? endMsg.LeftFencer.Score.Value : 0;
			curEncounter.ScoreRight = endMsg.RightFencer.Score.HasValue ? endMsg.RightFencer.Score.Value : 0;
			if (!ServiceClient.SetTeamMatchScores(curMatch))
			{
				m_device.ErrorMessage = Strings.Error_CantSetTeamMatchScores;
				s_log.ErrorFormat("End bout failed: Unable to set team match scores for pool bout ID {0} (strip {1})",
							m_device.CurBout.ID, endMsg.StripNum);
				return false;
			}

			// Only FaveroFA07 devices have IntroReserve read here. An "R" on a side asks the
			// service to put that fencer in the next encounter, and a failure is only logged,
			// never returned.
			if (m_device.DeviceType == DeviceType.FaveroFA07)
			{
				bool bLeftReserve = endMsg.LeftFencer.IntroReserve == "R";
				bool bRightReserve = endMsg.RightFencer.IntroReserve == "R";

				if (bLeftReserve && !ServiceClient.SetReserveInNextEncounter(curMatch.TeamMatchID, endMsg.LeftFencer.ID, endMsg.EncounterNum))
				{
					s_log.ErrorFormat("Unable to set left reserve in next encounter ({0}) on strip {1}",
										endMsg.EncounterNum + 1, endMsg.StripNum);
				}
				if (bRightReserve && !ServiceClient.SetReserveInNextEncounter(curMatch.TeamMatchID, endMsg.RightFencer.ID, endMsg.EncounterNum))
				{
					s_log.ErrorFormat("Unable to set right reserve in next encounter ({0}) on strip {1}",
										endMsg.EncounterNum + 1, endMsg.StripNum);
				}
			}

			// See if this is the last encounter
			int numEncounters = GetNumEncounters(m_device.TeamType);

			// Non-final encounters end here with success. Only the final encounter is turned into
			// a winner and loser through ProcessScores, sent under CurBout.ID.
			if (curEncounter.EncounterNum != numEncounters)
				return true;

			// Send team points
			int winnerScore;
			int loserScore;
			long winnerID;
			long loserID;
			if (!ProcessScores(endMsg, out winnerID, out loserID, out winnerScore, out loserScore))
			{
				return false;
			}
			return ServiceClient.SetPoolBoutScores(m_device.CurBout.ID, winnerID, loserID, winnerScore, loserScore);
		}

		/// <summary>
		/// Later Next, Prev and End calls read CurBout; for example, SequenceNum is their fallback
		/// position.
		/// </summary>
		private void SaveBoutInfo(PoolBout newBout)
		{
			m_device.CurBout.ID = newBout.BoutID;
			m_device.CurBout.SequenceNum = newBout.SequenceNum;
			m_device.CurBout.NameLeft = newBout.LeftFencer.Name;
			m_device.CurBout.NameRight = newBout.RightFencer.Name;
			m_device.CurBout.FencerIDLeft = newBout.LeftFencer.CompetitorID;
			m_device.CurBout.FencerIDRight = newBout.RightFencer.CompetitorID;
			m_device.CurBout.FencerFIEIDLeft = newBout.LeftFencer.CompetitorFIEID;
			m_device.CurBout.FencerFIEIDRight = newBout.RightFencer.CompetitorFIEID;
			m_device.CurBout.CountryLeft = newBout.LeftFencer.CountryAbbr;
			m_device.CurBout.CountryRight = newBout.RightFencer.CountryAbbr;
		}

		/// <summary>
		/// Stores encNum as given while reading the clamped encounter, so an out-of-range number
		/// shows the nearest encounter's fencers.
		/// </summary>
		private void SaveTeamMatchBoutInfo(TeamMatch match, int encNum)
		{
			int encIdx = encNum - 1;
			encIdx = Math.Min(Math.Max(0, encIdx), match.Encounters.Length - 1);
			TeamEncounter encounter = match.Encounters[encIdx];
			m_device.CurBout.TeamEncounterNum = encNum;
			m_device.CurBout.TeamMatchID = match.TeamMatchID;
			m_device.CurBout.TeamIDLeft = match.TeamLeftID;
			m_device.CurBout.TeamIDRight = match.TeamRightID;
			m_device.CurBout.NameLeft = encounter.FencerNameLeft;
			m_device.CurBout.NameRight = encounter.FencerNameRight;
			m_device.CurBout.FencerIDLeft = encounter.FencerIDLeft;
			m_device.CurBout.FencerIDRight = encounter.FencerIDRight;
			m_device.CurBout.FencerFIEIDLeft = encounter.FencerFIEIDLeft;
			m_device.CurBout.FencerFIEIDRight = encounter.FencerFIEIDRight;
			m_device.CurBout.CountryLeft = encounter.CountryLeft;
			m_device.CurBout.CountryRight = encounter.CountryRight;
		}

		private static ILog s_log = LogManager.GetLogger(typeof(PoolEventProcessor));

		private void PopulateDispMessage(PoolBout newBout, CyranoMessage dispMsg)
		{
			dispMsg.RoundNum = 1;
			// Pool 3 becomes "P3", or "3" on AllstarFMA21 devices. For individual bouts,
			// EncounterNum repeats SequenceNum.
			dispMsg.PoolTableNum = (m_device.DeviceType == DeviceType.AllstarFMA21 ? "" : "P") + m_device.CurBout.PoolNum.ToString();
			dispMsg.SequenceNum = newBout.SequenceNum;
			dispMsg.EncounterNum = newBout.SequenceNum;
			dispMsg.IsTeam = false;
			dispMsg.StartTime = null;
			dispMsg.Stopwatch = new CyranoTime(3, 0);
			dispMsg.LeftFencer.ID = newBout.LeftFencer.CompetitorID;
			dispMsg.LeftFencer.FIEID = newBout.LeftFencer.CompetitorFIEID;
			dispMsg.LeftFencer.Name = Utils.TranslateChars(newBout.LeftFencer.Name);
			dispMsg.LeftFencer.Country = newBout.LeftFencer.CountryAbbr;
			dispMsg.RightFencer.ID = newBout.RightFencer.CompetitorID;
			dispMsg.RightFencer.FIEID = newBout.RightFencer.CompetitorFIEID;
			dispMsg.RightFencer.Name = Utils.TranslateChars(newBout.RightFencer.Name);
			dispMsg.RightFencer.Country = newBout.RightFencer.CountryAbbr;
			dispMsg.RefereeID = newBout.Referee1ID;
			dispMsg.RefereeName = Utils.TranslateChars(newBout.Referee1Name);
			dispMsg.RefereeCountry = newBout.Referee1Country;
			
			// Prefix to indicate WDX state.  Strip off to set score state to WDX and score to WDX's original value.
			bool bLeftVictory = newBout.LeftScore.StartsWith("V", StringComparison.Ordinal);
			bool bLeftDefeat = newBout.LeftScore.StartsWith("D", StringComparison.Ordinal);
			string strScore = newBout.LeftScore;
			if (bLeftVictory || bLeftDefeat)
				strScore = strScore.Remove(0,1);
			// For example, "V5" gives score 5 with Victory, "D4" gives 4 with Defeat, and "" gives
			// 0 with Undefined.
			dispMsg.LeftFencer.Score = strScore.Length == 0 ? 0 : int.Parse(strScore);
			dispMsg.LeftFencer.ScoreState = bLeftVictory ? CyranoScoreState.Victory : bLeftDefeat ? CyranoScoreState.Defeat : CyranoScoreState.Undefined;
			bool bRightVictory = newBout.RightScore.StartsWith("V", StringComparison.Ordinal);
			bool bRightDefeat = newBout.RightScore.StartsWith("D", StringComparison.Ordinal);
			strScore = newBout.RightScore;
			if (bRightVictory || bRightDefeat)
				strScore = strScore.Remove(0,1);
			dispMsg.RightFencer.Score = strScore.Length == 0 ? 0 : int.Parse(strScore);
			dispMsg.RightFencer.ScoreState = bRightVictory ? CyranoScoreState.Victory : bRightDefeat ? CyranoScoreState.Defeat : CyranoScoreState.Undefined;
			// When the scores are tied and a prefix is present, priority goes to the winner: Left
			// when the left score had "V" or the right one "D", otherwise Right.
			if ((bLeftVictory || bLeftDefeat || bRightVictory || bRightDefeat) && dispMsg.LeftFencer.Score == dispMsg.RightFencer.Score)
			{
				dispMsg.Priority = (bLeftVictory || bRightDefeat) ? CyranoPriority.Left : CyranoPriority.Right;
			}
		}

		/// <summary>
		/// Unlike the individual version, this resets priority and the referee fields, fixes
		/// SequenceNum at 1 and carries the encounter number in EncounterNum.
		/// </summary>
		private void PopulateTeamMatchDispMessage(TeamMatch match, int encNum, CyranoMessage dispMsg)
		{
			dispMsg.IsTeam = true;
			dispMsg.EncounterNum = encNum;
			// The round number is at least 1, even when the device reports 0.
			dispMsg.RoundNum = Math.Max(1, m_device.EventRoundNum);
			dispMsg.PoolTableNum = (m_device.DeviceType == DeviceType.AllstarFMA21 ? "" : "P") + m_device.CurBout.PoolNum.ToString();
			dispMsg.SequenceNum = 1;
			dispMsg.Stopwatch = new CyranoTime(3, 0);
			dispMsg.Priority = CyranoPriority.None;
			dispMsg.RefereeID = 0;
			dispMsg.RefereeName = null;
			dispMsg.RefereeCountry = null;
			dispMsg.StartTime = null;

			int encIdx = encNum - 1;
			encIdx = Math.Min(Math.Max(0, encIdx), match.Encounters.Length - 1);
			TeamEncounter encounter = match.Encounters[encIdx];
			dispMsg.LeftFencer.ID = encounter.FencerIDLeft;
			dispMsg.LeftFencer.FIEID = encounter.FencerFIEIDLeft;
			dispMsg.RightFencer.ID = encounter.FencerIDRight;
			dispMsg.RightFencer.FIEID = encounter.FencerFIEIDRight;
			dispMsg.LeftFencer.Name = Utils.TranslateChars(encounter.FencerNameLeft);
			dispMsg.RightFencer.Name = Utils.TranslateChars(encounter.FencerNameRight);
			dispMsg.LeftFencer.Country = encounter.CountryLeft;
			dispMsg.RightFencer.Country = encounter.CountryRight;

			// If score not yet determined in the encounter, look at previous encounters
			int rightScore = 0;
			int leftScore = 0;
			// A score of -1 marks an encounter not yet fought. For example, with encounters 1 and
			// 2 at 5-3 and 10-8 and encounter 3 at -1, the display shows 10-8; with no earlier
			// scored encounter it shows 0-0.
			if (encounter.ScoreRight == -1 || encounter.ScoreLeft == -1)
			{
				if (encIdx > 0)
				{
					for (int i = encIdx - 1; i >= 0; i--)
					{
						if (match.Encounters[i].ScoreRight != -1 && match.Encounters[i].ScoreLeft != -1)
						{
							rightScore = match.Encounters[i].ScoreRight;
							leftScore = match.Encounters[i].ScoreLeft;
							break;
						}
					}
				}
			}
			else
			{
				rightScore = encounter.ScoreRight;
				leftScore = encounter.ScoreLeft;
			}
			dispMsg.LeftFencer.Score = leftScore;
			dispMsg.RightFencer.Score = rightScore;
		}
	}
}
