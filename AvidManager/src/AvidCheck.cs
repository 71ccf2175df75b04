/*
 * Finds the Media Composer executable through the machine-wide App Paths registry entry, reads its
 * product version, and rates the install as valid, invalid or missing against the allowed range;
 * the path and version stay in static fields for later callers.
 */
using log4net;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Reflection;
using static Resources.Constants;

namespace AvidManager
{
    public class AvidCheck
    {
        private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static string? avidFilePath;
        public static Version? version;

        public static AvidStatus AvidVersionCheck()
        {
            m_Logger.Info("Checking Avid version");

            using (RegistryKey? key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\AvidMediaComposer.exe"))
            {
                // The key's unnamed default value holds the executable path; if the key is absent,
                // the null-conditional leaves the path null.
                avidFilePath = (string?)key?.GetValue("");
            }

            if (avidFilePath != null)
            {
                // ProductVersion must parse as a Version, so "2023.8" works, while a null or
                // non-numeric value throws.
                version = new Version(FileVersionInfo.GetVersionInfo(avidFilePath).ProductVersion!);

                // Both bounds are inclusive.
                if (AVID_ALLOWED_VERSION_MIN <= version && version <= AVID_ALLOWED_VERSION_MAX)
                {
                    m_Logger.Info("Avid version valid");
                    return AvidStatus.VALID;
                }

                m_Logger.Info("Avid version invalid");
                return AvidStatus.INVALID;
            }

            m_Logger.Info("Avid Media Composer missing");
            return AvidStatus.MISSING;
        }
    }

    public enum AvidStatus
    {
        VALID,
        INVALID,
        MISSING
    }
}
