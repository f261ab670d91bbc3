/*
 * Keeps the fields of the current bout, meaning both fencers' left and right identities plus the
 * pool, table and team context, and persists them as flat XML elements. Clear puts every property
 * back to its default and also runs from the constructor. Save writes each property as one element
 * named after the property with a "CurBout" prefix. Load takes one such element name and its text
 * at a time, so a reader walks the elements and calls Load for each. Load does not clear first, so
 * properties missing from the XML keep whatever they held before.
 */
using System;
using System.Xml;

namespace DorsaRen
{
    class BoutData
    {
        #region Constructors

        /// <summary>
        /// Starts from the same defaults as Clear, so a new instance matches a cleared one.
        /// </summary>
        public BoutData()
        {
            Clear();
        }

        #endregion

        #region Properties

        public long ID { get; set; }
        public int SequenceNum { get; set; }

        public long PoolID { get; set; }
        public int PoolNum { get; set; }
        public int DETableSize { get; set; }

        public bool PoolTeamMatch { get; set; }
        public string PoolTeamNameLeft { get; set; }
        public string PoolTeamNameRight { get; set; }
        public int TeamEncounterNum { get; set; }

        public long TeamMatchID { get; set; }
        public long TeamIDLeft { get; set; }
        public long TeamIDRight { get; set; }
        public long FencerIDLeft { get; set; }
        public long FencerIDRight { get; set; }
        public long FencerFIEIDLeft { get; set; }
        public long FencerFIEIDRight { get; set; }
        public string NameLeft { get; set; }
        public string NameRight { get; set; }
        public string CountryLeft { get; set; }
        public string CountryRight { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Resets numbers to 0, strings to empty and PoolTeamMatch to false, except SequenceNum,
        /// which starts at 1; strings become empty rather than null.
        /// </summary>
        public void Clear()
        {
            ID = 0;
            SequenceNum = 1;

            PoolID = 0;
            PoolNum = 0;
            DETableSize = 0;

            PoolTeamMatch = false;
            PoolTeamNameLeft = "";
            PoolTeamNameRight = "";
            TeamEncounterNum = 0;

            TeamMatchID = 0;
            TeamIDLeft = 0;
            TeamIDRight = 0;
            FencerIDLeft = 0;
            FencerIDRight = 0;
            FencerFIEIDLeft = 0;
            FencerFIEIDRight = 0;
            NameLeft = "";
            NameRight = "";
            CountryLeft = "";
            CountryRight = "";
        }

        /// <summary>
        /// Writes sibling elements only, with no wrapping element of its own, one per property in a
        /// fixed order; numbers go out through ToString.
        /// </summary>
        public void Save(XmlTextWriter writer)
        {
            writer.WriteElementString("CurBoutID", ID.ToString());
            writer.WriteElementString("CurBoutSequenceNum", SequenceNum.ToString());

            writer.WriteElementString("CurBoutPoolID", PoolID.ToString());
            writer.WriteElementString("CurBoutPoolNum", PoolNum.ToString());
            writer.WriteElementString("CurBoutDETableSize", DETableSize.ToString());

            // Boolean.ToString gives "True" or "False", which Boolean.Parse in Load reads back.
            writer.WriteElementString("CurBoutPoolTeamMatch", PoolTeamMatch.ToString());
            writer.WriteElementString("CurBoutPoolTeamNameLeft", PoolTeamNameLeft);
            writer.WriteElementString("CurBoutPoolTeamNameRight", PoolTeamNameRight);
            writer.WriteElementString("CurBoutTeamEncounterNum", TeamEncounterNum.ToString());

            writer.WriteElementString("CurBoutTeamMatchID", TeamMatchID.ToString());
            writer.WriteElementString("CurBoutTeamIDLeft", TeamIDLeft.ToString());
            writer.WriteElementString("CurBoutTeamIDRight", TeamIDRight.ToString());
            writer.WriteElementString("CurBoutFencerIDLeft", FencerIDLeft.ToString());
            writer.WriteElementString("CurBoutFencerIDRight", FencerIDRight.ToString());
            writer.WriteElementString("CurBoutFencerFIEIDLeft", FencerFIEIDLeft.ToString());
            writer.WriteElementString("CurBoutFencerFIEIDRight", FencerFIEIDRight.ToString());
            writer.WriteElementString("CurBoutNameLeft", NameLeft);
            writer.WriteElementString("CurBoutNameRight", NameRight);
            writer.WriteElementString("CurBoutCountryLeft", CountryLeft);
            writer.WriteElementString("CurBoutCountryRight", CountryRight);
        }

        /// <summary>
        /// Matches the element names written by Save; any other name falls through the switch and
        /// changes nothing, so the caller can pass every element it reads.
        /// </summary>
        public void Load(string name, string val)
        {
            switch (name)
            {
                // The Parse calls throw on empty or non-numeric text, e.g. an empty CurBoutID
                // element, so a malformed file stops loading at that element with the earlier
                // values already set.
                case "CurBoutID": ID = Int64.Parse(val); break;
                case "CurBoutSequenceNum": SequenceNum = Int32.Parse(val); break;
                case "CurBoutPoolID": PoolID = Int64.Parse(val); break;
                case "CurBoutPoolNum": PoolNum = Int32.Parse(val); break;
                case "CurBoutDETableSize": DETableSize = Int32.Parse(val); break;
                case "CurBoutPoolTeamMatch": PoolTeamMatch = Boolean.Parse(val); break;
                case "CurBoutPoolTeamNameLeft": PoolTeamNameLeft = val; break;
                case "CurBoutPoolTeamNameRight": PoolTeamNameRight = val; break;
                case "CurBoutTeamEncounterNum": TeamEncounterNum = Int32.Parse(val); break;
                case "CurBoutTeamMatchID": TeamMatchID = Int64.Parse(val); break;
                case "CurBoutTeamIDLeft": TeamIDLeft = Int64.Parse(val); break;
                case "CurBoutTeamIDRight": TeamIDRight = Int64.Parse(val); break;
                case "CurBoutFencerIDLeft": FencerIDLeft = Int64.Parse(val); break;
                case "CurBoutFencerIDRight": FencerIDRight = Int64.Parse(val); break;
                case "CurBoutFencerFIEIDLeft": FencerFIEIDLeft = Int64.Parse(val); break;
                case "CurBoutFencerFIEIDRight": FencerFIEIDRight = Int64.Parse(val); break;
                // Text fields take the value as given, so an empty element yields an empty string.
                case "CurBoutNameLeft": NameLeft = val; break;
                case "CurBoutNameRight": NameRight = val; break;
                case "CurBoutCountryLeft": CountryLeft = val; break;
                case "CurBoutCountryRight": CountryRight = val; break;
            }
        }

        #endregion
    }
}
