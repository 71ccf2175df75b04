/*
 * Gathers the computer's model and manufacturer, and whether a connected network adapter is Wi-Fi,
 * using two independent WMI queries that each swallow their own errors. Either query can create
 * the result, so it may carry only some fields. It is null when neither query returns a row.
 */
using log4net;
using System;
using System.Management;
using System.Reflection;

namespace Utilities.Hardware
{
    public static class SystemInformation
    {
        #region Statics

        private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
        #region Public Methods

        public static ExtendedSystemInfo GetHardWareInformation()
        {
            ExtendedSystemInfo extendedSystemInfo = null;

            try
            {
                using ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher($"SELECT Model, Manufacturer FROM Win32_ComputerSystem");

                using ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    // Each row replaces the object, so the last row of Win32_ComputerSystem wins.
                    extendedSystemInfo = new ExtendedSystemInfo
                    {
                        ModelName = Convert.ToString(managementObject.Properties["Model"].Value).Trim(),
                        Manufacturer = Convert.ToString(managementObject.Properties["Manufacturer"].Value).Trim()
                    };
                }
            }
            catch { }

            try
            {
                using ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher($"SELECT NetConnectionID FROM Win32_NetworkAdapter WHERE NetConnectionStatus = 2");

                using ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();
                // The WHERE clause limits the rows by NetConnectionStatus. Each row overwrites
                // Wifi, so the flag comes from the last adapter enumerated and is true when its
                // connection name equals 'WI-FI' ignoring case.
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    if (extendedSystemInfo == null)
                        extendedSystemInfo = new ExtendedSystemInfo();

                    extendedSystemInfo.Wifi = Convert.ToString(managementObject.Properties["NetConnectionID"].Value).Trim().Equals("WI-FI", StringComparison.InvariantCultureIgnoreCase);
                }
            }
            catch { }

            return extendedSystemInfo;
        }

        #endregion
    }
}
