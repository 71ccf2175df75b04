using System;
using System.Text;

namespace Utilities.StringExtensions
{
    public static class StringExtension
    {
        /// <summary>
        /// Replaces each occurrence of each of values, found with the given comparison, by
        /// replacement. The values are replaced one after another, in the order given.
        /// </summary>
        public static string ReplaceAny(this string value, StringComparison comparison, string replacement, params string[] values)
        {
            foreach (var oldValue in values)
            {
                // An empty value would be found at every position, so it replaces nothing.
                if (string.IsNullOrEmpty(oldValue))
                    continue;

                StringBuilder bld = new StringBuilder();
                int start = 0;
                int index;
                while ((index = value.IndexOf(oldValue, start, comparison)) >= 0)
                {
                    bld.Append(value, start, index - start).Append(replacement);
                    start = index + oldValue.Length;
                }

                value = bld.Append(value, start, value.Length - start).ToString();
            }

            return value;
        }

        /// <summary>
        /// Collapses each run of repeats of characters into one, e.g. @"\\server\\share" with @"\"
        /// gives @"\server\share".
        /// </summary>
        public static string RemoveDoubleCharacters(this string value, string characters)
        {
            if (string.IsNullOrEmpty(characters))
                return value;

            string doubled = characters + characters;
            while (value.Contains(doubled))
                value = value.Replace(doubled, characters);

            return value;
        }
    }
}
