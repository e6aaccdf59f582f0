using System;
using System.Runtime.InteropServices;

namespace Allemex.NativeMethods
{
    /// <summary>
    /// user32 calls for keys, monitors and system metrics.
    /// </summary>
    public static class User32
    {
        /// <summary>
        /// This is used with SystemParametersInfo and NONCLIENTMETRICS, whose cbSize is set first.
        /// </summary>
        public const int SPI_GETNONCLIENTMETRICS = 0x0029;

        [StructLayout(LayoutKind.Sequential)]
        public struct MONITORINFO
        {
            public int cbSize;
            public Win32.RECT rcMonitor;
            public Win32.RECT rcWork;
            public int dwFlags;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct LOGFONT
        {
            public int lfHeight;
            public int lfWidth;
            public int lfEscapement;
            public int lfOrientation;
            public int lfWeight;
            public byte lfItalic;
            public byte lfUnderline;
            public byte lfStrikeOut;
            public byte lfCharSet;
            public byte lfOutPrecision;
            public byte lfClipPrecision;
            public byte lfQuality;
            public byte lfPitchAndFamily;
            /// <summary>
            /// The face name is held inline as 32 characters. With Unicode, one LOGFONT is 20 + 8 +
            /// 64 = 92 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string lfFaceName;
        }

        /// <summary>
        /// The layout every Windows version accepts (cbSize 500).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct NONCLIENTMETRICS
        {
            /// <summary>
            /// 500 = 6 ints (24) + LOGFONT (92) + 2 ints (8) + LOGFONT + 2 ints + 3 LOGFONTs.
            /// Adding a field changes this size.
            /// </summary>
            public int cbSize;
            public int iBorderWidth;
            public int iScrollWidth;
            public int iScrollHeight;
            public int iCaptionWidth;
            public int iCaptionHeight;
            public LOGFONT lfCaptionFont;
            public int iSmCaptionWidth;
            public int iSmCaptionHeight;
            public LOGFONT lfSmCaptionFont;
            public int iMenuWidth;
            public int iMenuHeight;
            public LOGFONT lfMenuFont;
            public LOGFONT lfStatusFont;
            public LOGFONT lfMessageFont;
        }

        /// <summary>
        /// Called once for each monitor; returning true continues the enumeration.
        /// </summary>
        public delegate bool MonitorEnumProc(ref MONITORINFO lpMonitor, IntPtr hdcMonitor, ref Win32.RECT lprcMonitor, IntPtr dwData);

        /// <summary>
        /// A negative result means the key is down; bit 0 holds toggle state such as Caps Lock.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern short GetKeyState(int nVirtKey);

        /// <summary>
        /// The callbacks run during this call, so a delegate passed inline lives long enough.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool SystemParametersInfo(int uiAction, int uiParam, ref NONCLIENTMETRICS pvParam, int fWinIni);
    }
}
