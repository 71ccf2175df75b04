/*
 * Measures strings as WPF would render them in a given font family and size, and returns the
 * widest width or tallest height among them plus a caller-supplied padding. Both methods build a
 * FormattedText for each string in the current culture, left to right, with normal style, weight
 * and stretch, and take the maximum. Null or empty input yields 0 without measuring anything.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Utilities.Font
{
    public static class FontHelper
    {
        public static double GetRequiredWidth(IEnumerable<string> values, FontFamily fontFamily, int fontSize, int offset = 0)
        {
            // The sequence is enumerated twice, once by Count and again by Max, so a lazily
            // produced sequence runs its source twice.
            if (values == null || values.Count() == 0)
                return 0;

            return values.Max(value => new FormattedText(
                    value,
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    new Typeface(fontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                    fontSize,
                    Brushes.Black,
                    new NumberSubstitution(),
                    TextFormattingMode.Ideal)
                 .Width) + offset;
        }

        public static double GetRequiredHeight(IEnumerable<string> values, FontFamily fontFamily, int fontSize, int offset = 0)
        {
            if (values == null || values.Count() == 0)
                return 0;

            return values.Max(value => new FormattedText(
                    value,
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    new Typeface(fontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                    fontSize,
                    Brushes.Black,
                    new NumberSubstitution(),
                    TextFormattingMode.Ideal)
                 .Height) + offset;
        }
    }
}
