/*
 * Keeps the mask display's INI files (aparat.ini, aparat.ini.poule.ini, aparat.ini.team.ini and
 * aparat.ini.screen.ini under MaskPath) in step with the pool, direct-elimination or team bout now
 * on the strip. Each update of aparat.ini loads the file, overwrites keys in the "Stan" section
 * and saves it again while holding m_iniLock, so concurrent updates run one at a time. Pool and DE
 * bout updates from Cyrano messages are queued to the thread pool and return before the file is
 * written. Clearing the screen image is also queued, and it reads and writes only the screen file,
 * outside the lock. UpdateState is separate from the files: it builds a one-line score summary
 * from a Cyrano message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;

using log4net;

using ValneTix.Cyrano;
using System.Windows.Forms;

namespace DorsaRen
{
    /// <summary>
    /// Holds no state beyond MaskPath and UseMask; every method rebuilds its IniFile objects from
    /// disk or from scratch on each call.
    /// </summary>
    class MaskManager
    {
        

        public bool UseMask { get; set; }

        /// <summary>
        /// Held for each load-modify-save of aparat.ini, so that one update doesn't save over
        /// another with the values it loaded before.
        /// </summary>
        private readonly object m_iniLock = new object();

        /// <summary>
        /// Defaults to empty, in which case Path.Combine leaves the bare file names, so the files
        /// resolve against the process's current directory.
        /// </summary>
        public string MaskPath { get; set; } = "";
        /// <summary>
        /// Checked on the disk each time it is read, not cached.
        /// </summary>
        public bool MaskFileExists { get { return File.Exists(Path.Combine(MaskPath, "aparat.ini")); } }

        #region Poule Operations
        /// <summary>
        /// Loads aparat.ini under the lock, lets SendPoolToMask fill the pool keys (and write the
        /// poule file), then sets CompID and saves. If the bout list can't be fetched,
        /// SendPoolToMask returns early, yet CompID is still set and the file still saved.
        /// </summary>
        public void WritePoolFile(ValneTix.Api.v1.Pool p, ValneTix.Api.v1.Event ev, bool bUsingCyrano)
		{
			lock (m_iniLock)
			{
				IniFile mainIni = new IniFile();
				String filename = Path.Combine(MaskPath, "aparat.ini");
				mainIni.Load(filename, true);
				SendPoolToMask(p, mainIni, bUsingCyrano);
				mainIni.SetValue("Stan", "CompID", ev.DispIndex.ToString());
				mainIni.Save(filename);
			}
		}

        /// <summary>
        /// Fetches the pool's bouts from the service, writes them all to the poule file, then sets
        /// the aparat.ini starter keys on the caller's already-loaded mainIni, which the caller
        /// saves. If the list is null or empty it only logs, and neither file nor the screen is
        /// touched.
        /// </summary>
        void SendPoolToMask(ValneTix.Api.v1.Pool p, IniFile mainIni, bool bUsingCyrano)
        {
            IEnumerable<ValneTix.Api.v1.PoolBout> bouts = ServiceClient.GetPoolBouts(p.ID);
            if (bouts == null || !bouts.Any())
            {
                s_log.Warn("Unable to get pool bout list");
                return;
            }

            // Competitor IDs in the pool's own order; a fencer's 1-based index in this list is
            // written as its LLp/RLp value.
            List<long> competitorIDs = new List<long>();
            foreach (ValneTix.Api.v1.PoolCompetitor c in p.Competitors)
            {
                competitorIDs.Add(c.ID);
            }

            //
            // Write out the poule.ini file
            //
            IniFile poolIni = new IniFile();
            poolIni.SetValue("Poule", "PouleNo", p.PoolNum.ToString());
            poolIni.SetValue("Poule", "TireurCount", p.Competitors.Length.ToString());
            poolIni.SetValue("Poule", "FightCount", bouts.Count().ToString());
            ValneTix.Api.v1.PoolBout firstBout = null;
            // Each bout gets twelve keys prefixed by its two-digit sequence number. The first bout
            // met in enumeration order is kept for the starter keys below.
            foreach (ValneTix.Api.v1.PoolBout b in bouts)
            {
                if (firstBout == null) firstBout = b;
                // Pads to two digits, e.g. SequenceNum 3 gives "03" and keys such as "03FightID";
                // 12 stays "12".
                String seqNum = String.Format("{0:00}", b.SequenceNum);
                poolIni.SetValue("Poule", seqNum + "FightID", b.BoutID.ToString());
                poolIni.SetValue("Poule", seqNum + "LPlayerName", b.LeftFencer.Name);
                poolIni.SetValue("Poule", seqNum + "LPlayerLicense", b.LeftFencer.CompetitorID.ToString());
                poolIni.SetValue("Poule", seqNum + "LCountryName", b.LeftFencer.CountryAbbr);
                poolIni.SetValue("Poule", seqNum + "LScore", b.LeftScore);
                // IndexOf returns -1 for an ID not among the pool's competitors, so such a fencer
                // gets "0" here; the first competitor gets "1".
                poolIni.SetValue("Poule", seqNum + "LLp", (competitorIDs.IndexOf(b.LeftFencer.CompetitorID) + 1).ToString());

                poolIni.SetValue("Poule", seqNum + "RPlayerName", b.RightFencer.Name);
                poolIni.SetValue("Poule", seqNum + "RPlayerLicense", b.RightFencer.CompetitorID.ToString());
                poolIni.SetValue("Poule", seqNum + "RCountryName", b.RightFencer.CountryAbbr);
                poolIni.SetValue("Poule", seqNum + "RScore", b.RightScore);
                poolIni.SetValue("Poule", seqNum + "RLp", (competitorIDs.IndexOf(b.RightFencer.CompetitorID) + 1).ToString());
            }
            // The poule file is built from a new, unloaded IniFile, so it holds only the keys set
            // above; a failed save is logged and the starter keys are still written.
            String filename = Path.Combine(MaskPath, "aparat.ini.poule.ini");
            if (!poolIni.Save(filename))
            {
                s_log.Warn("Unable to save " + filename);
            }

            //
            // Write out the starter info in the aparat.ini file
            //
            mainIni.SetValue("Stan", "Cyrano", (bUsingCyrano) ? "1" : "0");
            // These keys are always written; the fencer and bout keys below start blank or zero
            // and are overwritten only in the non-Cyrano case.
            mainIni.SetValue("Stan", "PisteName", p.StripNum);
            mainIni.SetValue("Stan", "Runda", "1");
            mainIni.SetValue("Stan", "Swap", "0");
            mainIni.SetValue("Stan", "FightMode", "Poule");
            mainIni.SetValue("Stan", "TeamMode", "0");
            mainIni.SetValue("Stan", "Poule", p.PoolNum.ToString());
            mainIni.SetValue("Stan", "LPlayerName", "");
            mainIni.SetValue("Stan", "LCountryName", "");
            mainIni.SetValue("Stan", "LPlayerLicense", "");
            mainIni.SetValue("Stan", "RPlayerName", "");
            mainIni.SetValue("Stan", "RCountryName", "");
            mainIni.SetValue("Stan", "RPlayerLicense", "");
   
            mainIni.SetValue("Stan", "CurrentPouleBout", "0");
            mainIni.SetValue("Stan", "FightID", "0");
            mainIni.SetValue("Stan", "FightStatus", "Ready");
            mainIni.SetValue("Stan", "FazaTurnieju", "");

            // Without Cyrano the first bout is preloaded with CurrentPouleBout "1" and a prompt to
            // start it; with Cyrano the names stay blank and the message tells the operator to
            // press NEXT on the scoring machine. The last branch is reached only when there is no
            // first bout, which the early return above already rules out.
            if (firstBout != null && !bUsingCyrano)
            {
                mainIni.SetValue("Stan", "LPlayerName", firstBout.LeftFencer.Name);
                mainIni.SetValue("Stan", "LCountryName", firstBout.LeftFencer.CountryAbbr);
                mainIni.SetValue("Stan", "LPlayerLicense", firstBout.LeftFencer.CompetitorID.ToString());
                mainIni.SetValue("Stan", "RPlayerName", firstBout.RightFencer.Name);
                mainIni.SetValue("Stan", "RCountryName", firstBout.RightFencer.CountryAbbr);
                mainIni.SetValue("Stan", "RPlayerLicense", firstBout.RightFencer.CompetitorID.ToString());
                mainIni.SetValue("Stan", "CurrentPouleBout", "1");
                mainIni.SetValue("Stan", "FightID", firstBout.BoutID.ToString());
                mainIni.SetValue("Stan", "FightStatus", "Ready");
                mainIni.SetValue("Stan", "MsgRed", String.Format("Poule {0} Bout {1} - Press START FIGHT", p.PoolNum, firstBout.SequenceNum));
            }
            else if (bUsingCyrano)
                mainIni.SetValue("Stan", "MsgRed", "Press NEXT on scoring machine to start poule #"
                    + p.PoolNum.ToString());
            else
                mainIni.SetValue("Stan", "MsgRed", "Press NEXT to start poule #" 
                    + p.PoolNum.ToString());
            // Queued to the thread pool, so the screen image may be cleared before or after the
            // caller saves aparat.ini.
            ClearMaskScreen();
        }

        /// <summary>
        /// Carries both values through the single object parameter of WaitCallback.
        /// </summary>
        private class PoolStateArgs
		{
			public CyranoMessage dispMsg;
			public long boutID;
		}

        /// <summary>
        /// Returns at once. The file is written later on a pool thread, under m_iniLock like the
        /// other writes to aparat.ini.
        /// </summary>
        public void SendPoolBoutToMask(CyranoMessage dispMsg, long boutID)
		{
			// The message reference is stored as is, so the worker thread reads its fields when it
			// runs, not at queue time.
			PoolStateArgs objectState = new PoolStateArgs();
			objectState.dispMsg = dispMsg;
			objectState.boutID = boutID;
			ThreadPool.QueueUserWorkItem(new WaitCallback(SendPoolBoutToMaskThread), objectState);
		}

		/// <summary>
		/// Writes one pool bout's fencers and identifiers into aparat.ini. The bout ID comes from
		/// the argument, not from the message.
		/// </summary>
		void SendPoolBoutToMaskThread(object stateInfo)
		{
			PoolStateArgs args = (PoolStateArgs)stateInfo;
			CyranoMessage disp = args.dispMsg;

			lock (m_iniLock)
			{
				IniFile ini = new IniFile();
				String filename = Path.Combine(MaskPath, "aparat.ini");
				ini.Load(filename, true);

				ini.SetValue("Stan", "LPlayerName", disp.LeftFencer.Name);
				ini.SetValue("Stan", "LCountryName", disp.LeftFencer.Country);
				ini.SetValue("Stan", "LPlayerLicense", disp.LeftFencer.ID.ToString());
				ini.SetValue("Stan", "RPlayerName", disp.RightFencer.Name);
				ini.SetValue("Stan", "RCountryName", disp.RightFencer.Country);
				ini.SetValue("Stan", "RPlayerLicense", disp.RightFencer.ID.ToString());
				ini.SetValue("Stan", "PisteName", disp.StripNum);
				ini.SetValue("Stan", "CurrentPouleBout", disp.SequenceNum.ToString());
				ini.SetValue("Stan", "FightID", args.boutID.ToString());
				ini.SetValue("Stan", "FightStatus", "Ready");
				// For example PoolTableNum "P2" and SequenceNum 5 give "P2 / B 5".
				ini.SetValue("Stan", "FazaTurnieju", String.Format("{0} / B {1}", disp.PoolTableNum, disp.SequenceNum));
				// Clears any prompt left over from SendPoolToMask.
				ini.SetValue("Stan", "MsgRed", "");

				ini.Save(filename);
			}
		}
		#endregion

        #region DE Operations
        /// <summary>
        /// Maps the elimination bout's bottom competitor to the left side and its top competitor to
        /// the right. It always writes the non-Cyrano variant and treats any nonzero TeamMatchID as
        /// a team bout.
        /// </summary>
        public void SendDEBoutToMask(ValneTix.Api.v1.ElimBout bout, int dispIndex)
        {
            DEStateArgs objectState = new DEStateArgs();
            objectState.leftName = bout.BottomCompetitor.Name;
            objectState.leftCountry = bout.BottomCompetitor.CountryAbbr;
            objectState.leftID = bout.BottomCompetitor.ID;
            objectState.rightName = bout.TopCompetitor.Name;
            objectState.rightCountry = bout.TopCompetitor.CountryAbbr;
            objectState.rightID = bout.TopCompetitor.ID;

            objectState.boutID = bout.BoutID;
            objectState.stripNum = bout.Strip;
            // BoutNum and TableSize become strings here and are joined later as e.g. "3 / 16" in
            // FazaTurnieju.
            objectState.sequenceNum = bout.BoutNum.ToString();
            objectState.tableSize = bout.TableSize.ToString();
            objectState.dispIndex = dispIndex;
            objectState.bIsTeam = bout.TeamMatchID != 0;
            objectState.bUsingCyrano = false;
            ThreadPool.QueueUserWorkItem(new WaitCallback(SendDEBoutToMaskThread), objectState);
        }

        /// <summary>
        /// Same write as the other overload, but taken from a Cyrano message; PoolTableNum is used
        /// as is for the table part of FazaTurnieju.
        /// </summary>
        public void SendDEBoutToMask(CyranoMessage dispMsg, int dispIndex, long boutID, bool bUsingCyrano)
        {
            DEStateArgs objectState = new DEStateArgs();
            objectState.leftName = dispMsg.LeftFencer.Name;
            objectState.leftCountry = dispMsg.LeftFencer.Country;
            objectState.leftID = dispMsg.LeftFencer.ID;
            objectState.rightName = dispMsg.RightFencer.Name;
            objectState.rightCountry = dispMsg.RightFencer.Country;
            objectState.rightID = dispMsg.RightFencer.ID;

            objectState.boutID = boutID;
            objectState.stripNum = dispMsg.StripNum;
            objectState.sequenceNum = dispMsg.SequenceNum.ToString();
            objectState.tableSize = dispMsg.PoolTableNum;
            objectState.dispIndex = dispIndex;
            // A null IsTeam counts as an individual bout.
            objectState.bIsTeam = (dispMsg.IsTeam.HasValue && dispMsg.IsTeam.Value == true);
            objectState.bUsingCyrano = bUsingCyrano;
            ThreadPool.QueueUserWorkItem(new WaitCallback(SendDEBoutToMaskThread), objectState);
        }
		/// <summary>
		/// Plain strings and numbers copied from either source at queue time, so both overloads
		/// share one worker.
		/// </summary>
		private class DEStateArgs
		{
			public string leftName;
			public string leftCountry;
			public long leftID;
			public string rightName;
			public string rightCountry;
			public long rightID;

			public long boutID;
			public string stripNum;
			public string sequenceNum;
			public string tableSize;
			public int dispIndex;
			public bool bIsTeam;
			public bool bUsingCyrano;
		}

		/// <summary>
		/// Switches aparat.ini to tableau mode for one bout: Poule and CurrentPouleBout are set to
		/// "-1", the fencers and FightID are filled, and the prompt is set only when Cyrano is not
		/// in use.
		/// </summary>
		void SendDEBoutToMaskThread(object stateInfo)
		{
			DEStateArgs args = (DEStateArgs)stateInfo;

			lock (m_iniLock)
			{
				IniFile ini = new IniFile();
				String filename = Path.Combine(MaskPath, "aparat.ini");
				ini.Load(filename, true);

	            ini.SetValue("Stan", "Cyrano", (args.bUsingCyrano) ? "1" : "0");
	            ini.SetValue("Stan", "PisteName", args.stripNum);
				ini.SetValue("Stan", "Runda", "1");
				ini.SetValue("Stan", "Swap", "0");
				ini.SetValue("Stan", "FightMode", "Tableau");
				ini.SetValue("Stan", "Poule", "-1");

				ini.SetValue("Stan", "LPlayerName", args.leftName);
	            ini.SetValue("Stan", "LCountryName", args.leftCountry);
	            ini.SetValue("Stan", "LPlayerLicense", args.leftID.ToString());
	            ini.SetValue("Stan", "RPlayerName", args.rightName);
	            ini.SetValue("Stan", "RCountryName", args.rightCountry);
	            ini.SetValue("Stan", "RPlayerLicense", args.rightID.ToString());

				ini.SetValue("Stan", "CurrentPouleBout", "-1");
				ini.SetValue("Stan", "FightID", args.boutID.ToString());
				ini.SetValue("Stan", "FightStatus", "Ready");
				// For example sequence "3" and table size "16" give "3 / 16".
				ini.SetValue("Stan", "FazaTurnieju", args.sequenceNum + " / " + args.tableSize);
				ini.SetValue("Stan", "TeamMode", (args.bIsTeam) ? "1" : "0");
				if (args.bUsingCyrano)
					ini.SetValue("Stan", "MsgRed", "");
				else
					ini.SetValue("Stan", "MsgRed", "Press START FIGHT");
				ini.SetValue("Stan", "CompID", args.dispIndex.ToString());
				ini.SetValue("Stan", "Cyrano", (args.bUsingCyrano) ? "1" : "0");

				ini.Save(filename);
			}

			// Runs directly on this worker thread after the lock is released, not queued again.
			ClearMaskScreenThreadFunc(null);
		}
		#endregion

        /// <summary>
        /// Blanks the fencers and bout identifiers and shows msg; PisteName, FightMode, Poule,
        /// TeamMode and CompID keep their current values.
        /// </summary>
        public void ClearNamesAndSetMessage(String msg)
        {
            lock (m_iniLock)
            {
                IniFile ini = new IniFile();
                String filename = Path.Combine(MaskPath, "aparat.ini");
                ini.Load(filename, true);

                ini.SetValue("Stan", "LPlayerName", "");
                ini.SetValue("Stan", "LCountryName", "");
                ini.SetValue("Stan", "LPlayerLicense", "");
                ini.SetValue("Stan", "RPlayerName", "");
                ini.SetValue("Stan", "RCountryName", "");
                ini.SetValue("Stan", "RPlayerLicense", "");

                // "-1" here matches the value used for no current pool bout elsewhere in this
                // class.
                ini.SetValue("Stan", "CurrentPouleBout", "-1");
                ini.SetValue("Stan", "FightID", "");
                ini.SetValue("Stan", "FightStatus", "");
                ini.SetValue("Stan", "FazaTurnieju", "");
                ini.SetValue("Stan", "MsgRed", msg);

                ini.Save(filename);
            }
        }

        /// <summary>
        /// Returns aparat.ini to the no-event state, including CompID, and rewrites the poule file
        /// with no bouts. Both writes happen inside the lock.
        /// </summary>
        public void ResetMask()
        {
            lock (m_iniLock)
            {
                IniFile ini = new IniFile();
                String filename = Path.Combine(MaskPath, "aparat.ini");
                ini.Load(filename, true);

                ini.SetValue("Stan", "PisteName", "");
                ini.SetValue("Stan", "Runda", "1");
                ini.SetValue("Stan", "Swap", "0");
                ini.SetValue("Stan", "FightMode", "");
                ini.SetValue("Stan", "Poule", "-1");
                ini.SetValue("Stan", "TeamMode", "0");

                ini.SetValue("Stan", "LPlayerName", "");
                ini.SetValue("Stan", "LCountryName", "");
                ini.SetValue("Stan", "LPlayerLicense", "");
                ini.SetValue("Stan", "RPlayerName", "");
                ini.SetValue("Stan", "RCountryName", "");
                ini.SetValue("Stan", "RPlayerLicense", "");

                ini.SetValue("Stan", "CurrentPouleBout", "-1");
                ini.SetValue("Stan", "FightID", "");
                ini.SetValue("Stan", "FightStatus", "");
                ini.SetValue("Stan", "FazaTurnieju", "");
                ini.SetValue("Stan", "MsgRed", "No event assigned to this piste");
                ini.SetValue("Stan", "CompID", "");

                ini.Save(filename);

                // Built without loading, so the in-memory poule data holds only these three keys
                // and no bout keys.
                IniFile poolIni = new IniFile();
                poolIni.SetValue("Poule", "PouleNo", "-1");
                poolIni.SetValue("Poule", "TireurCount", "0");
                poolIni.SetValue("Poule", "FightCount", "0");
                filename = Path.Combine(MaskPath, "aparat.ini.poule.ini");
                if (!poolIni.Save(filename))
                {
                    s_log.Warn("Unable to save " + filename);
                }
            }
        }

        #region TeamMatch

        /// <summary>
        /// Writes the team roster file and then marks aparat.ini as team mode with the given strip.
        /// The roster file is written before the lock is taken and is not covered by it.
        /// </summary>
        public void SendTeamMatchToMask(ValneTix.Api.v1.TeamMatch match, String stripNum, bool bUsingCyrano)
		{
			IniFile team = new IniFile();
			String filename = Path.Combine(MaskPath, "aparat.ini.team.ini");

			// Keys are LTireur plus the encounter number, each value "position;name"; slot 10
			// holds the reserve.
			foreach (ValneTix.Api.v1.TeamEncounter enc in match.Encounters)
			{
				String key = "LTireur" + enc.EncounterNum.ToString();
				String val = String.Format("{0};{1}", enc.PositionLeft, enc.FencerNameLeft);

				team.SetValue("Team", key, val);
			}
			// A reserve name is written only when there is exactly one; none or several both give
			// the "RESERVE" placeholder.
			if (match.LeftReserveNames != null && match.LeftReserveNames.Length == 1)
				team.SetValue("Team", "LTireur10", "0;" + match.LeftReserveNames[0]);
			else	// Cyrano/Mask doesn't like blank values!
				team.SetValue("Team", "LTireur10", "0;RESERVE");

			foreach (ValneTix.Api.v1.TeamEncounter enc in match.Encounters)
			{
				String key = "RTireur" + enc.EncounterNum.ToString();
				String val = String.Format("{0};{1}", enc.PositionRight, enc.FencerNameRight);

				team.SetValue("Team", key, val);
			}
			if (match.RightReserveNames != null && match.RightReserveNames.Length == 1)
				team.SetValue("Team", "RTireur10", "0;" + match.RightReserveNames[0]);
			else
				team.SetValue("Team", "RTireur10", "0;RESERVE");

			team.SetValue("Team", "LRemplacement", "0");
			team.SetValue("Team", "RRemplacement", "0");

			team.Save(filename);

			//
			// Update the aparat.ini file
			//
			lock (m_iniLock)
			{
				// Only Cyrano, PisteName and TeamMode are changed; the fencer and bout keys keep
				// whatever the last bout update wrote.
				IniFile ini = new IniFile();
				filename = Path.Combine(MaskPath, "aparat.ini");
				ini.Load(filename, true);

				ini.SetValue("Stan", "Cyrano", ((bUsingCyrano) ? "1" : "0"));
	            ini.SetValue("Stan", "PisteName", stripNum);
				ini.SetValue("Stan", "TeamMode", "1");

				ini.Save(filename);
			}
		}

		/// <summary>
		/// Rewrites the same roster keys as SendTeamMatchToMask without touching aparat.ini, so it
		/// can refresh names after substitutions.
		/// </summary>
		public void UpdateMaskTeamMembers(ValneTix.Api.v1.TeamMatch match)
		{
			IniFile team = new IniFile();
			String filename = Path.Combine(MaskPath, "aparat.ini.team.ini");

			foreach (ValneTix.Api.v1.TeamEncounter enc in match.Encounters)
			{
				String key = "LTireur" + enc.EncounterNum.ToString();
				String val = String.Format("{0};{1}", enc.PositionLeft, enc.FencerNameLeft);

				team.SetValue("Team", key, val);
			}
			if (match.LeftReserveNames != null && match.LeftReserveNames.Length == 1)
				team.SetValue("Team", "LTireur10", "0;" + match.LeftReserveNames[0]);
			else	// Cyrano/Mask doesn't like blank values!
				team.SetValue("Team", "LTireur10", "0;RESERVE");

			foreach (ValneTix.Api.v1.TeamEncounter enc in match.Encounters)
			{
				String key = "RTireur" + enc.EncounterNum.ToString();
				String val = String.Format("{0};{1}", enc.PositionRight, enc.FencerNameRight);

				team.SetValue("Team", key, val);
			}
			if (match.RightReserveNames != null && match.RightReserveNames.Length == 1)
				team.SetValue("Team", "RTireur10", "0;" + match.RightReserveNames[0]);
			else
				team.SetValue("Team", "RTireur10", "0;RESERVE");

			team.SetValue("Team", "LRemplacement", "0");
			team.SetValue("Team", "RRemplacement", "0");

			team.Save(filename);
		}

		/// <summary>
		/// Reads LR1..LR9 and RR1..RR9 from the team file into Encounters[0]..[8], so the match
		/// must have at least nine encounters. A missing or non-numeric value leaves that score
		/// unchanged.
		/// </summary>
		public void GetTeamEncounterScores(ValneTix.Api.v1.TeamMatch match)
		{
			IniFile team = new IniFile();
			String filename = Path.Combine(MaskPath, "aparat.ini.team.ini");
			team.Load(filename, true);

			for (int j = 0; j < 9; j++)
			{
				int n;
				if (int.TryParse(team.GetValue("Team", "LR" + (j + 1).ToString()), out n))
					match.Encounters[j].ScoreLeft = n;
				if (int.TryParse(team.GetValue("Team", "RR" + (j + 1).ToString()), out n))
					match.Encounters[j].ScoreRight = n;
			}
		}
		#endregion

		/// <summary>
		/// Returns at once; the clearing runs on a pool thread.
		/// </summary>
		public void ClearMaskScreen()
		{
			ThreadPool.QueueUserWorkItem(new WaitCallback(ClearMaskScreenThreadFunc));
		}

		/// <summary>
		/// Silently does nothing if the screen file is missing or fails to load.
		/// </summary>
		void ClearMaskScreenThreadFunc(object state)
		{
			IniFile ini = new IniFile();
			String filename = Path.Combine(MaskPath, "aparat.ini.screen.ini");
			if (!File.Exists(filename) || !ini.Load(filename, false))
				return;
			bool bChanged = false;
			// Only a screen whose ModeName is "aparat", in any letter case, with a non-empty Image
			// is cleared.
			if (ini.GetValue("Screen1", "ModeName").ToLower() == "aparat" &&
				ini.GetValue("Screen1", "Image").ToLower().Length != 0)
			{
				ini.SetValue("Screen1", "Image", "");
				bChanged = true;
			}
			if (ini.GetValue("Screen2", "ModeName").ToLower() == "aparat" &&
				ini.GetValue("Screen2", "Image").ToLower().Length != 0)
			{
				ini.SetValue("Screen2", "Image", "");
				bChanged = true;
			}
			// Saves only when a screen actually changed, so an unchanged file is not rewritten.
			if (bChanged)
				ini.Save(filename);
		}

		/// <summary>
		/// Sets the image on each screen in "aparat" mode and then saves, even when neither screen
		/// matched. Runs on the caller's thread, with no lock.
		/// </summary>
		public void ShowLogoScreen(String filename)
		{
			IniFile ini = new IniFile();
			String screenFilename = Path.Combine(MaskPath, "aparat.ini.screen.ini");
			if (!File.Exists(screenFilename) || !ini.Load(screenFilename, false))
				return;
			if (ini.GetValue("Screen1", "ModeName").ToLower() == "aparat")
				ini.SetValue("Screen1", "Image", filename);
			if (ini.GetValue("Screen2", "ModeName").ToLower() == "aparat")
				ini.SetValue("Screen2", "Image", filename);
			ini.Save(screenFilename);
		}

		/// <summary>
		/// Builds a status line such as "Bout #4: Smith 3 vs Jones 5" for pool messages, or the
		/// same without the bout number otherwise.
		/// </summary>
		public string UpdateState(CyranoMessage inMsg)
        {
            // Keeps the text before the first comma, e.g. "Smith, John" gives "Smith"; a name
            // without a comma is kept whole.
            string leftName = inMsg.LeftFencer.Name.Split(new char[] { ',' }).FirstOrDefault() ?? inMsg.LeftFencer.Name;
            string rightName = inMsg.RightFencer.Name.Split(new char[] { ',' }).FirstOrDefault() ?? inMsg.RightFencer.Name;

            // A PoolTableNum starting with an uppercase "P" (ordinal comparison) picks the pool
            // format.
            if (inMsg.PoolTableNum.StartsWith("P", StringComparison.Ordinal))
                return String.Format("Bout #{0}: {1} {2} vs {3} {4}",
                    inMsg.SequenceNum, leftName, inMsg.LeftFencer.Score, rightName, inMsg.RightFencer.Score);
            else
                return String.Format("{0} {1} vs {2} {3}",
                    leftName, inMsg.LeftFencer.Score, rightName, inMsg.RightFencer.Score);
		}

        /// <summary>
        /// Receives the warnings for a missing bout list and for failed poule file saves.
        /// </summary>
        private static ILog s_log = LogManager.GetLogger(typeof(MaskManager));
    }

}
