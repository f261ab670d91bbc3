using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using System.Reflection;
using System.Diagnostics;

namespace ValneTix.Cyrano
{
    /// <summary>
    /// Singleton around one UDP socket used for both sending and receiving. Create opens it once,
    /// and the static Send helpers silently do nothing until it exists.
    /// </summary>
    public class CyranoConnection
    {
        private static log4net.ILog s_log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static CyranoConnection s_instance = null;

        UdpClient m_udp = null;
        Thread m_listenThread = null;
        ICyranoMessageHandler m_handler = null;

        public const int kCyranoPort = 50100; // by default (not negotiable at this time...)


        /// <summary>
        /// Opens a new Cyrano connection.  The handler is used to call back the caller when a Cyrano message is received
        /// </summary>
        /// <param name="handler">
        /// The object that the Cyrano connection will use for callbacks.  If you pass null to the constructor, there will be no callbacks, 
        /// but you can still broadcast messages out.
        /// </param>
        /// <param name="port">
        /// Specifies which UDP port to use for both sending and receiving Cyrano messages.  The default value of this parameter is to use 
        /// the standard Cyrano port number, 50100.
        /// </param>
        private CyranoConnection  (ICyranoMessageHandler handler, int port)

        {
            m_handler = handler;

            // we are going to listen for the bout reports from Cyrano as well as receiving commands from the tablets. we'll do both on the same UDP socket
            m_udp = new UdpClient(port);

            // On Windows we must do this IOControl call so that ICMP "port not available" doesn't break our comms.
            // if we don't do this (and we get UDP packets with no one listening on PC), the Windows receive call will throw an exception
            // for that reason, we need to disable that ICMP packet behavior and instead just do polling from the receive thread so that we can readily catch those events.
            // see https://stackoverflow.com/questions/2576424/the-ioctl-command-sio-udp-connreset-what-is-it-exactly-used-for for info about what this little dance is all about
            // Other systems have no such control code (the call throws there), so it is made on Windows only.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                m_udp.Client.IOControl((IOControlCode)(-1744830452), // SIO_UDP_CONNRESET...have to do this because .NET's IOControlCode has no value for this Winsock constant
                        new byte[] { 0, 0, 0, 0 }, null);

            // The listener starts before Create returns, so handler callbacks can come in on this
            // background thread at any time after that.
            m_listenThread = new Thread(new ThreadStart(ListenerThread));
            m_listenThread.Start();
        }

        // allow for the user to establish a Cyrano connection if not already established
        public static void Create(ICyranoMessageHandler handler, int port = kCyranoPort)
        {
            if (s_instance == null)
            {
                // Later calls to Create are ignored, even with a different handler or port, so the
                // first caller fixes both.
                s_instance = new CyranoConnection(handler, port);
            }
        }

        // stop the world (i.e., from the main window on exit)
        public static void Shutdown()
        {
            if (s_instance != null)
            {
                // The instance is not cleared here, so after Shutdown a later Create does nothing
                // and sends go to a null socket and get logged as failures.
                s_instance.Disconnect();
            }
        }

        // stop the listener thread and close the socket
        private void Disconnect ()
        {
            try
            {
                if (m_listenThread != null)
                {
                    // Abort raises ThreadAbortException in the listener. That thread only swallows
                    // it, so this abort must come before closing the socket or the loop would keep
                    // spinning on errors.
                    m_listenThread.Abort();
                    m_listenThread = null;
                }

                if (m_udp != null)
                {
                    // Closing the socket also unblocks a Receive call that is still pending in the
                    // listener.
                    m_udp.Close();
                    m_udp = null;
                }
            }
            catch (Exception e)
            {
                s_log.Error("Shutdown error", e);
            }
        }


        // transmit the Hello message.  In capable Cyrano versions, this will cause the Cyrano box to persist the event ID
        public static void SendHello(CyranoVersion ver, IPAddress destAddr, int destPort, string stripNumber, string weapon, long eventID)
        {
            if (s_instance != null)
            {
                var msg = new CyranoMessage(ver, CyranoCommand.Hello, stripNumber, weapon, eventID);
                s_instance.Send(msg, destAddr, destPort);
            }
        }

        // The Data command is used to launch bouts from Centre
        public static void SendData(CyranoVersion ver, IPAddress destAddr, int destPort, 
                                    string stripNumber,
                                    string nameLeft, string countryLeft,
                                    string nameRight, string countryRight,
                                    CyranoTime clock,
                                    int scoreLeft, int scoreRight, bool isTeam)
        {
            if (s_instance != null)
            {
                // Weapon "E" and event ID 0 are fixed for Display messages, whatever bout is being
                // pushed.
                var msg = new CyranoMessage(ver, CyranoCommand.Display, stripNumber, "E", 0);
                msg.IsTeam = isTeam;
                msg.LeftFencer.Score = scoreLeft;
                msg.RightFencer.Score = scoreRight;

                //Name or clock field is required, so currently, omit based on the clock
                if (clock == null)
                {
                    // Left is always fencer ID 1 and right is always 2, so the receiving side can
                    // tell the sides apart.
                    msg.LeftFencer.ID = 1;
                    msg.LeftFencer.Name = nameLeft;
                    msg.LeftFencer.Country = countryLeft;
                    msg.RightFencer.ID = 2;
                    msg.RightFencer.Name = nameRight;
                    msg.RightFencer.Country = countryRight;
                }
                else
                {
                    msg.Stopwatch = clock;
                }



                s_instance.Send(msg, destAddr, destPort);
            }
            
        }


        public static bool EnableLogging { get; set; } = false;

        // transmit a Cyrano command based on our internal representation
        private void Send(CyranoMessage cmsg, IPAddress destAddr, int destPort)
        {
            // Replies to a request come through here as well, so a null message from a handler is
            // a no-op rather than an error.
            if (cmsg == null || destAddr == null)
                return;

            try
            {
                var command = cmsg.ToString(); 
                // A message that formats to an empty string is never sent as an empty datagram.
                if (string.IsNullOrEmpty(command))
                    return;

                var endpoint = new IPEndPoint(destAddr, destPort);
                if (EnableLogging)
                    s_log.InfoFormat("Send to {0}:  {1}", endpoint, command);

                // The message text goes out as ASCII, so any non-ASCII letters in names or
                // countries are sent as '?'.
                byte[] cmdBytes = Encoding.ASCII.GetBytes(command);
                // The send is fire-and-forget. Failures show up only in the log through
                // SendCallback, and the caller is never told.
                m_udp.BeginSend(cmdBytes, cmdBytes.Length,
                                endpoint, 
                                new AsyncCallback(SendCallback), null);
            }
            catch (Exception e)
            {
                s_log.Error("Send failed", e);
            }
        }

        // check asynchronous return versus successful transmit
        void SendCallback(IAsyncResult ar)
        {
            // if an exception occurs, report it proactively, but we can't do much more in the UDP case at this time.
            try
            {
                m_udp.EndSend(ar);
            }
            catch (Exception e)
            {
                s_log.Error("Send failed (callback): " + e.Message);
            }
        }

        // this is the background thread to receive and service UDP packets coming in from the Cyrano boxes
        private void ListenerThread()
        {
            // The loop runs until the thread is aborted, and every exception is caught so that one
            // bad packet or socket error doesn't stop receiving.
            while (true)
            {
                var sourceAddr = new IPEndPoint(IPAddress.Any, 0);

                try
                {
                    // read the packet sent from the sender
                    var data = m_udp.Receive(ref sourceAddr);


                    // process the text from the packet
                    if (data != null && data.Length > 0)
                    {
                        // One datagram can hold several messages. The sender's IP text is passed
                        // in so each parsed message knows its source.
                        var cmds = CyranoMessage.Parse(Encoding.ASCII.GetString(data), sourceAddr.Address.ToString());
                        foreach (var cmd in cmds)
                        {
                            if (EnableLogging)
                                s_log.InfoFormat("Received from {0}:  {1}", sourceAddr, cmd);

                            HandleIncomingMessage(sourceAddr, cmd);
                        }
                    }
                }

                // we'll retry in the case of a connection reset due to ICMP "port not available" packets coming back (since these are treated as errors/etc. in UDP)
                catch (SocketException e)
                {
                    // 10054 is WSAECONNRESET. It is retried quietly because it only means an
                    // earlier send reached a port with no listener.
                    if (e.ErrorCode != 10054)
                    {
                        // don't log if connection reset 10054, which only occurs if there's no listener on the destination PC
                        s_log.InfoFormat("Listener thread socket error: {0}", e.SocketErrorCode);
                    }
                        
                }
                catch (ThreadAbortException)
                {
                    // we are trying to shut down...probably from a closure of the application.  not much to do
                }
                catch (Exception e)
                {
                    // try to figure out what to do with other errors (don't show a dialog from this thread)
                    s_log.Error("Error in listener thread", e);
                }
            }
        }

        // do something with an incoming Cyrano packet
        private void HandleIncomingMessage(IPEndPoint srcAddr, CyranoMessage inMsg)
        {
            CyranoMessage outMsg = null;

            // The number for the next bout for the specified strip is being requested
            if (inMsg.Command == CyranoCommand.Next)
            {
                if(m_handler != null)
                    outMsg = m_handler.OnCyranoNextBout(srcAddr.Address, inMsg);
            }
            // the previous bout for the specified strip is being requested
            else if (inMsg.Command == CyranoCommand.Previous)
            {
                if (m_handler != null)
                    outMsg = m_handler.OnCyranoPreviousBout(srcAddr.Address, inMsg);
            }
            // The status of the first bout for the specified strip is being requested
            else if (inMsg.Command == CyranoCommand.Info)
            {
                // An Info message in the EndingBout state means the end button was pressed. Any
                // other Info state is a plain status request.
                if(inMsg.State == CyranoMachineState.EndingBout)
                {
                    // the end button was pressed
                    if (m_handler != null)
                        outMsg = m_handler.OnCyranoEndBout(srcAddr.Address, inMsg);
                }
                // just a plain old request for bout info...
                else if (m_handler != null)
                    outMsg = m_handler.OnCyranoReceiveInfo(srcAddr.Address, inMsg);
            }

            // send the return message back
            if (outMsg != null)
                Send(outMsg, srcAddr.Address, srcAddr.Port);
        }

    }
}
