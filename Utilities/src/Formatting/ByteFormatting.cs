using System.Globalization;
using System.Text;

namespace Utilities.Formatting
{
    public static class ByteFormatting
    {
        /// <summary>
        /// Negative input returns "-". Units are reached at decimal thresholds but divided by
        /// binary ones, e.g. 1,500,000 bytes gives 1.43 MB.
        /// </summary>
        public static string FormatAsExplorerFileSize(this long bytes)
        {
            // this is how explorer displays the file sizes, in MB, GB... not MIB, GIB..., otherwise issues during playback, due wrong memory measurements.
            string form = "-";

            // The TB test uses >=, while lower units need strictly more than their threshold:
            // exactly 1000 bytes shows as "1000 B".
            if (bytes >= 1000000000000) // TB
            {
                form = FormatWithoutRounding(decimal.Divide(bytes, 1099511627776), "TB");
            }
            else if (bytes > 1000000000) // GB
            {
                form = FormatWithoutRounding(decimal.Divide(bytes, 1073741824), "GB");
            }
            else if (bytes > 1000000) // MB
            {
                form = FormatWithoutRounding(decimal.Divide(bytes, 1048576), "MB");
            }
            else if (bytes > 1000) // KB
            {
                form = FormatWithoutRounding(decimal.Divide(bytes, 1024), "KB");
            }
            else if (bytes >= 0) // bytes
            {
                // Whole bytes are not cut, so 1000 keeps its four digits.
                form = bytes.ToString(CultureInfo.CurrentUICulture) + " B";
            }

            return form;
        }

        /// <summary>
        /// Truncates rather than rounds by cutting the text: 1.43051 becomes "1.43", 123.9 becomes
        /// "123".
        /// </summary>
        private static string FormatWithoutRounding(decimal calculatedValue, string extension)
        {
            StringBuilder bld = new StringBuilder();
            // Uses the UI culture, so the separator may be a comma; with three digits and a
            // separator, cutting to four characters still works.
            string value = calculatedValue.ToString(CultureInfo.CurrentUICulture);

            if (value.Length <= 3)
            {
                bld.Append(value);
            }
            else if (calculatedValue < 100)
            {
                bld.Append(value.Substring(0, 4));
            }
            else
            {
                bld.Append(value.Substring(0, 3));
            }

            bld.AppendFormat(" {0}", extension);

            return bld.ToString();
        }
    }
}
