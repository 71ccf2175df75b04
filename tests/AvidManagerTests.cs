/*
 * Tests AvidCheck.AvidVersionCheck through the App Paths key for AvidMediaComposer.exe under
 * HKEY_LOCAL_MACHINE. Without the key the check is expected to answer MISSING. With the key's
 * default value naming an assembly, that file's product version decides between VALID and INVALID.
 */
using AvidManager;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class AvidManagerTests
    {
        private const string AppPathsKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\AvidMediaComposer.exe";

        /// <summary>
        /// Writes executablePath as the key's default value, runs the check and deletes the key in
        /// finally, so no later test finds it; false lets the delete pass when the key is already
        /// gone.
        /// </summary>
        private static AvidStatus CheckWithRegistered(string executablePath)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(AppPathsKey))
            {
                key.SetValue("", executablePath);
            }

            try
            {
                return AvidCheck.AvidVersionCheck();
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(AppPathsKey, false);
            }
        }

        [Fact]
        public void AnswersMissingWithoutTheAppPathsKey()
        {
            Registry.LocalMachine.DeleteSubKeyTree(AppPathsKey, false);

            Assert.Equal(AvidStatus.MISSING, AvidCheck.AvidVersionCheck());
        }

        [Fact]
        public void AnswersValidWithinTheBoundsAndInvalidOutside()
        {
            // This test assembly's ProductVersion is 2020.6.0; AvidManager.dll's is 1.0.0.
            Assert.Equal(AvidStatus.VALID, CheckWithRegistered(typeof(AvidManagerTests).Assembly.Location));
            // 2020.6.0 lies inside Constants' range of 2018.1 to 2023.12, and 1.0.0 below it.
            Assert.Equal(AvidStatus.INVALID, CheckWithRegistered(typeof(AvidCheck).Assembly.Location));
        }
    }
}
