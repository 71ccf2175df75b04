/*
 * Reads the total byte size of a drive's recycle bin through SHQueryRecycleBin, picking a struct
 * with 8-byte packing for a 64-bit process and 4-byte packing otherwise. Any exception makes the
 * method return 0.
 */
using System;
using System.Runtime.InteropServices;

namespace Utilities.FileSystem
{
    /// <summary>
    /// Helper methods for the recycle bin of windows.
    /// </summary>
    public static class RecycleBinHelper
    {
        /// <summary>
        /// With Pack = 8, i64Size starts at offset 8 after 4 padding bytes, giving a 24-byte
        /// struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct SHQUERYRBINFO_x64
        {
            public Int32 cbSize;
            public Int64 i64Size;
            public Int64 i64NumItems;
        }

        /// <summary>
        /// With Pack = 4, i64Size follows cbSize directly at offset 4, giving a 20-byte struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct SHQUERYRBINFO_x86
        {
            public Int32 cbSize;
            public Int64 i64Size;
            public Int64 i64NumItems;
        }

        [DllImport("shell32.dll", EntryPoint = "SHQueryRecycleBin", SetLastError = false, ExactSpelling = false)]
        private static extern Int32 SHQueryRecycleBin_x64(
                                    string pszRootPath,
                                    ref SHQUERYRBINFO_x64 pSHQueryRBInfo);

        [DllImport("shell32.dll", EntryPoint = "SHQueryRecycleBin", SetLastError = false, ExactSpelling = false)]
        private static extern Int32 SHQueryRecycleBin_x86(
                                    string pszRootPath,
                                    ref SHQUERYRBINFO_x86 pSHQueryRBInfo);

        public static long GetSizeOfRecycleBin(string driveLetter)
        {
            try
            {
                // Both checks are needed: a 32-bit process on a 64-bit OS takes the 4-byte-packed
                // branch.
                if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess)
                {
                    var recycleBinInfo = new SHQUERYRBINFO_x64();

                    // cbSize carries the marshaled size, 24 here, so the native call knows the
                    // layout it is writing into.
                    recycleBinInfo.cbSize = Marshal.SizeOf(typeof(SHQUERYRBINFO_x64));

                    SHQueryRecycleBin_x64(driveLetter, ref recycleBinInfo);
                    return recycleBinInfo.i64Size;
                }
                else
                {
                    var recycleBinInfo = new SHQUERYRBINFO_x86();

                    // Here the marshaled size is 20.
                    recycleBinInfo.cbSize = Marshal.SizeOf(typeof(SHQUERYRBINFO_x86));

                    SHQueryRecycleBin_x86(driveLetter, ref recycleBinInfo);
                    return recycleBinInfo.i64Size;
                }
            }
            catch
            {
                return 0;
            }
        }
    }
}
