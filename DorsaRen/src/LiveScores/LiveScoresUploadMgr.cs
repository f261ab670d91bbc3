using System.Collections.Generic;

using ValneTix.Common;

// Live Score classes make use of the Newtonsoft.Json serializer.
using Newtonsoft.Json;
using System;

namespace DorsaRen.LiveScores
{
    /// <summary>
    /// Instances of this object communicate with the LiveScoresUploaderThread.
    /// LiveScoresUploadMgr communicates with LiveScoresUploaderThread to push data to the webservice.
    /// </summary>
    class LiveScoresUploadMgr
    {
        /// <summary>
        /// Access key sent as the X-OrgToken header on every upload. The thread stops posting while
        /// it equals the last key the service rejected with 403.
        /// </summary>
        [FTPreference("LiveScores")]
        public static string FTLiveToken = "";

        [FTPreference("LiveScores")]
        public static bool LiveScoresEnabled = false;

        [FTPreference("LiveScores")]
        public static bool LiveScoresWithNoEvent = false;

        LiveScoresUploaderThread m_uploadThread;

        // Debug log instance
        private static readonly log4net.ILog s_log = log4net.LogManager.GetLogger(typeof(LiveScoresUploadMgr));

        /// <summary>
        /// Starts the upload thread at once. Each manager owns one thread, so Shutdown must be
        /// called to stop it.
        /// </summary>
        public LiveScoresUploadMgr()
        {
            m_uploadThread = new LiveScoresUploaderThread(this);
            m_uploadThread.Startup();
        }

        /// <summary>
        /// Clean shutdown
        /// </summary>
        public void Shutdown()
        {
            m_uploadThread.Shutdown();
        }

        private HLRLiveStrips m_curStripState;
        private HLRLiveScore m_curScoreState;

        /// <summary>
        /// Gets or sets an error message that can be displayed in the UI 
        /// </summary>
        public string LastErrorMessage
        {
            get { return m_lastErrorMsg; }
            set { m_lastErrorMsg = value; }
        }

        /// <summary>
        /// Called from the thread to get the last posted scores
        /// </summary>
        /// <returns></returns>
        public HLRLiveScore GetScoreState()
        {
            // Take-and-clear under the lock, so each posted score is handed to the thread at most
            // once. Only the newest post survives: a score posted twice before the thread polls
            // keeps just the second.
            HLRLiveScore curState;

            lock (m_lockObj)
            {
                curState = m_curScoreState;
                m_curScoreState = null;
            }

            return curState;
        }

        /// <summary>
        /// Called from the thread to get the last posted strip data
        /// </summary>
        /// <returns></returns>
        public HLRLiveStrips GetStripState()
        {
            // Same take-and-clear rule as GetScoreState. A strip list replaced before the thread
            // polls is never sent.
            HLRLiveStrips curState;

            lock (m_lockObj)
            {
                curState = m_curStripState;
                m_curStripState = null;
            }

            return curState;
        }

        /// <summary>
        /// Construct the strip post data. Data is transmitted on a worker thread.
        /// </summary>
        /// <param name="appState"></param>
        public void PostStrips(AppState appState)
        {
            // Unlike PostScores, this method does not check LiveScoresEnabled.
            if (String.IsNullOrEmpty(appState.CurTournGuid))
            {
                s_log.Debug("Post strips ignored: no tounament guid");
                return;
            }

            // Create the comma-separated list of active strips using IDs from Live Scores
            List<string> strips = new List<string>();

            // Devices with no live strip number are left out. With none set, an empty string is
            // posted. Example: strips "3" and "5A" give "3,5A".
            foreach (ScoringDevice dev in appState.Devices)
            {
                if (!String.IsNullOrEmpty(dev.LiveStripNumber))
                {
                    strips.Add(dev.LiveStripNumber);
                }
            }

            HLRLiveStrips stripState = new HLRLiveStrips(appState.CurTournGuid, appState.CurTournAuth, string.Join(",", strips));
            s_log.InfoFormat("Posting strips for tournament {0}: {1}", appState.CurTournGuid, stripState.LiveStrips);

            // Only the reference swap is locked. The payload is built outside the lock, so the
            // lock is held only briefly.
            lock (m_lockObj)
            {
                m_curStripState = stripState;
            }
        }


        /// <summary>
        /// Construct the score post data. Data is transmitted on a worker thread.
        /// </summary>
        /// <param name="appState"></param>
        /// <param name="msg"></param>
        /// <param name="liveStripNum"></param>
        public void PostScores(AppState appState, ValneTix.Cyrano.CyranoMessage msg, string liveStripNum)
        {
            if (!LiveScoresEnabled) // preferences
            {
                return;
            }

            // An event is not required; only the tournament is.
            if (String.IsNullOrEmpty(appState.CurTournGuid)) // post regardless of appState.CurEventGuid == null
            {
                return;
            }


            if (msg == null)
            {
                s_log.Warn("Post scores ignored: CyranoMessage is null");
                return;
            }
            // TotalSeconds is read from Stopwatch, so a message without one is dropped rather than
            // sent with a made-up time.
            if (msg.Stopwatch == null)
            {
                s_log.Warn("Post scores ignored: CyranoMessage.Stopwatch is null");
                return;
            }

            HLRLiveScore scoreState = new HLRLiveScore(appState.CurTournGuid, appState.CurTournAuth, liveStripNum,
                msg.Stopwatch.TotalSeconds, msg.EncounterNum);
            SetFencerData(scoreState.Left, msg.LeftFencer,
                (msg.Priority.HasValue && msg.Priority.Value == ValneTix.Cyrano.CyranoPriority.Left));
            SetFencerData(scoreState.Right, msg.RightFencer,
                (msg.Priority.HasValue && msg.Priority.Value == ValneTix.Cyrano.CyranoPriority.Right));

            // Remove country code for NCAA
            if (appState.CurTournAuth == "NCAA")
            {
                // This also blanks the countries on the caller's message, so later users of msg
                // see them empty too.
                msg.LeftFencer.Country = "";
                msg.RightFencer.Country = "";
                scoreState.Left.Country = "";
                scoreState.Right.Country = "";
            }

            lock (m_lockObj)
            {
                m_curScoreState = scoreState;
            }
        }

        /// <summary>
        /// Clears the last error (e.g., if 'last bad token' changed).
        /// </summary>
        public void ClearUploadErrors()
        {
            m_lastErrorMsg = null;
            m_uploadThread.ClearUploadErrors();
        }

        private object m_lockObj = new object();

        private string m_lastErrorMsg;

        /// <summary>
        /// Missing lamp flags read as off, and missing score or card counts read as 0.
        /// </summary>
        private static void SetFencerData(HLRLiveScoreFencer dest, ValneTix.Cyrano.CyranoFencer src, bool bHasPriority)
        {
            dest.ID = src.FIEID;
            dest.Name = src.Name;
            dest.Country = src.Country;
            dest.ScoreLamp = (src.ScoreLightOn.HasValue && src.ScoreLightOn.Value);
            dest.WhiteLamp = (src.WhiteLightOn.HasValue && src.WhiteLightOn.Value);
            dest.Score = src.Score.GetValueOrDefault();
            dest.Pri = bHasPriority;
            dest.NumYellow = src.NumYellowCards.GetValueOrDefault();
            dest.NumRed = src.NumRedCards.GetValueOrDefault();
            dest.NumPCards = src.NumPCards.GetValueOrDefault();
        }
    }


    /// <summary>
    /// Handles uploading by monitoring a queue of posted data and uploading when data is provided
    /// </summary>
    class LiveScoresUploaderThread : FTWorkerThread
    {
        [FTPreference("LiveScores")]
        public static string FTLiveURL = "https://www.live-results.example";

        [FTPreference("LiveScores", "HLRTimeoutSeconds")]
        private static int s_timeoutSeconds = 120;     // Live Results timeout

        public static bool EnableLogging { get; set; }


        // Manages tracking/status of strips and passes to us if we have something to POST
        LiveScoresUploadMgr m_uploadMgr;

        // Saved token that was bad, so we don't keep posting invalid requests
        string m_lastBadToken;

        // Logger
        private log4net.ILog m_log = log4net.LogManager.GetLogger(typeof(LiveScoresUploaderThread));
        private JsonSerializerSettings m_jsonSettings = new JsonSerializerSettings();

        public LiveScoresUploaderThread(LiveScoresUploadMgr uploadMgr) : base()
        {
            m_uploadMgr = uploadMgr;
            // Applies only to dates the serializer writes; the payloads are otherwise default
            // Json.NET output.
            m_jsonSettings.DateFormatHandling = DateFormatHandling.IsoDateFormat;         // This seems to work for "YYYYMMDDTHH:mm:ssZ
        }

        protected override bool OnThreadStartup(object stateInfo)
        {
            return true;
        }

        protected override bool OnThreadUpdate(object stateInfo)
        {
            // Blocks uploads only while the key is unchanged since a 403. At start the bad key is
            // null and the key is "", so the first pass goes through.
            if (LiveScoresUploadMgr.FTLiveToken == m_lastBadToken)
            {
                // Do nothing if the token hasn't changed
                m_uploadMgr.LastErrorMessage = DorsaRen.Properties.Strings.LiveScoresUploaderThread_Missing_or_invalid_ValneTix_Live_access_key_;
                return true;
            }


            // The key has changed since the rejection, so it gets one more try.
            m_lastBadToken = null;
            string postData = "";

            try
            {
                // Check if there is any work to do
                HLRBaseObject curState = m_uploadMgr.GetScoreState();
                // A pending score is always sent before pending strips. Strips wait until no score
                // is queued.
                if (curState == null)
                {
                    curState = m_uploadMgr.GetStripState();

                    if (curState == null)
                    {
                        // Sleep while waiting for something to do
                        System.Threading.Thread.Sleep(100);
                        return true;
                    }
                }

                // Send HTTP Post
                postData = JsonConvert.SerializeObject(curState);

                string postURL = "/api/livescores";
                if (curState is HLRLiveStrips)
                {
                    postURL = "/api/livescores/strips";
                }

                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)
                    System.Net.WebRequest.Create(FTLiveURL + postURL);
                request.ContentType = "application/json";
                request.Method = "POST";
                // The setting is in seconds and Timeout takes milliseconds: 120 becomes 120000.
                request.Timeout = s_timeoutSeconds * 1000;
                request.Headers.Add("X-OrgToken", LiveScoresUploadMgr.FTLiveToken);
                request.Headers.Add("X-ClientVer", System.Windows.Forms.Application.ProductVersion);

                // Write (gzipped) JSON to it
                byte[] compressMe = System.Text.Encoding.UTF8.GetBytes(postData);

                // The body is sent gzip-compressed, and this header tells the server to inflate
                // it.
                request.Headers.Add(System.Net.HttpRequestHeader.ContentEncoding, "gzip");
                using (System.IO.Stream reqst = request.GetRequestStream())
                {
                    // The GZipStream must be disposed before GetResponse so the gzip trailer is
                    // written and the body is complete.
                    using (System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(reqst, System.IO.Compression.CompressionMode.Compress))
                    {
                        gz.Write(compressMe, 0, compressMe.Length);
                    }
                }

                // If write succeeded, assume no error
                using (var response = request.GetResponse())
                {
                    ;
                }

                // An empty string, not null, marks a successful upload.
                m_uploadMgr.LastErrorMessage = "";
            }
            catch (System.Net.WebException webexc)
            {
                // The state was already taken from the manager, so the failed payload is not
                // retried. Only a later post is sent.
                m_log.Warn("HLRLiveScore Publish WebException: " + webexc.Message);
                using (var httpResp = webexc.Response as System.Net.HttpWebResponse)
                if (httpResp != null)
                {
                    // Missing or bad token? We treat that as a frequent, recoverable error and keep retrying.
                    // User can fix this w/out exiting SDManager
                    if (httpResp.StatusCode == System.Net.HttpStatusCode.Forbidden)
                    {
                        // Remembering the rejected key stops the update loop from posting again
                        // until the key changes or ClearUploadErrors runs.
                        m_lastBadToken = LiveScoresUploadMgr.FTLiveToken;
                        m_uploadMgr.LastErrorMessage = DorsaRen.Properties.Strings.LiveScoresUploaderThread_Missing_or_invalid_ValneTix_Live_access_key_;
                    }
                    else if (httpResp.StatusCode == System.Net.HttpStatusCode.BadRequest)
                    {
                        // The payload is logged only for 400 and 500, where its content may be the
                        // cause.
                        m_log.Warn("Posted data: " + postData);
                        m_uploadMgr.LastErrorMessage = DorsaRen.Properties.Strings.LiveScoresUploaderThread_An_error_occured_on_the_server__400__;
                    }
                    else if (httpResp.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                    {
                        m_log.Warn("Posted data: " + postData);
                        m_uploadMgr.LastErrorMessage = DorsaRen.Properties.Strings.LiveScoresUploaderThread_An_error_occured_on_the_server__500__;
                    }
                    else
                    {
                        m_uploadMgr.LastErrorMessage = webexc.Message;
                    }
                }
                else
                {
                    // Something more abnormal, e.g., can't connect
                    if (webexc.Status == System.Net.WebExceptionStatus.ConnectFailure)
                    {
                        m_uploadMgr.LastErrorMessage = DorsaRen.Properties.Strings.LiveScoresUploaderThread_Unable_to_connect_to_ValneTix_Live_;
                    }
                    else
                    {
                        m_uploadMgr.LastErrorMessage = webexc.Message;
                    }
                }                
            }
            catch (Exception exc)
            {
                m_log.Warn("HLR Publish Exception: " + exc.Message);
                m_log.Warn("Posted data: " + postData);
                m_uploadMgr.LastErrorMessage = exc.Message;
            }
            
            return true;
        }

        protected override void OnThreadShutdown(object stateInfo)
        {
            return;
        }

        /// <summary>
        /// Clears the last bad token, letting us retry if it's modified.
        /// </summary>
        public void ClearUploadErrors()
        {
            // Lets the next update retry even when the key text is unchanged.
            m_lastBadToken = null;
        }
    }
}
