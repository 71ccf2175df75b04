// Stand-in for UsbEject, which ejects a volume through Windows' device tree and is not served: it
// lists no volumes here, so nothing is ejected through it.
using System.Collections.Generic;

namespace UsbEject
{
    public class VolumeDeviceClass
    {
        public IReadOnlyList<Volume> Devices { get; } = new List<Volume>();
    }

    public class Volume
    {
        internal Volume(string logicalDrive)
        {
            LogicalDrive = logicalDrive;
        }

        /// <summary>
        /// The drive as "E:".
        /// </summary>
        public string LogicalDrive { get; }

        /// <summary>
        /// Returns a message when the eject fails, or null.
        /// </summary>
        public string Eject(bool allowUI)
        {
            return "There is no device tree to eject " + LogicalDrive + " through.";
        }
    }
}
