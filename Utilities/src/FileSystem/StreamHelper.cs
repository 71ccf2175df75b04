/*
 * Opens file streams for reading, writing and general use, choosing caching, asynchronous,
 * write-through and sharing options from flags. Paths longer than 248 characters are opened
 * through CreateFile with the \\?\ prefix, and the resulting handle is wrapped in a FileStream;
 * shorter paths go straight to the FileStream path constructors. The long-path helpers cast
 * FileOptions, FileShare and FileMode to the CreateFile enums, so they rely on those numeric
 * values lining up. They throw Win32Exception with the last error when the handle is invalid.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.IO;
using System.Runtime.InteropServices;
using Utilities.Hardware;

namespace Utilities.FileSystem
{
    public static class StreamHelper
    {
        /// <summary>
        /// The no-buffering flag is not a member of FileOptions, so it is cast from CreateFile's
        /// flag and OR-ed in.
        /// </summary>
        private const FileOptions m_FileFlagNoBuffering = (FileOptions)DeviceHelper.EFileAttributes.NoBuffering;

        /// <summary>
        /// Verification or checkpoint reads always skip the cache, and asynchronous reads are used
        /// only when the file is cached, not write-protected and not being verified.
        /// </summary>
        public static FileStream GetInputStream(string source, bool sourceIsWriteProtected, bool verificationOrCheckpoint, bool asyncIO, bool buffering, int bufferSize)
        {
            bool useCache = buffering && !verificationOrCheckpoint;
            bool asyncFile = asyncIO && !verificationOrCheckpoint && useCache && (!sourceIsWriteProtected);
            // Unbuffered reads need sector-aligned sizes: with the cache off, a buffer of 4096
            // passes while 1000 throws.
            if (!useCache && bufferSize % 512 != 0)
                throw new ArgumentException("When no Cache is used the buffersize should be a factor of 512.");

            FileOptions fileOptions = FileOptions.SequentialScan | (useCache ? 0 : m_FileFlagNoBuffering) | (asyncFile ? FileOptions.Asynchronous : 0);
            // During verification or checkpointing, other handles may open the file for writing
            // while it is read.
            FileShare fileShare = FileShare.Read | (verificationOrCheckpoint ? FileShare.Write : 0);

            if(source.Length > 248)
            {
                var handle = GetReadHandleForLongPaths(source, fileShare, fileOptions);
                // The isAsync argument matches the Asynchronous flag the handle was opened with,
                // which FileStream requires.
                return new FileStream(handle, FileAccess.Read, bufferSize, asyncFile);
            }

            return new FileStream(source, FileMode.Open, FileAccess.Read, fileShare, bufferSize, fileOptions);
        }

        public static FileStream GetOutputStream(string destination, bool asyncIO, bool cache, bool flushImmediately, int bufferSize, bool hashing, bool append = false)
        {
            // Asynchronous writes are allowed only together with caching.
            bool useAsync = asyncIO && cache;

            var fileShare = FileShare.None;
            // Hashing opens the file for reading as well, through fileAccess below, and drops the
            // SequentialScan hint.
            FileOptions fileOptions = (flushImmediately ? FileOptions.WriteThrough : 0) | (cache ? 0 : m_FileFlagNoBuffering) | (useAsync ? FileOptions.Asynchronous : 0) | (hashing ? 0 : FileOptions.SequentialScan);
            FileAccess fileAccess = hashing ? FileAccess.ReadWrite : FileAccess.Write;
            // Append opens an existing file rather than creating or truncating one.
            FileMode fileMode = append ? FileMode.Open : FileMode.Create;

            if (destination.Length > 248)
            {
                var handle = GetWriteHandleForLongPaths(destination, fileOptions, hashing, append);
                return new FileStream(handle, fileAccess, bufferSize, useAsync);
            }

            return new FileStream(destination, fileMode, fileAccess, fileShare, bufferSize, fileOptions);
        }

        public static FileStream GetGeneralFileStream(string fileName, FileMode fileMode, FileAccess fileAccess)
        {
            if(fileName.Length > 248)
            {
                var handle = GetGeneralHandleForLongPaths(fileName, fileMode, fileAccess);
                return new FileStream(handle, fileAccess);
            }

            return new FileStream(fileName, fileMode, fileAccess);
        }

        private static SafeFileHandle GetReadHandleForLongPaths(string source, FileShare fileShare, FileOptions fileOptions)
        {
            var handle = new SafeFileHandle(DeviceHelper.CreateFile(@"\\?\" + source, DeviceHelper.EFileAccess.GenericRead, (DeviceHelper.EFileShare)fileShare, IntPtr.Zero, DeviceHelper.EFileCreation.OpenExisting, (DeviceHelper.EFileAttributes)fileOptions, IntPtr.Zero), true);
            // The error is read right after CreateFile so that no later call overwrites it.
            int errorCode = Marshal.GetLastWin32Error();

            if (handle.IsInvalid)
                throw new System.ComponentModel.Win32Exception(errorCode);

            return handle;
        }

        private static SafeFileHandle GetWriteHandleForLongPaths(string destination, FileOptions fileOptions, bool hashing, bool append = false)
        {
            var mode = append ? DeviceHelper.EFileCreation.OpenExisting : DeviceHelper.EFileCreation.CreateAlways;
            var access = hashing ? DeviceHelper.EFileAccess.GenericRead | DeviceHelper.EFileAccess.GenericWrite : DeviceHelper.EFileAccess.GenericWrite;
            var handle = new SafeFileHandle(DeviceHelper.CreateFile(@"\\?\" + destination, access, DeviceHelper.EFileShare.None, IntPtr.Zero, mode, (DeviceHelper.EFileAttributes)fileOptions, IntPtr.Zero), true);
            int errorCode = Marshal.GetLastWin32Error();

            if (handle.IsInvalid)
                throw new System.ComponentModel.Win32Exception(errorCode);

            return handle;
        }

        private static SafeFileHandle GetGeneralHandleForLongPaths(string fileName, FileMode fileMode, FileAccess fileAccess)
        {
            var access = (fileAccess.HasFlag(FileAccess.Read) ? DeviceHelper.EFileAccess.GenericRead : 0) | (fileAccess.HasFlag(FileAccess.Write) ? DeviceHelper.EFileAccess.GenericWrite : 0);
            // The FileMode value is cast to the creation disposition unchanged, and the file is
            // opened with no sharing and no extra attributes.
            var handle = new SafeFileHandle(DeviceHelper.CreateFile(@"\\?\" + fileName, access, DeviceHelper.EFileShare.None, IntPtr.Zero, (DeviceHelper.EFileCreation)fileMode, DeviceHelper.EFileAttributes.None, IntPtr.Zero), true);
            int errorCode = Marshal.GetLastWin32Error();

            if (handle.IsInvalid)
                throw new System.ComponentModel.Win32Exception(errorCode);

            return handle;
        }

        /// <summary>
        /// Logger named after the declaring class, found through reflection on the running method.
        /// </summary>
        private static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
