/*
 * Ejects a volume given a drive letter such as "E:". That form serves both the "\\.\E:" device
 * path and the match against DriveInfo names with the trailing backslash trimmed. EjectDrive first
 * runs control codes on a volume handle: flush, allow removal, lock, dismount, eject, unlock.
 * Whatever those return, success is judged afterwards by whether the letter is still among ready
 * drives. If it is, the parent device is ejected through UsbEject and the check repeats. The lock,
 * dismount, eject and unlock helpers throw Win32Exception on failure, while flush and
 * allow-removal only log.
 */
using log4net;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Utilities.Hardware;

namespace Utilities.Volumes
{
    public static class VolumeHelper
    {
        private static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// errorMessage holds the exception message from the handle sequence only, or null when
        /// that sequence threw nothing.
        /// </summary>
        public static bool EjectDrive(string driveLetter, string FileSystem, out string errorMessage)
        {
            m_Logger.Debug("Trying to eject " + driveLetter);

            // The result is not used; the drive listing afterwards decides.
            EjectDevice(driveLetter, FileSystem, out errorMessage);
            if (EjectDeviceSucceeded(driveLetter))
            {
                return true;
            }
            else
            {
                m_Logger.Debug("Eject " + driveLetter + " failed (" + errorMessage + "), trying to eject parent");

                // This result is ignored too; only the second listing check decides.
                EjectDeviceParent(driveLetter);

                if (EjectDeviceSucceeded(driveLetter))
                    return true;

                m_Logger.Debug("Eject parent of " + driveLetter + " failed");
            }

            return false;
        }

        private static bool EjectDeviceParent(string driveLetter)
        {
            try
            {
                UsbEject.VolumeDeviceClass volumeDeviceClass = new UsbEject.VolumeDeviceClass();
                foreach (UsbEject.Volume device in volumeDeviceClass.Devices)
                {
                    if (device.LogicalDrive != null && device.LogicalDrive.Equals(driveLetter))
                    {
                        var result = device.Eject(false);

                        if (!String.IsNullOrEmpty(result))
                            m_Logger.Debug("Eject parent of " + driveLetter + " returned: " + result);

                        // True means a matching volume was found and Eject ran, whatever string it
                        // returned.
                        return true;
                    }
                }
            }
            catch (Exception exception)
            {
                m_Logger.Debug("Exception occured on Eject parent of " + driveLetter + " ErrorMessage: " + exception.Message);
            }

            return false;
        }

        private static bool EjectDeviceSucceeded(string driveLetter)
        {
            // Drives that are not ready are skipped, so a letter still listed without ready media
            // counts as ejected. Example: name "E:\" trims to "E:", compared case-sensitively.
            foreach (DriveInfo driveInfo in DriveInfo.GetDrives().Where((drive) => drive.IsReady))
            {
                if (driveInfo.Name.TrimEnd('\\') == driveLetter)
                    return false;
            }

            return true;
        }

        private static bool EjectDevice(string driveLetter, string FileSystem, out string errorMessage)
        {
            errorMessage = null;

            IntPtr hVolume = IntPtr.Zero;
            try
            {
                // This first handle is opened read/write only for the flush; it is then closed and
                // the volume reopened read-only for the control codes.
                hVolume = CreateDeviceHandle(driveLetter, DeviceHelper.EFileAccess.GenericRead | DeviceHelper.EFileAccess.GenericWrite);

                // A failed flush is only logged and the sequence goes on.
                FlushCacheOnDevice(driveLetter, hVolume);
                CloseDeviceHandle(driveLetter, hVolume);
                // Cleared, so that a failed reopen leaves finally no closed handle to close again.
                hVolume = IntPtr.Zero;

                hVolume = CreateDeviceHandle(driveLetter, DeviceHelper.EFileAccess.GenericRead);

                // Allow-removal works the same way: its result is only logged.
                AllowEjectOnDevice(driveLetter, hVolume);

                // LockDevice throws rather than returning false, so a failed lock reaches the
                // catch below with its message.
                if (LockDevice(driveLetter, hVolume))
                {
                    // A null FileSystem throws here and is reported through errorMessage like any
                    // other failure.
                    if (FileSystem.StartsWith("HFS", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // For HFS volumes, dismount and unlock failures are ignored; only the
                        // eject call can fail the attempt.
                        try
                        {
                            DismountVolume(driveLetter, hVolume);
                        }
                        catch
                        { }

                        EjectDevice(driveLetter, hVolume);

                        try
                        {
                            UnlockDevice(driveLetter, hVolume);
                        }
                        catch { }

                        return true;
                    }
                    else if ((DismountVolume(driveLetter, hVolume)) &&
                             (EjectDevice(driveLetter, hVolume)) &&
                             (UnlockDevice(driveLetter, hVolume)))
                    {
                        // Each step in the condition throws instead of returning false, so
                        // reaching here means dismount, eject and unlock all succeeded.
                        return true;
                    }
                }
            }
            catch (Exception exception)
            {
                errorMessage = exception.Message;
                return false;
            }
            finally
            {
                try
                {
                    // Runs on every exit. When the first CreateDeviceHandle threw, hVolume is
                    // still IntPtr.Zero and the failing close is swallowed.
                    CloseDeviceHandle(driveLetter, hVolume);
                }
                catch
                {
                }
            }

            return false;
        }

        private static IntPtr CreateDeviceHandle(string driveLetter, DeviceHelper.EFileAccess fileAccess)
        {
            // Example: "E:" becomes the device path "\\.\E:". Read and write sharing lets the open
            // succeed while other handles to the volume exist.
            IntPtr hVolume = DeviceHelper.CreateFile(@"\\.\" + driveLetter,
                                                         fileAccess,
                                                         DeviceHelper.EFileShare.Read | DeviceHelper.EFileShare.Write,
                                                         IntPtr.Zero,
                                                         DeviceHelper.EFileCreation.OpenExisting,
                                                         DeviceHelper.EFileAttributes.None,
                                                         IntPtr.Zero);

            // Read right after CreateFile and before logging, so later native calls cannot replace
            // the error code.
            int LastError = Marshal.GetLastWin32Error();

            // -1 is INVALID_HANDLE_VALUE, the failure result of CreateFile.
            if (hVolume.ToInt32() == -1)
            {
                m_Logger.Warn("Could not create DeviceHandle to " + driveLetter + ".");
                throw new Win32Exception(LastError);
            }

            return hVolume;
        }

        private static void CloseDeviceHandle(string driveLetter, IntPtr deviceHandle)
        {
            if (!DeviceHelper.CloseHandle(deviceHandle))
            {
                m_Logger.Warn("Could not close DeviceHandle to " + driveLetter + ".");
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        private static bool FlushCacheOnDevice(string driveLetter, IntPtr deviceHandle)
        {
            bool OK = DeviceHelper.FlushFileBuffers(deviceHandle);

            if (!OK)
                m_Logger.Warn("Could not flush cache to " + driveLetter + ". Error: " + new Win32Exception(Marshal.GetLastWin32Error()).Message);

            return OK;
        }

        private static bool AllowEjectOnDevice(string driveLetter, IntPtr deviceHandle)
        {
            // PreventMediaRemoval false asks the device to lift a removal lock; the struct is
            // marshalled into unmanaged memory for DeviceIoControl.
            DeviceHelper.PREVENT_MEDIA_REMOVAL fileMediaRemoval = new DeviceHelper.PREVENT_MEDIA_REMOVAL { PreventMediaRemoval = false };
            IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(fileMediaRemoval));
            Marshal.StructureToPtr(fileMediaRemoval, buffer, true);

            bool OK = DeviceHelper.DeviceIoControl(deviceHandle, DeviceHelper.IOCTL_STORAGE_MEDIA_REMOVAL, buffer,
                                      (uint)Marshal.SizeOf(fileMediaRemoval), IntPtr.Zero, 0, out uint Ret, IntPtr.Zero);

            if (!OK)
            {
                m_Logger.Warn("Could not allow eject on " + driveLetter + ". Error: " + new Win32Exception(Marshal.GetLastWin32Error()).Message);
            }

            Marshal.FreeHGlobal(buffer);

            return OK;
        }

        private static bool LockDevice(string driveLetter, IntPtr deviceHandle)
        {
            // Locking fails while other processes hold the volume open, and the exception carries
            // that native error.
            bool OK = DeviceHelper.DeviceIoControl(deviceHandle, DeviceHelper.FSCTL_LOCK_VOLUME, IntPtr.Zero, 0,
                                      IntPtr.Zero, 0, out uint Ret, IntPtr.Zero);

            // These four control-code helpers throw on failure, so their bool result is only ever
            // true.
            if (!OK)
                throw new Win32Exception(Marshal.GetLastWin32Error());

            return OK;
        }

        private static bool DismountVolume(string driveLetter, IntPtr deviceHandle)
        {
            bool OK = DeviceHelper.DeviceIoControl(deviceHandle, DeviceHelper.FSCTL_DISMOUNT_VOLUME, IntPtr.Zero, 0,
                                      IntPtr.Zero, 0, out uint Ret, IntPtr.Zero);

            if (!OK)
                throw new Win32Exception(Marshal.GetLastWin32Error());

            return OK;
        }

        private static bool EjectDevice(string driveLetter, IntPtr deviceHandle)
        {
            bool OK = DeviceHelper.DeviceIoControl(deviceHandle, DeviceHelper.IOCTL_STORAGE_EJECT_MEDIA, IntPtr.Zero, 0,
                                      IntPtr.Zero, 0, out uint Ret, IntPtr.Zero);

            if (!OK)
                throw new Win32Exception(Marshal.GetLastWin32Error());

            return OK;
        }

        private static bool UnlockDevice(string driveLetter, IntPtr deviceHandle)
        {
            // Releases the lock taken by LockDevice on the same handle.
            bool OK = DeviceHelper.DeviceIoControl(deviceHandle, DeviceHelper.FSCTL_UNLOCK_VOLUME, IntPtr.Zero, 0,
                                      IntPtr.Zero, 0, out uint Ret, IntPtr.Zero);

            if (!OK)
                throw new Win32Exception(Marshal.GetLastWin32Error());

            return OK;
        }
    }
}
