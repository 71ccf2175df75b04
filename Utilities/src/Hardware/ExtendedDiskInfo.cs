/*
 * Holds one logical disk's model, interface, access, name, file system and serial as filled in by
 * HardDiskInformation; the setters are internal to this assembly.
 */
using Utilities.Hardware;

namespace Utilities.Hardware
{
    public class ExtendedDiskInfo
    {
        public AccessType Access { get; internal set; }

        public string DiskModel { get; internal set; }
        public string DiskInterface { get; internal set; }
        public string DriveName { get; internal set; }
        public string FileSystem { get; internal set; }
        public string VolumeSerial { get; internal set; }

        /// <summary>
        /// Strings start empty rather than null, so DriveName comparisons in lookups work on
        /// unfilled entries.
        /// </summary>
        public ExtendedDiskInfo()
        {
            DiskModel = string.Empty;
            DiskInterface = string.Empty;
            DriveName = string.Empty;
            FileSystem = string.Empty;
            VolumeSerial = string.Empty;
        }
    }
}
