/*
 * Small numeric helpers: a random integer, an inclusive range check and a digits-only string test.
 */
using System;
using System.Text.RegularExpressions;

namespace Utilities.Numbers
{
    public static class NumbersHelper
    {
        public static int GetRandomNumber(int minBoundary, int maxBoundary)
        {
            Random rand = new Random();

            // maxBoundary is exclusive, and Next throws when it is below minBoundary.
            return rand.Next(minBoundary, maxBoundary);
        }

        public static bool IsWithin(this int value, int minimum, int maximum)
        {
            return value >= minimum && value <= maximum;
        }

        #region Member variables

        static readonly Regex _regex = new Regex(@"[^0-9]+");
        public static bool IsNumeric(this string input)
        {
            // An empty string counts as numeric; a sign or a decimal point does not.
            return !_regex.IsMatch(input);
        }

        #endregion Member variables
    }
}
