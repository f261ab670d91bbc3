using System.Net;
using System.Net.Sockets;

namespace ValneTix.Cyrano
{
    // forwards commands to a given end point...for star fencing operations
    public class CyranoForwarder
    {
        UdpClient m_udp = null;
        IPEndPoint m_endpoint = null;

        // open one time per connection
        public void Open(IPAddress addr, int port)
        {
            if(m_udp == null)
            {
                m_endpoint = new IPEndPoint(addr, port);
                // This client has no fixed local port, so forwarded packets go out from an
                // ephemeral port, not from kCyranoPort.
                m_udp = new UdpClient();
            }
        }

        public void Close()
        {
            if (m_udp != null)
            {
                m_udp.Close();
                m_udp = null;
                m_endpoint = null;
            }

        }

        // forward a Cyrano message without waiting for it to complete
        public void Send(CyranoMessage cmsg)
        {
            // Sending before Open or after Close drops the message without logging anything.
            if (m_udp == null)
                return;

            try
            {
                // A null message throws here and ends up in the catch below, so it is only logged.
                var command = cmsg.ToString(); 
                if (string.IsNullOrEmpty(command))
                    return;

                byte[] cmdBytes = System.Text.Encoding.ASCII.GetBytes(command);
                m_udp.BeginSend(cmdBytes, cmdBytes.Length,
                                m_endpoint,
                                new System.AsyncCallback(SendCallback), null);
            }
            catch (System.Exception e)
            {
                s_log.Error("Send failed", e);
            }
        }

        // check asynchronous return versus successful transmit
        void SendCallback(System.IAsyncResult ar)
        {
            // if an exception occurs, report it proactively, but we can't do much more in the UDP case at this time.
            try
            {
                // If Close runs while a send is still in progress, m_udp may already be null here,
                // and that exception is logged the same way.
                m_udp.EndSend(ar);
            }
            catch (System.Exception e)
            {
                s_log.Error("Send failed (callback)", e);
            }
        }

        private static log4net.ILog s_log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    }
}
