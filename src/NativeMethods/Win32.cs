using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Allemex.NativeMethods
{
    /// <summary>
    /// Window messages, hit-test codes, list and tree view image list messages, and the user32
    /// calls that go with them.
    /// </summary>
    public static class Win32
    {
        public enum WM
        {
            WM_LBUTTONDOWN = 0x0201,
            WM_LBUTTONUP = 0x0202,
            WM_MOVING = 0x0216,
            WM_ENTERSIZEMOVE = 0x0231,
            /// <summary>
            /// WM_USER + 1, the message the shell sends change notices with.
            /// </summary>
            WM_SHNOTIFY = 0x0401
        }

        public const int WM_NCACTIVATE = 0x0086;
        public const int WM_NCMOUSEMOVE = 0x00A0;
        public const int WM_NCLBUTTONDOWN = 0x00A1;
        public const int WM_NCLBUTTONUP = 0x00A2;

        public enum HitTest
        {
            HTSIZEFIRST = 10,
            HTSIZELAST = 17
        }

        public enum LVSIL
        {
            LVSIL_SMALL = 1,
            LVSIL_STATE = 2
        }

        public enum TVSIL
        {
            TVSIL_STATE = 2
        }

        public enum LVM
        {
            LVM_SETIMAGELIST = 0x1003
        }

        public enum TVM
        {
            TVM_SETIMAGELIST = 0x1109
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public static RECT FromRectangle(Rectangle rectangle)
            {
                RECT rect = new RECT();
                rect.left = rectangle.Left;
                rect.top = rectangle.Top;
                rect.right = rectangle.Right;
                rect.bottom = rectangle.Bottom;
                return rect;
            }
        }

        /// <summary>
        /// The low word of a message parameter.
        /// </summary>
        public static int Loword(IntPtr value)
        {
            return (int)(value.ToInt64() & 0xFFFF);
        }

        /// <summary>
        /// The point packed in a message's lParam: x in the signed low word, y in the signed high
        /// word.
        /// </summary>
        public static Point GetPoint(IntPtr lParam)
        {
            long value = lParam.ToInt64();
            return new Point((short)(value & 0xFFFF), (short)((value >> 16) & 0xFFFF));
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, LVM msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, TVM msg, IntPtr wParam, IntPtr lParam);
    }
}
