/*
 * Strips or substitutes characters that are not allowed in Windows folder paths or file names,
 * passing one of three character lists to ReplaceAny from the string extensions. The folder
 * variants first turn every forward slash into a backslash, so slashes stay as separators instead
 * of being dropped, while the file variants treat both slashes as forbidden. The wildcard-keeping
 * variants use the list without '*'. Only the folder variants that also handle wildcards cut
 * trailing dots.
 */
using System;
using Utilities.StringExtensions;

namespace Utilities.Formatting
{
    public static class CharacterFormatting
    {
        #region Char Arrays

        /// <summary>
        /// Each getter builds a new array, so a caller that changes the returned array affects no
        /// later call.
        /// </summary>
        public static string[] ForbiddenFolderCharacters
        {
            get { return new string[] { ":", "*", "?", "\"", "<", ">", "|", "\r", "\n" }; }
        }
        /// <summary>
        /// Same as the folder list minus '*', for paths that may carry a search pattern.
        /// </summary>
        public static string[] ForbiddenFolderCharactersExceptWildCard
        {
            get { return new string[] { ":", "?", "\"", "<", ">", "|", "\r", "\n" }; }
        }
        /// <summary>
        /// Adds both slash kinds to the folder list, since a file name may hold no separator at
        /// all.
        /// </summary>
        public static string[] ForbiddenFileCharacters
        {
            get { return new string[] { "/", @"\", ":", "*", "?", "\"", "<", ">", "|", "\r", "\n" }; }
        }

        #endregion
        #region Extension Methods

        /// <summary>
        /// This will also remove wildcards.
        /// </summary>
        public static string RemoveForbiddenFolderCharacters(this string value, bool trim = true)
        {
            value = value
                .Replace("/", @"\")
                .ReplaceAny(StringComparison.InvariantCultureIgnoreCase,
                    string.Empty,
                    ForbiddenFolderCharacters);

            // Trailing dots are cut even when trim is false. With trim, 'name. ' loses its space
            // first and then its dot, giving 'name'; without trim, the space shields the dot.
            return trim
                ? value.Trim().TrimEnd('.')
                : value.TrimEnd('.');
        }
        /// <summary>
        /// This will also remove wildcards.
        /// </summary>
        public static string RemoveForbiddenFileCharacters(this string value, bool trim = true)
        {
            value = value.ReplaceAny(StringComparison.InvariantCultureIgnoreCase,
                string.Empty,
                ForbiddenFileCharacters);
            return trim
                ? value.Trim()
                : value;
        }
        /// <summary>
        /// This leaves wildcards intact.
        /// </summary>
        public static string RemoveForbiddenFolderCharactersExceptWildCard(this string value, bool trim = true)
        {
            value = value
                .Replace("/", @"\")
                .ReplaceAny(StringComparison.InvariantCultureIgnoreCase,
                    string.Empty,
                    ForbiddenFolderCharactersExceptWildCard);

            // Trailing dots are kept here, unlike in RemoveForbiddenFolderCharacters.
            return trim
                ? value.Trim()
                : value;
        }
        /// <summary>
        /// This will also replace wildcards.
        /// </summary>
        public static string ReplaceForbiddenFolderCharacters(this string value, string replacement, bool trim = true)
        {
            value = value
                .Replace("/", @"\")
                .ReplaceAny(StringComparison.InvariantCultureIgnoreCase,
                    replacement,
                    ForbiddenFolderCharacters);

            return trim
                ? value.Trim().TrimEnd('.')
                : value.TrimEnd('.');
        }
        /// <summary>
        /// This will also replace wildcards.
        /// </summary>
        public static string ReplaceForbiddenFileCharacters(this string value, string replacement, bool trim = true)
        {
            value = value.ReplaceAny(StringComparison.InvariantCultureIgnoreCase,
                replacement,
                ForbiddenFileCharacters);

            return trim
                ? value.Trim()
                : value;
        }
        /// <summary>
        /// This leaves wildcards intact.
        /// </summary>
        public static string ReplaceForbiddenFolderCharactersExceptWildCard(this string value, string replacement, bool trim = true)
        {
            value = value
                .Replace("/", @"\")
                .ReplaceAny(StringComparison.InvariantCultureIgnoreCase,
                    replacement,
                    ForbiddenFolderCharactersExceptWildCard);

            return trim
                ? value.Trim()
                : value;
        }

        /// <summary>
        /// Only the backslash is passed to RemoveDoubleCharacters; forward slashes are affected
        /// only once a folder method has turned them into backslashes.
        /// </summary>
        public static string RemoveDoublePathSeparators(this string value)
        {
            return value.RemoveDoubleCharacters(@"\");
        }

        #endregion
    }
}
