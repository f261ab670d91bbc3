/*
 * Wraps the tournament server's REST interface. Each public method builds a relative path under
 * the base URL set by SetServer, then goes through Get or Send. Get deserializes a JSON body; Send
 * sends a JSON body and reports only whether the call succeeded. Calls block the caller until the
 * response arrives or the 30-second timeout ends. Failures of any kind are logged and turned into
 * null or false, so callers test the result instead of catching exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using log4net;
using Newtonsoft.Json;
using ValneTix.Api.v1;

namespace DorsaRen
{
    /// <summary>
    /// Client of the tournament server: JSON over HTTP under http://&lt;server&gt;/api/v1/.
    /// Every call returns null (or false) on any failure and logs it.
    /// </summary>
    internal static class ServiceClient
    {
        private static readonly ILog s_log = LogManager.GetLogger(typeof(ServiceClient));
        /// <summary>
        /// One client is shared by every call, and its timeout bounds how long a caller can be kept
        /// waiting.
        /// </summary>
        private static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        /// <summary>
        /// Used until SetServer is called.
        /// </summary>
        private static string s_baseUrl = "http://localhost/api/v1/";

        /// <summary>
        /// Server as "host" or "host:port"; null or empty means this machine.
        /// </summary>
        public static void SetServer(string serverName)
        {
            s_baseUrl = "http://" + (string.IsNullOrWhiteSpace(serverName) ? "localhost" : serverName.Trim()) + "/api/v1/";
        }

        public static IEnumerable<Tournament> GetTournaments() => Get<Tournament[]>("tournaments");

        public static Tournament GetTournament(long tournID) => Get<Tournament>("tournaments/" + tournID);

        public static IEnumerable<Event> GetEvents(long tournID) => Get<Event[]>("tournaments/" + tournID + "/events");

        public static Event GetEvent(long eventID) => Get<Event>("events/" + eventID);

        /// <summary>
        /// The pools of the event's current round, or null when the event is not in a pool round.
        /// </summary>
        public static IEnumerable<Pool> GetCurrentRoundPools(long eventID) => Get<Pool[]>("events/" + eventID + "/pools");

        public static IEnumerable<PoolBout> GetPoolBouts(long poolID) => Get<PoolBout[]>("pools/" + poolID + "/bouts");

        public static ElimBout GetElimBout(long boutID) => Get<ElimBout>("elimbouts/" + boutID);

        /// <summary>
        /// The event's DE bouts not yet fenced; with smartNext, those of every event of the
        /// tournament. Empty on failure.
        /// </summary>
        public static IEnumerable<ElimBout> GetUnfencedElimBouts(long eventID, bool smartNext, long tournID)
        {
            // smartNext goes into the query as "True" or "False". A failed call gives an empty
            // sequence, so callers can't tell failure from no bouts.
            return Get<ElimBout[]>(string.Format("events/{0}/elimbouts/unfenced?smartNext={1}&tournamentID={2}", eventID, smartNext, tournID))
                ?? Enumerable.Empty<ElimBout>();
        }

        public static TeamMatch GetTeamMatch(long teamMatchID) => Get<TeamMatch>("teammatches/" + teamMatchID);

        public static bool SetPoolBoutScores(long boutID, long winnerID, long loserID, int winnerScore, int loserScore)
        {
            return Send(HttpMethod.Put, "poolbouts/" + boutID + "/scores",
                new { WinnerID = winnerID, LoserID = loserID, WinnerScore = winnerScore, LoserScore = loserScore });
        }

        public static bool SetElimBoutScores(long boutID, long winnerID, long loserID, int winnerScore, int loserScore)
        {
            return Send(HttpMethod.Put, "elimbouts/" + boutID + "/scores",
                new { WinnerID = winnerID, LoserID = loserID, WinnerScore = winnerScore, LoserScore = loserScore });
        }

        public static bool SetTeamMatchScores(TeamMatch match)
        {
            // The whole match object is the body, so the server receives its serialized
            // properties.
            return Send(HttpMethod.Put, "teammatches/" + match.TeamMatchID + "/scores", match);
        }

        /// <summary>
        /// The team's reserve takes the fencer's place from the encounter after encounterNum on.
        /// </summary>
        public static bool SetReserveInNextEncounter(long teamMatchID, long fencerID, int encounterNum)
        {
            return Send(HttpMethod.Post, "teammatches/" + teamMatchID + "/reserve",
                new { FencerID = fencerID, EncounterNum = encounterNum });
        }

        /// <summary>
        /// The team's reserve takes the fencer's place from encounterNum on; returns that encounter.
        /// </summary>
        public static TeamEncounter GetReserveFencer(long teamMatchID, long fencerID, int encounterNum)
        {
            return Get<TeamEncounter>(string.Format("teammatches/{0}/reserve?fencerID={1}&encounterNum={2}", teamMatchID, fencerID, encounterNum));
        }

        public static bool PostBoutAction(long boutID, BoutAction action)
        {
            return Send(HttpMethod.Post, "bouts/" + boutID + "/actions", action);
        }

        private static T Get<T>(string path) where T : class
        {
            try
            {
                // Result blocks until the response arrives, and errors then come wrapped, which is
                // why the catch below uses GetBaseException.
                using (HttpResponseMessage response = s_http.GetAsync(s_baseUrl + path).Result)
                {
                    // The body is read before the status check, so an error response can be logged
                    // with its text.
                    string body = response.Content.ReadAsStringAsync().Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        s_log.WarnFormat("GET {0}: {1} {2}", path, (int)response.StatusCode, body);
                        return null;
                    }
                    // Malformed JSON throws and is caught below, giving null just like an HTTP
                    // error.
                    return JsonConvert.DeserializeObject<T>(body);
                }
            }
            catch (Exception ex)
            {
                s_log.ErrorFormat("GET {0} failed: {1}", path, ex.GetBaseException().Message);
                return null;
            }
        }

        private static bool Send(HttpMethod method, string path, object data)
        {
            try
            {
                // The data object is serialized under its property names. SetPoolBoutScores, for
                // instance, sends WinnerID, LoserID, WinnerScore and LoserScore to
                // poolbouts/<id>/scores.
                var request = new HttpRequestMessage(method, s_baseUrl + path)
                {
                    Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json")
                };
                // Both the request and the response are disposed when the call ends.
                using (request)
                using (HttpResponseMessage response = s_http.SendAsync(request).Result)
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        s_log.WarnFormat("{0} {1}: {2} {3}", method, path, (int)response.StatusCode, response.Content.ReadAsStringAsync().Result);
                    }
                    // Any 2xx status counts as success, and the response body is otherwise
                    // ignored.
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                s_log.ErrorFormat("{0} {1} failed: {2}", method, path, ex.GetBaseException().Message);
                return false;
            }
        }
    }
}
