/*
 * Formats a Version as three dot-joined numbers; an undefined Build, -1, becomes 0, so 2.4 gives
 * 2.4.0.
 */
using System;

namespace ValneTix.Common
{
    public static class VersionFormatter
    {
        /// <summary>
        /// "Major.Minor.Build", e.g. 2.4.1
        /// </summary>
        public static string Format(Version v)
        {
            return string.Format("{0}.{1}.{2}", v.Major, v.Minor, Math.Max(0, v.Build));
        }
    }
}
