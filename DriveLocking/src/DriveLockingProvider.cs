/*
 * Singleton that picks which mounted volumes may be locked and starts or stops locking through
 * PLDRLManager. A scan classifies each ready drive into one of two label lists and records a
 * (drive root, display name) pair in LockableVolumes. It then replaces the drive detector, so
 * later arrivals and removals update the same state. StartLocking runs on the thread pool, scans
 * first if nothing is lockable yet, and passes IsLockingSupported to the manager as the per-path
 * check against the label lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using log4net;

using LimeLM;
using LimeLM.Types;

using Sentry;

using Settings;

using Utilities;
using Utilities.Collection;
using Utilities.FileSystem;
using Utilities.Hardware;

namespace DriveLocking
{
    public class DriveLockingProvider: IDriveLocking, INotifyPropertyChanged
    {
        private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created eagerly by the static initializer, and the constructor is private.
        /// </summary>
        public static DriveLockingProvider Instance { get; } = new DriveLockingProvider();

        private readonly PLDRLManager m_PLDRLManager = new PLDRLManager();

        /// <summary>
        /// Both lists hold volume labels, not drive letters, and IsLockingSupported compares paths
        /// against these labels. They are rebuilt on each scan.
        /// </summary>
        private List<string> m_LucidMounts;
        private List<string> m_NetworkMounts;
        /// <summary>
        /// Item1 is a drive root such as "E:\". Item2 is the volume label for a virtual mount, or
        /// the share name for a network drive.
        /// </summary>
        public ObservableCollection<Tuple<string, string>> LockableVolumes;

        private DriveDetectorThread m_DriveDetectorThread;

        private DriveLockingProvider()
        {
            LockableVolumes = new ObservableCollection<Tuple<string, string>>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void ScanforLockableVolumes()
        {
            m_LucidMounts = new List<string>();
            m_NetworkMounts = new List<string>();

            // IsReady skips drives without media, whose VolumeLabel would throw.
            foreach (DriveInfo drive in DriveInfo.GetDrives().Where(drive => drive.IsReady))
            {
                AddLucidOrNetworkMount(drive.Name, drive.VolumeLabel, drive.DriveType);
            }

            // Started after the lists exist, so the detector's handlers can add to them.
            StartDriveDetectorThread();
        }

        // Drive events arrive on WMI threads while a scan may run on the thread pool, so the lists
        // are changed by one thread at a time.
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void AddLucidOrNetworkMount(string driveLetter, string volumeLabel, DriveType driveType)
        {
            ExtendedDiskInfo extendedDriveInfo = HardDiskInformation.GetExtendedDriveInfo(driveLetter, false);
            // A drive counts as a virtual mount when its disk model matches case-insensitively or
            // its volume serial equals the fixed value. It is kept only under a Pro license.
            if (extendedDriveInfo.DiskModel.Equals("StorLib Virtual Storage", StringComparison.InvariantCultureIgnoreCase) ||
                extendedDriveInfo.VolumeSerial.Equals("20141206"))
            {
                if (LimeLMProvider.Instance.LicenseInformation.Pro)
                {
                    m_LucidMounts.Add(volumeLabel);
                    LockableVolumes.Add(new Tuple<string, string>(driveLetter, volumeLabel));
                    m_Logger.Info("Lockable volume path: " + Path.GetFullPath(driveLetter) + volumeLabel);
                }
                else
                {
                    m_Logger.Info("Lockable volume ignored path: " + Path.GetFullPath(driveLetter) + volumeLabel);
                }
            }
            else if (driveType == DriveType.Network &&
                     LimeLMProvider.Instance.LicenseInformation.LicenseState.In(LicenseState.Demo, LicenseState.Demo_Expired))
            {
                m_NetworkMounts.Add(volumeLabel);
                // Path.GetFileName of a UNC path such as \\server\share yields "share" as the
                // display name. The label list, however, stores volumeLabel.
                LockableVolumes.Add(new Tuple<string, string>(driveLetter, Path.GetFileName(NetworkPathHelper.GetNetworkPath(driveLetter))));
                m_Logger.Info("Lockable volume path: " + Path.GetFullPath(driveLetter) + volumeLabel);
            }
        }

        private void M_DriveDetectorThread_DriveAdded(object sender, string driveLetter, string volumeLabel, DriveType type, long totalSize, long totalFreeSpace)
        {
            try
            {
                // WMI's "E:" becomes "E:\", matching the DriveInfo.Name form that the scan stores.
                AddLucidOrNetworkMount(driveLetter + "\\",
                                       volumeLabel,
                                       type);

                // The task is not awaited, so locking restarts in the background after each added
                // drive.
                _ = StartLocking();
            }
            catch (Exception exp)
            {
                m_Logger.Debug("Exception on adding or updating new Drive: " + exp.Message);
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void M_DriveDetectorThread_DriveRemoved(object sender, string driveLetter)
        {
            // When no entry matches, FirstOrDefault gives null and Remove does nothing. Only
            // LockableVolumes changes, and the label lists keep the label.
            LockableVolumes.Remove(LockableVolumes.FirstOrDefault(volume => volume.Item1 == driveLetter + "\\"));
        }

        private void StartDriveDetectorThread()
        {
            // The old detector is unsubscribed and disposed, so a repeated scan does not deliver
            // each event twice.
            if (m_DriveDetectorThread != null)
            {
                m_DriveDetectorThread.DriveAdded -= M_DriveDetectorThread_DriveAdded;
                m_DriveDetectorThread.DriveRemoved -= M_DriveDetectorThread_DriveRemoved;
                m_DriveDetectorThread?.Dispose();
            }

            m_DriveDetectorThread = new DriveDetectorThread();
            m_DriveDetectorThread.DriveAdded += M_DriveDetectorThread_DriveAdded;
            // DriveChanged is not subscribed, so label or free-space changes do not reach this
            // class.
            m_DriveDetectorThread.DriveRemoved += M_DriveDetectorThread_DriveRemoved;
        }

        public async Task<LockingResult> StartLocking()
        {
            return await Task.Run(async () =>
            {
                // The first call scans lazily. It also starts the detector, through
                // ScanforLockableVolumes.
                if (LockableVolumes.Count == 0)
                {
                    ScanforLockableVolumes();
                }

                string exePath = LongPath.Path.Combine(SettingProvider.Instance.ExecutablePath, "pldrl.bin");

                if (LockableVolumes.Count > 0)
                {
                    m_Logger.Debug("Start Locking");

                    try
                    {
                        // Start returns an integer cast to LockingStatus. IsLockingSupported is
                        // handed over as a callback that the manager calls with a path.
                        LockingStatus startLocking = (LockingStatus)m_PLDRLManager.Start(exePath, IsLockingSupported);
                        switch (startLocking)
                        {
                            case LockingStatus.PLDRL_STATUS_OK:
                            // Already started also counts as success, so a call after each added
                            // drive still reports SUCCESS.
                            case LockingStatus.PLDRL_STATUS_ALREADY_STARTED:
                                return LockingResult.SUCCESS;
                            default:
                                m_Logger.Error("Error on Start Locking. Status = " + startLocking);
                                return LockingResult.ERROR;
                        }
                    }
                    catch (Exception exp)
                    {
                        m_Logger.Error("Eception in Start Locking. Message: " + exp.Message);
                        return LockingResult.ERROR;
                    }
                }
                else
                {
                    // NONE means no volume was lockable even after a scan, so the manager was
                    // never started.
                    return LockingResult.NONE;
                }
            });
        }

        public LockingResult StopLocking()
        {
            m_Logger.Debug("Stop Locking");

            try
            {
                // The manager's boolean result maps to SUCCESS or ERROR.
                return m_PLDRLManager.Stop()
                    ? LockingResult.SUCCESS
                    : LockingResult.ERROR;
            }
            catch (Exception exp)
            {
                m_Logger.Error("Eception in Stop Locking. Message: " + exp.Message);
                return LockingResult.ERROR;
            }
        }

        /// <summary>
        /// Uses exact string matches against the stored labels, checking the virtual-mount list
        /// first and then the network list.
        /// </summary>
        private bool IsLockingSupported(string path)
        {
            if (m_LucidMounts.Contains(path))
            {
                m_Logger.Debug("Remote locking allowed for " + path);
                return true;
            }

            if (m_NetworkMounts.Contains(path))
            {
                m_Logger.Debug("Local locking allowed for " + path);
                return true;
            }

            m_Logger.Debug("Locking not allowed for " + path);

            return false;
        }

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no argument is given.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
