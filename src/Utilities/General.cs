using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Allemex.NativeMethods;

namespace Allemex.Utilities
{
    /// <summary>
    /// Small checks and system values shared by the controls and utilities.
    /// </summary>
    public static class General
    {
        /// <summary>
        /// True when value lies from minimum to maximum and is minimum plus a whole number of
        /// steps.
        /// </summary>
        public static bool IsEnumValid(Enum value, Enum minimum, Enum maximum, int step)
        {
            long number = Convert.ToInt64(value);
            long first = Convert.ToInt64(minimum);

            return number >= first && number <= Convert.ToInt64(maximum) && (number - first) % step == 0;
        }

        /// <summary>
        /// Compares two strings that may be null: two nulls are equal, a null and a string are not.
        /// </summary>
        public static bool SafeCompareStrings(string a, string b, bool ignoreCase)
        {
            if (a == null || b == null)
            {
                return a == null && b == null;
            }

            return string.Equals(a, b, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// True on Windows XP (NT 5.1) and later; false off Windows.
        /// </summary>
        public static bool IsXPOrAbove
        {
            get
            {
                OperatingSystem os = Environment.OSVersion;
                return os.Platform == PlatformID.Win32NT && os.Version >= new Version(5, 1);
            }
        }

        /// <summary>
        /// The same area with a non-negative width and height.
        /// </summary>
        public static Rectangle NormalizeRectangle(Rectangle rectangle)
        {
            return Rectangle.FromLTRB(Math.Min(rectangle.Left, rectangle.Right), Math.Min(rectangle.Top, rectangle.Bottom),
                Math.Max(rectangle.Left, rectangle.Right), Math.Max(rectangle.Top, rectangle.Bottom));
        }

        /// <summary>
        /// The system's non-client metrics, read afresh on every call.
        /// </summary>
        public static User32.NONCLIENTMETRICS SystemNonClientMetrics
        {
            get
            {
                User32.NONCLIENTMETRICS metrics = new User32.NONCLIENTMETRICS();
                metrics.cbSize = Marshal.SizeOf(typeof(User32.NONCLIENTMETRICS));
                User32.SystemParametersInfo(User32.SPI_GETNONCLIENTMETRICS, metrics.cbSize, ref metrics, 0);
                return metrics;
            }
        }
    }
}
