using System.Threading;

namespace ValneTix.Common
{
    /// <summary>
    /// Background thread: OnThreadStartup once, then OnThreadUpdate over and over until it returns
    /// false or Shutdown is called, then OnThreadShutdown. A short pause between updates keeps an
    /// update that returns at once from spinning the thread.
    /// </summary>
    public abstract class FTWorkerThread
    {
        private Thread m_thread;
        private volatile bool m_bStop;
        private const int kUpdatePauseMs = 10;

        public void Startup(object stateInfo = null)
        {
            m_bStop = false;
            m_thread = new Thread(() =>
            {
                if (OnThreadStartup(stateInfo))
                {
                    while (!m_bStop && OnThreadUpdate(stateInfo))
                    {
                        Thread.Sleep(kUpdatePauseMs);
                    }
                }
                OnThreadShutdown(stateInfo);
            });
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        /// <summary>
        /// Asks the thread to stop and waits for it a short while.
        /// </summary>
        public void Shutdown()
        {
            m_bStop = true;
            m_thread?.Join(2000);
        }

        protected abstract bool OnThreadStartup(object stateInfo);
        protected abstract bool OnThreadUpdate(object stateInfo);
        protected abstract void OnThreadShutdown(object stateInfo);
    }
}
