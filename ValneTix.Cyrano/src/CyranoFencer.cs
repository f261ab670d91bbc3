namespace ValneTix.Cyrano
{
    // this class encapsulates the characteristics of a fencer in a bout
    public class CyranoFencer
    {
        // The ID of the fencer - not used by Cyrano but by the requesting software to know which fencer the fields below are referring to
        public long ID { get; set; }
        /// <summary>
        /// Defaults to 0 until a value is set.
        /// </summary>
        public long FIEID { get; set; }

        /// <summary>
        /// Unlike the other strings, this defaults to null rather than empty.
        /// </summary>
        public string IncomingID { get; set; }

        // full last name, first name
        public string Name { get; set; }
        public string Country { get; set; }
        /// <summary>
        /// These fields are nullable; the parser sets NumPCards to null when it is not reported.
        /// </summary>
        public int? Score { get; set; }
        public CyranoScoreState? ScoreState { get; set; }
        public int? NumYellowCards { get; set; }
        public int? NumRedCards { get; set; }
        public bool? ScoreLightOn { get; set; }
        public bool? WhiteLightOn { get; set; }
        public int? NumMedicals { get; set; }
        public string IntroReserve { get; set; }
        public int? NumPCards { get; set; }

        /// <summary>
        /// Strings default to empty and counts to zero, so formatting a new fencer never meets a
        /// null Name or Country.
        /// </summary>
        public CyranoFencer()
        {
            ID = 0;
            FIEID = 0;
            IncomingID = null;
            Name = "";
            Country = "";
            Score = 0;
            ScoreState = CyranoScoreState.Undefined;
            NumYellowCards = 0;
            NumRedCards = 0;
            ScoreLightOn = false;
            WhiteLightOn = false;
            NumMedicals = 0;
            IntroReserve = "";
            NumPCards = 0;
        }




        // copy constructor shares the values defined here with another instance
        public CyranoFencer(CyranoFencer  origFencer)
        {
            ID = origFencer.ID;
            FIEID = origFencer.FIEID;
            IncomingID = origFencer.IncomingID;
            Name = origFencer.Name;
            Country = origFencer.Country;
            Score = origFencer.Score;
            ScoreState = origFencer.ScoreState;
            NumYellowCards = origFencer.NumYellowCards;
            NumRedCards = origFencer.NumRedCards;
            ScoreLightOn = origFencer.ScoreLightOn;
            WhiteLightOn = origFencer.WhiteLightOn;
            NumMedicals = origFencer.NumMedicals;
            IntroReserve = origFencer.IntroReserve;
            NumPCards = origFencer.NumPCards;
        }
    }
}
