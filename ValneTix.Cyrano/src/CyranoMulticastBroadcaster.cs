using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using log4net;

namespace ValneTix.Cyrano
{
    /// <summary>
    /// Class to wrap a UdpClient connection sending Cyrano scoreboard info packets
    /// </summary>
    public static class CyranoMulticastBroadcaster
    {
        /// <summary>
        /// Open the socket
        /// </summary>
        /// <param name="port">Port number to send via</param>
        /// <param name="macID">Mac ID of ethernet adapter to send via, e.g. "0A-27-9B-D7-22-13", or the adapter's NetworkInterface.Id</param>
        /// <returns>false if port and macID bad, or macID can't be found; true otherwise</returns>
        public static bool Open( int port, string macID)
        {
            // Failing validation also closes any socket already open, so a bad call stops sending.
            if( port < 0 || string.IsNullOrEmpty( macID ) )
            {
                Close( );
                return false;
            }

            // An existing socket is reused, so a changed macID takes effect only after Close; the
            // port, though, is re-applied below.
            if( m_socket == null )
            {
                // find the NIC object for the given mac ID (or interface ID)
                NetworkInterface network = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.Id == macID ||
                    string.Equals(n.GetPhysicalAddress().ToString(), macID.Replace("-", ""), StringComparison.OrdinalIgnoreCase));
                if (network == null)
                {
                    s_log.WarnFormat("Unable to find NIC with ID of {0}", macID);
                    Close( );
                    return false;
                }

                // find the IP address string
                IPAddress address = null;
                foreach (UnicastIPAddressInformation info in network.GetIPProperties().UnicastAddresses)
                {
                    // When the adapter has several IPv4 addresses the last one listed wins.
                    if (info.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        address = info.Address;
                    }
                }
                if (address == null)
                {
                    s_log.WarnFormat("Unable to find IPv4 address for NIC with ID of {0}", macID);
                    Close( );
                    return false;
                }

                // set up the advanced options, the multicast address, set TTL
                try
                {
                    m_socket = new Socket( AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp );

                    // bind to sending ethernet adapter
                    EndPoint ep = new IPEndPoint( address, 0 );
                    // Binding to the adapter's address, with port 0 letting the system choose,
                    // makes multicast leave through that NIC rather than the default route.
                    m_socket.Bind( ep );

                    MulticastOption requestOption = new MulticastOption( kBroadcastAddress, address );
                    m_socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, requestOption );
                    // A TTL of 8 lets packets cross up to 8 router hops; a TTL of 1 would keep
                    // them on the local subnet.
                    m_socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 8 );
                }
                catch( Exception ex )
                {
                    s_log.WarnFormat( "Unable to bind to socket at {0}: {1}", address, ex.Message );
                    Close( );
                    return false;
                }
            }

            // send always goes to the same IP address
            var endpoint = new IPEndPoint( kBroadcastAddress, port );
            // Connect fixes the destination so Send needs no address; calling Open again repoints
            // it at the new port.
            m_socket.Connect( endpoint );
            return true;
        }

        /// <summary>
        /// Close the socket
        /// </summary>
        public static void Close( )
        {
            if( m_socket != null )
            {
                m_socket.Close( );
                m_socket = null;
            }
        }

        /// <summary>
        /// Send a Cyrano message (UDP packet) over the network
        /// </summary>
        /// <param name="msg"></param>
        public static void Send(CyranoMessage msg)
        {
            if (m_socket != null)
            {
                byte[] buf = Encoding.ASCII.GetBytes(msg.ToString());
                // The whole message is one datagram, and the listener reads into a 256-byte
                // buffer, so text longer than that is cut at the receiving end.
                m_socket.Send(buf, buf.Length, SocketFlags.None);
            }
        }

        #region Class variables

        /// <summary>
        /// IP address to send and listen to; this is the Cyrano-specified multicast address pretty much
        /// hard coded into all the firmware
        /// </summary>
        public static IPAddress kBroadcastAddress = IPAddress.Parse("224.7.1.1");

        /// <summary>
        /// UDP port to use; specified by a const in the Cyrano firmware
        /// </summary>
        public static int kBroadcastPort = 50101;

        /// <summary>
        /// Socket for sending all the packets
        /// </summary>
        private static Socket m_socket;

        /// <summary>
        /// Logger
        /// </summary>
        private static ILog s_log = LogManager.GetLogger( typeof( CyranoMulticastBroadcaster ) );

        #endregion
    }
}
