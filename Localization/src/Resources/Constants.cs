using System;

namespace Resources
{
    public static class Constants
    {
        /// <summary>
        /// The accepted range of Media Composer versions, both bounds inclusive: 2018.1 up to
        /// every 2023.12 release.
        /// </summary>
        public static readonly Version AVID_ALLOWED_VERSION_MIN = new Version(2018, 1);
        public static readonly Version AVID_ALLOWED_VERSION_MAX = new Version(2023, 12, int.MaxValue, int.MaxValue);
    }
}
