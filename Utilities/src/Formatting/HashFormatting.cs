/*
 * Reverses the order of two-character pairs in a string, so 'A1B2C3' becomes 'C3B2A1'; null
 * returns null.
 */
namespace Utilities.Formatting
{
    public static class HashFormatting
    {
        public static string ConvertEndianess(string input)
        {
            string output = string.Empty;

            if (input == null) return null;

            for (int i = input.Length - 2; i >= -1; i -= 2)
            {
                output += input.Substring(i, 2);
            }

            return output;
        }
    }
}
