/*
 * Tests the one shared DriveLockingProvider instance: a scan finds nothing to lock, StartLocking
 * answers NONE with an empty volume list and SUCCESS once a volume is listed, and StopLocking
 * answers SUCCESS only after a start. The instance and its list outlive each test, so every test
 * that adds a volume goes through WithLockableVolume.
 */
using System;
using System.Threading.Tasks;
using DriveLocking;
using Xunit;

namespace Tests
{
    public class DriveLockingTests
    {
        private static readonly DriveLockingProvider Provider = DriveLockingProvider.Instance;

        /// <summary>
        /// Adds an E: volume for the action, then stops locking and clears the list even when an
        /// assertion fails, so the next test finds the provider stopped and empty.
        /// </summary>
        private static async Task WithLockableVolume(Func<Task> action)
        {
            Provider.LockableVolumes.Add(new Tuple<string, string>(@"E:\", "Projects"));
            try
            {
                await action();
            }
            finally
            {
                Provider.StopLocking();
                Provider.LockableVolumes.Clear();
            }
        }

        [Fact]
        public void ScanFindsNothingLockableOnThisMachine()
        {
            // No network drive, no virtual storage volume, and the licence refuses Pro.
            Provider.ScanforLockableVolumes();

            Assert.Empty(Provider.LockableVolumes);
        }

        [Fact]
        public async Task StartLockingAnswersNoneWithoutVolumesAndSuccessWithOne()
        {
            // No volume is listed yet, so there is nothing to start.
            Assert.Equal(LockingResult.NONE, await Provider.StartLocking());

            await WithLockableVolume(async () =>
            {
                Assert.Equal(LockingResult.SUCCESS, await Provider.StartLocking());
                // Already started counts as success.
                Assert.Equal(LockingResult.SUCCESS, await Provider.StartLocking());
            });
        }

        [Fact]
        public async Task StopLockingAnswersSuccessAfterAStartAndErrorWhenNothingRuns()
        {
            // Nothing has been started, so stopping answers ERROR.
            Assert.Equal(LockingResult.ERROR, Provider.StopLocking());

            await WithLockableVolume(async () =>
            {
                await Provider.StartLocking();

                Assert.Equal(LockingResult.SUCCESS, Provider.StopLocking());
                // The first stop ended locking, so a second stop finds nothing running.
                Assert.Equal(LockingResult.ERROR, Provider.StopLocking());
            });
        }
    }
}
