/*
 * Defines the data for one strip's live-score update: tournament identifiers from the base class,
 * the strip number, the clock, the period, and a fencer record for each side.
 */
namespace DorsaRen
{
    public class HLRBaseObject
    {
        public HLRBaseObject( string tournGuid, string auth )
        {
            TournGuid = tournGuid;
            TournAuth = auth;
        }

        public string TournGuid { get; }
        public string TournAuth { get; }
    }

    public class HLRLiveScore : HLRBaseObject
    {
        public HLRLiveScore( string tournGuid, string tournAuth, string stripNum,  int secondsRemaining, int periodNum ) : base( tournGuid, tournAuth )
        {
            StripNum = stripNum;
            // Clock holds the seconds remaining. Both fencer records start empty and cannot be
            // replaced, so callers fill them in place.
            Clock = secondsRemaining;
            PeriodNum = periodNum;
            Left = new HLRLiveScoreFencer();
            Right = new HLRLiveScoreFencer();
        }

        public string StripNum { get; }
        public int Clock { get; }
        public int PeriodNum { get; }
        public HLRLiveScoreFencer Left { get; }
        public HLRLiveScoreFencer Right { get; }
    }
}
