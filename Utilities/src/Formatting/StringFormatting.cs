/*
 * Cuts a string to at most maxLength characters; null or empty input is returned as it is.
 */
namespace Utilities.Formatting
{
    public static class StringFormatting
    {
        #region Public Methods

        public static string Truncate(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return value;

            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        #endregion
    }
}
