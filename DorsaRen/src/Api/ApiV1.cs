/*
 * Property bags for the server's tournament data, with no logic: a tournament and its events,
 * pools with their competitors and bouts, direct elimination bouts, team matches split into
 * encounters, and the scoring actions of a bout. A side of a bout takes a different shape in each
 * place: Fencer in a pool bout, ElimCompetitor in an elimination bout, and paired Left and Right
 * fields in a team encounter. Pool bout scores are strings, while team encounter scores are ints.
 */
namespace ValneTix.Api.v1
{
    // Data classes of the tournament server's API, version 1. They travel as JSON, one property
    // per member, under the members' own names.

    public class Tournament
    {
        public long ID { get; set; }
        public string Guid { get; set; }
        public string Name { get; set; }
        public string AuthorityAbbr { get; set; }
        public bool AllFinished { get; set; }
    }

    public class Event
    {
        public long ID { get; set; }
        public long TournamentID { get; set; }
        public int DispIndex { get; set; }
        public string AltName { get; set; }
        public string RatingLevel { get; set; }
        public string AgeLimit { get; set; }
        public string GenderMix { get; set; }
        public string Weapon { get; set; }
        public string EventType { get; set; }
        public string TeamType { get; set; }
        public string Wheelchair { get; set; }
        public bool IsStarted { get; set; }
        public bool IsFinished { get; set; }
        public bool IsToday { get; set; }
    }

    public class PoolCompetitor
    {
        public long ID { get; set; }
        public string Name { get; set; }
    }

    public class Pool
    {
        public long ID { get; set; }
        public int PoolNum { get; set; }
        /// <summary>
        /// Kept as text, not a number. BulkOpsForm matches it to a device's strip after trimming
        /// both and ignoring case, so " 3" matches "3". A null here counts as an empty strip, so
        /// that pool matches no device.
        /// </summary>
        public string StripNum { get; set; }
        public string PoolTime { get; set; }
        /// <summary>
        /// Where several pools share a strip, BulkOpsForm orders by this flag with false first, so
        /// an unfinished pool wins over a completed one; among equals, the list order decides.
        /// </summary>
        public bool IsCompleted { get; set; }
        /// <summary>
        /// PoolCompetitor carries only an ID and a name; the country and FIE number come with each
        /// bout's Fencer instead.
        /// </summary>
        public PoolCompetitor[] Competitors { get; set; }
    }

    /// <summary>
    /// One side of a pool bout
    /// </summary>
    public class Fencer
    {
        public long CompetitorID { get; set; }
        public long CompetitorFIEID { get; set; }
        public string Name { get; set; }
        public string CountryAbbr { get; set; }
    }

    /// <summary>
    /// A pool bout; in a team event's pool round it is a team match (TeamMatchID, team names).
    /// A score is its number, with a "V" or "D" in front once the bout is fenced.
    /// </summary>
    public class PoolBout
    {
        public long BoutID { get; set; }
        public long PoolID { get; set; }
        public int PoolNum { get; set; }
        public int SequenceNum { get; set; }
        public bool IsCompleted { get; set; }
        public Fencer LeftFencer { get; set; }
        public Fencer RightFencer { get; set; }
        /// <summary>
        /// int.Parse fails on a value such as "V5", so reading the number means dropping a leading
        /// V or D first.
        /// </summary>
        public string LeftScore { get; set; }
        public string RightScore { get; set; }
        public long Referee1ID { get; set; }
        public string Referee1Name { get; set; }
        public string Referee1Country { get; set; }
        public long TeamMatchID { get; set; }
        public string LeftTeamName { get; set; }
        public string RightTeamName { get; set; }
    }

    /// <summary>
    /// A competitor (or referee) of a direct elimination bout
    /// </summary>
    public class ElimCompetitor
    {
        public long ID { get; set; }
        public long FIEID { get; set; }
        public string Name { get; set; }
        public string CountryAbbr { get; set; }
        public int NumLeftys { get; set; }
    }

    public class ElimBout
    {
        public long BoutID { get; set; }
        public long EventID { get; set; }
        public int TableSize { get; set; }
        public int BoutNum { get; set; }
        public string Strip { get; set; }
        public string StartTime { get; set; }
        /// <summary>
        /// The same ElimCompetitor shape serves both competitors, the referee and the winner, so
        /// NumLeftys and FIEID exist on the referee and winner too.
        /// </summary>
        public ElimCompetitor TopCompetitor { get; set; }
        public ElimCompetitor BottomCompetitor { get; set; }
        public ElimCompetitor Referee1 { get; set; }
        public ElimCompetitor Winner { get; set; }
        public bool WinnerBye { get; set; }
        public long TeamMatchID { get; set; }
    }

    /// <summary>
    /// One encounter of a team match; a score of -1 means not yet fenced.
    /// </summary>
    public class TeamEncounter
    {
        public int EncounterNum { get; set; }
        public int PositionLeft { get; set; }
        public int PositionRight { get; set; }
        public long FencerIDLeft { get; set; }
        public long FencerIDRight { get; set; }
        public long FencerFIEIDLeft { get; set; }
        public long FencerFIEIDRight { get; set; }
        public string FencerNameLeft { get; set; }
        public string FencerNameRight { get; set; }
        public string CountryLeft { get; set; }
        public string CountryRight { get; set; }
        /// <summary>
        /// A total that simply adds ScoreLeft over Encounters counts each unfenced encounter as -1;
        /// for example, 5, 4 and -1 sum to 8, not 9.
        /// </summary>
        public int ScoreLeft { get; set; }
        public int ScoreRight { get; set; }
    }

    public class TeamMatch
    {
        public long TeamMatchID { get; set; }
        public long TeamLeftID { get; set; }
        public long TeamRightID { get; set; }
        public TeamEncounter[] Encounters { get; set; }
        /// <summary>
        /// Reserves are names only, with no ID, FIE number or country as the encounters carry.
        /// </summary>
        public string[] LeftReserveNames { get; set; }
        public string[] RightReserveNames { get; set; }
    }

    public class BoutAction
    {
        public long TournamentID { get; set; }
        public long BoutID { get; set; }
        /// <summary>
        /// Action is free text. The count fields that follow come in pairs ending in 1 and 2,
        /// matching CompetitorID1 and CompetitorID2.
        /// </summary>
        public string Action { get; set; }
        public long CompetitorID1 { get; set; }
        public long CompetitorID2 { get; set; }
        public int SecondsRemaining { get; set; }
        public int Period { get; set; }
        public int Priority { get; set; }
        public int Score1 { get; set; }
        public int Score2 { get; set; }
        public int NumYellow1 { get; set; }
        public int NumYellow2 { get; set; }
        public int NumRed1 { get; set; }
        public int NumRed2 { get; set; }
        public int NumPCards1 { get; set; }
        public int NumPCards2 { get; set; }
    }
}
