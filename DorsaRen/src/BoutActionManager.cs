/*
 * Turns successive Cyrano info messages from one scoring device into named bout actions and posts
 * them to the service. BoutChanged compares each new message with the last one it cached and posts
 * one action per detected change. Changes cover start, period, score, cards, priority and bout
 * ending. Clear drops the cached message, so the next message serves only as a baseline.
 */
using System;
using System.Collections.Generic;
using ValneTix.Api.v1;
using ValneTix.Cyrano;
using log4net;

namespace DorsaRen
{
	internal class BoutActionManager
	{
		// Logger
		static ILog s_log = LogManager.GetLogger(typeof(BoutActionManager));

		// Parent device
		private ScoringDevice m_device;

		// Last known device info
		private CyranoMessage m_lastInfo;


		/// <summary>
		/// Constructor
		/// </summary>
		public BoutActionManager(ScoringDevice dev)
		{
			m_device = dev;
		}


		/// <summary>
		/// Info callback
		/// </summary>
		public void BoutChanged(CyranoMessage infoMsg)
		{
			// When posting is off, the cache is not updated either. After posting is turned back
			// on, the next message is compared with whatever was cached earlier.
			if (!m_device.PostBoutActions)
				return;

			// With no tournament or no bout, the message is still cached, so the first comparison
			// after a bout is assigned has a baseline.
			if (AppState.Instance.CurTournID == 0)
			{
				m_lastInfo = infoMsg;
				return;
			}
			if (m_device.CurBout.ID == 0)
			{
				m_lastInfo = infoMsg;
				return;
			}

			List<string> actions = new List<string>();
			if (m_lastInfo != null)
			{
				CyranoFencer leftFencer = m_lastInfo.LeftFencer;
				CyranoFencer rightFencer = m_lastInfo.RightFencer;
				// If the fencers have swapped ends since the last message (e.g. before: left 5,
				// right 9; now: left 9, right 5), the old sides are exchanged. Scores and cards
				// are then compared for the same person.
				if (leftFencer.ID  == infoMsg.RightFencer.ID && rightFencer.ID == infoMsg.LeftFencer.ID)
				{
					leftFencer = m_lastInfo.RightFencer;
					rightFencer = m_lastInfo.LeftFencer;
				}

				// Check bout start
				if ((infoMsg.State == CyranoMachineState.Fencing || infoMsg.State == CyranoMachineState.Halted) &&
					!(m_lastInfo.State == CyranoMachineState.Fencing || m_lastInfo.State == CyranoMachineState.Halted))
				{
					// Fires only on entering Fencing or Halted from any other state; moving
					// between those two states fires nothing. This check does not require the
					// fencers to match.
					actions.Add("BoutStarted");
				}

				// Check for matching fencers
				if (infoMsg.LeftFencer.ID == leftFencer.ID && infoMsg.RightFencer.ID == rightFencer.ID)
				{
					// Check for period change
					if (infoMsg.EncounterNum != m_lastInfo.EncounterNum)
						actions.Add("PeriodChanged");

					// Check for score changes
					if (infoMsg.LeftFencer.Score != leftFencer.Score || infoMsg.RightFencer.Score != rightFencer.Score)
						actions.Add("ScoreChanged");

					// Check for card changes
					if (infoMsg.RightFencer.NumYellowCards != rightFencer.NumYellowCards || infoMsg.LeftFencer.NumYellowCards != leftFencer.NumYellowCards)
						actions.Add("NumYellowChanged");
					if (infoMsg.RightFencer.NumRedCards != rightFencer.NumRedCards || infoMsg.LeftFencer.NumRedCards != leftFencer.NumRedCards)
						actions.Add("NumRedChanged");
					// A penalty card change counts only if the earlier count was present, so a
					// count going from absent to a value is not reported.
					if ((rightFencer.NumPCards.HasValue && infoMsg.RightFencer.NumPCards != rightFencer.NumPCards) ||
						(leftFencer.NumPCards.HasValue && infoMsg.LeftFencer.NumPCards != leftFencer.NumPCards))
						actions.Add("NumPChanged");

					// Check for priority change
					if (infoMsg.Priority != m_lastInfo.Priority)
						actions.Add("PrioritySet");

					// Check for bout end
					if (infoMsg.State == CyranoMachineState.EndingBout && m_lastInfo.State != CyranoMachineState.EndingBout)
						actions.Add("EndingBout");
				}
			}
			// The cache is replaced whether or not the fencers matched, so a new pairing becomes
			// the baseline for the next call.
			m_lastInfo = infoMsg;

			// Post the actions
			foreach (string action in actions)
				PostBoutAction(infoMsg, action);
		}


		/// <summary>
		/// Clear out the cached Cyrano info so we don't publish bogus actions when switching bouts or strips
		/// </summary>
		public void Clear()
		{
			m_lastInfo = null;
		}


		/// <summary>
		/// Post a BoutAction to the server
		/// </summary>
		private void PostBoutAction(CyranoMessage infoMsg, string action)
		{
			// Setup action data
			int priority = 0;
			// Priority is encoded as 0 for none, 1 for right and 2 for left, matching competitor 1
			// being the right fencer below.
			if (infoMsg.Priority == CyranoPriority.Right)
				priority = 1;
			else if (infoMsg.Priority == CyranoPriority.Left)
				priority = 2;

			BoutAction data = new BoutAction();
			data.TournamentID = AppState.Instance.CurTournID;
			data.BoutID = m_device.CurBout.ID;
			data.CompetitorID1 = infoMsg.RightFencer.ID;
			data.CompetitorID2 = infoMsg.LeftFencer.ID;
			data.SecondsRemaining = infoMsg.Stopwatch.TotalSeconds;
			data.Period = infoMsg.EncounterNum;
			data.Action = action;
			data.Priority = priority;
			// Missing scores and card counts are sent as 0.
			data.Score1 = infoMsg.RightFencer.Score ?? 0;
			data.Score2 = infoMsg.LeftFencer.Score ?? 0;
			data.NumYellow1 = infoMsg.RightFencer.NumYellowCards ?? 0;
			data.NumYellow2 = infoMsg.LeftFencer.NumYellowCards ?? 0;
			data.NumRed1 = infoMsg.RightFencer.NumRedCards ?? 0;
			data.NumRed2 = infoMsg.LeftFencer.NumRedCards ?? 0;
			data.NumPCards1 = infoMsg.RightFencer.NumPCards ?? 0;
			data.NumPCards2 = infoMsg.LeftFencer.NumPCards ?? 0;

			// Send the action
			ServiceClient.PostBoutAction(m_device.CurBout.ID, data);
			s_log.DebugFormat("BoutAction {0} on Strip #{1} [bout={2}]: c1={3}, c2={4}, time={5}, period={6}, s1={7}, s2={8}, pri={9}", 
								action, m_device.StripNumber, m_device.CurBout.ID, data.CompetitorID1, data.CompetitorID2,
								data.SecondsRemaining, data.Period, data.Score1, data.Score2, priority);
		}
	}
}
