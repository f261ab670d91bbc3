using System;
using System.Collections.Generic;
using System.Text;
using log4net;

namespace ValneTix.Cyrano
{
    /// <summary>
    /// CyranoMessage class stores a packet of Cyrano Scoreboard data that is
    /// sent over the network to update all scoreboards in a room
    /// </summary>
    public class CyranoMessage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ver">Cyrano version</param>
        /// <param name="cmd">Command</param>
        /// <param name="stripID">Strip ID, identifies which scoreboard the packet is destined for</param>
        /// <param name="weapon">Weapon, "F", "E", or "S"</param>
        /// <param name="evID">Event ID</param>
        public CyranoMessage( CyranoVersion ver, CyranoCommand cmd, string stripID, string weapon, long evID )
        {
            Version = ver;
            Command = cmd;
            StripNum = stripID;
            EventID = evID;

            // set optional fields to null/unknown
            RoundNum = 0;
            PoolTableNum = "";
            SequenceNum = 0;
            EncounterNum = 1;
            StartTime = null;
            Stopwatch = null;
            IsTeam = null;
            Weapon = weapon;
            Priority = CyranoPriority.None;
            State = null;
            RefereeID = 0;
            RefereeName = null;
            RefereeCountry = null;

            // empty fencers
            LeftFencer = new CyranoFencer();
            RightFencer = new CyranoFencer();

            // length of fencer names
            NameMaxLen = 20;

            // whether to send fencer FIE IDs or use the Cyrano IDs used when downloaded
            UseFencerFIEIDs = false;
        }

        /// <summary>
        /// Construccts from another instance
        /// </summary>
        /// <param name="origMsg">Object to copy new instance from</param>
        public CyranoMessage( CyranoMessage origMsg )
        {
            Version = origMsg.Version;
            Command = origMsg.Command;
            StripNum = origMsg.StripNum;
            EventID = origMsg.EventID;
            RoundNum = origMsg.RoundNum;
            PoolTableNum = origMsg.PoolTableNum;
            SequenceNum = origMsg.SequenceNum;
            EncounterNum = origMsg.EncounterNum;
            StartTime = ( origMsg.StartTime != null ) ? ( new CyranoTime( origMsg.StartTime ) ) : ( null );
            Stopwatch = ( origMsg.Stopwatch != null ) ? ( new CyranoTime( origMsg.Stopwatch ) ) : ( null );
            IsTeam = origMsg.IsTeam;
            Weapon = origMsg.Weapon;
            Priority = origMsg.Priority;
            State = origMsg.State;
            RefereeID = origMsg.RefereeID;
            RefereeName = origMsg.RefereeName;
            RefereeCountry = origMsg.RefereeCountry;
            LeftFencer = ( origMsg.LeftFencer != null ) ? ( new CyranoFencer( origMsg.LeftFencer ) ) : ( null );
            RightFencer = ( origMsg.RightFencer != null ) ? ( new CyranoFencer( origMsg.RightFencer ) ) : ( null );
            NameMaxLen = origMsg.NameMaxLen;
            UseFencerFIEIDs = origMsg.UseFencerFIEIDs;
        }

        /// <summary>
        /// The version of the message
        /// </summary>
        public CyranoVersion Version { get; set; }

        /// <summary>
        /// The body of the message
        /// </summary>
        public CyranoCommand Command { get; private set; }

        /// <summary>
        /// Which scoreboard the message is destined for
        /// </summary>
        public string StripNum { get; private set; }

        /// <summary>
        /// Event ID factored into base 36 as text string
        /// </summary>
        public long EventID { get; set; }

        /// <summary>
        /// Stage of competition: 0 =pool round, 1-16 = direct elim. round, 100 = final
        /// </summary>
        public int RoundNum { get; set; }

        /// <summary>
        /// Score sheet number
        /// </summary>
        public string PoolTableNum { get; set; }

        /// <summary>
        /// Bout number within round
        /// </summary>
        public int SequenceNum { get; set; }

        /// <summary>
        /// Stage of competition: group/table/bout
        /// </summary>
        public int EncounterNum { get; set; }

        /// <summary>
        /// Planned start time of bout
        /// </summary>
        public CyranoTime StartTime { get; set; }

        /// <summary>
        /// Run time of scoreboard clock
        /// </summary>
        public CyranoTime Stopwatch { get; set; }

        /// <summary>
        /// Indicator that the bout is a team competition
        /// </summary>
        public bool? IsTeam { get; set; }

        /// <summary>
        /// Which weapon is being used for the competition.
        /// </summary>
        public string Weapon { get; set; }

        /// <summary>
        /// Which fencer has priority in the event of a double action
        /// </summary>
        public CyranoPriority? Priority { get; set; }

        /// <summary>
        /// Current state of the Scoring Machine
        /// </summary>
        public CyranoMachineState? State { get; set; }

        /// <summary>
        /// Cyrano ID of referee
        /// </summary>
        public long RefereeID { get; set; }

        /// <summary>
        /// Name of referee
        /// </summary>
        public string RefereeName { get; set; }

        /// <summary>
        /// Country code of referee
        /// </summary>
        public string RefereeCountry { get; set; }

        /// <summary>
        /// Left fencer
        /// </summary>
        public CyranoFencer LeftFencer { get; private set; }

        /// <summary>
        /// Right fencer
        /// </summary>
        public CyranoFencer RightFencer { get; private set; }

        /// <summary>
        /// length of fencer names
        /// </summary>
        public int NameMaxLen { get; set; }

        /// <summary>
        /// whether to send fencer FIE IDs or use the Cyrano IDs used when downloaded
        /// </summary>
        public bool UseFencerFIEIDs { get; set; }

        /// <summary>
        /// override ToString
        /// </summary>
        /// <returns>Cyrano Message encoded as a string</returns>
        public override string ToString()
        {
            // All three sections are built up front even when only the required section is used,
            // so each helper must tolerate an ACK or NAK message with empty optional fields.
            string required = GetRequiredSection();
            string general = GetGeneralSection();
            string fencers = GetFencerSections();

            /*
             * From the Cyrano specification:
             * ACK and NAK messages are very short:the only items present in the first section are the protocol identifier and 
             * command (ACK or NAK).The rest of these messages are always without any characters at all, not even an empty field 
             * field separator (|). The display server should always reply to any HELLO, DISPLAY, NEXT, PREV, and INFO message 
             * with an ACK or NAK message immediately after receiving the message
            */
            bool isShortMsg = ( Command == CyranoCommand.Hello || Command == CyranoCommand.Acknowledge || Command == CyranoCommand.NotAcknowledge );

            // compose the string
            StringBuilder builder = new StringBuilder( );
            // The required section already ends with '|', so appending the general section
            // directly gives one delimiter between fields, as in "|EFP1|DISP|1|A|" followed by
            // "2||...".
            builder.Append( required );
            // An empty general section is still appended for non-ACK messages, so a DISP with no
            // general fields yields "|EFP1|DISP|1|A|%|" with nothing between the required fields
            // and the section mark.
            if( !isShortMsg )
            {
                builder.Append( general );
            }

            // next two delims around the general section
            builder.Append( "%|" );

            // When both fencers are empty the fencer sections are left out entirely, so the
            // message has two '%' separated parts instead of four; ParseSingle accepts both
            // lengths.
            if( !isShortMsg && !string.IsNullOrEmpty( fencers ) )
            {
                builder.Append( fencers );
            }

            // done
            return builder.ToString( );
        }

        /// <summary>
        /// Clear both fencers
        /// </summary>
        public void ClearFencers()
        {
            LeftFencer = new CyranoFencer();
            RightFencer = new CyranoFencer();
        }

        /// <summary>
        /// Is this in the cleared state
        /// </summary>
        public bool IsClearedMachine
        {
            get
            {
                // Matches the state set by the constructor plus a 3:00 clock and state W; a
                // message without a clock is not cleared.
                return ( State.HasValue && State.Value == CyranoMachineState.WaitingForNewBout &&
                         RoundNum == 0 && PoolTableNum == "" && SequenceNum == 0 && EncounterNum == 1 &&
                         Stopwatch != null && Stopwatch.Minute == 3 && Stopwatch.Second == 0 &&
                         IsTeam == null && 
                         RightFencer.ID == 0 && RightFencer.Name == "" && RightFencer.Country == "" && 
                         RightFencer.Score == 0 && RightFencer.ScoreState == CyranoScoreState.Undefined &&
                         LeftFencer.ID == 0 && LeftFencer.Name == "" && LeftFencer.Country == "" && 
                         LeftFencer.Score == 0 && LeftFencer.ScoreState == CyranoScoreState.Undefined );
            }
        }

        /// <summary>
        /// Swap left and right fencers
        /// </summary>
        public void SwapFencers()
        {
            CyranoFencer tempFencer = LeftFencer;
            LeftFencer = RightFencer;
            RightFencer = tempFencer;

            // A null or None priority is left alone; any other value is flipped so priority stays
            // with the same fencer after the sides change.
            if( Priority.HasValue && Priority != CyranoPriority.None )
            {
                Priority = ( Priority == CyranoPriority.Left ) ? ( CyranoPriority.Right ) : ( CyranoPriority.Left );
            }
        }

        #region Tostring helpers

        /// <summary>
        /// Since this class can be ToString'd just to ack an incoming message, we sometimes need to omit the required data; the first section 
        /// </summary>
        /// <returns></returns>
        private string GetRequiredSection()
        {
            // compose the string
            StringBuilder builder = new StringBuilder( );

            // write the protocol ID
            if( Version == CyranoVersion.Cyrano11 )
            {
                // The protocol ID written here decides whether the version 1.1 p-card field is
                // added in each fencer section, so Version and this marker must agree.
                builder.Append( "|EFP1.1|" );
            }
            else
            {
                builder.Append( "|EFP1|" );
            }

            // write the command
            switch( Command )
            {
                case CyranoCommand.Hello:
                    builder.Append( "HELLO" );
                    break;
                case CyranoCommand.Display:
                    builder.Append( "DISP" );
                    break;
                case CyranoCommand.Acknowledge:
                    builder.Append( "ACK" );
                    break;
                case CyranoCommand.NotAcknowledge:
                    builder.Append( "NAK" );
                    break;
                case CyranoCommand.Next:
                    builder.Append( "NEXT" );
                    break;
                case CyranoCommand.Previous:
                    builder.Append( "PREV" );
                    break;
                case CyranoCommand.Info:
                    builder.Append( "INFO" );
                    break;
            }
            // A command value with no case, including the default, writes an empty command field
            // but keeps the delimiter, so the field count stays fixed.
            builder.Append( "|" );

            // strip ID
            builder.Append( ClampString( StripNum, 8 ) );
            builder.Append( "|" );

            // event ID
            builder.Append( ClampString( Base36.NumberToBase36( EventID ), 8 ) );
            builder.Append( "|" );

            // all done
            return builder.ToString( );
        }

        /// <summary>
        /// Generate the general message, fields 5-16
        /// </summary>
        /// <returns></returns>
        private string GetGeneralSection()
        {
            // keep track of how many valid fields we have
            bool emptyString = true;

            // compose the string
            StringBuilder builder = new StringBuilder( );

            // round number
            if( RoundNum > 0 && RoundNum < 100 )
            {
                // Round 0 (pool) and 100 (final) fall outside this range and are sent as an empty
                // field, so they cannot be told apart from an unset round on the wire.
                builder.Append( RoundNum.ToString() );
                emptyString = false;
            }
            builder.Append( "|" );

            // pool table number
            if( !string.IsNullOrEmpty( PoolTableNum ) )
            {
                builder.Append( PoolTableNum );
                emptyString = false;
            }
            builder.Append( "|" );

            // bout sequence number
            if( SequenceNum > 0 && SequenceNum < 1000 )
            {
                // Sequence numbers outside 1 to 999 are sent empty rather than clamped.
                builder.Append( SequenceNum.ToString() );
                emptyString = false;
            }
            builder.Append( "|" );

            // encounter number
            if( EncounterNum > 0 && EncounterNum < 100 )
            {
                // The constructor default of 1 is always sent unless changed, so a general section
                // built with defaults is never empty.
                builder.Append( EncounterNum.ToString() );
                emptyString = false;
            }
            builder.Append( "|" );

            // start time
            if( StartTime != null )
            {
                builder.Append( StartTime.ToString() );
                emptyString = false;
            }
            builder.Append( "|" );

            // stopwatch time remaining
            if( Stopwatch != null )
            {
                builder.Append( Stopwatch.ToString() );
                emptyString = false;
            }
            builder.Append( "|" );

            // individual or relay; T or I
            if( IsTeam != null )
            {
                // The bool? comparison is needed because IsTeam is nullable; true gives "T", false
                // gives "I".
                builder.Append( ( IsTeam == true ) ? ( "T" ) : ( "I" ) );
                emptyString = false;
            }
            builder.Append( "|" );

            // weapon type: foil, epee, or saber
            if( !string.IsNullOrEmpty( Weapon ) )
            {
                // Weapon is upper-cased on send, and the parser also upper-cases on read, so "e"
                // and "E" mean the same.
                builder.Append( Weapon.ToUpper( ) );
                emptyString = false;
            }
            builder.Append( "|" );

            // priority specification if bout in a double state
            if( Priority != null )
            {
                // Priority None is written as "N" and still counts as a filled field, so a default
                // message always carries a priority.
                switch( Priority )
                {
                    case CyranoPriority.None:
                        builder.Append( "N" );
                        break;
                    case CyranoPriority.Right:
                        builder.Append( "R" );
                        break;
                    case CyranoPriority.Left:
                        builder.Append( "L" );
                        break;
                }
                emptyString = false;
            }
            builder.Append( "|" );

            // Scoring Machine state
            if( State != null )
            {
                switch( State )
                {
                    case CyranoMachineState.Fencing:
                        builder.Append( "F" );
                        break;
                    case CyranoMachineState.Halted:
                        builder.Append( "H" );
                        break;
                    case CyranoMachineState.OnBreak:
                        builder.Append( "P" );
                        break;
                    case CyranoMachineState.EndingBout:
                        builder.Append( "E" );
                        break;
                    case CyranoMachineState.WaitingForNewBout:
                        builder.Append( "W" );
                        break;
                    case CyranoMachineState.MedicalBreak:
                        builder.Append( "J" );
                        break;
                }
                emptyString = false;
            }
            builder.Append( "|" );

            // referee Cyrano ID
            if( RefereeID != 0 )
            {
                // A referee ID of 0 means unset and is sent empty; other IDs go out in base 36,
                // cut to 8 characters.
                builder.Append( ClampString( Base36.NumberToBase36( RefereeID ), 8 ) );
                emptyString = false;
            }
            builder.Append( "|" );

            // referee name
            if( !string.IsNullOrEmpty( RefereeName ) )
            {
                // Referee name is cut to 20 characters and country to 3; longer values lose their
                // tail with no warning.
                builder.Append( ClampString( RefereeName, 20 ) );
                emptyString = false;
            }
            builder.Append( "|" );

            // referee country
            if( !string.IsNullOrEmpty( RefereeCountry ) )
            {
                builder.Append( ClampString( RefereeCountry, 3 ) );
                emptyString = false;
            }
            builder.Append( "|" );

            // if the send is inapplicable (e.g. they request the bout info all in one) just return and empty string
            if( emptyString )
            {
                // Returning "" drops all the delimiters too, so the caller sees either a full
                // 13-field section or nothing.
                return "";
            }

            // all done
            return builder.ToString( );
        }

        /// <summary>
        /// Generate the fencer section portion of the message, that's sections 2&3
        /// </summary>
        /// <returns></returns>
        private string GetFencerSections()
        {
            // Both sections are built first so the pair can be dropped only when both are empty;
            // if one is empty it is still sent as an empty string between the '%|' marks.
            string leftFencer = GetFencerSection( LeftFencer );
            string rightFencer = GetFencerSection( RightFencer );

            // Right is written before left; ParseSingle reads section 1 into RightFencer and
            // section 2 into LeftFencer, so both orders must change together.
            if (string.IsNullOrEmpty( leftFencer ) && string.IsNullOrEmpty( rightFencer ))
            {
                // if there are no fencers specified, just return an empty string
                return "";
            }

            // right first then left
            return rightFencer + "%|" + leftFencer + "%|";
        }

        /// <summary>
        /// Generate the fencer section portion of the message
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        private string GetFencerSection( CyranoFencer f )
        {
            bool emptyString = true;

            // compose the string
            StringBuilder builder = new StringBuilder( );

            // 1 Cyrano ID
            if( f.ID != 0 )
            {
                // With UseFencerFIEIDs the FIE ID is sent in decimal, otherwise the local ID in
                // base 36; either is cut to 8 characters.
                string idStr = ( UseFencerFIEIDs ) ? ( f.FIEID.ToString() ) : ( Base36.NumberToBase36( f.ID ) );
                builder.Append( ClampString( idStr, 8 ) );
                emptyString = false;
            }
            else if( !string.IsNullOrEmpty( f.IncomingID ))
            {
                // if the fencer is not in the local database, but has an incoming ID, send that
                builder.Append( ClampString( f.IncomingID, 8 ) );
                emptyString = false;
            }
            builder.Append( "|" );

            // 2 Name
            if( !string.IsNullOrEmpty( f.Name ) )
            {
                // Names are cut to NameMaxLen, which defaults to 20.
                builder.Append( ClampString( f.Name, NameMaxLen ) );
                emptyString = false;
            }
            builder.Append( "|" );

            // 3 Contry
            if( !string.IsNullOrEmpty( f.Country ) )
            {
                builder.Append( ClampString( f.Country, 3 ) );
                emptyString = false;
            }
            builder.Append( "|" );

            // 4 Score
            if( f.Score != null && f.Score >= 0 && f.Score < 100 )
            {
                builder.Append( f.Score.Value.ToString() );
                emptyString = false;
            }
            builder.Append( "|" );

            // 5 Score State
            if( f.ScoreState != null )
            {
                switch( f.ScoreState )
                {
                    case CyranoScoreState.Undefined:
                        builder.Append( "U" );
                        break;
                    case CyranoScoreState.Victory:
                        builder.Append( "V" );
                        break;
                    case CyranoScoreState.Defeat:
                        builder.Append( "D" );
                        break;
                    case CyranoScoreState.Withdrawal:
                        builder.Append( "A" );
                        break;
                    case CyranoScoreState.Exclusion:
                        builder.Append( "E" );
                        break;
                }
                emptyString = false;
            }
            builder.Append( "|" );

            // 6 num yellow cards
            if( f.NumYellowCards != null && f.NumYellowCards >= 0 && f.NumYellowCards < 2 )
            {
                builder.Append( f.NumYellowCards.Value.ToString() );
                emptyString = false;
            }
            builder.Append( "|" );

            // 7 num red cards
            if( f.NumRedCards != null && f.NumRedCards >= 0 && f.NumRedCards <= 15 )
            {
                builder.Append( f.NumRedCards.Value.ToString() );
                emptyString = false;
            }
            builder.Append( "|" );

            // 8 score light
            if( f.ScoreLightOn != null)
            {
                builder.Append( f.ScoreLightOn.Value ? "1" : "0" );
                emptyString = false;
            }
            builder.Append( "|" );

            // 9 white light
            if( f.WhiteLightOn != null )
            {
                builder.Append( f.WhiteLightOn.Value ? "1" : "0" );
                emptyString = false;
            }
            builder.Append( "|" );

            // 10 num medicals
            if( f.NumMedicals != null && f.NumMedicals >= 0 && f.NumMedicals <= 9 )
            {
                builder.Append( f.NumMedicals.Value.ToString() );
                emptyString = false;
            }
            builder.Append( "|" );

            // 11 reserve intro for this fencer
            if( !string.IsNullOrEmpty( f.IntroReserve ) )
            {
                builder.Append( f.IntroReserve );
                emptyString = false;
            }
            builder.Append( "|" );

            // 12 p-cards, not in version 1.0
            if( Version != CyranoVersion.Cyrano10 )
            {
                if( f.NumPCards != null )
                {
                    // No range check here, so a negative or multi-digit p-card count goes out as
                    // is.
                    builder.Append( f.NumPCards.Value.ToString() );
                    emptyString = false;
                }
                builder.Append( "|" );
            }

            // if the send is inapplicable (e.g. they request the bout info all in one) just return and empty string
            if( emptyString )
            {
                return "";
            }

            // all done
            return builder.ToString( );
        }

        #endregion

        #region Parsing code

        /// <summary>
        /// Parse an incoming message, a string that was sent over the network
        /// </summary>
        /// <param name="str">Message string</param>
        /// <param name="fromIP">IP address string of where the message came from</param>
        /// <returns>Array of one or more CyranoMessages that were encoded in the incoming string</returns>
        public static CyranoMessage[] Parse( string str, string fromIP )
        {
            // The version is taken once for the whole packet: if any part holds the 1.1 marker,
            // every part is re-tagged and parsed as 1.1.
            CyranoVersion ver =  ( str.Contains( "|EFP1.1|" ) ) ? ( CyranoVersion.Cyrano11 ) : ( CyranoVersion.Cyrano10 );

            // Protocol 1.0 messages can be combined and then broadcast as one big message, and protocol 1.1 messages are not expected
            // to be concatenated together. So split everything up and advance accordingly
            string[] splitEFPMsg = str.Split( new string[] { "|EFP1|", "|EFP1.1|" }, StringSplitOptions.None );

            // go through all the messages
            List<CyranoMessage> msgList = new List<CyranoMessage>();
            foreach( string subStr in splitEFPMsg )
            {
                if( string.IsNullOrEmpty( subStr ) )
                {
                    // the first element in the list will be an empty string if there were no initial protocol markers in the message
                    continue;
                }

                // re-attach the protocol ID for the parser
                CyranoMessage parsedMsg = ParseSingle( ( ( ver == CyranoVersion.Cyrano11 ) ? ( "|EFP1.1|" ) : ( "|EFP1|" ) ) + subStr, fromIP );

                // Malformed parts are logged and skipped, so the array can be shorter than the
                // number of parts, or empty.
                if( parsedMsg != null )
                {
                    msgList.Add( parsedMsg );
                }
            }

            return msgList.ToArray();
        }

        /// <summary>
        /// Parse an incoming message.
        /// </summary>
        /// <param name="str">Single Cyrano message to parse</param>
        /// <param name="fromIP">IP string where the message came from</param>
        /// <returns>Parsed CyranoMessage object with all data from the incoming message</returns>
        private static CyranoMessage ParseSingle( string str, string fromIP )
        {
            // break it into sections
            string[] splitMsg = str.Split( '%' );

            // verify the number of sections
            if( splitMsg.Length != 2 && splitMsg.Length != 4 )
            {
                s_log.Error( string.Format( "Invalid number of sections ({0}) in message '{1}' from {2}", splitMsg.Length, str, fromIP ) );
                return null;
            }

            try
            {
                // decode the general section first, since it contains key identification data (e.g. which strip the message is for,
                // the event that's loaded to the strip, etc.)
                CyranoMessage parsedMsg = ParseGeneralSection( splitMsg[ 0 ], fromIP );

                // Fencers are parsed into the objects the constructor created, so their fields
                // keep their defaults where the packet leaves them empty.
                if( parsedMsg != null && splitMsg.Length > 2 )
                {
                    // now that we know the general data of the bout, parse the fencers
                    ParseFencerSection( parsedMsg.Version, splitMsg[ 1 ], parsedMsg.RightFencer, fromIP );
                    ParseFencerSection( parsedMsg.Version, splitMsg[ 2 ], parsedMsg.LeftFencer, fromIP );
                }

                // all done
                return parsedMsg;
            }
            catch( Exception ex )
            {
                s_log.Error( "Error parsing data: \"" + str + "\" from " + fromIP + ": " + ex.Message );
                // Exceptions are logged with the raw text and then rethrown, so one bad part
                // aborts the whole Parse call.
                throw;
            }

        }

        /// <summary>
        /// Parse the general bout info section, this must be the first section in the Cyrano Message
        /// </summary>
        /// <param name="str">string read from the incoming message</param>
        /// <param name="fromIP">IP address string of the sender; used for logging</param>
        /// <returns>New Cyrano message populated with the general fields</returns>
        private static CyranoMessage ParseGeneralSection( string str, string fromIP )
        {
            string origString = str;

            // verify the section starts and ends with the proper protocol markers
            if( !str.StartsWith( "|", StringComparison.Ordinal ) )
            {
                s_log.Error( "General section from " + fromIP + " doesn't start with '|':  '" + origString + "'" );
                return null;
            }

            if( !str.EndsWith( "|", StringComparison.Ordinal ) )
            {
                s_log.Error( "General section from " + fromIP + " doesn't end with '|':  '" + origString + "'" );
                return null;
            }

            // cut off the starting and ending '|' markers
            str = str.Substring( 1, str.Length - 2 );

            // split the message by the field delim
            string[] splitStr = str.Split( '|' );

            // field value; optional fields are left unset if unspecified
            string field;

            // must have the first 4 fields: protocol ID, command, strip ID, event ID
            if( splitStr.Length < 4 )
            {
                s_log.Error( "Message from " + fromIP + " doesn't contain required four fields: '" + origString + "'" );
                return null;
            }

            // first field, protocol ID
            string pid = GetField( splitStr, 1 );
            if( pid != "EFP1" && pid != "EFP1.1" )
            {
                s_log.Error( "Message from " + fromIP + " protocol not EFP1 nor EFP1.1: '" + origString + "'" );
                return null;
            }

            // second field, command
            CyranoCommand cmd;
            switch( GetField( splitStr, 2 ) )
            {
                case "HELLO":
                    cmd = CyranoCommand.Hello;
                    break;
                case "DISP":
                    cmd = CyranoCommand.Display;
                    break;
                case "ACK":
                    cmd = CyranoCommand.Acknowledge;
                    break;
                case "NAK":
                    cmd = CyranoCommand.NotAcknowledge;
                    break;
                case "INFO":
                    cmd = CyranoCommand.Info;
                    break;
                case "NEXT":
                    cmd = CyranoCommand.Next;
                    break;
                case "PREV":
                    cmd = CyranoCommand.Previous;
                    break;
                default:
                    s_log.Error( "Message from " + fromIP + " contains an invalid command: '" + origString + "'" );
                    return null;
            }

            // third field, strip ID
            string stripID = GetField( splitStr, 3 );

            // fourth field, event ID
            // event ID is stored on the Cyrano machine in decimal, but broadcast over the network in text representation as the base-36 equivalent
            long eventID = 0;
            if( GetField( splitStr, 4, out field ) )
            {
                eventID = Base36.Base36ToNumber( field );
            }

            // Weapon is read ahead of its turn because the constructor needs it; it defaults to
            // "F" when the field is empty.
            string weapon = "F";
            if( GetField( splitStr, 12, out field ) )
            {
                weapon = field.ToUpper();
            }

            // create the message with the required fields
            CyranoMessage msg = new CyranoMessage( ( pid == "EFP1" ) ? ( CyranoVersion.Cyrano10 ) : ( CyranoVersion.Cyrano11 ), cmd, stripID, weapon, eventID );

            // round number, 0 for pool round, 1-16 for dem round of 16, 100 for finals
            if( GetField( splitStr, 5, out field ) )
            {
                // An unparsable round number falls back to 1.
                msg.RoundNum = TryParseInt( field, "RoundNum", 1, fromIP );
            }

            // pool table number; this is for display
            if( GetField( splitStr, 6, out field ) )
            {
                msg.PoolTableNum = field;
            }

            // bout number within the round
            if( GetField( splitStr, 7, out field ) )
            {
                msg.SequenceNum = TryParseInt( field, "SequenceNum", 1, fromIP );
            }

            // encounter number; this is for display
            if( GetField( splitStr, 8, out field ) )
            {
                msg.EncounterNum = TryParseInt( field, "EncounterNum", 1, fromIP );
            }

            // planned start time
            if( GetField( splitStr, 9, out field ) )
            {
                // A start time without ':' throws IndexOutOfRangeException at split[1], which
                // ParseSingle rethrows.
                string[] split = field.Split( ':' );
                int min = TryParseInt( split[ 0 ], "StartTimeMinutes", 0, fromIP );
                int sec = TryParseInt( split[ 1 ], "StartTimeSeconds", 0, fromIP );
                msg.StartTime = new CyranoTime( min, sec );
            }

            // run time of the upcoming period
            if( GetField( splitStr, 10, out field ) )
            {
                // Splitting on both ':' and '.' makes "2:59.45" yield 2, 59 and 45; hundredths are
                // used only for version 1.1 messages.
                string[] split = field.Split( new char[] { ':', '.' } );
                // An unparsable stopwatch minute falls back to 3, the default bout period.
                int min = TryParseInt( split[ 0 ], "StopwatchMinutes", 3, fromIP );
                int sec = TryParseInt( split[ 1 ], "StopwatchSeconds", 0, fromIP );
                int? hundredths = null;
                // A version 1.0 message keeps a null fraction even when one is present, so
                // ToString does not add ".hh".
                if( msg.Version != CyranoVersion.Cyrano10 && split.Length > 2 && !string.IsNullOrWhiteSpace( split[ 2 ] ))
                {
                    hundredths = TryParseInt( split[ 2 ], "StopwatchFraction", 0, fromIP );
                }

                msg.Stopwatch = new CyranoTime( min, sec, hundredths );
            }

            // team / individual bout type
            if( GetField( splitStr, 11, out field ) )
            {
                switch( field.ToUpper() )
                {
                    case "T":
                        msg.IsTeam = true;
                        break;
                    case "I":
                        msg.IsTeam = false;
                        break;
                    // Unknown codes are logged but leave the field null, so the message is still
                    // returned.
                    default:
                        s_log.Error( "Message from " + fromIP + " contains and invalid team/individual type code: '" + origString + "'" );
                        break;
                }
            }


            // priority setting; should be only none/right/left
            if( GetField( splitStr, 13, out field ) )
            {
                switch( field.ToUpper() )
                {
                    case "N":
                        msg.Priority = CyranoPriority.None;
                        break;
                    case "R":
                        msg.Priority = CyranoPriority.Right;
                        break;
                    case "L":
                        msg.Priority = CyranoPriority.Left;
                        break;
                    default:
                        s_log.Error( "Message from " + fromIP + " contains and invalid priority code: '" + origString + "'" );
                        break;
                }
            }

            // whether the machine is fencing
            if( GetField( splitStr, 14, out field ) )
            {
                switch( field.ToUpper() )
                {
                    // Each state accepts two letters, such as "F" or "R" for fencing; only the
                    // first letter of each pair is written back on send.
                    case "F":
                    case "R":
                        msg.State = CyranoMachineState.Fencing;
                        break;
                    case "H":
                    case "N":
                        msg.State = CyranoMachineState.Halted;
                        break;
                    case "P":
                    case "B":
                        msg.State = CyranoMachineState.OnBreak;
                        break;
                    case "E":
                        msg.State = CyranoMachineState.EndingBout;
                        break;
                    case "W":
                        msg.State = CyranoMachineState.WaitingForNewBout;
                        break;
                    case "J":
                        msg.State = CyranoMachineState.MedicalBreak;
                        break;
                    default:
                        s_log.Error( "Message from " + fromIP + " contains and invalid machine state code: '" + origString + "'" );
                        break;
                }
            }

            // Cyrano ID of referee
            if( GetField( splitStr, 15, out field ) )
            {
                msg.RefereeID = Base36.Base36ToNumber( field );
            }

            // name of referee
            if( GetField( splitStr, 16, out field ) )
            {
                msg.RefereeName = field;
            }

            // country code of referee
            if( GetField( splitStr, 17, out field ) )
            {
                msg.RefereeCountry = field;
            }

            return msg;
        }

        /// <summary>
        /// Parse a fencer section; note that the space required for fencer names is small; names that are too long will
        /// be truncated.
        /// </summary>
        /// <param name="str">String to parse</param>
        /// <param name="fen">CyranoFencer object that the data should be updated in</param>
        /// <param name="fromIP">IP address of sender, for error logging</param>
        private static void ParseFencerSection( CyranoVersion ver, string str, CyranoFencer fen, string fromIP )
        {
            string origString = str;

            // verify the section starts and ends with the proper protocol markers
            if( !str.StartsWith( "|", StringComparison.Ordinal ) )
            {
                s_log.Error( "Fencer section from " + fromIP + " doesn't start with '|':  '" + origString + "'" );
                return;
            }

            if( !str.EndsWith( "|", StringComparison.Ordinal ) )
            {
                s_log.Error( "Fencer section from " + fromIP + " doesn't end with '|':  '" + origString + "'" );
                return;
            }

            // cut off the starting and ending '|' markers
            str = str.Substring( 1, str.Length - 2 );

            // split the message by the field delim
            string[] splitStr = str.Split( '|' );

            // field value
            string field;

            // first field, Cyrano ID
            // if the timer sends the ID in base 36, that means the fencer has already been downloaded
            if( GetField( splitStr, 1, out field ) )
            {
                // The received ID is kept as raw text and not decoded, so GetFencerSection echoes
                // it only when ID is 0.
                fen.IncomingID = field;
            }

            // second field, name
            if( GetField( splitStr, 2, out field ) )
            {
                fen.Name = field;
            }

            // third field, country
            if( GetField( splitStr, 3, out field ) )
            {
                fen.Country = field;
            }

            // fourth field, score
            if( GetField( splitStr, 4, out field ) )
            {
                fen.Score = TryParseInt( field, "Score", 0, fromIP );
            }

            // fifth field, score state
            if( GetField( splitStr, 5, out field ) )
            {
                switch( field.ToUpper() )
                {
                    case "U":
                        fen.ScoreState = CyranoScoreState.Undefined;
                        break;
                    case "V":
                        fen.ScoreState = CyranoScoreState.Victory;
                        break;
                    case "D":
                        fen.ScoreState = CyranoScoreState.Defeat;
                        break;
                    case "A":
                        fen.ScoreState = CyranoScoreState.Withdrawal;
                        break;
                    case "E":
                        fen.ScoreState = CyranoScoreState.Exclusion;
                        break;
                    default:
                        s_log.Error( "Message from " + fromIP + " contains and invalid score state code: '" + origString + "'" );
                        break;
                }
            }

            // sixth field, num yellow cards
            if( GetField( splitStr, 6, out field ) )
            {
                fen.NumYellowCards = TryParseInt( field, "NumYellowCards", 0, fromIP );
            }

            // seventh field, num red cards
            if( GetField( splitStr, 7, out field ) )
            {
                fen.NumRedCards = TryParseInt( field, "NumRedCards", 0, fromIP );
            }

            // eigth field, score light
            if( GetField( splitStr, 8, out field ) )
            {
                // Any value other than "1", including "0" or garbage, reads as off.
                fen.ScoreLightOn = ( field == "1" );
            }

            // ninth field, white light
            if( GetField( splitStr, 9, out field ) )
            {
                fen.WhiteLightOn = ( field == "1" );
            }

            // tenth field, num medicals
            if( GetField( splitStr, 10, out field ) )
            {
                fen.NumMedicals = TryParseInt( field, "NumMedicals", 0, fromIP );
            }

            // eleventh field, intro reserve
            if( GetField( splitStr, 11, out field ) )
            {
                fen.IntroReserve = field;
            }

            if( ver != CyranoVersion.Cyrano10 )
            {
                // twelveth field, num p-cards, v1.1 only
                if( GetField( splitStr, 12, out field ) )
                {
                    // The fallback of -1 means an unparsable value such as "-" is stored as null,
                    // the same as not reported.
                    fen.NumPCards = TryParseInt( field, "NumPCards", -1, fromIP );

                    // -1 means "-" (not reported)
                    if( fen.NumPCards == -1 )
                    {
                        fen.NumPCards = null;
                    }
                }
                else
                {
                    // Clearing to null stops a count already in the fencer object from carrying
                    // over when the field is empty.
                    fen.NumPCards = null;
                }
            }
            else
            {
                // doesn't exist in 1.0, set to null
                fen.NumPCards = null;
            }
        }

        /// <summary>
        /// Try to parse an integer, using the default if it fails and logging the details. This consolidates the repetitive
        /// code out of the message parser method.
        /// </summary>
        /// <param name="str">string to be parsed</param>
        /// <param name="fieldName">Name of the field, for logging purposes</param>
        /// <param name="defaultVal">Value to be used if parsing fails</param>
        /// <param name="fromIP">IP of sender for error logging</param>
        /// <returns>int parsed from str, or defaultVal</returns>
        private static int TryParseInt( string str, string fieldName, int defaultVal, string fromIP )
        {
            int retVal;
            if( !int.TryParse( str, out retVal ) )
            {
                s_log.Warn( "Unable to parse " + fieldName + " field from " + fromIP + " as an integer: '" + str + "'" );
                retVal = defaultVal;
            }

            return retVal;
        }

        /// <summary>
        /// Set a maximum length for any string
        /// </summary>
        /// <param name="str">string to be clamped</param>
        /// <param name="len">maximum length</param>
        /// <returns>First len characters of str, or early return of str if it is already <= len</returns>
        private static string ClampString( string str, int len )
        {
            // A null string throws NullReferenceException; callers check for null or empty first,
            // except for StripNum.
            return ( str.Length <= len ) ? ( str ) : ( str.Substring( 0, len ) );
        }

        /// <summary>
        /// Standard parsing code to avoid "field out of range errors"; this is for fields 2-n
        /// </summary>
        /// <param name="fields">Array of string fields</param>
        /// <param name="fieldNum">Index of field in msg</param>
        /// <param name="retVal">The field to return, if the field exists and isn't empty</param>
        /// <returns>true if the field number exists in the array and isn't empty</returns>
        private static bool GetField( string[] fields, int fieldNum, out string retVal )
        {
            retVal = GetField( fields, fieldNum );
            // Empty and missing fields are treated the same, so an explicit empty field never
            // overwrites a default.
            return !string.IsNullOrEmpty( retVal );
        }

        private static string GetField( string[] fields, int fieldNum )
        {
            // fieldNum is 1-based: with 4 fields, numbers 1 to 4 are valid and 5 returns null; 0
            // throws.
            if( fields.Length < fieldNum )
            {
                return null;
            }

            return fields[ fieldNum - 1 ];   // C# arrays are 0 based                
        }


        #endregion

        #region Member variables

        /// <summary>
        /// For error logging
        /// </summary>
        private static ILog s_log = LogManager.GetLogger( typeof( CyranoMessage ) );

        #endregion
    }
}
