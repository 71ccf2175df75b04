/*
 * Tests SettingProvider against the registry values under SpecificSettingBase.RegistryKey. Names
 * are matched without regard to case, values round-trip through the registry, and a setting with a
 * detail keeps one value per detail, named by the setting followed by the detail. xUnit builds a
 * new instance for each test and calls Dispose after it; Dispose deletes every value these tests
 * write, so each test starts from absent values and their defaults. Wrong names, value types and
 * details, and operations a setting does not offer, must throw.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Resources.Types;
using Settings;
using Utilities.Formatting;
using Utilities.OperatingSystem;
using Xunit;

namespace Tests
{
    public class SettingsTests : IDisposable
    {
        private static readonly SettingProvider Provider = SettingProvider.Instance;

        /// <summary>
        /// Reads the value straight from the registry, past the provider, so a test sees what was
        /// stored; null when the value is absent.
        /// </summary>
        private static object Stored(string valueName) => Registry.GetValue(SpecificSettingBase.RegistryKey, valueName, null);

        public void Dispose()
        {
            // key is null when the subkey does not exist, and DeleteValue with false passes over
            // values that are absent.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SpecificSettingBase.SubKey, true))
            {
                foreach (var valueName in new[] { "CurrentLanguage", "NotificationEnabled", "BetaUpdatesEnabled", "DebugLoggingEnabled", "AlertOptOutCloseNotification", "UserApiCookies" })
                    key?.DeleteValue(valueName, false);
            }
        }

        [Fact]
        public void SettingsAreWrittenToAndReadFromTheRegistry()
        {
            // The lower-case name still finds CurrentLanguage, and the value is stored under
            // CurrentLanguage.
            Provider.GetSetting("currentlanguage").SetValue("de");
            Provider.GetSetting("DebugLoggingEnabled").SetValue(true);

            Assert.Equal("de", Stored("CurrentLanguage"));
            Assert.Equal("de", Provider.GetSetting("CurrentLanguage").GetValue<string>());
            // A true bool is stored as the number 1 and read back as true.
            Assert.Equal(1, Stored("DebugLoggingEnabled"));
            Assert.True(Provider.GetSetting("DebugLoggingEnabled").GetValue<bool>());
        }

        [Fact]
        public void BooleanSettingsReturnTheirDefaultWhileAbsent()
        {
            // With nothing stored, NotificationEnabled defaults to true and BetaUpdatesEnabled to
            // false; once false is stored, the stored value wins.
            Assert.True(Provider.GetSetting("NotificationEnabled").GetValue<bool>());
            Assert.False(Provider.GetSetting("BetaUpdatesEnabled").GetValue<bool>());

            Provider.GetSetting("NotificationEnabled").SetValue(false);

            Assert.False(Provider.GetSetting("NotificationEnabled").GetValue<bool>());
        }

        [Fact]
        public void DetailSettingsAreStoredUnderTheSettingNameAndDetail()
        {
            var alertOptOut = Provider.GetSetting("AlertOptOut");
            // Written with the detail in lower case and read with CloseNotification; registry
            // value names ignore case, so both reach AlertOptOutCloseNotification.
            alertOptOut.SetValue(true, "closenotification");

            Assert.True(alertOptOut.GetValue<bool>("CloseNotification"));

            // DeleteValue without a detail removes the stored value, after which reading falls
            // back to false.
            alertOptOut.DeleteValue();

            Assert.Null(Stored("AlertOptOutCloseNotification"));
            Assert.False(alertOptOut.GetValue<bool>("CloseNotification"));

            var userApi = Provider.GetSetting("UserApi");
            // A byte array round-trips under UserApiCookies, and DeleteValue with the detail
            // removes just that value.
            userApi.SetValue(new byte[] { 1, 2, 3 }, "Cookies");

            Assert.Equal(new byte[] { 1, 2, 3 }, userApi.GetValue<byte[]>("Cookies"));

            userApi.DeleteValue("Cookies");

            Assert.Null(Stored("UserApiCookies"));
        }

        [Fact]
        public void WrongNamesTypesAndDetailsAreRefused()
        {
            // A blank or unknown name is refused by GetSetting itself; a wrong value type, a null
            // value or an unknown detail is refused only by SetValue or GetValue. ReleaseType
            // cannot be written and CurrentLanguage cannot be deleted: both throw
            // NotImplementedException.
            Assert.Throws<ArgumentException>(() => Provider.GetSetting(" "));
            Assert.Throws<ArgumentException>(() => Provider.GetSetting("NoSuchSetting"));
            Assert.Throws<NotSupportedException>(() => Provider.GetSetting("CurrentLanguage").SetValue(1));
            Assert.Throws<ArgumentNullException>(() => Provider.GetSetting("CurrentLanguage").SetValue<string>(null));
            Assert.Throws<NotSupportedException>(() => Provider.GetSetting("BetaUpdatesEnabled").GetValue<string>());
            Assert.Throws<NotSupportedException>(() => Provider.GetSetting("AlertOptOut").SetValue("yes", "CloseNotification"));
            Assert.Throws<ArgumentException>(() => Provider.GetSetting("UserApi").GetValue<byte[]>("Password"));
            Assert.Throws<NotImplementedException>(() => Provider.GetSetting("ReleaseType").SetValue(ReleaseTypeEnum.Beta));
            Assert.Throws<NotSupportedException>(() => Provider.GetSetting("ReleaseType").GetValue<int>());
            Assert.Throws<NotImplementedException>(() => Provider.GetSetting("CurrentLanguage").DeleteValue());
        }

        [Fact]
        public void ApplicationFactsComeFromTheBuild()
        {
            Version version = Provider.ApplicationVersion;

            Assert.Equal(string.Format("{0} ({1})", version.ToFriendlyString(false), version.Revision), Stored("BuildVersion"));
            // A Release build: the release type reads Release, and test updates are off.
            Assert.Equal(ReleaseTypeEnum.Release, Provider.AppReleaseType);
            Assert.Equal("Release", Provider.GetSetting("ReleaseType").GetValue<string>());
            Assert.False(Provider.CheckForTestUpdates);
            // AppDataPath joins the roaming application data folder with APP_FOLDERNAME; the logo
            // path lies under content in the executable's folder, which must exist.
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), SettingProvider.APP_FOLDERNAME), Provider.AppDataPath);
            Assert.True(Directory.Exists(Provider.ExecutablePath));
            Assert.Equal(Path.Combine(Provider.ExecutablePath, "content/Logo.png"), Provider.CompleteLogoPath);
            // OSVersion answers UNKNOWN, the enum's default, for a version that OSVersionInfo's
            // table does not list, while the build number comes straight from Environment.
            Assert.Equal(OSVersion.UNKNOWN, Provider.OSVersion);
            Assert.Equal(Environment.OSVersion.Version.Build, Provider.OSVersionBuild);
        }
    }
}
