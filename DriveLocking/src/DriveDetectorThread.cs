/*
 * Turns WMI notifications about Win32_LogicalDisk instances into three events: DriveAdded,
 * DriveChanged and DriveRemoved. The constructor starts two watchers, and their handlers run on
 * WMI threads. One watcher reports every instance operation and is sorted by event class into
 * additions and removals. The other reports only modifications where the volume name or free space
 * differs. Dispose detaches both handlers and then stops and disposes the watchers.
 */
using System;
using System.IO;
using System.Management;
using System.Reflection;

using log4net;

using Sentry;

namespace DriveLocking
{
    internal class DriveDetectorThread: IDisposable
    {
        private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Makes the cleanup in Dispose(bool) run at most once.
        /// </summary>
        private bool m_disposed = false;

        private ManagementEventWatcher m_MediaConnectWatcher = null;
        private ManagementEventWatcher m_MediaChangeWatcher = null;

        public DriveDetectorThread()
        {
            try
            {
                m_Logger.Debug("MediaConnectWatcher Started");
                // __InstanceOperationEvent is the parent of the creation, deletion and
                // modification events, so all three arrive here and the handler filters them.
                // WITHIN 1 sets a one-second polling interval.
                m_MediaConnectWatcher = new ManagementEventWatcher("SELECT * FROM __InstanceOperationEvent WITHIN 1 WHERE TargetInstance ISA \"Win32_LogicalDisk\"");
                m_MediaConnectWatcher.EventArrived += new EventArrivedEventHandler(m_MediaConnectWatcher_EventArrived);
                m_MediaConnectWatcher.Start();
                m_Logger.Debug("MediaChangeWatcher Started");
                // The WHERE clause compares the old and new snapshots, so a modification of any
                // other disk property raises no event. Polling is every five seconds.
                m_MediaChangeWatcher = new ManagementEventWatcher("SELECT * FROM __InstanceModificationEvent WITHIN 5 WHERE TargetInstance ISA \"Win32_LogicalDisk\" AND (PreviousInstance.VolumeName != TargetInstance.VolumeName OR PreviousInstance.FreeSpace != TargetInstance.FreeSpace)");
                m_MediaChangeWatcher.EventArrived += new EventArrivedEventHandler(m_MediaChangeWatcher_EventArrived);
                m_MediaChangeWatcher.Start();
            }
            catch (Exception exp)
            {
                // If the second watcher fails to start, the first one keeps running; a watcher
                // left null is skipped by Dispose.
                m_Logger.Error("Error in starting MediaWatchers: " + exp.Message);
                SentrySdk.CaptureException(exp);
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    m_Logger.Info("Disposing");

                    try
                    {
                        if (m_MediaConnectWatcher != null)
                        {
                            // The handler is detached before Stop, so the watcher no longer calls
                            // into this object during teardown.
                            m_MediaConnectWatcher.EventArrived -= m_MediaConnectWatcher_EventArrived;
                            m_MediaConnectWatcher.Stop();
                            m_MediaConnectWatcher.Dispose();
                        }
                        if (m_MediaChangeWatcher != null)
                        {
                            m_MediaChangeWatcher.EventArrived -= m_MediaChangeWatcher_EventArrived;
                            m_MediaChangeWatcher.Stop();
                            m_MediaChangeWatcher.Dispose();
                        }
                    }
                    catch (Exception exp)
                    {
                        m_Logger.Error("Error in disposing MediaWatchers: " + exp.Message);
                        SentrySdk.CaptureException(exp);
                    }
                }

                // Set whether or not disposing is true, so a second call does nothing.
                m_disposed = true;
            }
        }

        private void m_MediaConnectWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            ManagementBaseObject eventArg = e.NewEvent;
            // TargetInstance is the Win32_LogicalDisk snapshot that the event refers to.
            ManagementBaseObject targetInstance = (ManagementBaseObject)eventArg["TargetInstance"];
            string className = (eventArg.ClassPath.ClassName);

            // Modification events from this watcher match neither branch and are dropped, because
            // changes come through the second watcher.
            if (className == "__InstanceCreationEvent")
            {
                try
                {
                    // If any property value is null, ToString throws, and the empty catch drops
                    // the addition without raising DriveAdded.
                    DriveAdded?.Invoke(this,
                        targetInstance.Properties["Name"].Value.ToString(),
                        targetInstance.Properties["VolumeName"].Value.ToString(),
                        (DriveType)Convert.ToInt32(targetInstance.Properties["DriveType"].Value),
                        Convert.ToInt64(targetInstance.Properties["Size"].Value),
                        Convert.ToInt64(targetInstance.Properties["FreeSpace"].Value));
                }
                catch
                {
                }
            }
            else if (className == "__InstanceDeletionEvent")
            {
                // Name is the WMI form such as "E:" without a trailing backslash.
                DriveRemoved?.Invoke(this, targetInstance.Properties["Name"].Value.ToString());
            }
        }

        public delegate void DriveAddedEventHandler(object sender, string driveLetter, string volumeLabel, DriveType type, long totalSize, long totalFreeSpace);
        public event DriveAddedEventHandler DriveAdded;

        private void m_MediaChangeWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            ManagementBaseObject eventArg = e.NewEvent;
            ManagementBaseObject targetInstance = (ManagementBaseObject)eventArg["TargetInstance"];

            try
            {
                DriveChanged?.Invoke(this,
                    targetInstance.Properties["Name"].Value.ToString(),
                    targetInstance.Properties["VolumeName"].Value.ToString(),
                    (DriveType)Convert.ToInt32(targetInstance.Properties["DriveType"].Value),
                    Convert.ToInt64(targetInstance.Properties["Size"].Value),
                    Convert.ToInt64(targetInstance.Properties["FreeSpace"].Value));
            }
            catch
            {
                // A failure while reading any property is reported as a removal of the drive
                // instead of a change.
                DriveRemoved?.Invoke(this, targetInstance.Properties["Name"].Value.ToString());
            }
        }

        public delegate void DriveChangedEventHandler(object sender, string driveLetter, string volumeLabel, DriveType type, long totalSize, long totalFreeSpace);
        public event DriveChangedEventHandler DriveChanged;

        public delegate void DriveRemovedEventHandler(object sender, string driveLetter);
        public event DriveRemovedEventHandler DriveRemoved;
    }
}
