/*
 * Wraps Windows networking calls to resolve a mapped drive letter to its remote UNC path, map a
 * drive letter to a share, disconnect a mapping, and check or pick drive letters. MapNetworkDrive
 * uses IsDriveMapped and DisconnectNetworkDrive to clear an existing mapping on that letter before
 * adding the new one. NETRESOURCE and its enums mirror the native structure passed by reference to
 * WNetAddConnection2. Drive letters are expected in the "Z:" form throughout, without a trailing
 * backslash.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Utilities.FileSystem
{
    /// <summary>
    /// Contains helper methods to interact with the file system for network paths. Copied code from https://www.pinvoke.net/default.aspx/mpr/WNetGetConnection.html
    /// </summary>
    public static class NetworkPathHelper
    {
        [DllImport("mpr.dll")]
        static extern int WNetAddConnection2(ref NETRESOURCE oNetworkResource, string sPassword, string sUserName, int iFlags);

        [DllImport("mpr.dll")]
        static extern int WNetCancelConnection2(string sLocalName, uint iFlags, int iForce);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPTStr)] string localName, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName, ref int length);

        /// <summary>
        /// Passed by reference to native code, so the field order must stay as declared; C# structs
        /// lay out sequentially by default, and reordering fields would shift what the native side
        /// reads. Only ResourceType, LocalName and RemoteName are set by this class.
        /// </summary>
        private struct NETRESOURCE
        {
            public ResourceScope ResourceScope;
            public ResourceType ResourceType;
            public ResourceDisplayType DisplayType;
            public ResourceUsage ResourceUsage;
            public string LocalName;
            public string RemoteName;
            public string Comments;
            public string Provider;
        }

        private enum ResourceScope : int
        {
            RESOURCE_CONNECTED = 1,
            RESOURCE_GLOBALNET = 2,
            RESOURCE_REMEMBERED = 3,
            RESOURCE_RECENT = 4,
            RESOURCE_CONTEXT = 5,
        }

        private enum ResourceType : int
        {
            RESOURCETYPE_ANY = 0,
            RESOURCETYPE_DISK = 1,
            RESOURCETYPE_PRINT = 2,
            RESOURCETYPE_RESERVED = 3,
        }

        private enum ResourceDisplayType : int
        {
            RESOURCEDISPLAYTYPE_GENERIC = 0,
            RESOURCEDISPLAYTYPE_DOMAIN = 1,
            RESOURCEDISPLAYTYPE_SERVER = 2,
            RESOURCEDISPLAYTYPE_SHARE = 3,
            RESOURCEDISPLAYTYPE_FILE = 4,
            RESOURCEDISPLAYTYPE_GROUP = 5,
            RESOURCEDISPLAYTYPE_NETWORK = 6,
            RESOURCEDISPLAYTYPE_ROOT = 7,
            RESOURCEDISPLAYTYPE_SHAREADMIN = 8,
            RESOURCEDISPLAYTYPE_DIRECTORY = 9,
            RESOURCEDISPLAYTYPE_TREE = 10,
            RESOURCEDISPLAYTYPE_NDSCONTAINER = 11,
        }

        private enum ResourceUsage : int
        {
            RESOURCEUSAGE_CONNECTABLE = 1,
            RESOURCEUSAGE_CONTAINER = 2,
            RESOURCEUSAGE_NOLOCALDEVICE = 4,
            RESOURCEUSAGE_SIBLING = 8,
            RESOURCEUSAGE_ATTACHED = 16,
        }

        public static string GetNetworkPath(string path)
        {
            try
            {
                // The local name is reduced to the bare device form, e.g. "Z:\\" becomes "Z:",
                // before the lookup.
                while (path.EndsWith("\\"))
                    path = path.Remove(path.Length - 1, 1);

                StringBuilder UNCPath = new StringBuilder(512);
                int size = UNCPath.Capacity;
                // size goes in as the buffer capacity; any nonzero return becomes a
                // Win32Exception, which the catch below turns into an empty string.
                int result = WNetGetConnection(path, UNCPath, ref size);
                if (result != 0)
                    throw new Win32Exception(result, "WNetGetConnection failed");

                var pathNameResult = UNCPath.ToString();

                // The remote name is trimmed the same way, so callers get e.g. "\\\\server\\share"
                // with no trailing separator.
                while (pathNameResult.EndsWith("\\"))
                    pathNameResult = pathNameResult.Remove(pathNameResult.Length - 1, 1);

                return pathNameResult;
            }
            catch
            {
                // Every failure, including a null path, yields an empty string rather than an
                // exception.
                return String.Empty;
            }
        }

        public static void MapNetworkDrive(string driveLetter, string networkPath)
        {
            networkPath = networkPath.TrimEnd('\\');

            NETRESOURCE r = new NETRESOURCE();
            r.ResourceType = ResourceType.RESOURCETYPE_DISK;
            r.LocalName = driveLetter;
            r.RemoteName = networkPath;

            // An existing mapping on the letter is force-disconnected first, so the new share
            // replaces it.
            if (IsDriveMapped(driveLetter)) DisconnectNetworkDrive(driveLetter, true);

            WNetAddConnection2(ref r, null, null, 0);
        }

        public static int DisconnectNetworkDrive(string driveLetter, bool forceDisconnect)
        {
            // The last argument is the force flag: 1 when forceDisconnect is set, 0 otherwise; the
            // native result code is returned unchanged.
            if (forceDisconnect)
                return WNetCancelConnection2(driveLetter, 0, 1);
            else
                return WNetCancelConnection2(driveLetter, 0, 0);
        }

        public static bool IsDriveMapped(string driveLetter)
        {
            string[] drives = Environment.GetLogicalDrives();
            for (int i = 0; i < drives.Length; i++)
            {
                // GetLogicalDrives yields entries like "C:\\", so a match needs driveLetter as
                // "C:"; "C" or "C:\\" never match, and any logical drive, local or network, counts
                // as mapped.
                if (driveLetter + "\\" == drives[i]) return true;
            }
            return false;
        }

        /// <summary>
        /// Builds "A:" through "Z:" and removes every existing drive name with its backslash
        /// stripped; returns the first letter left, or null when all 26 are in use.
        /// </summary>
        public static string GetFirstFreeDriveLetter() => Enumerable.Range(0x41, 26).Select(c => ((Char)c).ToString() + ":").Except(DriveInfo.GetDrives().Select(drive => drive.Name.Replace(@"\", ""))).FirstOrDefault();
    }
}
