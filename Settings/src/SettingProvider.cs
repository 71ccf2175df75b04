/*
 * Serves as the process-wide entry point to the settings: one lazily created instance registers
 * eight setting objects and looks them up by class name. It also builds file paths from the user's
 * application data folder and from the running assembly's folder. Version and OS details are
 * cached on first read. Reading ApplicationVersion has a side effect: on its first read it builds
 * a display string from the assembly version and release type and writes it into the BuildVersion
 * setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Utilities.Formatting;
using LongPath;

using Settings.Interfaces;
using Utilities.OperatingSystem;
using Resources.Types;
using Settings.Setting;

namespace Settings
{
    public class SettingProvider : ISetting, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the first read.
        /// </summary>
        private static SettingProvider m_SettingProvider = null;

        public event PropertyChangedEventHandler PropertyChanged;

        public const string APPLICATION_NAME = "Mimiq";
        public const string APP_FOLDERNAME = "Mimiq";
        public const string LOG = "Mimiq.log";
        public const string INSTALLERLOG = "Installer.log";
        public const string ACKNOWLEDGMENTS = @"content/Acknowledgments.pdf";
        public const string LOGO = @"content/Logo.png";
        public const string ICON = @"content/Logo.ico";

        public bool StartedWithAutostartArguments { get; set; }

        /// <summary>
        /// The order of registration is the search order of GetSetting; if two names match, the
        /// first one wins.
        /// </summary>
        private List<ISpecificSetting> m_SpecificSettings = new List<ISpecificSetting>();

        /// <summary>
        /// Private, so Instance is the only way to obtain the object.
        /// </summary>
        private SettingProvider()
        {
            m_SpecificSettings.Add(new CurrentLanguage());
            m_SpecificSettings.Add(new NotificationEnabled());
            m_SpecificSettings.Add(new BetaUpdatesEnabled());
            m_SpecificSettings.Add(new ReleaseType());
            m_SpecificSettings.Add(new BuildVersion());
            m_SpecificSettings.Add(new DebugLoggingEnabled());
            m_SpecificSettings.Add(new UserApi());
            m_SpecificSettings.Add(new AlertOptOut());
        }

        public static SettingProvider Instance
        {
            get
            {
                // Created on first access and reused afterwards.
                if (m_SettingProvider == null)
                {
                    m_SettingProvider = new SettingProvider();
                }

                return m_SettingProvider;
            }
        }

        /// -----------------------------------------------------------------
        /// <inheritdoc />
        /// -----------------------------------------------------------------

        public IReadOnlyList<ISpecificSetting> Settings => m_SpecificSettings;

        /// -----------------------------------------------------------------
        /// <inheritdoc />
        /// -----------------------------------------------------------------

        public bool CheckForTestUpdates => AppReleaseType == ReleaseTypeEnum.Alpha;

        /// <summary>
        /// nameof and SettingName both come from the class name, so this lookup stays in step with
        /// it.
        /// </summary>
        public ReleaseTypeEnum AppReleaseType => Instance.GetSetting(nameof(ReleaseType)).GetValue<ReleaseTypeEnum>();

        /// <summary>
        /// Per-user roaming ApplicationData folder joined with APP_FOLDERNAME.
        /// </summary>
        public string AppDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), APP_FOLDERNAME);

        /// <summary>
        /// Folder of the assembly that ApplicationInfo picks, used as the base for the content
        /// files below; e.g. CompleteLogoPath joins it with content/Logo.png.
        /// </summary>
        public string ExecutablePath => Path.GetDirectoryName(ApplicationInfo.ApplicationLocation);

        public string CompleteInstallerLogPath => Path.Combine(Instance.AppDataPath, INSTALLERLOG);

        public string CompleteAcknowledgementsPath => Path.Combine(Instance.ExecutablePath, ACKNOWLEDGMENTS);

        public string CompleteLogoPath => Path.Combine(Instance.ExecutablePath, LOGO);

        public string CompleteIconPath => Path.Combine(Instance.ExecutablePath, ICON);

        /// -----------------------------------------------------------------
        /// <inheritdoc />
        /// -----------------------------------------------------------------
        public ISpecificSetting GetSetting(string settingName)
        {
            if (string.IsNullOrWhiteSpace(settingName))
            {
                throw new ArgumentException("The provided setting name is null");
            }

            // Case-insensitive, culture-aware match against each setting's class name, so
            // "releasetype" finds ReleaseType.
            var setting = Settings.FirstOrDefault(x => x.SettingName.Equals(settingName, StringComparison.CurrentCultureIgnoreCase));

            if (setting == null)
            {
                // Unknown names throw instead of returning null, so callers need no null check.
                throw new ArgumentException("The provided setting name '" + settingName + "' does not exist");
            }

            return setting;
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is passed.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }



        private Version m_ApplicationVersion;
        public Version ApplicationVersion
        {
            get
            {
                // Computed once; the BuildVersion write below happens only on this first read.
                if (m_ApplicationVersion == null)
                {
                    m_ApplicationVersion = ApplicationInfo.ApplicationVersion;

                    // Alpha appends " - α", Beta appends " - β", and any other type appends
                    // nothing.
                    var releaseTypeString = AppReleaseType == ReleaseTypeEnum.Alpha
                        ? " - α"
                        : AppReleaseType == ReleaseTypeEnum.Beta
                            ? " - β"
                            : string.Empty;

                    // E.g. Revision 500 on a Beta build stores the friendly version text followed
                    // by " (500) - β"; SetValue infers T = string, which BuildVersion requires.
                    GetSetting(nameof(BuildVersion)).SetValue(string.Format("{0} ({1}){2}", m_ApplicationVersion.ToFriendlyString(false), m_ApplicationVersion.Revision, releaseTypeString));
                }

                return m_ApplicationVersion;
            }
        }

        private OSVersion m_OSVersion;
        public OSVersion OSVersion
        {
            get
            {
                // Queried again for as long as the cached value is still UNKNOWN.
                if (m_OSVersion == OSVersion.UNKNOWN)
                {
                    m_OSVersion = OSVersionInfo.GetOSVersion();
                }

                return m_OSVersion;
            }
        }

        /// <summary>
        /// -1 marks 'not fetched yet'; if the query itself returns -1, it is repeated on each read.
        /// </summary>
        private int m_OSVersionBuild = -1;
        public int OSVersionBuild
        {
            get
            {
                if (m_OSVersionBuild == -1)
                {
                    m_OSVersionBuild = OSVersionInfo.GetOSVersionBuild();
                }

                return m_OSVersionBuild;
            }
        }
    }
}
