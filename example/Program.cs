/*
 * Calls each part once, in order, and prints what it answers: AvidCheck's version check, the
 * application version and its BuildVersion setting, then a start of drive locking, the lockable
 * volumes and a stop. Main blocks on StartLocking's task through Result, so the start has finished
 * before its answer is turned into text and before the volumes are listed.
 */
using System;
using AvidManager;
using DriveLocking;
using Localization;
using log4net.Config;
using Settings;

namespace Example
{
    /// <summary>
    /// Starts the parts together, as the desktop program does, and prints what they answer.
    /// </summary>
    internal static class Program
    {
        private static int Main()
        {
            // Sets up log4net's basic console logging before any part runs, so their log lines
            // show.
            BasicConfigurator.Configure();

            Console.WriteLine("Avid version check: " + AvidCheck.AvidVersionCheck());

            Console.WriteLine("Application version: " + SettingProvider.Instance.ApplicationVersion);
            Console.WriteLine("BuildVersion setting: " + SettingProvider.Instance.GetSetting("BuildVersion").GetValue<string>());

            LockingResult startResult = DriveLockingProvider.Instance.StartLocking().Result;
            // SUCCESS and NONE each have their own text; any other answer shows the local locking
            // error.
            string startText = startResult == LockingResult.SUCCESS
                ? Localized.BinLockingActivated
                : startResult == LockingResult.NONE
                    ? Localized.BinLockingNoVolumesFound
                    : Localized.EnableLocalLockingError;
            Console.WriteLine("Start locking: " + startResult + " (" + startText + ")");

            foreach (var volume in DriveLockingProvider.Instance.LockableVolumes)
                Console.WriteLine("Lockable volume: " + volume.Item1 + " " + volume.Item2);

            Console.WriteLine("Stop locking: " + DriveLockingProvider.Instance.StopLocking());

            return 0;
        }
    }
}
