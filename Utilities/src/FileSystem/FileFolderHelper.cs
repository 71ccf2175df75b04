using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Utilities.Comparers;

namespace Utilities.FileSystem
{
    /// <summary>
    /// Contains helper methods to interact with the file system.
    /// </summary>
    public static class FileFolderHelper
    {
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
        static extern int GetLongPathName([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]string lpszShortPath, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]StringBuilder lpszLongPath, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]int cchBuffer);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U4)]
        static extern int GetShortPathName([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]string lpszLongPath, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]StringBuilder lpszShortPath, int cchBuffer);

        static readonly log4net.ILog m_Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Methods

        /// <summary>
        /// Determines if path exists with given search pattern on given drive.
        /// </summary>
        /// <param name="info">Drive info on drive to check</param>
        /// <param name="searchPatterns">Search pattern to check, can include multiple search patterns seperated by semicolon. Regex format where . (point) needs to be doubled(..) and * needs to be replaced by .*</param>
        /// <param name="matchedPath">Path which matched the pattern</param>
        /// <returns>True if a path matched on the drive.</returns>
        public static bool SearchPatternExistsOnDrive(DriveInfo info, string searchPatterns, out string matchedPath) =>
            SearchPatternExistsOnDrive(info.RootDirectory.FullName, info.VolumeLabel, searchPatterns, out matchedPath);
        public static bool MatchesSearchPattern(this string path, string driveLetter, string volumeName, string searchPatterns)
        {
            bool result = false;
            if (String.IsNullOrEmpty(searchPatterns)) return result;
            // Swaps the drive letter for the volume name so that patterns are written against the
            // volume name, e.g. "C:" in "C:\Data" becomes "Backup" giving "Backup\Data" when the
            // volume is named Backup.
            path = path.Replace(driveLetter, volumeName);
            foreach (var pattern in searchPatterns.Split(';'))
            {
                // The backslash is escaped first, because the later replacements add backslashes
                // of their own that must not be doubled again. "*" is handled last so the "." it
                // inserts is not escaped. "?" and "|" are left as regex syntax.
                var realPattern = pattern
                    .Replace("\\", "\\\\")      //replace \ 
                    .Replace(".", "\\.")        //replace . 
                    .Replace("$", "\\$")        //replace $
                    .Replace("^", "\\^")        //replace ^
                    .Replace("{", "\\{")        //replace {
                    .Replace("}", "\\}")        //replace }
                    .Replace("[", "\\[")        //replace [
                    .Replace("]", "\\]")        //replace ]
                    .Replace("(", "\\(")        //replace (
                    .Replace(")", "\\)")        //replace )
                    .Replace("+", "\\+")        //replace +
                    .Replace("*", ".*");        //replace * with .*   
                // Anchored at both ends, so the whole path must match. Unlike the drive check
                // further down, "Data*" does not match "XData".
                var regEx = new Regex("^" + realPattern + "$", RegexOptions.IgnoreCase);
                // The first matching pattern ends the loop. Empty segments, such as from a
                // trailing ";", become "^$" and can only match an empty path.
                result = result || regEx.Match(path).Success;
                if (result) break;
            }
            return result;
        }

        /// <summary>
        /// Determines if path exists with given search pattern on given drive.
        /// </summary>
        /// <param name="driveLetter">Drive with Volume Label to check</param>
        /// <param name="searchPatterns">Search pattern to check, can include multiple search patterns seperated by semicolon. Regex format where . (point) needs to be doubled and * needs to be replaced by .*</param>
        /// <param name="matchedPath">Path which matched the pattern</param>
        /// <returns>True if a path matched on the drive.</returns>
        public static bool SearchPatternExistsOnDrive(string driveLetter, string volumeName, string searchPatterns, out string matchedPath)
        {
            bool result = false;
            matchedPath = String.Empty;
            if (String.IsNullOrEmpty(searchPatterns)) return result;

            foreach (var pattern in searchPatterns.Split(';'))
            {
                // The first segment is taken as the volume name pattern, the middle segments as a
                // literal folder path, and the last segment as a pattern for one child folder. For
                // "Backup*\Data\Proj*" that means volume "Backup*", folder "Data" and child
                // "Proj*".
                var patternComponents = pattern.Split('\\');
                if (patternComponents.Length == 0) continue;
                var volumePattern = patternComponents[0]
                        .Replace(".", "\\.")        //replace . 
                        .Replace("$", "\\$")        //replace $
                        .Replace("^", "\\^")        //replace ^
                        .Replace("{", "\\{")        //replace {
                        .Replace("}", "\\}")        //replace }
                        .Replace("[", "\\[")        //replace [
                        .Replace("]", "\\]")        //replace ]
                        .Replace("(", "\\(")        //replace (
                        .Replace(")", "\\)")        //replace )
                        .Replace("+", "\\+")        //replace +
                        .Replace("*", ".*");        //replace * with .*


                // Only the start is anchored, so "Back" also matches "Backup". This is a prefix
                // match, unlike MatchesSearchPattern.
                var volumePatternRegEx = new Regex("^" + volumePattern, RegexOptions.IgnoreCase);

                if (!volumePatternRegEx.Match(volumeName).Success) continue;
                else if (patternComponents.Length == 1)
                {
                    result = true;
                    matchedPath = driveLetter;
                }
                else
                {
                    // Strips the backslash from a root such as "C:\" to give "C:", so each middle
                    // segment can be appended with a single separator.
                    var currentPath = driveLetter.Replace("\\", "");
                    for (int i = 1; i < patternComponents.Length - 1; i++)
                    {
                        currentPath += "\\" + patternComponents[i];
                    }

                    // When the folder can't be read, or has no subfolders, this pattern simply
                    // fails and the next pattern is tried.
                    if (GetDirectoriesFromDirectory(currentPath + "\\", out var childDirectories, out _, out _))
                    {
                        if (childDirectories.Length == 0) continue;
                        var childPattern = patternComponents[patternComponents.Length - 1]
                            .Replace(".", "\\.")        //replace . 
                            .Replace("$", "\\$")        //replace $
                            .Replace("^", "\\^")        //replace ^
                            .Replace("{", "\\{")        //replace {
                            .Replace("}", "\\}")        //replace }
                            .Replace("[", "\\[")        //replace [
                            .Replace("]", "\\]")        //replace ]
                            .Replace("(", "\\(")        //replace (
                            .Replace(")", "\\)")        //replace )
                            .Replace("+", "\\+")        //replace +
                            .Replace("*", ".*");        //replace * with .*

                        var childPatternRegEx = new Regex("^" + childPattern, RegexOptions.IgnoreCase);
                        foreach (var child in childDirectories)
                        {
                            // Only the name of the child folder is tested, not its full path.
                            // Again only the start is anchored.
                            if (childPatternRegEx.Match(Path.GetFileName(child)).Success)
                            {
                                result = true;
                                matchedPath = child;
                                break;
                            }
                        }
                    }
                }

                if (result) break;
            }
            return result;
        }

        /// <summary>
        /// Indexes a directory and all of its sub directories incrementing totalSize giving total folder size.
        /// </summary>
        /// <param name="directory">Folder to index (incl. its sub directories).</param>
        /// <param name="totalSize">Size on total folder size.</param>
        /// <param name="cancelToken">Token to cancel indexing.</param>
        public static long IndexFolderSize(string directory, long totalSize, CancellationToken cancelToken)
        {
            //when indexing is cancelled, just return current size
            if (cancelToken.IsCancellationRequested)
                return totalSize;

            if (GetFilesFromDirectory(directory, out var files, out _, out _))
            {
                foreach (var file in files)
                {
                    try
                    {
                        totalSize += new FileInfo(file).Length;
                    }
                    catch (Exception)
                    {
                    }
                }
                // Subfolders are only visited when the file listing succeeded, so an unreadable
                // folder adds nothing from its whole subtree.
                if (GetDirectoriesFromDirectory(directory, out var childDirectories, out _, out _))
                {
                    foreach (var item in childDirectories)
                    {
                        totalSize = IndexFolderSize(item, totalSize, cancelToken);
                    }
                }
            }

            return totalSize;
        }

        /// <summary>
        /// Returns all subdirectories from a given directory handling common exceptions. If an exception is thrown directories will be empty (no exception) and errorMessage will contain the reason. Throws no exceptions.
        /// </summary>
        /// <param name="directory">Directory to parse for subdirectories.</param>
        /// <param name="directories">Directories parsed and returned by method.</param>
        /// <param name="invalidDirectories">Invalid directories encountered by method.</param>
        /// <param name="errorMessage">Error message of caught exception.</param>
        /// <param name="sortDirectories">Flag if results should be sorted.</param>
        /// <param name="searchPattern">Search pattern of directories.</param>
        /// <returns>True if read was successfull.</returns>
        public static bool GetDirectoriesFromDirectory(string directory, out string[] directories, out string[] invalidDirectories, out string errorMessage, bool sortDirectories = false, string searchPattern = null)
        {
            invalidDirectories = null;
            // A bare drive such as "C:" means the current directory on that drive. A root "\" is
            // appended so the drive root is listed.
            if (directory.Length == 2) directory += @"\";
            errorMessage = string.Empty;
            try
            {
                // searchPattern is accepted but not passed here, so all subdirectories are
                // returned. invalidDirectories is always null.
                directories = System.IO.Directory.GetDirectories(directory);
                if (sortDirectories)
                    directories = directories.OrderBy(d => d, new StringCompareNumerical()).ToArray();
                return true;
            }
            catch (DirectoryNotFoundException e)
            {

                m_Logger.Error($"{directory} was not found.");
                directories = new string[0];
                errorMessage = e.Message;
                return false;
            }
            catch (UnauthorizedAccessException e)
            {
                m_Logger.Error($"No access to {directory}.");
                directories = new string[0];
                errorMessage = e.Message;
                return false;
            }
            catch (IOException e)
            {
                m_Logger.Info($"IOException on getting directories in {directory}: {e.Message}");
                directories = new string[0];
                errorMessage = e.Message;
                return false;
            }
            catch (Exception e)
            {
                m_Logger.Info($"Exception on getting directories in {directory}: {e.Message}");
                directories = new string[0];
                errorMessage = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns all files from a given directory handling common exceptions. The out directories will be empty (no exception) and errorMessage will contain the reason. Throws no exceptions.
        /// </summary>
        /// <param name="directory">Directory to parse for files.</param>
        /// <param name="files">Files parsed and returned by method.</param>
        /// <param name="invalidFiles">Invalid files encountered by method.</param>
        /// <param name="errorMessage">Error message of caught exception.</param>
        /// <param name="sortFiles">Flag if results should be sorted.</param>
        /// <param name="searchPattern">Search pattern of files.</param>
        /// <returns>True if read was successfull.</returns>
        public static bool GetFilesFromDirectory(string directory, out string[] files, out string[] invalidFiles, out string errorMessage, bool sortFiles = false, string searchPattern = null)
        {
            invalidFiles = null;
            if (directory.Length == 2) directory += @"\";
            errorMessage = string.Empty;
            try
            {
                // With no searchPattern every file is listed, as for the directories.
                files = Directory.GetFiles(directory, searchPattern ?? "*");
                if (sortFiles)
                    files = files.OrderBy(f => f, new StringCompareNumerical()).ToArray();
                return true;
            }
            catch (DirectoryNotFoundException e)
            {

                m_Logger.Info($"{directory} was not found.");
                files = new string[0];
                errorMessage = e.Message;
                return false;
            }
            catch (UnauthorizedAccessException e)
            {
                m_Logger.Info($"No access to {directory}.");
                files = new string[0];
                errorMessage = e.Message;
                return false;
            }
            catch (IOException e)
            {
                m_Logger.Info($"IOException on getting files in {directory}: {e.Message}");
                files = new string[0];
                errorMessage = e.Message;
                return false;
            }
            catch (Exception e)
            {
                m_Logger.Info($"Exception on getting files in {directory}: {e.Message}");
                files = new string[0];
                errorMessage = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Gets the count of a folders content.
        /// </summary>
        /// <remarks>
        /// No exceptions will be thrown!
        /// </remarks>
        /// <param name="path">Folder path.</param>
        /// <param name="searchPattern">Search pattern.</param>
        /// <returns>Number of files and folders matching search pattern.</returns>
        public static int GetItemCountFromPath(string path, string searchPattern = null)
        {
            if (IsFile(path))
            {
                // For a file path, the pattern is only checked as a suffix after leading "*" is
                // trimmed, e.g. "*.txt" becomes ".txt". Other wildcards are compared literally.
                if (searchPattern == null || path.EndsWith(searchPattern.TrimStart('*')))
                    return 1;
                return 0;
            }
            if (path.Length == 2) path += @"\";
            int count = 0;
            try
            {
                if (searchPattern == null) count = Directory.EnumerateFileSystemEntries(path).Count();
                else count = Directory.EnumerateFileSystemEntries(path, searchPattern).Count();
            }
            catch (UnauthorizedAccessException)
            {
                m_Logger.Error($"No access to {path}.");
            }
            catch (DirectoryNotFoundException)
            {
                m_Logger.Error($"{path} was not found.");
            }
            catch (ArgumentException e)
            {
                // The low 16 bits of HResult hold the Win32 error code. Only this one code is
                // swallowed; every other ArgumentException is rethrown to the caller.
                var hr = e.HResult & 0xffff;
                if (hr == 0x57)
                {
                    m_Logger.Error($"Illegal characters encountered during Indexing, probably an unsupported file system.");
                }
                else
                {
                    throw;
                }
            }
            catch (IOException e)
            {
                //interesting property of IOException, since framework 4 the HResult is available for hot errors when encountering devices and volumes - needed to gather informations and classify different types of IOExceptions by value instead of message
                var hr = e.HResult & 0xffff;
                // Each of the error codes handled below only changes the log message. In every
                // case the count stays 0.
                if (hr == 0x20)
                {
                    m_Logger.Info($"Permission was denied during Size Indexing ");
                }
                else if (new long[] { 0x2, 0x3, 0x15, 0x22, 0x3ee, 0x35, 0x40 }.Contains(hr))
                {
                    m_Logger.Info($"Size Indexing not possible because a device is not ready.");
                }
                else if (hr == 0x570)
                {
                    m_Logger.Info($"Size Indexing encountered a corrupted or unreadable file or folder: {e.Message}");
                }
                else
                {
                    m_Logger.Error($"An IO exception occurred in ExecuteProcess. Message: {e.Message}");
                }
            }
            // Zero is returned both for an empty folder and for one that could not be read.
            return count;
        }

        /// <summary>
        /// Shows a file or folder in windows explorer.
        /// </summary>
        /// <param name="path">Path to file/folder to show in explorer.</param>
        public static void ShowFileOrFolderInExplorer(string path)
        {
            if (string.IsNullOrEmpty(path)) return;
            try
            {
                // Long paths are shortened to their 8.3 form before being handed to Explorer. If
                // the short name can't be resolved, the exception falls through to the catch-all
                // below and only gets logged.
                if (path.Length > 248)
                    path = FileFolderHelper.GetShortPathName(path);
                //first determine if this path is for a folder or a file; when file then open explorer and highlight the file. In case of a folder, open it instead of opening the parent folder.
                var attr = File.GetAttributes(path);
                if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    // The path is quoted so that spaces survive as a single Explorer argument.
                    System.Diagnostics.Process.Start("Explorer.exe", $"\"{path}\"");
                }
                else
                {
                    // "/select," opens the parent folder with the file highlighted.
                    string arg = $"/select, \"{path}\"";
                    System.Diagnostics.Process.Start("Explorer.exe", arg);
                }
            }
            catch (DirectoryNotFoundException e)
            {
                m_Logger.Error($"'{path}' can not be found to open in explorer. Exception: {e.Message}");
            }
            catch (FileNotFoundException e)
            {
                m_Logger.Error($"'{path}' can not be found to open in explorer. Exception: {e.Message}");
            }
            catch (Exception e)
            {
                m_Logger.Error($"Exception occured on opening '{path}' in explorer. Exception: {e.Message}");
            }
        }

        /// <summary>
        /// Shows a file in the default application as defined by windows.
        /// </summary>
        /// <param name="fileName">Windows file name to open in its default application.</param>
        public static void ShowFileInWindowsDefaultApplication(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return;
            try
            {
                if (File.Exists(fileName))
                {
                    System.Diagnostics.Process.Start(fileName);
                }
            }
            catch (Exception e)
            {
                m_Logger.Error($"Exception occured on opening '{fileName}' in default application. Exception: {e.Message}");
            }
        }

        /// <summary>
        /// Checks existance of a given file or folder
        /// </summary>
        /// <param name="path">File or folder to check for existance</param>
        /// <returns>True if given path exists</returns>
        public static bool FileOrFolderExists(string path)
        {
            bool exists = false;
            if (string.IsNullOrEmpty(path)) return exists;
            try
            {
                // Any attribute read that succeeds counts as existing. An
                // UnauthorizedAccessException is not caught and reaches the caller.
                File.GetAttributes(path);
                exists = true;
            }
            catch (DirectoryNotFoundException)
            {
            }
            catch (FileNotFoundException)
            {
            }
            catch (IOException)
            {
            }
            return exists;
        }

        /// <summary>
        /// Creates folder if it does not exist
        /// </summary>
        /// <param name="path">Path of folder to create</param>
        /// <returns>True if successfull</returns>
        public static bool CreateFolderIfNotExists(string path)
        {
            if (!Directory.Exists(path))
            {
                try
                {
                    // If the folder appears between the check and the create, this still succeeds,
                    // since creating an existing directory does not throw.
                    return Directory.CreateDirectory(path) != null;
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Turns '8nk5~1' into '8nk5qlxa.arq'
        /// </summary>
        public static string GetLongPathName(string shortPath)
        {
            if (string.IsNullOrEmpty(shortPath))
            {
                return shortPath;
            }

            // The API returns the needed length, including the terminator, when the buffer is too
            // small. It returns 0 on failure.
            StringBuilder longPath = new StringBuilder(1000);
            int result = GetLongPathName(shortPath, longPath, longPath.Capacity);

            // result equal to Capacity means the buffer was too small, so only a value strictly
            // below Capacity counts as a complete string.
            if (result > 0 && result < longPath.Capacity)
            {
                //Success retrieved long file name
                return longPath.ToString(0, result);
            }
            else
            {
                if (result > 0)
                {
                    //Need more capacity in the buffer
                    //specify the size of the buffer
                    longPath = new StringBuilder(result);
                    result = GetLongPathName(shortPath, longPath, longPath.Capacity);
                    return longPath.ToString(0, result);
                }
                else
                {
                    // A return of 0 means the API failed, reported here as the path not being
                    // found.
                    throw new FileNotFoundException(shortPath);
                }
            }
        }

        public static string GetShortPathName(string longPath)
        {
            if (string.IsNullOrEmpty(longPath))
            {
                return longPath;
            }
            // 260 is the classic MAX_PATH. A longer result goes through the retry below with the
            // exact size the API reports.
            var shortPath = new StringBuilder(260);
            int result = GetShortPathName(longPath, shortPath, shortPath.Capacity);
            if (result > 0 && result < shortPath.Capacity)
            {
                //Success retrieved short file name
                return shortPath.ToString(0, result);
            }
            else
            {
                if (result > 0)
                {
                    //Need more capacity in the buffer, specify the size of the buffer
                    shortPath = new StringBuilder(result);
                    result = GetShortPathName(longPath, shortPath, shortPath.Capacity);
                    return shortPath.ToString(0, result);
                }
                else
                {
                    throw new FileNotFoundException(longPath);
                }
            }
        }

        /// <summary>
        /// Clears a given path of all files an (optionally) all directories incl. their subdirectories.
        /// </summary>
        /// <param name="path">Path to clear.</param>
        /// <param name="clearSubFolders">If true, clears directories as well (incl. all subdirectories).</param>
        public static void ClearFolder(string path, bool clearSubFolders = false)
        {
            if (GetFilesFromDirectory(path, out var files, out _, out _))
            {
                foreach (var file in files)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception e)
                    {
                        m_Logger.Error($"Exception occured on deleting '{file}'. Exception: {e.Message}");
                    }
                }
                // Only contents are removed; the subfolders themselves stay as empty folders.
                // Nothing is recursed into when the file listing fails.
                if (clearSubFolders && GetDirectoriesFromDirectory(path, out var childDirectories, out _, out _))
                {
                    foreach (var item in childDirectories)
                        ClearFolder(item, clearSubFolders);
                }
            }
        }

        public static bool IsFile(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    FileAttributes attr = File.GetAttributes(path);
                    // A path that doesn't exist gives false from both IsFile and IsFolder.
                    return ((attr & FileAttributes.Directory) != FileAttributes.Directory);
                }
                catch (DirectoryNotFoundException)
                {
                }
                catch (FileNotFoundException)
                {
                }
                catch (IOException)
                {
                }
            }
            return false;
        }

        public static bool IsFolder(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                try
                {
                    FileAttributes attr = File.GetAttributes(path);
                    return ((attr & FileAttributes.Directory) == FileAttributes.Directory);
                }
                catch (DirectoryNotFoundException)
                {
                }
                catch (FileNotFoundException)
                {
                }
                catch (IOException)
                {
                }
            }
            return false;
        }

        public static bool ContainsFiles(string[] paths) => paths.Any(path => FileFolderHelper.IsFile(path));

        public static bool ContainsFiles(string[] paths, out int fileCount)
        {
            fileCount = paths.Count(path => FileFolderHelper.IsFile(path));
            return fileCount > 0;
        }

        public static bool ContainsFolders(string[] paths) => paths.Any(path => FileFolderHelper.IsFolder(path));

        public static bool ContainsFolders(string[] paths, out int folderCount)
        {
            folderCount = paths.Count(path => FileFolderHelper.IsFolder(path));
            return folderCount > 0;
        }

        public static string GetCommonPath(string[] paths)
        {
            string commonPath = null;
            if (paths != null)
            {
                // A single file gives its own folder. Otherwise paths are compared segment by
                // segment, ignoring case, and the longest shared prefix is kept. For "C:\a\b" and
                // "C:\a\c" that is "C:\a". With no shared segments it returns "", and an empty
                // array throws from Min.
                if (paths.Length == 1 && IsFile(paths[0]))
                    commonPath = Path.GetDirectoryName(paths[0]);
                else
                {
                    List<string[]> folders = paths.Select(path => path.Split(Path.DirectorySeparatorChar)).ToList();
                    int minDepth = folders.Min(a => a.Length);
                    int i = 0;

                    for (; i < minDepth; i++)
                    {
                        string reference = folders[0][i];
                        if (folders.Any(part => !string.Equals(part[i], reference, StringComparison.OrdinalIgnoreCase)))
                        {
                            break;
                        }
                    }
                    commonPath = string.Join(Path.DirectorySeparatorChar.ToString(), folders[0].Take(i));
                }
            }
            return commonPath;
        }

        public static string ConvertToFileUriString(string path)
        {
            // UriBuilder leaves "[" and "]" unescaped, so they are encoded by hand to keep them
            // out of the host and IPv6 syntax.
            return new UriBuilder(path).Uri.GetComponents(UriComponents.AbsoluteUri, UriFormat.UriEscaped).Replace("[", "%5B").Replace("]", "%5D");
        }

        public static string FindFolder(string path, string folder)
        {
            if (string.IsNullOrEmpty(folder)) return null;
            path = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            // Cuts the path before the first segment equal to folder, ignoring case. For
            // "C:\x\bin\y" with "bin" that gives "C:\x". It returns null when folder is not found,
            // since the result would then equal the whole path.
            var result = string.Join(Path.DirectorySeparatorChar.ToString(), path.Split(Path.DirectorySeparatorChar).TakeWhile(part => !part.Equals(folder, StringComparison.InvariantCultureIgnoreCase)).ToArray());
            return path.Equals(result) ? null : result;
        }

        #endregion
    }
}
