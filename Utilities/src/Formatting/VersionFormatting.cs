/*
 * Prints a Version as major.minor, adding the build when it is positive or showZero is set; an
 * unset build, -1, prints as 0.
 */
using System;

namespace Utilities.Formatting
{
    public static class VersionFormatting
    {
        #region Public Methods

        public static string ToFriendlyString(this Version version, bool showZero = false)
        {
            if (version.Build > 0 | showZero)
                return $"{version.Major}.{version.Minor}.{(version.Build > -1 ? version.Build : 0)}";
            else
                return $"{version.Major}.{version.Minor}";
        }

        #endregion
    }
}
