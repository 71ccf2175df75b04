/*
 * Reports logical disks through WMI, pairing each drive letter with its physical disk's model and
 * interface, its access type, file system and volume serial. A static list is filled once when the
 * type initializes and acts as a cache. Lookups by letter read it first and rebuild it on a miss
 * or when forced; as a last resort they query the single logical disk and append that result.
 * Query failures are logged and yield partial or empty data instead of exceptions; only a blank
 * drive argument throws.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Reflection;

namespace Utilities.Hardware
{
    public static class HardDiskInformation
    {
        #region Statics

        private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Initializers run in textual order, so the logger above exists before this first scan,
        /// whose catch block logs.
        /// </summary>
        private static List<ExtendedDiskInfo> m_ExtendedDriveInfoList = HardDiskInformation.GetExtendedDriveInfos();

        #endregion
        #region Public Methods

        /// <summary>
        /// Get ExtendedDiskInfo, either from m_ExtendedDriveInfoList or from querying disk info.
        /// </summary>
        /// <param name="rootDriveLetter">A root drive leter like 'C:\', 'E:', 'f'.</param>
        public static ExtendedDiskInfo GetExtendedDriveInfo(string rootDriveLetter, bool forceUpdate)
        {
            if (string.IsNullOrWhiteSpace(rootDriveLetter))
            {
                throw new ArgumentNullException("Input must contain a drive letter!");
            }

            // 'C:\' becomes 'C:', matching WMI names. 'f' stays 'f', misses both list searches and
            // is resolved by the single-disk query below.
            var driveLetter = rootDriveLetter.TrimEnd('\\');
            ExtendedDiskInfo extendedDriveInfo = null;

            // attempt to find drive in previously retrieved data
            if (!forceUpdate)
            {
                extendedDriveInfo = m_ExtendedDriveInfoList?.FirstOrDefault(x => x.DriveName.Equals(driveLetter, StringComparison.CurrentCultureIgnoreCase));
            }

            // if passed or nothing found, get it from system
            if (extendedDriveInfo == null)
            {
                // if passed, to refresh m_ExtendedDriveInfoList
                m_ExtendedDriveInfoList = HardDiskInformation.GetExtendedDriveInfos();

                // try to find
                extendedDriveInfo = m_ExtendedDriveInfoList?.FirstOrDefault(x => x.DriveName.Equals(driveLetter, StringComparison.CurrentCultureIgnoreCase));

                // if still nothing found, might be recently connected
                if (extendedDriveInfo == null)
                {
                    // The one-argument call binds to the private overload, which always returns an
                    // object. The null check therefore passes, and even a failed query, with an
                    // empty DriveName, is appended.
                    extendedDriveInfo = GetExtendedDriveInfo(driveLetter);

                    if (extendedDriveInfo != null)
                        m_ExtendedDriveInfoList.Add(extendedDriveInfo);
                }
            }


            return extendedDriveInfo;
        }

        /// <summary>
        /// Presents a list with extended drive information. Drive letter, access type, file system format, drive name, etc...
        /// </summary>
        public static List<ExtendedDiskInfo> GetExtendedDriveInfos()
        {
            List<ExtendedDiskInfo> driveList = new List<ExtendedDiskInfo>();

            // An exception ends the whole walk, but entries already added are still returned.
            try
            {
                // Drives
                using ManagementObjectSearcher diskDriveQuery = new ManagementObjectSearcher("select * from Win32_DiskDrive");
                using ManagementObjectCollection drives = diskDriveQuery.Get();

                // Walks from each disk drive to its partitions to their logical disks, so a drive
                // with no lettered partition adds nothing and one with several adds one entry
                // each.
                foreach (ManagementObject drive in drives)
                {
                    // Partitions
                    using ManagementObjectSearcher partitionQuery = new ManagementObjectSearcher(string.Format("associators of {{{0}}} where AssocClass = Win32_DiskDriveToDiskPartition", drive.Path.RelativePath));
                    using ManagementObjectCollection partitions = partitionQuery.Get();

                    foreach (ManagementObject partition in partitions)
                    {
                        // Logical Disks
                        using ManagementObjectSearcher logicalDiskQuery = new ManagementObjectSearcher(string.Format("associators of {{{0}}} where AssocClass = Win32_LogicalDiskToPartition", partition.Path.RelativePath));
                        using ManagementObjectCollection logicalDisks = logicalDiskQuery.Get();

                        foreach (ManagementObject logicalDisk in logicalDisks)
                        {
                            ExtendedDiskInfo edi = new ExtendedDiskInfo();
                            edi.DiskModel = Convert.ToString(drive.Properties["Model"].Value);
                            edi.DiskInterface = Convert.ToString(drive.Properties["InterfaceType"].Value);
                            // Convert.ToString turns a missing property value into an empty
                            // string, which keeps the non-null defaults.
                            edi.Access = (AccessType)Convert.ToUInt32(logicalDisk.Properties["Access"].Value);
                            edi.DriveName = Convert.ToString(logicalDisk.Properties["Name"].Value);
                            edi.FileSystem = Convert.ToString(logicalDisk.Properties["FileSystem"].Value);
                            edi.VolumeSerial = Convert.ToString(logicalDisk.Properties["VolumeSerialNumber"].Value);

                            driveList.Add(edi);
                        }
                    }
                }
            }
            catch (Exception ex) { m_Logger.Error($"Exception on getting Extended DriveInfo List, Message: {ex.Message}"); }

            return driveList;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Query specific drive.
        /// </summary>
        /// <param name="driveLetter">Full drive letter with trailing ':'</param>
        private static ExtendedDiskInfo GetExtendedDriveInfo(string driveLetter)
        {
            ExtendedDiskInfo edi = new ExtendedDiskInfo();
            // Strips the backslash, then the colon, and adds one colon back, so 'E:\', 'E:' and
            // 'e' all query DeviceID 'E:' or 'e:'.
            var letter = driveLetter.TrimEnd('\\').TrimEnd(':');

            try
            {
                using ManagementObject logicalDisk = new ManagementObject(@"Win32_LogicalDisk.DeviceID=""" + letter + @":""");

                // A missing disk makes the query fail inside this try, so the object is returned
                // with whatever was set before the failure. DiskModel and DiskInterface stay empty
                // because only the logical disk is queried.
                edi.Access = (AccessType)Convert.ToUInt32(logicalDisk.Properties["Access"].Value);
                edi.DriveName = Convert.ToString(logicalDisk.Properties["Name"].Value);
                edi.FileSystem = Convert.ToString(logicalDisk.Properties["FileSystem"].Value);
                edi.VolumeSerial = Convert.ToString(logicalDisk.Properties["VolumeSerialNumber"].Value);
            }
            catch (Exception ex) { m_Logger.Error($"Exception on getting Extended DriveInfo for {letter}:\\\\, Message: {ex.Message}"); }

            return edi;
        }

        #endregion
    }
}
