/*
 * Turns a TimeSpan into English text that names its largest non-zero unit and up to two units
 * below it, dropping anything smaller.
 */
using System;

namespace Utilities.Formatting
{
    public static class DurationFormatting
    {
        #region Public Methods

        /// <summary>
        /// A span of 2 days, 5 hours, 7 minutes and 9 seconds gives '2 days, 5 hours, 7 minutes',
        /// with the seconds dropped; zero or negative spans fall through to an empty string.
        /// </summary>
        public static string ToFormattedString(this TimeSpan elapsedTimeSpan)
        {
            if (elapsedTimeSpan.Days > 0)
            {
                return $"{elapsedTimeSpan.Days} days, {elapsedTimeSpan.Hours} hours, {elapsedTimeSpan.Minutes} minutes";
            }
            else if (elapsedTimeSpan.Hours > 0)
            {
                return $"{elapsedTimeSpan.Hours} hours, {elapsedTimeSpan.Minutes} minutes, {elapsedTimeSpan.Seconds} seconds";
            }
            else if (elapsedTimeSpan.Minutes > 0)
            {
                return $"{elapsedTimeSpan.Minutes} minutes, {elapsedTimeSpan.Seconds} seconds";
            }
            else if (elapsedTimeSpan.Seconds > 0)
            {
                return $"{elapsedTimeSpan.Seconds} seconds";
            }
            else if (elapsedTimeSpan.Milliseconds > 0)
            {
                return $"{elapsedTimeSpan.Milliseconds} milliseconds";
            }
            else
                return string.Empty;
        }

        #endregion
    }
}
