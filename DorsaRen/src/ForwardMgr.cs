/*
 * Keeps a process-wide list of forwarders, each pairing a strip filter, an IP endpoint and a note
 * with its own CyranoForwarder, and passes each outgoing Cyrano message to the forwarders whose
 * strip matches. Initialize builds the list from the ForwardList string, SerializeForwarders
 * writes it back to that string, and the list can also be saved to or replaced from an XML file.
 * Every path that lists a forwarder opens it first, so each listed forwarder is one whose Open
 * call succeeded. Delete closes a forwarder before removing it. All state lives in static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using ValneTix.Cyrano;
using ValneTix.Common;
using log4net;

namespace DorsaRen
{
    public static class ForwardMgr
    {
        /// <summary>
        /// Parses ForwardList as entries split on ';' with fields split on '|', in the form
        /// strip|address|port|note with the note optional, and opens and lists one forwarder per
        /// valid entry. For example "A1|&lt;address&gt;|50100" gives strip A1, port 50100 and an
        /// empty note. Calling it again adds duplicate entries, because s_forwarders is not cleared
        /// first.
        /// </summary>
        public static void Initialize()
        {
            foreach ( string forwarder in ForwardList.Split( ';' ) )
            {
                string[] items = forwarder.Split( '|' );
                // An entry with fewer than three fields clears ForwardList, and so does one whose
                // address or port fails to parse or whose Open throws. The loop still runs over
                // the array split at the start, so later entries are still opened and listed. An
                // empty ForwardList splits into one empty entry, which leaves it empty.
                if ( items.Length >= 3 )
                {
                    try
                    {
                        // A fourth field, when present, becomes the note; fields after the fourth
                        // are ignored.
                        string note = items.Length >= 4 ? items[3] : "";
                        ForwardData data = new ForwardData( items[0], items[1], items[2], note );
                        data.Forwarder.Open( data.Address, data.Port );
                        s_forwarders.Add( data );
                    }
                    catch ( Exception ex )
                    {
                        s_log.Warn( "Unable to create forwarder from string \"" + forwarder + "\": " + ex.Message );
                        ForwardList = "";
                    }
                }
                else ForwardList = "";
            }
        }

        /// <summary>
        /// Closes every forwarder and ignores any exception from Close, so one failure does not
        /// stop the rest; then empties the list. ForwardList itself is left unchanged.
        /// </summary>
        public static void CloseAll()
        {
            foreach ( ForwardData data in s_forwarders )
            {
                try
                {
                    data.Forwarder.Close();
                }
                catch { }
            }
            s_forwarders.Clear();
        }

        /// <summary>
        /// Rebuilds ForwardList from the current list in the same strip|address|port|note form that
        /// Initialize reads, with ';' between entries. An empty list gives an empty string. A note
        /// cannot break the split, because ForwardData.Update replaces ';' and '|' in notes with
        /// spaces.
        /// </summary>
        public static void SerializeForwarders()
        {
            StringBuilder sb = new StringBuilder();
            foreach ( ForwardData data in s_forwarders )
            {
                if ( sb.Length > 0 ) sb.Append( ";" );
                sb.AppendFormat( "{0}|{1}|{2}|{3}", data.Strip, data.Address, data.Port, data.Note );
            }
            ForwardList = sb.ToString();
        }

        /// <summary>
        /// Writes each forwarder as a Forwarder element under a ForwardList root, in the namespace
        /// that LoadForwardersFromXml queries, using the system default encoding and indented
        /// layout. It returns null on success, or a message with the file name and the exception
        /// text on failure. Once the writer has been created, it is flushed and closed whether or
        /// not the write succeeded.
        /// </summary>
        public static string SerializeForwardersToXml( string fname )
        {
            XmlTextWriter writer = null;
            try
            {
                writer = new XmlTextWriter( fname, Encoding.Default );
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement( "ForwardList", "https://www.scoring.example" );
                foreach ( ForwardData data in s_forwarders )
                {
                    writer.WriteStartElement( "Forwarder" );
                    writer.WriteElementString( "Strip", data.Strip );
                    writer.WriteElementString( "Address", data.Address.ToString() );
                    writer.WriteElementString( "Port", data.Port.ToString() );
                    // A null note is written as an empty element, so the Note element that loading
                    // requires is always present.
                    writer.WriteElementString( "Note", data.Note ?? "" );
                    writer.WriteEndElement();

                }
                writer.WriteEndElement();
            }
            catch ( Exception ex )
            {
                return String.Format( "Error saving forwarding file '{0}':\n{1}", fname, ex.Message );
            }
            finally
            {
                if ( writer != null )
                {
                    writer.Flush();
                    writer.Close();
                }
            }
            return null;
        }

        /// <summary>
        /// Reads every Forwarder element into a new list before touching the live one. A missing
        /// element, or a bad address or port, returns an error message and leaves the current
        /// forwarders as they were. Strip, Address, Port and Note are all required. Only when at
        /// least one forwarder was read are all current forwarders closed and replaced. A file with
        /// no Forwarder elements returns null and changes nothing.
        /// </summary>
        public static string LoadForwardersFromXml( string fname )
        {
            List<ForwardData> newList = new List<ForwardData>();
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load( fname );
                XmlNamespaceManager nsmgr = new XmlNamespaceManager( doc.NameTable );
                nsmgr.AddNamespace( "ft", "https://www.scoring.example" );

                // The ft prefix is bound to the namespace that the save method writes, so a root
                // element in any other namespace is not found and the load fails.
                XmlNode root = doc.SelectSingleNode( "/ft:ForwardList", nsmgr );
                if ( root == null ) throw new Exception( "ForwardList root element not found" );

                XmlNodeList forwarders = root.SelectNodes( "ft:Forwarder", nsmgr );
                if ( forwarders != null )
                {
                    foreach ( XmlNode node in forwarders )
                    {
                        XmlNode stripNode = node.SelectSingleNode( "ft:Strip", nsmgr );
                        if ( stripNode == null ) throw new Exception( "Forwarder missing Strip element" );
                        string strip = stripNode.InnerText;
                        
                        XmlNode addrNode = node.SelectSingleNode( "ft:Address", nsmgr );
                        if ( addrNode == null ) throw new Exception( "Forwarder missing Address element" );
                        string addr = addrNode.InnerText;
                        
                        XmlNode portNode = node.SelectSingleNode( "ft:Port", nsmgr );
                        if ( portNode == null ) throw new Exception( "Forwarder missing Port element" );
                        string port = portNode.InnerText;
                        
                        XmlNode noteNode = node.SelectSingleNode( "ft:Note", nsmgr );
                        if ( noteNode == null ) throw new Exception( "Forwarder missing Note element" );
                        string note = noteNode.InnerText;

                        // The ForwardData constructor parses the address and port, so a malformed
                        // value throws here and is reported through the catch below.
                        newList.Add( new ForwardData( strip, addr, port, note ) );
                    }
                }
            }
            catch ( Exception ex )
            {
                return String.Format( "Error loading forwarding file '{0}':\n{1}", fname, ex.Message );
            }
            if ( newList.Any() )
            {
                // The current forwarders are gathered into a separate list and removed afterwards,
                // because removing from s_forwarders inside a foreach over it would throw.
                List<ForwardData> toDelete = new List<ForwardData>();
                // A Close that throws is logged; that forwarder is removed like the others.
                foreach ( ForwardData data in s_forwarders)
                {
                    toDelete.Add( data );
                    try
                    {
                        data.Forwarder.Close();
                    }
                    catch ( Exception ex )
                    {
                        s_log.Error( "Error deleting forwarder", ex );
                    }
                }

                foreach ( ForwardData data in toDelete )
                {
                    s_forwarders.Remove( data );
                }
                // Add opens each new forwarder. One that fails to open is logged by Add and left
                // out, and the method still returns null.
                foreach ( ForwardData data in newList )
                {
                    Add( data );
                }
            }
            return null;


        }
        #region Public interface

        /// <summary>
        /// Callers get the live list itself, not a copy.
        /// </summary>
        public static IEnumerable<ForwardData> Forwarders => s_forwarders;

        /// <summary>
        /// Opens the forwarder on its address and port, and lists it only if Open succeeds. On
        /// failure it logs the strip, address and port and returns false. Nothing here prevents the
        /// same data or a duplicate endpoint from being added twice.
        /// </summary>
        public static bool Add( ForwardData data )
        {
            try
            {
                data.Forwarder.Open( data.Address, data.Port );
                s_forwarders.Add( data );
            }
            catch ( Exception ex )
            {
                s_log.Error( String.Format( "Error initializing forwarder strip={0} ip={1} port={2}", data.Strip, data.Address, data.Port ), ex );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Closes the forwarder and then removes it. If Close throws, the entry stays in the list
        /// and false is returned. Passing data that is not in the list still closes it and returns
        /// true.
        /// </summary>
        public static bool Delete( ForwardData data )
        {
            try
            {
                data.Forwarder.Close();
                s_forwarders.Remove( data );
            }
            catch ( Exception ex )
            {
                s_log.Error( String.Format( "Error deleting forwarder strip={0} ip={1} port={2}", data.Strip, data.Address, data.Port ), ex );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends the message to each forwarder whose strip is "*" or equals the message's strip
        /// number ignoring case, so a forwarder with strip a1 receives messages for A1. Several
        /// forwarders can receive the same message.
        /// </summary>
        public static void Send( CyranoMessage cmsg )
        {
            string stripText = cmsg.StripNum;
            foreach ( ForwardData data in s_forwarders )
            {
                if ( data.Strip == "*" || String.Compare( data.Strip, stripText, StringComparison.InvariantCultureIgnoreCase ) == 0 )
                {
                    data.Forwarder.Send( cmsg );
                }
            }
        }

        #endregion
        [FTPreference( "Broadcast", "ForwardList" )]
        private static string ForwardList = "";
        private static List<ForwardData> s_forwarders = new List<ForwardData>();
        private static ILog s_log = LogManager.GetLogger( typeof( BroadcastConfigForm ) );
    }

    /// <summary>
    /// Holds one forwarder's settings together with the CyranoForwarder it owns. The constructor
    /// creates that forwarder once, and it is kept for the object's lifetime.
    /// </summary>
    public class ForwardData
    {
        public ForwardData( string strip, string ip, string port, string note )
        {
            Forwarder = new CyranoForwarder();
            Update( strip, ip, port, note );
        }

        /// <summary>
        /// Parses and stores new settings. The strip is trimmed, the address must be a literal IP
        /// address and the port a decimal integer, or else IPAddress.Parse or Int32.Parse throws.
        /// If parsing fails, Strip has already been changed. Update never calls Open or Close on
        /// Forwarder.
        /// </summary>
        public void Update( string strip, string ip, string port, string note )
        {
            Strip = strip.Trim();
            Address = IPAddress.Parse( ip );
            Port = Int32.Parse( port );
            // ';' and '|' are the separators of the ForwardList string, so they become spaces to
            // keep a stored note from splitting its entry.
            Note = note.Replace( ";", " " ).Replace( "|", " " );
        }

        #region Public interface

        public string Strip { get; private set; }
        public IPAddress Address { get; private set; }
        public Int32 Port { get; private set; }
        public string Note { get; private set; }
        public CyranoForwarder Forwarder { get; }

        #endregion
    }
}
