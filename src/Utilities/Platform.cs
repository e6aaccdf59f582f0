using System;

namespace Allemex.Utilities
{
    /// <summary>
    /// Operating system checks.
    /// </summary>
    public static class Platform
    {
        /// <summary>
        /// True on Windows 2000 (NT 5.0).
        /// </summary>
        public static bool OnWin2k
        {
            get
            {
                OperatingSystem os = Environment.OSVersion;
                return os.Platform == PlatformID.Win32NT && os.Version.Major == 5 && os.Version.Minor == 0;
            }
        }
    }
}
