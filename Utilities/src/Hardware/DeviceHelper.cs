/*
 * Declares Win32 storage interop: control codes for locking, dismounting, media removal and
 * ejection, the flag enums CreateFile takes, kernel32 imports to open, control, flush and close a
 * device, and marshalled SCSI pass-through structures. A handle from CreateFile goes to
 * DeviceIoControl or FlushFileBuffers and must be released with CloseHandle.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Utilities.Hardware
{
    public static class DeviceHelper
    {
        #region IO Control Constants

        /// <summary>
        /// Packs a control code as device type in bits 16 and up, access in bits 14–15, function in
        /// bits 2–13 and method in bits 0–1. Device 9, function 6, method 0 and access 0 give
        /// 0x90018.
        /// </summary>
        static uint CTL_CODE(uint DeviceType, uint Function, uint Method, uint Access)
        { return ((DeviceType << 16) | (Access << 14) | (Function << 2) | Method); }

        /// <summary>
        /// Static initializers run in textual order, so these parts must stay above the codes built
        /// from them, or CTL_CODE would read zeros.
        /// </summary>
        static readonly uint FILE_DEVICE_FILE_SYSTEM = 0x00000009;
        static readonly uint FILE_DEVICE_MASS_STORAGE = 0x0000002d;
        static readonly uint METHOD_BUFFERED = 0;
        static readonly uint METHOD_IN_DIRECT = 1;
        static readonly uint METHOD_OUT_DIRECT = 2;
        static readonly uint METHOD_NEITHER = 3;
        static readonly uint FILE_ANY_ACCESS = 0;

        static readonly uint FILE_SPECIAL_ACCESS = (FILE_ANY_ACCESS);
        static readonly uint FILE_READ_ACCESS = (0x0001);   // file & pipe
        static readonly uint FILE_WRITE_ACCESS = (0x0002);  // file & pipe

        #endregion

        #region Enumerations

        /// <summary>
        /// Generic access rights occupying the top four bits of the access mask.
        /// </summary>
        [Flags]
        public enum EFileAccess : uint
        {
            GenericRead = 0x80000000,
            GenericWrite = 0x40000000,
            GenericExecute = 0x20000000,
            GenericAll = 0x10000000,
        }

        /// <summary>
        /// Mixes file attributes in the low bits with open flags in the high bits, as CreateFile
        /// takes both in one argument.
        /// </summary>
        [Flags]
        public enum EFileAttributes : uint
        {
            None = 0,
            Readonly = 0x00000001,
            Hidden = 0x00000002,
            System = 0x00000004,
            Directory = 0x00000010,
            Archive = 0x00000020,
            Device = 0x00000040,
            Normal = 0x00000080,
            Temporary = 0x00000100,
            SparseFile = 0x00000200,
            ReparsePoint = 0x00000400,
            Compressed = 0x00000800,
            Offline = 0x00001000,
            NotContentIndexed = 0x00002000,
            Encrypted = 0x00004000,
            Write_Through = 0x80000000,
            Overlapped = 0x40000000,
            NoBuffering = 0x20000000,
            RandomAccess = 0x10000000,
            SequentialScan = 0x08000000,
            DeleteOnClose = 0x04000000,
            BackupSemantics = 0x02000000,
            PosixSemantics = 0x01000000,
            OpenReparsePoint = 0x00200000,
            OpenNoRecall = 0x00100000,
            FirstPipeInstance = 0x00080000,
        }

        /// <summary>
        /// Not a flags enum: exactly one creation disposition is passed per call.
        /// </summary>
        public enum EFileCreation : uint
        {
            New = 1,
            CreateAlways = 2,
            OpenExisting = 3,
            OpenAlways = 4,
            TruncateExisting = 5,
        }

        [Flags]
        public enum EFileShare : uint
        {
            None = 0,
            Read = 1,
            Write = 2,
            Delete = 4,
        }

        #endregion
        #region DiskIO methods

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why a false return failed.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "DeviceIoControl", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        static public extern bool DeviceIoControl(
           IntPtr hDevice,
           uint dwIoControlCode,
           IntPtr lpInBuffer,
           uint nInBufferSize,
           IntPtr lpOutBuffer,
           uint nOutBufferSize,
           out uint lpBytesReturned,
           IntPtr lpOverlapped);

        /// <summary>
        /// Given as a literal rather than built with CTL_CODE.
        /// </summary>
        public static readonly uint IOCTL_SCSI_PASS_THROUGH = 315396;
        public static uint IOCTL_STORAGE_MEDIA_REMOVAL = CTL_CODE(FILE_DEVICE_MASS_STORAGE, 0x201, METHOD_BUFFERED, FILE_READ_ACCESS);
        /// <summary>
        /// Mass-storage device, function 0x202, buffered, read access: 0x2D0000 | 0x4000 | 0x808 =
        /// 0x2D4808.
        /// </summary>
        public static uint IOCTL_STORAGE_EJECT_MEDIA = CTL_CODE(FILE_DEVICE_MASS_STORAGE, 0x202, METHOD_BUFFERED, FILE_READ_ACCESS);

        public static uint FSCTL_LOCK_VOLUME = CTL_CODE(FILE_DEVICE_FILE_SYSTEM, 6, METHOD_BUFFERED, FILE_ANY_ACCESS);
        public static uint FSCTL_UNLOCK_VOLUME = CTL_CODE(FILE_DEVICE_FILE_SYSTEM, 7, METHOD_BUFFERED, FILE_ANY_ACCESS);
        public static uint FSCTL_DISMOUNT_VOLUME = CTL_CODE(FILE_DEVICE_FILE_SYSTEM, 8, METHOD_BUFFERED, FILE_ANY_ACCESS);

        /// <summary>
        /// The StringBuilder receives the volume name; bufferLength is its capacity in characters
        /// and should not exceed it.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetVolumeNameForVolumeMountPoint", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static public extern bool GetVolumeNameForVolumeMountPoint(
           string mountPoint,
           StringBuilder name,
           UInt32 bufferLength);

        /// <summary>
        /// Failure returns INVALID_HANDLE_VALUE, which is -1 and not zero, so callers compare
        /// against that.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFile", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static public extern IntPtr CreateFile(
           string fileName,
           EFileAccess access,
           EFileShare share,
           IntPtr secAttr,
           EFileCreation creation,
           EFileAttributes flags,
           IntPtr templateFile);

        /// <summary>
        /// Every handle returned by CreateFile needs exactly one call here, since it is not wrapped
        /// in a SafeHandle.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        public static extern bool CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll", EntryPoint = "FlushFileBuffers", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool FlushFileBuffers(IntPtr handle);

        [StructLayout(LayoutKind.Sequential)]
        public struct PREVENT_MEDIA_REMOVAL
        {
            [MarshalAs(UnmanagedType.Bool)]
            public bool PreventMediaRemoval;
        }

        /// <summary>
        /// Sequential layout fixes the field order to match the native pass-through header.
        /// DataBufferOffset is IntPtr, so its size and the struct's size follow the process
        /// bitness.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SCSIPassthrough
        {
            public UInt16 Length;
            public byte SCSIStatus;
            public byte PathID;
            public byte TargetID;
            public byte LogicalUnitNumber;
            public byte CommandDescriptorBlockLength;
            public byte SenseInfoLength;
            public byte DataIn;
            public UInt32 DataTransferLength;
            public UInt32 TimeOutValue;
            public IntPtr DataBufferOffset;
            public UInt32 SenseInfoOffset;
            /// <summary>
            /// The marshaller requires exactly 16 bytes here; an array of any other length fails to
            /// marshal.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] CommandDescriptorBlock;
        };

        [StructLayout(LayoutKind.Sequential)]
        public struct SCSIPassthroughBuffered
        {
            public SCSIPassthrough SPT;
            public UInt32 Filler;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 516)]
            public byte[] Buffer;
        };

        #endregion
    }
}
