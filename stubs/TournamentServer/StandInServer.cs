// Stand-in for the tournament server and ValneTix Live, used for runs and tests.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ValneTix.Api.v1;

namespace TournamentServer
{
    // The data file: API objects plus what only the server knows.
    public class PoolData { public long EventID; public Pool Pool; public List<PoolBout> Bouts; }
    public class ElimData { public ElimBout Bout; public bool Fenced; }
    public class TeamData { public TeamMatch Match; public Fencer LeftReserve, RightReserve; }
    public class TournamentData
    {
        public List<Tournament> Tournaments; public List<Event> Events; public List<PoolData> Pools;
        public List<ElimData> ElimBouts; public List<TeamData> TeamMatches;
    }

    public class ScoreBody { public long WinnerID, LoserID; public int WinnerScore, LoserScore; }
    public class ReserveBody { public long FencerID; public int EncounterNum; }

    class HttpError : Exception
    {
        public readonly int Code;
        public HttpError(int code, string msg) : base(msg) { Code = code; }
    }

    /// <summary>
    /// Answers ServiceClient under /api/v1/ from the data file, takes ValneTix Live uploads under
    /// /api/livescores (403 on a wrong X-OrgToken) and shows what arrived under GET /stub/received.
    /// </summary>
    public class StandInServer
    {
        readonly object m_lock = new object();
        readonly TournamentData m_data;
        readonly string m_token;
        readonly List<object> m_received = new List<object>();
        readonly List<BoutAction> m_actions = new List<BoutAction>();
        readonly SortedDictionary<string, JObject> m_liveScores = new SortedDictionary<string, JObject>();
        JObject m_liveStrips;
        HttpListener m_listener;

        public StandInServer(string dataFile, string liveToken)
        {
            m_data = JsonConvert.DeserializeObject<TournamentData>(File.ReadAllText(dataFile));
            m_token = liveToken ?? "";
        }

        /// <summary>Listens on 127.0.0.1 and localhost only.</summary>
        public void Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            m_listener = listener;
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch { return; }
                    ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_listener?.Close();
            m_listener = null;
        }

        void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string path = req.Url.AbsolutePath.Trim('/');
            int code = 200;
            object result;
            string body = "";
            try
            {
                body = ReadBody(req);
                lock (m_lock) result = Route(req.HttpMethod, path, req.QueryString, body, req.Headers["X-OrgToken"]);
            }
            catch (HttpError e) { code = e.Code; result = new { Error = e.Message }; }
            catch (Exception e) when (e is JsonException || e is IOException || e is InvalidDataException || e is FormatException)
            { code = 400; result = new { Error = e.Message }; }
            catch (Exception e) { code = 500; result = new { Error = e.ToString() }; }

            // Only the requests that change data are logged for /stub/received. These are the
            // non-GET calls plus the GET form of reserve, which also changes data here. This log
            // and the bout actions only grow while the process runs.
            if (path.StartsWith("api/v1/") && (req.HttpMethod != "GET" || path.EndsWith("/reserve")))
            {
                JToken logged;
                try { logged = body == "" ? null : JToken.Parse(body); } catch { logged = body; }
                lock (m_lock)
                    m_received.Add(new { Seq = m_received.Count + 1, Time = DateTime.Now.ToString("HH:mm:ss.fff"),
                        Method = req.HttpMethod, Route = req.Url.PathAndQuery, Status = code, Body = logged });
            }
            Console.WriteLine("{0:HH:mm:ss.fff} {1} {2} -> {3}", DateTime.Now, req.HttpMethod, req.RawUrl, code);
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result, Formatting.Indented));
                ctx.Response.StatusCode = code;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception e) { Console.WriteLine("  response failed: " + e.Message); }
        }

        static string ReadBody(HttpListenerRequest req)
        {
            if (!req.HasEntityBody) return "";
            Stream s = req.InputStream;
            if ((req.Headers["Content-Encoding"] ?? "").IndexOf("gzip", StringComparison.OrdinalIgnoreCase) >= 0)
                s = new GZipStream(s, CompressionMode.Decompress);
            using (var r = new StreamReader(s, Encoding.UTF8)) return r.ReadToEnd();
        }

        object Route(string method, string path, NameValueCollection q, string body, string token)
        {
            if (path == "stub/received" && method == "GET") return m_received;
            if (path == "api/livescores" || path == "api/livescores/strips") return Live(method, path, body, token);
            if (!path.StartsWith("api/v1/")) throw NotFound("route");

            // "events/12/pools" becomes "events/#/pools" with id 12
            string[] segs = path.Substring(7).Split('/');
            long id = 0;
            for (int i = 0; i < segs.Length; i++)
                if (long.TryParse(segs[i], out long n)) { id = n; segs[i] = "#"; }

            // Each number in the path becomes # and the last one sets id, so a route with two
            // numbers would see only the second; every route below has at most one.
            switch (method + " " + string.Join("/", segs))
            {
                case "GET tournaments": return m_data.Tournaments;
                case "GET tournaments/#": return Find(m_data.Tournaments, t => t.ID == id, "tournament");
                case "GET tournaments/#/events":
                    Find(m_data.Tournaments, t => t.ID == id, "tournament");
                    return m_data.Events.Where(e => e.TournamentID == id);
                case "GET events/#": return EventById(id);
                case "GET events/#/pools":
                    EventById(id);
                    var pools = m_data.Pools.Where(p => p.EventID == id).Select(p => p.Pool).ToList();
                    if (pools.Count == 0) throw new HttpError(404, "event " + id + " is not in a pool round");
                    return pools;
                case "GET pools/#/bouts": return Find(m_data.Pools, p => p.Pool.ID == id, "pool").Bouts;
                case "GET elimbouts/#": return ElimById(id).Bout;
                case "GET events/#/elimbouts/unfenced":
                    EventById(id);
                    bool.TryParse(q["smartNext"], out bool smart);
                    long.TryParse(q["tournamentID"], out long tournID);
                    var eventIDs = smart && tournID != 0
                        ? m_data.Events.Where(e => e.TournamentID == tournID).Select(e => e.ID).ToList()
                        : new List<long> { id };
                    return m_data.ElimBouts.Where(e => !e.Fenced && eventIDs.Contains(e.Bout.EventID)).Select(e => e.Bout);
                case "GET teammatches/#": return TeamById(id).Match;
                case "PUT poolbouts/#/scores": return SetPoolScores(id, Parse<ScoreBody>(body));
                case "PUT elimbouts/#/scores": return SetElimScores(id, Parse<ScoreBody>(body));
                case "PUT teammatches/#/scores":
                {
                    var match = TeamById(id).Match;
                    foreach (var e in Parse<TeamMatch>(body).Encounters ?? new TeamEncounter[0])
                    {
                        var mine = match.Encounters.FirstOrDefault(x => x.EncounterNum == e.EncounterNum)
                            ?? throw new HttpError(400, "no encounter " + e.EncounterNum);
                        mine.ScoreLeft = e.ScoreLeft;
                        mine.ScoreRight = e.ScoreRight;
                    }
                    return match;
                }
                case "POST teammatches/#/reserve":
                    var rb = Parse<ReserveBody>(body);
                    InsertReserve(id, rb.FencerID, rb.EncounterNum, false);
                    return TeamById(id).Match;
                // The GET form inserts the reserve from encounterNum on, while the POST form
                // inserts it only after EncounterNum; both change the shared match.
                case "GET teammatches/#/reserve":
                    int encNum = int.Parse(q["encounterNum"] ?? "");
                    InsertReserve(id, long.Parse(q["fencerID"] ?? ""), encNum, true);
                    return TeamById(id).Match.Encounters.FirstOrDefault(e => e.EncounterNum == encNum)
                        ?? throw NotFound("encounter " + encNum);
                case "POST bouts/#/actions":
                    if (!m_data.Pools.Any(p => p.Bouts.Any(b => b.BoutID == id)) && !m_data.ElimBouts.Any(e => e.Bout.BoutID == id))
                        throw NotFound("bout " + id);
                    m_actions.Add(Parse<BoutAction>(body));
                    return new { Status = "OK" };
                case "GET bouts/#/actions": return m_actions.Where(a => a.BoutID == id);
            }
            throw NotFound("route");
        }

        object Live(string method, string path, string body, string token)
        {
            bool strips = path.EndsWith("strips");
            if (method == "GET") return strips ? m_liveStrips : m_liveScores;
            if (method != "POST") throw NotFound("route");
            // Only POST uploads are checked against the token; GETs of the live data answer
            // without one.
            if ((token ?? "") != m_token) throw new HttpError(403, "missing or invalid X-OrgToken");
            var j = JObject.Parse(body);
            if (strips) m_liveStrips = j;
            else m_liveScores[(string)j["StripNum"] ?? ""] = j;
            return new { Status = "OK" };
        }

        PoolBout SetPoolScores(long id, ScoreBody s)
        {
            var pool = Find(m_data.Pools, p => p.Bouts.Any(b => b.BoutID == id), "pool bout");
            var bout = pool.Bouts.First(b => b.BoutID == id);
            bool left = WinnerIsLeft(bout.TeamMatchID, bout.LeftFencer?.CompetitorID ?? 0, bout.RightFencer?.CompetitorID ?? 0, s);
            // The pool score is stored as V or D followed by the touches: a left winner with
            // WinnerScore 5 and LoserScore 3 gives LeftScore V5 and RightScore D3.
            bout.LeftScore = left ? "V" + s.WinnerScore : "D" + s.LoserScore;
            bout.RightScore = left ? "D" + s.LoserScore : "V" + s.WinnerScore;
            bout.IsCompleted = true;
            pool.Pool.IsCompleted = pool.Bouts.All(b => b.IsCompleted);
            return bout;
        }

        ElimBout SetElimScores(long id, ScoreBody s)
        {
            var ed = ElimById(id);
            var b = ed.Bout;
            // Individual: bottom is strip left, top is strip right. Team: the winning team's ID.
            bool left = WinnerIsLeft(b.TeamMatchID, b.BottomCompetitor?.ID ?? 0, b.TopCompetitor?.ID ?? 0, s);
            if (b.TeamMatchID == 0) b.Winner = left ? b.BottomCompetitor : b.TopCompetitor;
            else
            {
                var m = TeamById(b.TeamMatchID).Match;
                long team = left ? m.TeamLeftID : m.TeamRightID;
                // In a team bout the winner is whichever competitor carries the winning team's ID,
                // or null if neither does.
                b.Winner = new[] { b.TopCompetitor, b.BottomCompetitor }.FirstOrDefault(c => c?.ID == team);
            }
            ed.Fenced = true;
            return b;
        }

        /// <summary>
        /// The IDs must be the two sides' IDs; in a team bout, fencers of its team match (or its team IDs).
        /// </summary>
        bool WinnerIsLeft(long teamMatchID, long leftID, long rightID, ScoreBody s)
        {
            TeamData t = teamMatchID == 0 ? null : TeamById(teamMatchID);
            int w = Side(t, leftID, rightID, s.WinnerID), l = Side(t, leftID, rightID, s.LoserID);
            if (w == 0 || l == 0 || w == l) throw new HttpError(400, "WinnerID/LoserID are not the bout's two sides");
            return w < 0;
        }

        // -1 left, 1 right, 0 unknown
        static int Side(TeamData t, long leftID, long rightID, long id)
        {
            if (t != null) { leftID = t.Match.TeamLeftID; rightID = t.Match.TeamRightID; }
            if (id == 0) return 0;
            // In a team bout a fencer counts for a side when named in any encounter on that side
            // or as its reserve, so fencer IDs as well as team IDs can name the sides.
            if (id == leftID || t != null && (t.Match.Encounters.Any(e => e.FencerIDLeft == id) || t.LeftReserve?.CompetitorID == id)) return -1;
            if (id == rightID || t != null && (t.Match.Encounters.Any(e => e.FencerIDRight == id) || t.RightReserve?.CompetitorID == id)) return 1;
            return 0;
        }

        /// <summary>
        /// The fencer's team reserve replaces the fencer in every encounter after encNum (or from encNum on).
        /// </summary>
        void InsertReserve(long teamMatchID, long fencerID, int encNum, bool fromEncNum)
        {
            var t = TeamById(teamMatchID);
            bool left = t.Match.Encounters.Any(e => e.FencerIDLeft == fencerID);
            if (!left && !t.Match.Encounters.Any(e => e.FencerIDRight == fencerID)) throw NotFound("fencer " + fencerID + " in team match");
            var r = (left ? t.LeftReserve : t.RightReserve) ?? throw NotFound("reserve");
            foreach (var e in t.Match.Encounters.Where(e => fromEncNum ? e.EncounterNum >= encNum : e.EncounterNum > encNum))
            {
                if (left && e.FencerIDLeft == fencerID)
                {
                    e.FencerIDLeft = r.CompetitorID; e.FencerFIEIDLeft = r.CompetitorFIEID;
                    e.FencerNameLeft = r.Name; e.CountryLeft = r.CountryAbbr;
                }
                else if (!left && e.FencerIDRight == fencerID)
                {
                    e.FencerIDRight = r.CompetitorID; e.FencerFIEIDRight = r.CompetitorFIEID;
                    e.FencerNameRight = r.Name; e.CountryRight = r.CountryAbbr;
                }
            }
        }

        Event EventById(long id) => Find(m_data.Events, e => e.ID == id, "event");
        ElimData ElimById(long id) => Find(m_data.ElimBouts, e => e.Bout.BoutID == id, "elim bout");
        TeamData TeamById(long id) => Find(m_data.TeamMatches, t => t.Match.TeamMatchID == id, "team match");

        static T Find<T>(IEnumerable<T> list, Func<T, bool> match, string what) where T : class
            => list.FirstOrDefault(match) ?? throw NotFound(what);

        static HttpError NotFound(string what) => new HttpError(404, what + " not found");

        static T Parse<T>(string body) where T : class
            => JsonConvert.DeserializeObject<T>(body) ?? throw new HttpError(400, "empty body");
    }
}
