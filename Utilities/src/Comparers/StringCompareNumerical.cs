using System;
using System.Collections.Generic;

namespace Utilities.Comparers
{
    /// <summary>
    /// Orders names as a person reads numbers: a run of digits compares by its value, so "Reel 2"
    /// comes before "Reel 10"; all other characters compare without regard to case.
    /// </summary>
    public class StringCompareNumerical : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            if (x == null || y == null)
                return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);

            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                int result;
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int startX = i, startY = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;

                    // Without leading zeros the longer run is the larger number; runs of the same
                    // length compare digit by digit.
                    string numberX = x.Substring(startX, i - startX).TrimStart('0');
                    string numberY = y.Substring(startY, j - startY).TrimStart('0');
                    result = numberX.Length != numberY.Length
                        ? numberX.Length.CompareTo(numberY.Length)
                        : string.CompareOrdinal(numberX, numberY);
                }
                else
                {
                    result = char.ToUpperInvariant(x[i++]).CompareTo(char.ToUpperInvariant(y[j++]));
                }

                if (result != 0)
                    return result;
            }

            // When one name is the start of the other, the shorter comes first.
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
