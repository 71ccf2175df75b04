/*
 * Identifies the running Windows version by building a number from Environment.OSVersion and
 * looking it up in a fixed table. It reports the build number separately and offers a native call
 * that changes the process error mode.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Utilities.OperatingSystem
{
    public static class OSVersionInfo
    {
        public static OSVersion GetOSVersion()
        { 
            System.OperatingSystem os = Environment.OSVersion;
            // Platform, major and minor are joined as digits and then parsed. For example,
            // PlatformID value 2 with version 6.1 gives "261", the WIN7_WIN2008SERVER_R2 key.
            int winVersionNumeric = Int32.Parse(string.Format("{0}{1}{2}", (int)os.Platform, os.Version.Major, os.Version.Minor));

            OSVersion winVersion = OSVersion.NOT_SET;
            KnownOSVersions.TryGetValue(winVersionNumeric, out winVersion);

            return winVersion;
        }

        public static int GetOSVersionBuild()
        {
            return Environment.OSVersion.Version.Build;
        }

        #region Member variables

        /// <summary>
        /// Keys are digit strings read as integers, so leading zeros vanish: platform 0 with
        /// version 0.0 gives "000", which is key 0.
        /// </summary>
        private static Dictionary<int, OSVersion> KnownOSVersions = new Dictionary<int, OSVersion>() 
        {
            { 0, OSVersion.WIN31 },
            { 140, OSVersion.WIN95 },
            { 1410, OSVersion.WIN98 },
            { 1490, OSVersion.WINME },
            { 2351, OSVersion.NT351 },
            { 240, OSVersion.NT40 },
            { 250, OSVersion.WIN2000 },
            { 251, OSVersion.WINXP },
            { 252, OSVersion.WIN2003 },
            { 260, OSVersion.VISTA_WIN2008SERVER },
            { 261, OSVersion.WIN7_WIN2008SERVER_R2 },
            { 262, OSVersion.WIN8_WIN2012SERVER },
            { 263, OSVersion.WIN81_WIN2012SERVER_R2 },
            { 2100, OSVersion.WIN10 },
            { 300, OSVersion.WINCE },
            { -1, OSVersion.UNKNOWN }
        };

        #endregion Member variables
    }

    public static class SuppressWarning
    {
        [Flags]
        public enum ErrorModes : uint
        {
            SYSTEM_DEFAULT = 0x0,
            SEM_FAILCRITICALERRORS = 0x0001,
            SEM_NOALIGNMENTFAULTEXCEPT = 0x0004,
            SEM_NOGPFAULTERRORBOX = 0x0002,
            SEM_NOOPENFILEERRORBOX = 0x8000
        }

        /// <summary>
        /// SetErrorMode replaces the process error mode and returns the previous one, which is
        /// discarded here.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern ErrorModes SetErrorMode(ErrorModes uMode);

        public static void SuppressWindowsErrorReportingDialog()
        {
            // Only SEM_FAILCRITICALERRORS is set, so critical-error message boxes are not shown
            // and the failing call receives the error instead.
            SetErrorMode(ErrorModes.SEM_FAILCRITICALERRORS);
        }
    }

}
