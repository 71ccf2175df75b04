using System;
using DriveLocking;
using Xunit;

namespace Tests
{
    public class DriveLockingTests
    {
        private static readonly DriveLockingProvider Provider = DriveLockingProvider.Instance;

        private static void WithLockableVolume(Action action)
        {
            Provider.LockableVolumes.Add(new Tuple<string, string>(@"E:\", "Projects"));
            try
            {
                action();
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
        public void StartLockingAnswersNoneWithoutVolumesAndSuccessWithOne()
        {
            Assert.Equal(LockingResult.NONE, Provider.StartLocking().Result);

            WithLockableVolume(() =>
            {
                Assert.Equal(LockingResult.SUCCESS, Provider.StartLocking().Result);
                // Already started counts as success.
                Assert.Equal(LockingResult.SUCCESS, Provider.StartLocking().Result);
            });
        }

        [Fact]
        public void StopLockingAnswersSuccessAfterAStartAndErrorWhenNothingRuns()
        {
            Assert.Equal(LockingResult.ERROR, Provider.StopLocking());

            WithLockableVolume(() =>
            {
                Provider.StartLocking().Wait();

                Assert.Equal(LockingResult.SUCCESS, Provider.StopLocking());
                Assert.Equal(LockingResult.ERROR, Provider.StopLocking());
            });
        }
    }
}
