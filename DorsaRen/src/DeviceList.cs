/*
 * Holds the scoring devices in a user-set order behind one lock, and routes incoming Cyrano bout
 * messages to the device whose address matches the sender. Each handler also hands the message to
 * ForwardMgr.Send and returns the device's reply, or null when no listed device has that address.
 * Callers add, remove and reorder devices through this class, and switching UseFencerFIEIDs pushes
 * the new setting to every listed device.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValneTix.Cyrano;

namespace DorsaRen
{
    class DeviceList : IEnumerable<ScoringDevice>, ICyranoMessageHandler
    {
        readonly object m_lockObj = new object();
        List<ScoringDevice> m_list = new List<ScoringDevice>();
        bool m_bUseFIEIDs = false;

        public bool UseFencerFIEIDs
        {
            get
            {
                return m_bUseFIEIDs;
            }
            set
            {
                // Only a real change clears the fencer ID map shared through ScoringDevice and
                // then sets the flag on each device, so setting the same value twice keeps the
                // map.
                if (m_bUseFIEIDs != value)
                {
                    ScoringDevice.ClearFencerIDMap();
                    m_bUseFIEIDs = value;
                    foreach (ScoringDevice dev in m_list)
                    {
                        dev.UseFencerFIEID = value;
                    }
                }
            }
        }

        public void AddDevice( ScoringDevice dev )
        {
            lock (m_lockObj)
            {
                m_list.Add(dev);
            }
        }

        public void RemoveDevice( ScoringDevice dev )
        {
            lock (m_lockObj)
            {
                m_list.Remove(dev);
            }
        }

        public void SendHello()
        {
            lock (m_lockObj)
            {
                foreach (ScoringDevice dev in m_list)
                {
                    dev.Hello();
                }
            }
        }

        /// <summary>
        /// Swaps the device with the one before it by moving that neighbour after it: with [A, B,
        /// C] and C at index 2, B is removed giving [A, C] and reinserted at 2 giving [A, C, B];
        /// the first device stays put.
        /// </summary>
        public void MoveDeviceUp(ScoringDevice dev)
        {
            lock (m_lockObj)
            {
                int i = m_list.IndexOf(dev);
                if (i > 0)
                {
                    ScoringDevice devBefore = m_list[i - 1];
                    m_list.Remove(devBefore);
                    m_list.Insert(i, devBefore);
                }
            }
        }

        public void MoveDeviceDown(ScoringDevice dev)
        {
            lock (m_lockObj)
            {
                int i = m_list.IndexOf(dev);
                // With [A, B, C] and A at index 0, A is removed giving [B, C] and reinserted at 1
                // giving [B, A, C]; the last device stays put.
                if (i < m_list.Count - 1)
                {
                    m_list.Remove(dev);
                    m_list.Insert(i + 1, dev);
                }
            }
        }

        public CyranoMessage OnCyranoEndBout(System.Net.IPAddress sender, CyranoMessage inMsg)
        {
            ForwardMgr.Send(inMsg);

            ScoringDevice dev;
            // SingleOrDefault returns null when no device has the sender's address and throws if
            // two devices share one.
            lock (m_lockObj) dev = m_list.SingleOrDefault(d => Equals(d.Address, sender));
            if (dev != null)
            {
                return dev.OnCyranoEndBout(inMsg);
            }

            return null;
        }

        public CyranoMessage OnCyranoNextBout(System.Net.IPAddress sender, CyranoMessage inMsg)
        {
            ForwardMgr.Send(inMsg);

            ScoringDevice dev;
            lock (m_lockObj) dev = m_list.SingleOrDefault(d => Equals(d.Address, sender));
            if (dev != null)
            {
                return dev.OnCyranoNextBout(inMsg);
            }

            return null;
        }

        public CyranoMessage OnCyranoPreviousBout(System.Net.IPAddress sender, CyranoMessage inMsg)
        {
            ForwardMgr.Send(inMsg);

            ScoringDevice dev;
            lock (m_lockObj) dev = m_list.SingleOrDefault(d => Equals(d.Address, sender));
            if (dev != null)
            {
                return dev.OnCyranoPreviousBout(inMsg);
            }

            return null;
        }

        public CyranoMessage OnCyranoReceiveInfo(System.Net.IPAddress sender, CyranoMessage inMsg)
        {
            CyranoMessage outMsg = null;

            ScoringDevice dev;
            lock (m_lockObj) dev = m_list.SingleOrDefault(d => Equals(d.Address, sender));
            if (dev != null)
            {
                outMsg = dev.OnCyranoReceiveInfo(inMsg);
            }

            // Unlike the other handlers, this one forwards the message only after the device has
            // handled it.
            ForwardMgr.Send(inMsg);

            return outMsg;
        }

        public IEnumerator<ScoringDevice> GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
