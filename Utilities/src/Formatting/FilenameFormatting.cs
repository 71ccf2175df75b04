/*
 * Builds file-name pieces: zero-padding for small numbers, and a path not yet taken in a folder,
 * found by probing the disk with counted suffixes and logging each collision.
 */
using log4net;
using System.IO;
using System.Reflection;
using System.Text;

namespace Utilities.Formatting
{
    public static class FilenameFormatting
    {
        #region Statics

        private static readonly ILog m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
        #region Extension Methods

        /// <summary>
        /// 7 becomes '07'; 10 and above are appended unchanged.
        /// </summary>
        public static string EnsureTwoDigits(this int number)
        {
            StringBuilder bld = new StringBuilder();
            if (number < 10)
            {
                bld.Append("0");
            }
            bld.Append(number);

            return bld.ToString();
        }
        /// <summary>
        /// Ensures that a filename is unique withing its root path, returning a full name if not.
        /// Applies " (n+1)" to file name.
        /// </summary>
        public static string EnsureValidFileName(string directoryPath, string desiredFileName)
        {
            var result = Path.Combine(directoryPath, desiredFileName);

            // The counter is raised before its first use, so the first alternative is ' (2)'. Each
            // try rebuilds from desiredFileName, so 'a.txt' goes to 'a (2).txt', then 'a (3).txt',
            // never 'a (2) (3).txt'.
            var counter = 1;

            while (File.Exists(result))
            {
                counter++;
                m_Logger.Info($"Filename: '{desiredFileName}' already exits, applying increment logic");

                var extension = Path.GetExtension(desiredFileName);
                // GetExtension includes the dot, so the suffix goes before it.
                var newName = string.IsNullOrEmpty(extension)
                    ? desiredFileName + string.Format(" ({0})", counter)
                    : desiredFileName.Substring(0, desiredFileName.Length - extension.Length) + string.Format(" ({0})", counter);

                newName += extension;
                result = Path.Combine(directoryPath, newName);
            }

            return result;
        }

        #endregion
    }
}
