// Stand-in for the locking service that pldrl.bin provides on Windows. It locks nothing; it keeps
// whether it was started and answers Start and Stop with the service's codes.
using System;

namespace DriveLocking
{
    public class PLDRLManager
    {
        private const int PLDRL_STATUS_OK = 0;
        private const int PLDRL_STATUS_ALREADY_STARTED = 1;

        private readonly object m_Lock = new object();
        private bool m_Running;

        /// <summary>
        /// The service would ask isLockingSupported path by path; nothing is locked here.
        /// </summary>
        public int Start(string exePath, Func<string, bool> isLockingSupported)
        {
            lock (m_Lock)
            {
                if (m_Running)
                    return PLDRL_STATUS_ALREADY_STARTED;

                m_Running = true;
                return PLDRL_STATUS_OK;
            }
        }

        /// <summary>
        /// True when the service was running and is now stopped.
        /// </summary>
        public bool Stop()
        {
            lock (m_Lock)
            {
                bool wasRunning = m_Running;
                m_Running = false;
                return wasRunning;
            }
        }
    }
}
