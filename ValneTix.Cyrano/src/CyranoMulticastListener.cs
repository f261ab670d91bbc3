using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Threading;
using log4net;

namespace ValneTix.Cyrano
{
    /// <summary>
    /// This is a class that monitors incoming Cyrano packets so that ValneTix Envisonment can
    /// see the state of all scoreboard connected to the network. The main way this can be used is to display
    /// a scoreboard on a TV in the office, or for testing.
    /// </summary>
    public class CyranoMulticastListener
    {
        /// <summary>
        /// The strip number to listen for
        /// </summary>
        public string StripNum { get; set; }

        /// <summary>
        /// Port to listen to
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Listen to all strips incl. those for a specific competition
        /// </summary>
        public bool AllStrips { get; set; }

        /// <summary>
        /// A callback when the class receives a new Cyrano message
        /// </summary>
        /// <param name="inMsg"></param>
        public delegate void CyranoDisplayEvent( CyranoMessage inMsg );

        /// <summary>
        /// Called whenever a new Cyrano message gets received and matches the specified strip number
        /// </summary>
        public event CyranoDisplayEvent OnDisplayChange;

        /// <summary>
        /// Connect to the UDP multicast IP address
        /// </summary>
        /// <param name="port">Port number to listen to</param>
        public void Connect( int port )
        {
            if( m_socket != null )
            {
                Disconnect();
            }

            // listen to all IP addresses at the provided port number
            Port = port;
            var endpoint = new IPEndPoint( IPAddress.Any, port);

            // open a UDP connection
            m_socket = new Socket( AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp );

            // allow multicast option
            m_socket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true );

            // bind it
            m_socket.Bind( endpoint );

            // set some more options
            m_socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption( CyranoMulticastBroadcaster.kBroadcastAddress, IPAddress.Any ) );

            // start the listener thread
            m_listenThread = new Thread( new ThreadStart( ListenerThread ) );
            m_listenThread.Start( );
        }

        /// <summary>
        /// Disconnect both the thread & UDP connection
        /// </summary>
        public void Disconnect()
        {
            if( m_listenThread != null )
            {
                m_listenThread.Abort();
                m_listenThread = null;
            }

            if( m_socket != null )
            {
                m_socket.Close( );
                m_socket = null;
            }
        }

        /// <summary>
        /// Thread that listens for and parses Cyrano messages
        /// </summary>
        private void ListenerThread()
        {
            while( true )
            {
#if !DEBUG
                try
#endif
                {
                    // blocking call until a packet is received
                    if( m_socket != null )
                    {
                        byte[ ] data = new byte[ 256 ];
                        if( m_socket.Receive( data ) > 0 )
                        {
                            // clip the message at the first null character
                            string msgStr = Encoding.ASCII.GetString( data );
                            int cutoffPos = msgStr.IndexOf( '\0' );
                            if( cutoffPos > 0 )
                            {
                                msgStr = msgStr.Substring( 0, cutoffPos );
                            }

                            // parse the incoming message; note that the message could combine a few small messages together
                            var cyranoDispMesgs = CyranoMessage.Parse( msgStr, "(unknown IP)" );

                            // assume that if you are listening to a specific strip if is the same competition, and you only want to send
                            // back the  strip of interest
                            foreach (var cyranoDispMesg in cyranoDispMesgs)
                            {
                                if( AllStrips || String.Compare(cyranoDispMesg.StripNum, StripNum, StringComparison.OrdinalIgnoreCase ) == 0 )
                                {
                                    // send it to the callback once converted to our local object model
                                    if( OnDisplayChange != null )
                                    {
                                        OnDisplayChange(cyranoDispMesg);
                                    }
                                }
                            }
                        }
                    }
                }
#if !DEBUG
                catch( System.Threading.ThreadAbortException )
                {
                    // ok
                }
                catch( Exception ex )
                {
                    // logging this as an error might cause problems because it's possible that log4net has been destructed on the main thread when this thread gets aborted
                    s_log.Error( "Error in listener thread", ex );
                }
#endif
            }
        }


        #region Member variables

        /// <summary>
        /// For error logging
        /// </summary>
        private static ILog s_log = LogManager.GetLogger( typeof( CyranoMulticastListener ) );

        /// <summary>
        /// Socket
        /// </summary>
        private Socket m_socket;

        /// <summary>
        /// Thread
        /// </summary>
        private Thread m_listenThread;

        #endregion
    }
}
