/*
 * Shared helpers for handling a scoring device's end-of-bout and team messages against its current
 * bout. They check that a Cyrano message names the expected fencers, pick the winner and loser
 * from scores and priority, and give the encounter count for a team format. They also answer a
 * reserve insertion with a rebuilt display message. The validation helpers set the device's
 * ErrorMessage, log, and return false on failure. OnInsertReserve writes the resulting fencers
 * back into the current bout, so a later ValidateCompetitors call without an encounter checks
 * against them.
 */
using System;
using ValneTix.Api.v1;
using ValneTix.Cyrano;
using log4net;

namespace DorsaRen
{
	internal class EventProcessorBase
	{
		// Logger
		static ILog s_log = LogManager.GetLogger(typeof(EventProcessorBase));

		// Parent device
		protected ScoringDevice m_device;

		/// <summary>
		/// Constructor
		/// </summary>
		protected EventProcessorBase(ScoringDevice dev)
		{
			m_device = dev;
		}


		/// <summary>
		/// Validate the competitors involved in an EndBout message
		/// </summary>
		/// <param name="endMsg"></param>
		/// <param name="enc"></param>
		/// <returns></returns>
		protected bool ValidateCompetitors(CyranoMessage endMsg, TeamEncounter enc)
		{
			long stripFencer1;
			long stripFencer2;

			// Get the current fencer IDs
			if (enc == null)
			{
				// With no team encounter the current bout's fencers are expected; otherwise the
				// encounter's fencers are used.
				stripFencer1 = m_device.CurBout.FencerIDLeft;
				stripFencer2 = m_device.CurBout.FencerIDRight;
			}
			else
			{
				stripFencer1 = enc.FencerIDLeft;
				stripFencer2 = enc.FencerIDRight;
			}

			// Make sure the competitors match
			if (endMsg.LeftFencer.ID == stripFencer1 && endMsg.RightFencer.ID == stripFencer2)
				return true;
			// Either end order is accepted, so fencers who have swapped ends still validate.
			if (endMsg.LeftFencer.ID == stripFencer2 && endMsg.RightFencer.ID == stripFencer1)
				return true;

			// Sets a user-facing error on the device before logging and returning false.
			m_device.ErrorMessage = Properties.Strings.Error_WrongComps;
			s_log.ErrorFormat("End bout failed: Competitors are incorrect SDMgr=({0},{1}) Cyrano=({2},{3})", 
								stripFencer1, stripFencer2, endMsg.LeftFencer.ID, endMsg.RightFencer.ID);
			return false;
		}


		/// <summary>
		/// Process the scores from a CyranoMessage into usable data
		/// </summary>
		protected bool ProcessScores(CyranoMessage endMsg, out long winnerID, out long loserID, out int winnerScore, out int loserScore)
		{
			winnerID = 0;
			loserID = 0;
			winnerScore = 0;
			loserScore = 0;

			// Verify scores are present
			if (endMsg.LeftFencer.Score == null || endMsg.RightFencer.Score == null)
			{
				m_device.ErrorMessage = Properties.Strings.Error_InvalidScores;
				s_log.Error("EndBout failed: Left or Right fencer score missing");
				return false;
			}

			int leftScore = endMsg.LeftFencer.Score.Value;
			int rightScore = endMsg.RightFencer.Score.Value;

			// Verify valid score and priority
			if (leftScore == rightScore && endMsg.Priority == CyranoPriority.None)
			{
				m_device.ErrorMessage = Properties.Strings.Error_NoPriority;
				s_log.Error("EndBout failed: Tied score but no priority set");
				return false;
			}

			// Determine winner and loser
			if (leftScore > rightScore)
			{
				winnerID = endMsg.LeftFencer.ID;
				loserID = endMsg.RightFencer.ID;
				winnerScore = leftScore;
				loserScore = rightScore;
			}
			else if (leftScore < rightScore)
			{
				winnerID = endMsg.RightFencer.ID;
				loserID = endMsg.LeftFencer.ID;
				winnerScore = rightScore;
				loserScore = leftScore;
			}
			else if (endMsg.Priority == CyranoPriority.Left)
			{
				winnerID = endMsg.LeftFencer.ID;
				loserID = endMsg.RightFencer.ID;
				winnerScore = leftScore;
				loserScore = rightScore;
			}
			else
			{
				// Any tie where priority is not Left ends up here; e.g. 4-4 with right priority
				// gives the right fencer as winner, 4 to 4.
				winnerID = endMsg.RightFencer.ID;
				loserID = endMsg.LeftFencer.ID;
				winnerScore = rightScore;
				loserScore = leftScore;
			}
			return true;
		}


		/// <summary>
		/// Get the number of encounters in a team match as a function of the team type
		/// </summary>
		protected int GetNumEncounters(string teamType)
		{
			// A null or unlisted team type falls to the default of 9.
			switch (teamType)
			{
				case "MixedGender":
					return 8;

				case "SixWeapon":
				case "VetWorlds":
				case "ParaRelay":
					return 6;

				case "ParaMixed":
					return 4;

				default:
					return 9;
			}
		}


		/// <summary>
		/// Handle reserve fencer insertion for team matches
		/// </summary>
		public CyranoMessage OnInsertReserve(CyranoMessage infoMsg, bool bInsertLeft)
		{
			// The fencer being replaced is the one on the insertion side; its ID and the encounter
			// number are sent to look up the reserve.
			CyranoFencer origFencer = bInsertLeft ? infoMsg.LeftFencer : infoMsg.RightFencer;

			// Query the service to get the reserve fencer
			TeamEncounter encounter = ServiceClient.GetReserveFencer(m_device.CurBout.TeamMatchID, origFencer.ID, infoMsg.EncounterNum);

			// Create the fake info message we're going to send back to Cyrano
			CyranoMessage response = new CyranoMessage(infoMsg.Version, CyranoCommand.Display, infoMsg.StripNum, infoMsg.Weapon, infoMsg.EventID);
			response.RoundNum = infoMsg.RoundNum;
			response.PoolTableNum = infoMsg.PoolTableNum;
			response.SequenceNum = infoMsg.SequenceNum;
			response.Stopwatch = infoMsg.Stopwatch;
			response.Priority = infoMsg.Priority;
			response.RefereeID = infoMsg.RefereeID;
			response.RefereeName = infoMsg.RefereeName;
			response.RefereeCountry = infoMsg.RefereeCountry;
			response.EncounterNum = infoMsg.EncounterNum;
			response.IsTeam = true;
			response.NameMaxLen = m_device.NameMaxLen;
			response.UseFencerFIEIDs = m_device.UseFencerFIEID;

			// Make sure the intro reserve fields are correct
			if (m_device.DeviceType == DeviceType.AllstarFMA21)
			{
				// Only for this device type. The received intro value is flipped ("N" becomes "R",
				// anything else becomes "N"). On a failed lookup the inserting side gets the
				// flipped value. On success it keeps the received value, and the other side gets
				// "N" in both cases. An empty value leaves the response defaults.
				string intro = bInsertLeft ? infoMsg.LeftFencer.IntroReserve : infoMsg.RightFencer.IntroReserve;
				if (intro != String.Empty)
				{
					string orig = intro == "N" ? "R" : "N";
					if (encounter == null)
					{
						response.LeftFencer.IntroReserve = bInsertLeft ? orig : "N";
						response.RightFencer.IntroReserve = bInsertLeft ? "N" : orig;
					}
					else if (bInsertLeft)
					{
						response.LeftFencer.IntroReserve = intro;
						response.RightFencer.IntroReserve = "N";
					}
					else
					{
						response.LeftFencer.IntroReserve = "N";
						response.RightFencer.IntroReserve = intro;
					}
				}
			}

			// Set the fencer data
			if (encounter == null)
			{
				// Get fencer data from the message
				response.LeftFencer.Name = infoMsg.LeftFencer.Name;
				// On a failed lookup both fencers are echoed back as received, with names left
				// untranslated.
				response.LeftFencer.ID = infoMsg.LeftFencer.ID;
				response.LeftFencer.FIEID = infoMsg.LeftFencer.FIEID;
				response.LeftFencer.Country = infoMsg.LeftFencer.Country;
				response.LeftFencer.Score = infoMsg.LeftFencer.Score;

				response.RightFencer.Name = infoMsg.RightFencer.Name;
				response.RightFencer.ID = infoMsg.RightFencer.ID;
				response.RightFencer.FIEID = infoMsg.RightFencer.FIEID;
				response.RightFencer.Country = infoMsg.RightFencer.Country;
				response.RightFencer.Score = infoMsg.RightFencer.Score;
			}
			else if ((bInsertLeft && infoMsg.RightFencer.ID != encounter.FencerIDRight) || (!bInsertLeft && infoMsg.LeftFencer.ID != encounter.FencerIDLeft))
			{
				// Swap left and right fencers
				response.RightFencer.Name = Utils.TranslateChars(encounter.FencerNameLeft);
				// The encounter is oriented opposite to the strip when the fencer on the side not
				// being replaced differs from the encounter's fencer on that side. For example,
				// when inserting left but the strip's right fencer is not the encounter's right
				// fencer, the encounter's left data goes to the strip's right.
				response.RightFencer.ID = encounter.FencerIDLeft;
				response.RightFencer.FIEID = encounter.FencerFIEIDLeft;
				response.RightFencer.Country = encounter.CountryLeft;
				response.RightFencer.Score = encounter.ScoreLeft;

				response.LeftFencer.Name = Utils.TranslateChars(encounter.FencerNameRight);
				response.LeftFencer.ID = encounter.FencerIDRight;
				response.LeftFencer.FIEID = encounter.FencerFIEIDRight;
				response.LeftFencer.Country = encounter.CountryRight;
				response.LeftFencer.Score = encounter.ScoreRight;
			}
			else
			{
				// Use data from query
				response.LeftFencer.Name = Utils.TranslateChars(encounter.FencerNameLeft);
				// When the orientation agrees, data is copied side for side, with names passed
				// through Utils.TranslateChars.
				response.LeftFencer.ID = encounter.FencerIDLeft;
				response.LeftFencer.FIEID = encounter.FencerFIEIDLeft;
				response.LeftFencer.Country = encounter.CountryLeft;
				response.LeftFencer.Score = encounter.ScoreLeft;

				response.RightFencer.Name = Utils.TranslateChars(encounter.FencerNameRight);
				response.RightFencer.ID = encounter.FencerIDRight;
				response.RightFencer.FIEID = encounter.FencerFIEIDRight;
				response.RightFencer.Country = encounter.CountryRight;
				response.RightFencer.Score = encounter.ScoreRight;
			}

			// Update CurBout
			m_device.CurBout.NameLeft = response.LeftFencer.Name;
			// The current bout takes whatever the response carries, including the unchanged
			// fencers when the lookup failed.
			m_device.CurBout.FencerIDLeft = response.LeftFencer.ID;
			m_device.CurBout.FencerFIEIDLeft = response.LeftFencer.FIEID;
			m_device.CurBout.NameRight = response.RightFencer.Name;
			m_device.CurBout.FencerIDRight = response.RightFencer.ID;
			m_device.CurBout.FencerFIEIDRight = response.RightFencer.FIEID;

			if (encounter == null)
			{
				// A failed lookup is only logged; the echoed message is still returned for
				// sending.
				s_log.InfoFormat("Strip {0}: Insert reserve for {1} failed", infoMsg.StripNum, origFencer.Name);
			}
			else
			{
				s_log.InfoFormat("Strip {0}: Inserted reserve for {1}", infoMsg.StripNum, origFencer.Name);
			}
			return response;
		}
	}
}
